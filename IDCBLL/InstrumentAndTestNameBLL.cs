/*
 * Hands the caller's string straight to a shared InstrumentAndTestNameDal and returns its list of
 * instrument and test name pairs.
 */
using RALMETECDal;
using MelneRo;
using System.Collections.Generic;

namespace RALMETECBll
{
    /// <summary>
    /// InstrumentAndTestNameBLL 的摘要说明
    /// </summary>
    public class InstrumentAndTestNameBll
    {

        readonly InstrumentAndTestNameDal dal = new InstrumentAndTestNameDal();
        public List<InstrumentAndTestName> GetInstrumentAndTestNames(string str)
        {
            return dal.GetInstrumentAndTestNames(str);
        }

    }
}
