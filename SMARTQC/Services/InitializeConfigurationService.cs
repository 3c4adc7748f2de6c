/*
 * Prepares application state once the automation model and configuration are loaded. It checks
 * that both exist, creates the working folders, optionally loads the done-message mapping, and
 * fetches the QC sample list from the API for every instrument. Initialize and
 * InitializeWithoutProgress run the same steps in the same order; they differ only in how failure
 * is reported. The first shows a message box and returns false, the second logs and rethrows.
 * Results are written into the shared AppData singleton rather than returned, so callers read
 * DoneMessageAndSamples and QcSamples from there afterwards.
 */
using Common;
using Bll;
using RALMETECBll;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace SMARTQC.Services
{
    public class InitializeConfigurationService
    {
        private static InitializeConfigurationService _instance;
        /// <summary>
        /// Double-checked locking guards creation. _lock is a static readonly field, so it is
        /// initialized with the type before the first Instance call even though it is declared
        /// below.
        /// </summary>
        public static InitializeConfigurationService Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new InitializeConfigurationService();
                        }
                    }
                }
                return _instance;
            }
        }

        private static readonly object _lock = new object();
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private InitializeConfigurationService()
        {
        }

        /// <summary>
        /// Returns true only when every step finished. Any exception from the helpers is caught
        /// here, logged, shown in an error dialog and turned into false. MessageBox.Show blocks the
        /// caller until the dialog is closed.
        /// </summary>
        public bool Initialize()
        {
            try
            {
                logger.Info("开始初始化配置服务");

                // 检查必要的配置是否已加载
                if (AppData.Instance.AutomationModel == null)
                {
                    logger.Error("初始化失败，automation model为空");
                    MessageBox.Show("自动化模型未加载，请检查配置");
                    return false;
                }

                // AutomationModel has to be checked first because the Configuration error text
                // reads automation_name from it.
                if (AppData.Instance.Configuration == null)
                {
                     logger.Error("未找到" + AppData.Instance.AutomationModel.automation_name + "的配置信息");
                    MessageBox.Show("未找到" + AppData.Instance.AutomationModel.automation_name + "的配置信息，请检查配置是否存在");
                    return false;
                }

                // 创建必要的文件夹
                CreateDirectoriesWithoutProgress();

                // 加载Donemessage_And_Sample
                if (AppData.Instance.Configuration.Send_Donemessage_Bytrackmessage)
                {
                    // Loaded only when Send_Donemessage_Bytrackmessage is set; otherwise
                    // DoneMessageAndSamples keeps whatever value it already had.
                    AppData.Instance.DoneMessageAndSamples = new QcSampleAndMessageBll()
                        .GetDoneMessageAndSamples(AppData.Instance.Configuration.Donemessage_And_Sample);
                    logger.Info("Donemessage_And_Sample消息已加载");
                }

                // 加载质控样本
                LoadQcSamples();
                logger.Info("质控样本列表加载完成");

                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "初始化过程中发生错误");
                MessageBox.Show($"初始化过程中发生错误: {ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Runs the same sequence as Initialize for callers that show no dialog. A missing model or
        /// configuration becomes an exception, and every failure is logged here and rethrown
        /// unchanged, so the caller must catch it.
        /// </summary>
        public void InitializeWithoutProgress()
        {
            try
            {
                logger.Info("开始后台初始化配置服务");

                // 检查必要的配置是否已加载
                if (AppData.Instance.AutomationModel == null)
                {
                    logger.Error("初始化失败，automation model为空");
                    throw new Exception("自动化模型未加载");
                }

                if (AppData.Instance.Configuration == null)
                {
                 logger.Error("未找到" + AppData.Instance.AutomationModel.automation_name + "的配置信息");
                    throw new Exception("配置信息未加载");
                }

                // 创建必要的文件夹
                CreateDirectoriesWithoutProgress();

                // 加载Donemessage_And_Sample
                if (AppData.Instance.Configuration.Send_Donemessage_Bytrackmessage)
                {
                    AppData.Instance.DoneMessageAndSamples = new QcSampleAndMessageBll()
                        .GetDoneMessageAndSamples(AppData.Instance.Configuration.Donemessage_And_Sample);
                    logger.Info("Donemessage_And_Sample消息已加载");
                }

                // 加载质控样本
                LoadQcSamples();
                logger.Info("后台初始化配置服务完成");
            }
            catch (Exception ex)
            {
                logger.Error(ex, "后台初始化配置服务时发生错误");
                throw;
            }
        }

        /// <summary>
        /// Replaces AppData.QcSamples with the samples of all configured instruments. The list is
        /// cleared only when there is at least one instrument; with a null or empty Instruments
        /// list the old samples stay and are just logged again.
        /// </summary>
        private void LoadQcSamples()
        {
            try
            {
                logger.Info("开始加载质控样本信息");

                if (AppData.Instance.Instruments != null && AppData.Instance.Instruments.Count > 0)
                {
                    AppData.Instance.QcSamples.Clear();

                    var tasks = new List<Task<List<Model.APIModel.QCSample>>>();
                    foreach (var instrument in AppData.Instance.Instruments)
                    {
                        // One API request per instrument runs on the thread pool in parallel. Each
                        // lambda captures its own loop instrument and the shared request headers.
                        var task = Task.Run(() => new QcSampleBll().APIGetQCSamples(instrument.instrument_code, new Dictionary<string, string>[] { AppData.Instance.DicGetHeaders }));
                        tasks.Add(task);
                    }

                    // Blocks until every request ends. If any request throws, WaitAll raises an
                    // AggregateException, nothing is added, and QcSamples stays empty after the
                    // Clear above.
                    Task.WaitAll(tasks.ToArray());

                    // Results are appended in Instruments order, not in completion order, and
                    // Result no longer blocks because every task has finished. Nothing is
                    // de-duplicated, so a sample returned for two instruments appears twice.
                    foreach (var task in tasks)
                    {
                        AppData.Instance.QcSamples.AddRange(task.Result);
                    }
                }

                // Logs the sample numbers joined with commas; for example, samples QC1 and QC2 are
                // logged as QC1,QC2.
                logger.Info("质控样本列表为: {samples}", string.Join(",", AppData.Instance.QcSamples.Select(x => x.qc_sample_no).ToArray()));
            }
            catch (Exception ex)
            {
                logger.Error(ex, "加载质控样本时发生错误");
                throw;
            }
        }

        /// <summary>
        /// Creates the configured order and result folders, the LIS result folder only when
        /// Result_AutoCopy_ToLis is set, and a QcResultFile folder relative to the current working
        /// directory. Existing folders are left as they are, and CreateDirectory also creates
        /// missing parent folders. A failure is logged and rethrown, which skips the remaining
        /// initialization steps.
        /// </summary>
        private void CreateDirectoriesWithoutProgress()
        {
            try
            {
                logger.Info("开始检查并创建必要的文件夹");

                // 检查并创建文件夹
                if (AppData.Instance.Configuration.Result_AutoCopy_ToLis && !Directory.Exists(AppData.Instance.Configuration.LisResult_File_Path))
                {
                    Directory.CreateDirectory(AppData.Instance.Configuration.LisResult_File_Path);
                    logger.Warn($"文件夹不存在，自动创建: {AppData.Instance.Configuration.LisResult_File_Path}");
                }

                if (!Directory.Exists(AppData.Instance.Configuration.Order_File_Path))
                {
                    Directory.CreateDirectory(AppData.Instance.Configuration.Order_File_Path);
                    logger.Warn($"文件夹不存在，自动创建: {AppData.Instance.Configuration.Order_File_Path}");
                }

                if (!Directory.Exists(AppData.Instance.Configuration.Result_File_Path))
                {
                    Directory.CreateDirectory(AppData.Instance.Configuration.Result_File_Path);
                    logger.Warn($"文件夹不存在，自动创建: {AppData.Instance.Configuration.Result_File_Path}");
                }

                // 创建默认的结果文件夹
                if (!Directory.Exists("QcResultFile"))
                {
                    Directory.CreateDirectory("QcResultFile");
                    logger.Warn($"文件夹不存在，自动创建: QcResultFile文件夹");
                }

                logger.Info("文件夹检查和创建完成");
            }
            catch (Exception ex)
            {
                logger.Error(ex, "创建文件夹时发生错误");
                throw;
            }
        }
    }
}
