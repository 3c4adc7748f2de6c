/*
 * Parses a configuration string of instrument IDs and test settings into InstrumentAndTestName
 * objects, logging each one through NLog as it is added. No database access takes place.
 */
using System;
using System.Collections.Generic;
using MelneRo;
using NLog;

namespace RALMETECDal
{
    public class InstrumentAndTestNameDal
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 处理字符串，转换为实体对象
        /// 格式：0300000349,RF1,1,5,RF2,1,5;0300000349,RF1,1,5
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public List<InstrumentAndTestName> GetInstrumentAndTestNames(string str)
        {
            List<InstrumentAndTestName> instrumentAndTestNames = new List<InstrumentAndTestName>();

            string[] strs = str.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var s in strs)
            {
                string[] fixeds = s.Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                // Field 0 is the instrument ID shared by every entry of the record, and the
                // remaining fields are read in triples of test name, instrument type and material
                // type. For 0300000349,RF1,1,5,RF2,1,5 there are 7 fields, so i takes the values 1
                // and 4. This yields RF1/1/5 and RF2/1/5, each with InsID 300000349. A record
                // whose field count is not 1 plus a multiple of 3 throws IndexOutOfRangeException.
                for (int i = 1; i < fixeds.Length; i += 3)
                {
                    var instrumentAndTestName = new InstrumentAndTestName()
                    { 
                        InsID = int.Parse(fixeds[0].Trim()),
                        TestName = fixeds[i].Trim(),
                        InstrumentType = int.Parse(fixeds[i + 1]),
                        MaterialType = int.Parse(fixeds[i + 2])
                    };

                    instrumentAndTestNames.Add(instrumentAndTestName);
                    logger.Info("设置加载到列表中：" + instrumentAndTestName.InsID.ToString() + "," + instrumentAndTestName.TestName + "," + instrumentAndTestName.InstrumentType.ToString() + "," + instrumentAndTestName.MaterialType.ToString());
                }
            }
            return instrumentAndTestNames;
        }
    }
}
