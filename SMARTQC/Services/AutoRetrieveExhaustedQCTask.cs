/*
 * When Auto_Retrive is enabled, a background loop runs every 10 seconds. Each round finds QC
 * samples that have used up their allowed runs, writes an order file carrying the retrieval LIS
 * code, marks the sample as retrieved and sends that status through QcSampleBll. Progress messages
 * go both to the UI callback given to RetriveQC and to the log. The in-memory retrive_status flag
 * stops a sample from being picked again in later rounds.
 */
using Bll;
using Common;
using Model;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SMARTQC.Services
{
    /// <summary>
    /// 质控品运行次数用完后自动发送取出命令
    /// </summary>
    public class AutoRetrieveExhaustedQCTask
    {
        private static AutoRetrieveExhaustedQCTask _instance = null;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static readonly object _lock = new object();
        /// <summary>
        /// Replaced on every RetriveQC call, and read by UpdateMessage from the background loop.
        /// </summary>
        private Action<string> updateMessageCallback;

        private AutoRetrieveExhaustedQCTask() { }

        public static AutoRetrieveExhaustedQCTask Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new AutoRetrieveExhaustedQCTask();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// A failing callback is caught so it cannot break the retrieval loop, and the message is
        /// logged either way.
        /// </summary>
        private void UpdateMessage(string message)
        {
            try
            {
                updateMessageCallback?.Invoke(message);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "调用消息更新回调时发生错误: " + message);
            }
            logger.Info(message);
        }

        public void RetriveQC(Action<string> callback)
        {
            updateMessageCallback = callback;
            // The callback is stored even when the feature is off and no loop starts.
            if (!AppData.Instance.Configuration.Auto_Retrive)
            {
                logger.Info("未开启自动取出，不启动自动取出任务");
                return;
            }
            UpdateMessage("√自动取出质控任务启动成功");
            // The loop has no exit condition and runs for the life of the process.
            Task.Run(async () =>
            {
                while (true)
                {
                    RetrieveOnce();
                    await Task.Delay(10000);
                }
            });
        }

        /// <summary>
        /// 一轮：运行次数达到上限且未取出的质控品写取出命令，并回写取出状态
        /// </summary>
        public int RetrieveOnce()
        {
            int count = 0;
            var config = AppData.Instance.Configuration;
            // For example, run_max 20 with run_count 20 and retrive_status false is selected. A
            // run_max of 0 means no limit, so such samples are never selected.
            var exhausted = AppData.Instance.QcSamples.Where(x => x.enable && x.auto_retrive && x.run_max > 0
                && x.run_count >= x.run_max && !x.retrive_status).ToList();
            foreach (var qc in exhausted)
            {
                try
                {
                    // A single task carrying the configured retrieval code as its LIS code.
                    var listruntask = new List<RunTask> { new RunTask { Lis_Code = config.Auto_Retrive_Code } };
                    string type = (AppData.Instance.AutomationType.automation_type_name ?? "").Trim();
                    // The two named Abbott automation types use the Abbott ASTM builder, and every
                    // other type uses the Beckman builder.
                    var result = type == "Accelerator A3600" || type == "Abbott AlinIQ AMS"
                        ? new AstmAbbott.AbbottAstmModelToFile().APITestRequest(qc, listruntask, config.Order_ActionCode)
                        : new AstmBeckman5000.AstmModelToFile().APITestRequest(qc, listruntask, config.Order_ActionCode, false);
                    // Path + sample code + retrieval code + extension. For example, "D:\order\" +
                    // "12" + "RT" + ".txt" gives "D:\order\12RT.txt", and the next line builds the
                    // companion file with the OK extension.
                    var filepath = config.Order_File_Path + qc.qc_sample_code + config.Auto_Retrive_Code + config.Order_File_ExtendName;
                    var filepathyes = config.Order_File_Path + qc.qc_sample_code + config.Auto_Retrive_Code + config.Okfile_ExtendName;
                    FileHelper.WriteOrderFile(filepath, result, filepathyes);
                    // Set before the update call so the update sends the new status. If that call
                    // throws, the flag stays true in memory, but the sample is not counted.
                    qc.retrive_status = true;
                    var ret = new QcSampleBll().UpdateQCSampleRunCount(qc, new Dictionary<string, string>[] { AppData.Instance.DicGetHeaders });
                    UpdateMessage($"【自动取出】质控{qc.qc_sample_no}运行{qc.run_count}/{qc.run_max}次," + filepath + ":写文件成功！");
                    logger.Info("【自动取出】更新取出状态返回:" + ret);
                    count++;
                }
                catch (Exception ex)
                {
                    UpdateMessage("【自动取出】出错：" + ex.Message);
                    logger.Error(ex, "【自动取出】" + qc.qc_sample_no);
                }
            }
            // Only samples whose file write and status update both finished without exception are
            // counted.
            return count;
        }
    }
}
