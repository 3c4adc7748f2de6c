/*
 * While the EnableDeleteAlertSampleMonitor setting is on, this service runs once a minute. It
 * queries alert samples for the QC sample numbers in AppData and writes any not yet exported today
 * to a timestamped text file under AlertSamples in the application folder. Start checks the
 * setting, keeps the caller's callback and launches MonitorTaskMethod on the thread pool; the loop
 * rereads the setting on each pass and exits when it is turned off. processedSampleIDs and
 * currentProcessDate together keep each sample ID to one successful export per calendar day while
 * the process runs. SaveAlertSamplesToFile rethrows, so a failed write marks nothing as done.
 * UpdateMessage sends progress text to both the callback and the log.
 */
using Bll.APIInfoToClient;
using RALMETECBll;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common;
using NLog;
using MelneRo;
using Model.APIModel;

namespace SMARTQC.Services
{
    /// <summary>
    /// 告警样本查询任务服务
    /// </summary>
    public class SelectAlertSampleMonitorService
    {
        private static SelectAlertSampleMonitorService _instance = null;
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

        // 用于线程安全的单例实现的锁对象
        private static readonly object _lock = new object();

        // 消息更新回调
        private Action<string> updateMessageCallback;

        // 已处理的样本ID集合，用于记录已处理过的样本
        private HashSet<string> processedSampleIDs = new HashSet<string>();

        // 记录当前处理的日期，当日期变化时重置已处理集合
        private DateTime currentProcessDate = DateTime.MinValue;

        /// <summary>
        /// 私有构造函数，防止外部实例化
        /// </summary>
        private SelectAlertSampleMonitorService()
        {
        }

        /// <summary>
        /// 单例实例属性
        /// </summary>
        public static SelectAlertSampleMonitorService Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new SelectAlertSampleMonitorService();
                        }
                    }
                }

                return _instance;
            }
        }


        /// <summary>
        /// 更新消息内容
        /// </summary>
        /// <param name="message">消息内容</param>
        private void UpdateMessage(string message)
        {
            // A callback that throws is logged and its exception swallowed, so the monitor loop
            // keeps running; the message is logged either way.
            if (updateMessageCallback != null)
            {
                try
                {
                    updateMessageCallback.Invoke(message);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"调用消息更新回调时发生错误: {message}");
                }
            }

            logger.Info(message);
        }

        /// <summary>
        /// 启动每分钟执行的监控任务
        /// </summary>
        public void Start(Action<string> callback)
        {
            // 检查是否启用删除告警样本监控任务
            bool enableMonitor = Utils.GetConfig<bool>("EnableDeleteAlertSampleMonitor", false);
            // When disabled, the callback is not stored and no loop starts.
            if (!enableMonitor)
            {
                logger.Info("删除告警样本监控任务未启用");
                return;
            }

            this.updateMessageCallback = callback;
            // The callback is stored before the first UpdateMessage so that this start message
            // already reaches it.
            UpdateMessage("√告警样本监控任务启动....");

            // 启动任务监控方法
            Task.Run(MonitorTaskMethod);
        }

        /// <summary>
        /// 监控任务方法 - 每分钟执行一次
        /// </summary>
        private async void MonitorTaskMethod()
        {
            // 检查是否启用删除告警样本监控任务
            bool enableMonitor = Utils.GetConfig<bool>("EnableDeleteAlertSampleMonitor", false);
            // Checked again because the loop runs later on the thread pool and the setting may
            // have changed in between.
            if (!enableMonitor)
            {
                logger.Info("删除告警样本监控任务未启用，退出监控任务");
                return;
            }

            // 无限循环执行
            while (true) // 每隔1分钟执行一次
            {
                // 每次循环前检查配置是否已改变
                bool currentEnableMonitor =
                    Utils.GetConfig<bool>("EnableDeleteAlertSampleMonitor", false);
                // Rereading the setting is how the loop is stopped: turning it off ends the loop
                // at the next pass.
                if (!currentEnableMonitor)
                {
                    UpdateMessage("删除告警样本监控任务已禁用，停止监控");
                    logger.Info("删除告警样本监控任务已禁用，停止监控");
                    break;
                }

                try
                {
                    // 检查是否需要重置已处理样本记录集合
                    DateTime today = DateTime.Today;
                    // On the first pass currentProcessDate is MinValue, so this runs once at
                    // startup and again after each midnight. A sample handled yesterday can
                    // therefore be exported again today.
                    if (currentProcessDate != today)
                    {
                        processedSampleIDs.Clear();
                        currentProcessDate = today;
                        UpdateMessage($"日期已更新，重置已处理样本记录集合");
                    }

                        // The list of numbers is rebuilt from AppData on every pass, so changes to
                        // QcSamples take effect at the next minute.
                        var lbSampleBll = new SelectAlertSampleBll();
                        // 从IDC的数据库查询样本数据（注意传参使用本地质控库样本编号，不是回传编号）
                        var alertSamples = lbSampleBll.SelectAlertSample(
                            AppData.Instance.QcSamples.Select(q => q.qc_sample_no).ToArray());

                        // A null or empty result writes no file and sends no message for this
                        // pass.
                        if (alertSamples != null && alertSamples.Count > 0)
                        {
                            // 只筛选出新增的样本（过滤掉已经处理过的）
                            var newAlertSamples = alertSamples.Where(s =>
                                !string.IsNullOrEmpty(s.SampleID) &&
                                !processedSampleIDs.Contains(s.SampleID)).ToList();

                            // Entries without a SampleID are left out by the filter above, so they
                            // never reach the file.
                            if (newAlertSamples.Count > 0)
                            {
                                // 只导出新增的样本
                                SaveAlertSamplesToFile(newAlertSamples);

                                // 更新已处理的样本ID集合
                                foreach (var sample in newAlertSamples)
                                {
                                    if (!string.IsNullOrEmpty(sample.SampleID))
                                    {
                                        processedSampleIDs.Add(sample.SampleID);
                                    }
                                }

                                // The first count is every sample returned and the second only
                                // those just written; for example, 5 returned with 3 already
                                // handled gives 5 and 2.
                                UpdateMessage(
                                    $"查询CNX不一致样本完成，共查询到: {alertSamples.Count} 条，其中新记录: {newAlertSamples.Count} 条，已保存为文件");
                            }
                        }
                }
                catch (Exception ex)
                {
                    // After an error the loop waits this minute plus the regular one below, so the
                    // next try comes about two minutes later. A failed save lands here without its
                    // samples being added to the set.
                    logger.Error(ex, "监控任务执行时发生错误");
                    // 处理基础任务异常，等待一段时间后重试基础任务
                    await Task.Delay(60000);
                }

                // 每隔1分钟执行一次
                await Task.Delay(60000);
            }
        }

        /// <summary>
        /// 保存告警样本数据到文件
        /// </summary>
        /// <param name="alertSamples">告警样本数据列表</param>
        private void SaveAlertSamplesToFile(List<LbSampleModel> alertSamples)
        {
            try
            {
                // 确保AlertSamples目录存在
                var directoryPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AlertSamples");
                // CreateDirectory also succeeds on an existing folder; the check just skips the
                // call.
                if (!System.IO.Directory.Exists(directoryPath))
                {
                    System.IO.Directory.CreateDirectory(directoryPath);
                }

                // 使用时间戳作为文件名避免文件名冲突
                var fileName = $"AlertSamples_{DateTime.Now:yyyyMMdd_HHmmss}.txt";
                // The name carries the time to the second in yyyyMMdd_HHmmss form.
                var filePath = System.IO.Path.Combine(directoryPath, fileName);

                // 使用StringBuilder拼接所有样本数据
                var contentBuilder = new System.Text.StringBuilder();
                contentBuilder.AppendLine($"告警样本数据导出时间: {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
                contentBuilder.AppendLine($"共 {alertSamples.Count} 条记录");
                contentBuilder.AppendLine(new string('=', 80));

                // 拼接每个样本的详细信息
                for (int i = 0; i < alertSamples.Count; i++)
                {
                    var sample = alertSamples[i];
                    // Records are numbered from 1, and nullable fields print (空) when they have no
                    // value.
                    contentBuilder.AppendLine($"记录 {i + 1}:");
                    contentBuilder.AppendLine($"  ID: {sample.ID}");
                    contentBuilder.AppendLine($"  样本ID: {sample.SampleID ?? "(空)"}");
                    contentBuilder.AppendLine(
                        $"  最后处理时间: {sample.DateTimeLastProcessed?.ToString("yyyy-MM-dd HH:mm:ss") ?? "(空)"}");
                    contentBuilder.AppendLine($"  是否分装: {sample.IsAliquot?.ToString() ?? "(空)"}");
                    contentBuilder.AppendLine($"  父样本ID: {sample.ParentSID ?? "(空)"}");
                    contentBuilder.AppendLine($"  分装数量: {sample.NumberOfAliquots?.ToString() ?? "(空)"}");
                    contentBuilder.AppendLine($"  是否急诊: {sample.IsStat?.ToString() ?? "(空)"}");
                    contentBuilder.AppendLine($"  是否未处理下载样本: {sample.IsUnProcessedDownLoadedSample?.ToString() ?? "(空)"}");
                    contentBuilder.AppendLine($"  是否有家庭成员在系统: {sample.IsAnySampleFamilyMemberOnSystem?.ToString() ?? "(空)"}");
                    contentBuilder.AppendLine($"  是否在库房: {sample.IsInStockyard?.ToString() ?? "(空)"}");
                    contentBuilder.AppendLine($"  是否已映射架子: {sample.IsRackMapped?.ToString() ?? "(空)"}");

                    // 处理BlobData字段
                    contentBuilder.AppendLine($"  二进制数据长度: {(sample.BlobData?.Length ?? 0)}");
                    // Blob bytes are written twice, as Base64 and through
                    // HexBlobParser.ByteToString; a null or empty blob writes (空) for both.
                    if (sample.BlobData != null && sample.BlobData.Length > 0)
                    {
                        // 将二进制数据转换为Base64字符串
                        var base64String = Convert.ToBase64String(sample.BlobData);
                        contentBuilder.AppendLine($"  BlobData (Base64): {base64String}");
                        var blobDataString = HexBlobParser.ByteToString(sample.BlobData, -1);
                        contentBuilder.AppendLine($"  BlobData (Hex): {blobDataString}");
                    }
                    else
                    {
                        contentBuilder.AppendLine($"  BlobData (Base64): (空)");
                        contentBuilder.AppendLine($"  BlobData (Hex): (空)");
                    }

                    contentBuilder.AppendLine(
                        $"  存储时间: {sample.StorageTime?.ToString("yyyy-MM-dd HH:mm:ss") ?? "(空)"}");

                    // 添加分隔线以区分不同记录
                    if (i < alertSamples.Count - 1)
                    {
                        // The dash line goes only between records, not after the last one.
                        contentBuilder.AppendLine(new string('-', 80));
                    }
                }

                // 将汇总内容写入文件
                System.IO.File.WriteAllText(filePath, contentBuilder.ToString(), System.Text.Encoding.UTF8);

                logger.Info($"告警样本数据已保存到文件: {filePath}");
            }
            catch (Exception ex)
            {
                // After this log entry, the caller's catch logs the same failure again and adds an
                // extra minute of waiting before the retry.
                logger.Error(ex, "保存告警样本数据到文件时发生错误");
                throw; // 未保存的样本不记为已处理，下次再导出
            }
        }

    }
}
