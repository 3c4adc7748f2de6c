/*
 * Static helpers for QC handling: matching a sample ID against the loaded QC samples, checking an
 * instrument's status before requests are sent, turning an int into bytes through a char, and
 * reading the sample ID from the O record of a pipe-delimited message.
 */
using RALMETECBll;
using MelneRo;
using NLog;
using Quartz.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace SMARTQC
{
    /// <summary>
    /// 质控辅助类
    /// </summary>
    public class QcUtility
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 是质控样本
        /// </summary>
        /// <param name="strSampleID">样本ID</param>
        public static bool IsQCSample(string strSampleID)
        {
            // The Count check short-circuits before Any, and the match is an exact, case-sensitive
            // comparison on qc_sample_no.
            return AppData.Instance.QcSamples.Count > 0 && AppData.Instance.QcSamples.Any(y => y.qc_sample_no == strSampleID);
        }

        public static bool InstrumentStatusRunable(int unit)
        {
            // The status query text comes from the loaded Configuration, so Initialize must have
            // set it, and only the first returned row is examined.
            List<InstrumentStatus> instrumentStatusList = new GetInstrumentStatusBll().GetInstrumentStatusList(AppData.Instance.Configuration.Query_Instrument_Status, unit);
            if (instrumentStatusList != null && instrumentStatusList.Count > 0)
            {
                InstrumentStatus insStatus = instrumentStatusList[0];
                // Runnable means Auto is 1 and every disable, lane and lane-through flag is 0; any
                // other combination counts as not runnable.
                if (insStatus.Auto == 1 &&
                    insStatus.CannotRunTestsDisable == 0 &&
                    insStatus.Disable == 0 &&
                    insStatus.DxCRunModeDisable == 0 &&
                    insStatus.Lane == 0 &&
                    insStatus.LaneThru == 0 &&
                    insStatus.LossOfCommsDisable == 0 &&
                    insStatus.PausesLoadingDisable == 0)
                {
                    return true;
                }
                else
                {
                    logger.Info(unit + "号仪器状态不可用，不发送请求,等待5分钟后重试！");
                    // On a failing path the calling thread is blocked for 10000 ms, so false is
                    // returned only after that pause.
                    Task.Delay(10000).Wait();
                }
            }
            else
            {
                logger.Info(unit + "号仪器没查到相关信息，不发送请求,等待5分钟后重试！");
                Task.Delay(10000).Wait();
            }
            return false;
        }
        /// <summary>
        /// 获取指定byte的值。
        /// </summary>
        public static byte[] GetInt2Byte(int a)
        {
            // The int is cast to a single char and encoded with Encoding.Default, so the bytes
            // depend on that encoding rather than being the int's four raw bytes.
            char[] tempint = new char[] { (char)a };

            byte[] intToByte = Encoding.Default.GetBytes(tempint);
            return intToByte;
        }

        /// <summary>
        /// 从样本数据中的O行中请求数据并且解析出对应的编号
        /// </summary>
        public static string GetSampleCode(string[] results)
        {
            string strSampleID = "";

            for (int i = 0; i < results.Length; i++)
            {
                string strLine = results[i];

                string[] values = strLine.Split('|');

                if (values.Length > 1)
                {
                    // Lines are told apart by their first character, and only O lines set the ID,
                    // so the last O line wins and "" is returned when there is none; for
                    // "O|1|S123^A^B", values[2] is "S123^A^B" and the part before '^' gives
                    // "S123".
                    switch (strLine[0])
                    {
                        case 'H':
                            break;
                        case 'O':
                            strSampleID = values[2].Split('^')[0];
                            break;
                        case 'P':
                            break;
                    }
                }
            }

            return strSampleID;
        }
    }
}
