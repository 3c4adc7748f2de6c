/*
 * Polls the configured result folder for finished result files, which are found through their
 * marker files. For each one it optionally copies the data and marker to the LIS folder, backs up
 * the data, deletes both files, and then reads each line as an ASTM record. Result records of QC
 * samples are routed by the configured automation type name to one of several near-identical
 * pipelines. Each pipeline matches the instrument, QC sample and test program in the in-memory
 * AppData lists, computes a z-score and an SI value, and runs Westgard evaluation against history
 * from every QC level. It then sets the test program status, stores the result in local SQLite
 * and, on most paths, publishes it to a RabbitMQ queue. A single lazily created instance holds the
 * message callback, and each of the two background loops, result delivery and backup cleanup, runs
 * for the rest of the process once started.
 */
using AstmBeckmanPE.SolraVel;
using Bll;
using Bll.APIInfoToClient;
using Common;
using Model;
using Model.APIModel;
using Instrument = Model.APIModel.Instrument;
using NLog;
using RMSBll;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace SMARTQC.Services
{
    public partial class ResultProcessor
    {
        // 线程锁和静态实例
        private static readonly object _lock = new object();
        /// <summary>
        /// Assigned only inside the lock in Instance. Once it is set, every later read returns the
        /// same object and never takes the lock.
        /// </summary>
        private static ResultProcessor _instance;

        //log记录
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        // 消息回调
        private Action<string> updateMessageCallback;
        /// <summary>
        /// Created once with the singleton and reused for every file. After AnylysisResult has run,
        /// it receives the same in-memory lines together with the current message callback.
        /// </summary>
        private readonly ResultProcessorDxA5000 _dxA5000TrackMessageProcessor = new ResultProcessorDxA5000();

        /// <summary>
        /// 构建一个获取全局唯一的实例
        /// </summary>
        private ResultProcessor()
        {
        }

        // 获取唯一实例
        public static ResultProcessor Instance
        {
            get
            {
                // Double-checked locking. The outer test skips the lock once the instance exists.
                // The inner test, made inside the lock, stops two threads that both saw null from
                // each creating an instance: the second thread finds the field already set.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ResultProcessor();
                        }
                    }
                }
                return _instance;
            }
        }

        // 更新消息
        private void UpdateMessage(string message)
        {
            // 确保回调不为空才执行
            if (updateMessageCallback != null)
            {
                // A callback that throws is logged and swallowed, so a failing subscriber cannot
                // break out of the delivery loop that reports through this method. The message
                // still reaches the info log below in every case.
                try
                {
                    updateMessageCallback?.Invoke(message);
                }
                catch (Exception ex)
                {
                    // 记录回调执行错误
                    logger.Error(ex, $"调用消息更新回调时发生错误: {message}");
                }
            }

            // 无论回调是否成功，始终记录日志
            logger.Info(message);
        }
        /// <summary>   
        /// 分发结果
        /// 项目流程: DeliveryResultFile
        /// </summary>
        public void DeliveryResultFile(Action<string> callback)
        {
            // Replaces any earlier callback. The field is read both by UpdateMessage and by the
            // track processor, so a second call redirects messages for every running loop. Each
            // call also starts one more polling loop of its own.
            updateMessageCallback = callback;
            // The loop has no exit and no cancellation. It occupies a thread-pool task for the
            // life of the process, and it awaits between passes so no thread is held while it
            // waits.
            Task.Run(async () =>
            {
                UpdateMessage("√自动分发中间件结果文件线程启动！");
                while (true)
                {
                    try
                    {
                        // Only marker files carrying the ok extension are listed, so a result is
                        // picked up only once its marker exists. The data file is found by
                        // swapping extensions. For example, a marker S1 plus the ok extension
                        // leads to S1 plus the result extension in the same folder.
                        string[] files = Directory.GetFiles(AppData.Instance.Configuration.Result_File_Path, "*" + AppData.Instance.Configuration.Okfile_ExtendName);
                        for (int i = 0; i < files.Length; i++)
                        {
                            // The index logged here is zero-based, so the first file of three is
                            // reported as number 0 of 3.
                            logger.Info("分发结果文件夹中第{0}个结果文件，共有文件{1}个", i, files.Length);
                            var f = files[i];
                            var filename = Path.GetFileNameWithoutExtension(f);
                            // These paths are built by plain string concatenation, not
                            // Path.Combine. Both configured folder paths must therefore end with a
                            // directory separator, or the names run into the folder name.
                            string strResultFile = AppData.Instance.Configuration.Result_File_Path + filename + AppData.Instance.Configuration.Result_File_ExtendName;
                            string strLisFilePath = AppData.Instance.Configuration.LisResult_File_Path + filename + AppData.Instance.Configuration.Result_File_ExtendName;
                            string strLisFileOkPath = AppData.Instance.Configuration.LisResult_File_Path + filename + AppData.Instance.Configuration.Okfile_ExtendName;
                            try
                            {
                                // The data file is copied before its marker, so at the LIS
                                // destination the marker only appears after its data is in place.
                                // Both copies overwrite any existing file of the same name.
                                if (AppData.Instance.Configuration.Result_AutoCopy_ToLis)
                                {
                                    File.Copy(strResultFile, strLisFilePath, true);
                                    logger.Info("拷贝结果文件" + strResultFile + "到" + strLisFilePath);
                                    File.Copy(f, strLisFileOkPath, true);
                                    logger.Info("拷贝OK文件" + f + "到" + strLisFileOkPath);
                                }
                                else
                                {
                                    // With copying off, the data file is still read, backed up and
                                    // deleted below; only the LIS copies are skipped.
                                    logger.Info("不需要拷贝结果文件给LIS，直接删除" + strResultFile);
                                }
                                // The lines are read into memory first because both files are
                                // deleted before the analysis runs. BakResult rereads the file
                                // from disk, so it has to run before File.Delete.
                                string[] temp = File.ReadAllLines(strResultFile);
                                BakResult(strResultFile);
                                // If any step above throws, the catch below skips the rest of the
                                // work for this file and both files stay in place. The next pass,
                                // five seconds later, picks the same pair up again.
                                File.Delete(strResultFile);
                                File.Delete(f);

                                // 分析结果
                                AnylysisResult(temp);
                                
                                // 处理DxA 5000追踪消息
                                _dxA5000TrackMessageProcessor.ProcessTrackMessages(temp, updateMessageCallback);
                            }
                            catch (Exception ex)
                            {
                                // Per-file failures are only logged here and never reach the
                                // callback. The loop moves on to the next file in the list.
                                logger.Error(ex, "在读取质控结果时发生错误");
                            }
                        }

                        // This pause comes between passes. A failure to list the folder itself
                        // lands in the outer catch, which reports through the callback and waits
                        // one minute instead.
                        await Task.Delay(5000).ConfigureAwait(false);

                    }
                    catch (Exception ex)
                    {
                        UpdateMessage(@"结果文件夹：" + AppData.Instance.Configuration.Result_File_Path + @" 文件夹读取结果文件失败，一分钟后重试: " + ex.Message);
                        logger.Error(ex, AppData.Instance.Configuration.Result_File_Path + @" 文件夹读取结果文件失败，一分钟后重试");
                        await Task.Delay(60000).ConfigureAwait(false);
                    }
                }
            });
        }

        /// <summary>
        /// Copies one result file into a dated backup folder under the application base directory,
        /// adding the sample code to its name. It returns true after the copy and pruning. It
        /// returns false when backups are switched off, when the sample is not a QC sample, when
        /// the automation type is not the one named below, or when any step throws. Example: with
        /// bakResultPath unset, file R1 plus its extension for sample Q7 lands in QcResultFile,
        /// then the day folder, as R1_Q7 with the same extension.
        /// </summary>
        public bool BakResult(string filePath)
        {
            try
            {
                // 检查备份开关是否打开
                bool isEnableBakResult = Utils.GetConfig<bool>("isEnableBakResult", true);
                // The switch defaults to on, so a missing isEnableBakResult setting still backs
                // files up.
                if (!isEnableBakResult)
                {
                    logger.Warn("结果备份功能未开启，不进行备份");
                    return false;
                }

                // 确认备份目录存在，不存在则创建
                string bakFolderPath = Utils.GetConfig<string>("bakResultPath", "QcResultFile");
                // The folder is named from the local clock at backup time. A file processed just
                // after midnight goes into the new day's folder no matter when it was measured.
                var currentTime = DateTime.Now;
                var dayStr = currentTime.ToString("yyyy-MM-dd");
                var todayBakFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, bakFolderPath, dayStr);
                logger.Info("备份路径是{0}", todayBakFolderPath);

                // 获取样本号对应的结果行
                string[] result = File.ReadAllLines(filePath);
                // The sample code comes from the whole set of lines, as in AnylysisResult. Non-QC
                // samples return false before any folder is created.
                string sampleCode = QcUtility.GetSampleCode(result);
                // Only one automation type name qualifies. Trim lets a stored name with
                // surrounding spaces still match.
                if (!QcUtility.IsQCSample(sampleCode) || AppData.Instance.AutomationType.automation_type_name.Trim() != "DxA 5000")
                {
                    return false;
                }

                var f = filePath;
                var bakBaseFolderPath = todayBakFolderPath;
                logger.Info("结果备份开启，开始备份结果文件{0}到{1}", f, todayBakFolderPath);

                // 检查并创建目录
                if (!Directory.Exists(bakBaseFolderPath))
                {
                    // CreateDirectory also creates any missing parent folders, so the backup root
                    // does not need to exist beforehand.
                    Directory.CreateDirectory(bakBaseFolderPath);
                    logger.Info("备份目录不存在，自动创建备份目录{0}", bakBaseFolderPath);
                }

                // 备份文件
                if (File.Exists(f))
                {
                    var fileName = Path.GetFileName(f);
                    var fileNameWithoutExt = Path.GetFileNameWithoutExtension(fileName);
                    var fileExtension = Path.GetExtension(fileName);
                    var newFileName = fileNameWithoutExt + "_" + sampleCode + fileExtension;
                    var destinationFile = Path.Combine(bakBaseFolderPath, newFileName);
                    logger.Info("目标文件路径是" + destinationFile);

                    // An existing backup with the same name is never overwritten. A repeated
                    // result file for the same sample keeps the first copy and only logs a
                    // warning.
                    if (!File.Exists(destinationFile))
                    {
                        File.Copy(f, destinationFile);

                        // 验证文件是否存在
                        if (File.Exists(destinationFile))
                        {
                            logger.Info("备份结果文件复制成功，源文件：{0}，目标文件：{1}", f, destinationFile);
                        }
                        else
                        {
                            logger.Warn("备份结果文件复制后未找到目标文件，源文件：{0}，目标文件：{1}", f, destinationFile);
                        }
                    }
                    else
                    {
                        logger.Warn("备份文件夹中已经存在{0}同名的文件", destinationFile);
                    }
                }
                else
                {
                    logger.Warn("备份文件不存在，源文件：{0}", f);
                }

                // 删除超过指定天数的备份文件夹
                int retentionDays = 30;
                // Pruning looks only inside today's dated folder, never in earlier day folders. A
                // file is removed when its last write time is older than now minus 30 days. For
                // example, at noon on day 40, a file last written before noon on day 10 is
                // deleted.
                foreach (var fileItem in Directory.GetFiles(bakBaseFolderPath))
                {
                    DateTime fileLastWriteTime = File.GetLastWriteTime(fileItem);
                    // The threshold is recomputed for each file, so it slides forward slightly
                    // during a long scan.
                    DateTime expireThreshold = DateTime.Now.AddDays(-retentionDays);
                    if (fileLastWriteTime < expireThreshold)
                    {
                        File.Delete(fileItem);
                        logger.Info(
                            $"删除过期备份文件，原因：文件最后写入时间 {fileLastWriteTime:yyyy-MM-dd HH:mm:ss} 早于保留阈值 {expireThreshold:yyyy-MM-dd HH:mm:ss}（保留{retentionDays}天），文件：{fileItem}");
                    }
                }

                foreach (string dirFolder in Directory.GetDirectories(bakBaseFolderPath))
                {
                    DateTime dirLastWriteTime = Directory.GetLastWriteTime(dirFolder);
                    DateTime expireThreshold = DateTime.Now.AddDays(-retentionDays);
                    if (dirLastWriteTime < expireThreshold)
                    {
                        // Directory.Delete without the recursive flag throws for a folder that
                        // still holds anything. That exception reaches the outer catch, which logs
                        // it and returns false even though the copy above already succeeded.
                        Directory.Delete(dirFolder);
                        logger.Info(
                            $"删除过期备份文件夹，原因：目录最后写入时间 {dirLastWriteTime:yyyy-MM-dd HH:mm:ss} 早于保留阈值 {expireThreshold:yyyy-MM-dd HH:mm:ss}（保留{retentionDays}天），目录：{dirFolder}");
                    }
                }

                // True means the backup steps ran without an exception. It is also returned when
                // the copy was skipped because a same-named file already existed or the source was
                // missing.
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "备份文件时发生错误");
                return false;
            }
        }

        /// <summary>
        /// 直接备份订单文件内容（不依赖回传文件是否存在）
        /// </summary>
        /// <param name="orderFileName">原始订单文件路径（用于生成备份文件名）</param>
        /// <param name="textContent">要保存的订单文本内容（将按SMARTQC格式按行切分）</param>
        /// <param name="qcSampleCode">质控样本号</param>
        public void BackupOrderFileContent(string orderFileName, string textContent, string qcSampleCode)
        {
            // Writes the given order text into the same dated folder layout that BakResult uses,
            // named as the original file name, an underscore, the given sample code and the
            // original extension. Unlike BakResult, there is no enable switch and no QC-sample or
            // automation check. An existing file of that name is replaced, because
            // File.WriteAllLines overwrites.
            try
            {
                // Null or empty text returns early with a warning. Text made only of whitespace is
                // still written.
                if (string.IsNullOrEmpty(textContent))
                {
                    logger.Warn("备份订单内容为空，跳过。源路径：{0}", orderFileName);
                    return;
                }

                // 构造备份路径：backup根目录 + yyyy-MM-dd
                var lines = textContent.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
                // The same setting and default folder name as BakResult, so both kinds of backup
                // share one tree.
                string bakFolderPath = Utils.GetConfig("bakResultPath", "QcResultFile");
                var dayStr = DateTime.Now.ToString("yyyy-MM-dd");
                var baseFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, bakFolderPath, dayStr);

                // 确保目录存在
                if (!Directory.Exists(baseFolder))
                {
                    Directory.CreateDirectory(baseFolder);
                }

                // 目标文件名：原名 + _样本号 + 后缀
                var originalFileName = Path.GetFileName(orderFileName);
                var nameWithoutExt = Path.GetFileNameWithoutExtension(originalFileName);
                var ext = Path.GetExtension(originalFileName);
                // A null qcSampleCode adds nothing after the underscore, giving the original name
                // plus an underscore and the extension.
                var newName = nameWithoutExt + "_" + qcSampleCode + ext;
                var destPath = Path.Combine(baseFolder, newName);
                File.WriteAllLines(destPath, lines);
                logger.Info("直接备份订单文件内容成功，源：{0}，目标：{1}", orderFileName, destPath);
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the caller carries on whether or not
                // the backup was written.
                logger.Error(ex, "直接备份订单文件内容失败，源：{0}", orderFileName);
            }
        }
        /// <summary>
        /// 删除过时的结果
        /// </summary>
        public void RemoveStaleResults()
        {
            // Starts a background loop that, once its run window opens, deletes backup files older
            // than a configured number of months across the whole backup tree, then removes
            // emptied dated folders. The three settings below are read once, before the loop
            // starts; later changes to them are not seen by this loop.
            logger.Info("清理过期备份文件线程启动");

            // A missing clearDataTime defaults to now, which puts the first cleanup at least
            // staleMonth months away. A staleMonth of 0, the default, turns cleanup off entirely.
            DateTime dtLastClearTime = Utils.GetConfig<DateTime>("clearDataTime", DateTime.Now);
            int staleMonth = Utils.GetConfig<int>("clearDbAndResultFileMonth", 0);
            // The raw setting is used here with no fallback folder name. If it is empty, the path
            // stays null and the loop below only sleeps. Otherwise the setting is appended
            // directly to the base directory.
            string resultBakPath = string.IsNullOrEmpty(Utils.GetConfig("bakResultPath"))
                ? null : AppDomain.CurrentDomain.BaseDirectory + Utils.GetConfig("bakResultPath");

            Task.Run(() =>
            {
                while (true)
                {
                    // Waits synchronously, holding a pool thread for ten seconds per check, so the
                    // conditions are tested about six times a minute.
                    Task.Delay(10000).Wait();
                    try
                    {
                        // All four conditions must hold: local hour 23 or later, a positive month
                        // count, the last clear more than staleMonth months in the past, and the
                        // folder existing. Example: with staleMonth 3 and the last clear three
                        // months and one day ago, a check at 23:05 runs and one at 22:59 waits.
                        if (!string.IsNullOrEmpty(resultBakPath))
                        {
                            // 23:00之后开始清理
                            if (DateTime.Now.Hour >= 23 &&
                                staleMonth > 0 &&
                                dtLastClearTime.AddMonths(staleMonth) < DateTime.Now &&
                                Directory.Exists(resultBakPath))
                            {
                                // 计算过期时间点（月数转换为绝对时间）
                                DateTime expireDate = DateTime.Now.AddMonths(-staleMonth);
                                // Expiry is measured back from the current moment, not from the
                                // last clear. With staleMonth 3, any file last written more than
                                // three calendar months before now is deleted.
                                logger.Info($"开始清理备份文件，过期时间点：{expireDate:yyyy-MM-dd HH:mm:ss}，保留月数：{staleMonth}");

                                int deletedFilesCount = 0;
                                int deletedFolderCount = 0;

                                // 1. 先删除主目录下的过期文件
                                string[] mainDirDates = Directory.GetDirectories(resultBakPath, "*", SearchOption.AllDirectories);
                                // The full recursive folder list is taken before anything is
                                // deleted. Files directly in the backup root are handled here,
                                // then each listed subfolder's own files, so every file in the
                                // tree is checked once.
                                foreach (string fileItem in Directory.GetFiles(resultBakPath))
                                {
                                    DateTime lastWriteTime = File.GetLastWriteTime(fileItem);
                                    if (lastWriteTime < expireDate)
                                    {
                                        File.Delete(fileItem);

                                        deletedFilesCount++;
                                        logger.Info($"成功删除备份结果文件：{fileItem}");
                                    }
                                }

                                // 2. 递归查找并删除所有子目录中的过期文件
                                foreach (string subDir in mainDirDates)
                                {
                                    // 先删除子目录中的过期文件
                                    foreach (string fileItem in Directory.GetFiles(subDir))
                                    {
                                        DateTime lastWriteTime = File.GetLastWriteTime(fileItem);
                                        // Each file is judged only by its own last write time; the
                                        // date in its folder name plays no part for files.
                                        if (lastWriteTime < expireDate)
                                        {
                                            File.Delete(fileItem);
                                            deletedFilesCount++;
                                            logger.Info($"成功删除备份结果文件：{fileItem}");
                                        }
                                    }

                                    // 3. 检查并删除空的过期日期文件夹
                                    if (Directory.GetFiles(subDir).Length == 0 &&
                                        Directory.GetDirectories(subDir).Length == 0)
                                    {
                                        // 判断文件夹名是否为过期日期格式（如2024-01-01）
                                        if (DateTime.TryParse(Path.GetFileName(subDir), out DateTime dirDate) &&
                                            dirDate < expireDate.Date)
                                        {
                                            // A folder is removed only when it has no files and no
                                            // subfolders left, and its own name parses, with the
                                            // current culture, as a date before the expiry day.
                                            // The yyyy-MM-dd day folders from BakResult fit this.
                                            // A folder still holding any subfolder survives this
                                            // pass.
                                            Directory.Delete(subDir);
                                            deletedFolderCount++;
                                            logger.Info($"成功删除空的过期日期文件夹：{subDir}");
                                        }
                                    }
                                }

                                // The counts cover this pass only. The clear time is then saved
                                // back through Utils.SetConfig.
                                logger.Info($"备份文件清理完成，共删除 {deletedFilesCount} 个文件，{deletedFolderCount} 个文件夹");
                                // 更新最后清理时间
                                Utils.SetConfig("clearDataTime", DateTime.Now.ToString());
                            } 
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any error in a pass is logged and the loop keeps going, so the next
                        // check runs ten seconds later.
                        logger.Error(ex, "删除备份文件失败");
                    }
                }
            });
        }

        /// <summary>
        /// Reads one file's record lines in order and dispatches on each line's first character.
        /// The sample code is taken once for the whole file, so every result record in it is
        /// credited to that one sample. Processing stops at the first line starting with L, the
        /// ASTM terminator, so any lines after it are ignored.
        /// </summary>
        public void AnylysisResult(string[] results)
        {
            string sampleCode = QcUtility.GetSampleCode(results);

            for (int i = 0; i < results.Length; i++)
            {
                string result = results[i];
                string[] temp = result.Split('|');
                // Lines without a pipe, including empty lines, are skipped before result[0] is
                // read. A line that reaches the switch therefore always has at least one
                // character.
                if (temp.Length > 1)
                {
                    char symbol = result[0];
                    switch (symbol)
                    {
                        // The H, I, J, K, M, N, O, P and Q record types are recognised but lead to
                        // no work. Only R, C and L have an effect, and any other first character
                        // falls through the switch unnoticed.
                        case 'H':
                            break;

                        case 'I':
                            break;

                        case 'J':
                            break;

                        case 'K':
                            break;

                        case 'M':
                            break;

                        case 'N':
                            break;

                        case 'O':
                            break;

                        case 'P':
                            break;

                        case 'Q':
                            break;

                        case 'R':
                            // Empty codes and non-QC samples are ignored. For QC samples, the
                            // trimmed automation type name chooses the parser and write path. An
                            // unknown name hits default and the record is dropped silently.
                            if (sampleCode != "" && QcUtility.IsQCSample(sampleCode))
                            {
                                switch ((AppData.Instance.AutomationType.automation_type_name).Trim())
                                {
                                    // This first case also runs the shared-tube handling after
                                    // writing the result. Because the write happens once per R
                                    // record, the shared-tube clean-up below also repeats for
                                    // every result record in the file.
                                    case "POWER EXPRESS":
                                        APIWriteResultToDataBeckman(temp, sampleCode);
                                        // 增加remisol项目
                                        try
                                        {
                                            // Off by default. The sample code is looked up among
                                            // QC samples on instruments of two model names, and
                                            // each non-empty group is cleared as a shared or a
                                            // single tube. Any exception, including the one
                                            // ProcessQcSamples rethrows, is caught below so the
                                            // next record still runs.
                                            if (Utils.GetConfig<bool>("ShareQcTube", false))
                                            {
                                                var auSamples = GetQcSamplesByInstrumentType(sampleCode, "AU5800");
                                                var diSamples = GetQcSamplesByInstrumentType(sampleCode, "DXI800");

                                                logger.Info($"103======质控样本查询完成，生化样本数量：{auSamples?.Count ?? 0}，免疫样本数量：{diSamples?.Count ?? 0}============");
                                                ProcessQcSamples(sampleCode, auSamples, "生化");
                                                ProcessQcSamples(sampleCode, diSamples, "免疫");

                                                // 虚拟管删除
                                                string AU_List_Code = Utils.GetConfig<string>("AU_List_Code", "");
                                                logger.Info("【ResultProcessor】AU_List_Code:" + AU_List_Code);
                                                // A null group is replaced by an empty list. For
                                                // each sample in the first model group that has
                                                // only_send_vir set and whose instrument code is in
                                                // the comma-separated AU_List_Code setting, one
                                                // named virtual test is deleted. With an empty
                                                // setting, Split yields a single empty string, which
                                                // only matches an empty instrument code.
                                                foreach (var item in auSamples ?? new List<QCSample>())
                                                {
                                                    if (item.only_send_vir && AU_List_Code.Split(',').Contains(item.instrument_code))
                                                    {
                                                        int deletedCount = new TestProgBll().DeleteVirTest(sampleCode, "CNM3000");
                                                        logger.Info($"【ResultProcessor】删除项目CNM3000,样本号{sampleCode} 仪器代码{item.instrument_code} 删除结果:{deletedCount}");
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            logger.Error(ex, "收到结果处理remisol数据时发生错误");
                                        }
                                        break;

                                    case "DAX":
                                        // This case writes through the same parser and evaluation
                                        // as the first case but does no shared-tube handling.
                                        APIWriteResultToDataBeckman(temp, sampleCode);
                                        break;

                                    case "Accelerator A3600":
                                        WriteResultToDataAbbott(temp, sampleCode);
                                        break;

                                    case "Simens":
                                        SimensAPIWriteResultToData(temp, sampleCode);
                                        break;

                                    case "DxA 5000":
                                        APIWriteResultToDataBeckman5000(temp, sampleCode);
                                        break;

                                    case "Abbott AlinIQ AMS":
                                        APIWriteResultToDataAbbottAlinIQAMS(temp, sampleCode);
                                        break;

                                    default:
                                        break;
                                }
                            }
                            break;

                        case 'C':
                            if (sampleCode != "" && QcUtility.IsQCSample(sampleCode))
                            {
                                // Unlike the R branch, this name is compared without Trim, so a
                                // stored name with surrounding spaces matches no case here.
                                switch (AppData.Instance.AutomationType.automation_type_name)
                                {
                                    case "POWER EXPRESS":
                                        break;
                                    case "Accelerator A3600":
                                        // Only one automation type acts on comment records; the
                                        // first case listed here deliberately matches and does
                                        // nothing.
                                        logger.Info("(文件形式)abbott进冰箱信息" + result);
                                        WriteCommentToDataAbbott(temp, sampleCode);
                                        break;
                                    default:
                                        break;
                                }
                            }
                            break;

                        case 'L':
                            // Returns from the whole method, not just the switch, which ends
                            // processing for the file.
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// Handles a comment record and acts only on comment code SS. It stores a track message,
        /// then checks the first QC sample with this number. If that sample has retrive_status set,
        /// it writes an order for the configured auto-retrieve test as an order file plus marker,
        /// resets run_count to 0 and retrive_status to false, and saves the sample, so a later SS
        /// comment does not send the order again.
        /// </summary>
        public void WriteCommentToDataAbbott(string[] temp, string samplecode)
        {
            try
            {
                AstmAbbott.AbbottAstmFileToModel af = new AstmAbbott.AbbottAstmFileToModel();
                AstmAbbott.AbbottCommentModel commentModel = af.CommentToModel(temp);
                // A parse result without comment text throws here. The outer catch logs that and
                // nothing else happens for the record.
                if (commentModel.CommentText.CommentCode == "SS")
                {
                    try
                    {
                        logger.Info("（文件形式）Abbott进冰箱信息" + temp.ToString());

                        LocationBll lb = new LocationBll();
                        // int.Parse throws when automation_code is not numeric. The inner catch
                        // then logs it and skips the retrieve order as well, because the order is
                        // only written after the track message is stored.
                        lb.APIInsertIntoAbbottTrackMessage(AppData.Instance.MQConn,
                            int.Parse(AppData.Instance.AutomationModel.automation_code), samplecode, commentModel);

                        // Matched by qc_sample_no alone, with no instrument or enable filter, and
                        // only the first match is used.
                        var currentQCModel = AppData.Instance.QcSamples.Where(x => x.qc_sample_no == samplecode).ToList();
                        if (currentQCModel != null && currentQCModel.Count > 0)
                        {
                            if (currentQCModel != null && currentQCModel[0].retrive_status == true)
                            {
                                List<RunTask> runTasks = new List<RunTask>();
                                RunTask runTask = new RunTask()
                                {
                                    Lis_Code = AppData.Instance.Configuration.Auto_Retrive_Code
                                };
                                runTasks.Add(runTask);
                                AstmAbbott.AbbottAstmModelToFile abbottAstmModelToFile = new AstmAbbott.AbbottAstmModelToFile();
                                string tempComment = abbottAstmModelToFile.APITestRequest(currentQCModel[0], runTasks, "C");
                                // The order file and marker names join the order folder path, the
                                // QC sample code and the retrieve code with no separator. For
                                // example, sample code 17 with retrieve code X gives 17X plus each
                                // extension, so the folder path must end with a separator.
                                string file =
                                    AppData.Instance.Configuration.Order_File_Path + currentQCModel[0].qc_sample_code +
                                    AppData.Instance.Configuration.Auto_Retrive_Code +
                                    AppData.Instance.Configuration.Order_File_ExtendName;
                                string okfile =
                                    AppData.Instance.Configuration.Order_File_Path + currentQCModel[0].qc_sample_code +
                                    AppData.Instance.Configuration.Auto_Retrive_Code +
                                    AppData.Instance.Configuration.Okfile_ExtendName;
                                FileHelper.WriteOrderFile(file, tempComment, okfile);

                                // The reset happens only after the file write returns. If writing
                                // throws, the sample keeps retrive_status true and the next SS
                                // comment tries again.
                                currentQCModel[0].run_count = 0;
                                currentQCModel[0].retrive_status = false;
                                new QcSampleBll().UpdateQCSampleRunCount(currentQCModel[0], AppData.Instance.DicGetHeaders);

                                logger.Info("[WriteCommentToDataAbbott]" + file + ":写文件成功！");
                            }
                            else
                            {
                                logger.Info("查找automation ID为" + AppData.Instance.AutomationModel.automation_no +
                                            "下面的样本：" + samplecode + "-->未找到，不发送取消命令,或者此样本没有发送过取出命令");
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, "WriteCommentToDataAbbott:", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "错误：" + ex.ToString());
            }
        }

        /// <summary>
        /// Evaluates one result record for the automation type that BakResult also requires. The
        /// steps run in a fixed order: parse the record, match the instrument, the enabled QC
        /// sample and the test program, compute the z-score and SI value, load the rule set and
        /// history, and evaluate. It then decides on a rerun, sets the test program status, stores
        /// the result locally and publishes it. Any missing match logs and returns early, and any
        /// exception is logged by the catch at the end.
        /// </summary>
        public void APIWriteResultToDataBeckman5000(string[] temp, string sampleno)
        {
            try
            {
                AstmBeckman5000.AstmFileToModel af = new AstmBeckman5000.AstmFileToModel();
                // The parser is given the Result_Complete_DateTime setting. A null model, meaning
                // nothing could be parsed, ends processing without a log entry.
                AstmBeckman5000.ResultModel rm5000 = af.ResultFileToModel(temp, AppData.Instance.Configuration.Result_Complete_DateTime);
                if (rm5000 == null)
                {
                    return;
                }
                string icode = rm5000.InstrumentIdentification;
                logger.Info("结果行数组为{result}", temp);
                // The instrument is found by comparing instrument_no with the instrument
                // identification from the record. If several instruments share that number, the
                // first wins.
                var instrumentList = AppData.Instance.Instruments.Where(x => x.instrument_no == icode).ToList();

                Instrument thisinstrument = instrumentList.Count > 0
                    ? AppData.Instance.Instruments.Where(x => x.instrument_no == icode).ToList()[0]
                    : null;
                if (thisinstrument == null)
                {
                    logger.Info("查找automation ID为" + AppData.Instance.AutomationModel.automation_code + "下面的仪器：" +
                                rm5000.InstrumentIdentification + "-->未找到");
                    return;
                }

                // The QC sample must be on that instrument, carry this sample number and be
                // enabled. When several match, only the first supplies the sample code below. The
                // temp[2] in the log throws for a two-field record, and the catch turns that into
                // a logged error.
                List<QCSample> qcsamples = AppData.Instance.QcSamples
                    .Where(x => x.instrument_code == thisinstrument.instrument_code.ToString() &&
                                x.qc_sample_no == sampleno && x.enable).ToList();
                if (qcsamples == null || qcsamples.Count == 0)
                {
                    logger.Info("查找instrument ID为" + thisinstrument.instrument_no + "下面的样本：" + sampleno + "-->未找到," +
                                temp[2]);
                    return;
                }



                List<TestProgram> lstTestPrograms = new List<TestProgram>();
                TestProgram thistestprogram = null;
                // The test program is matched on three values: the record's local test code as
                // Lis_Code, the QC sample code, and the instrument code, with the IDs compared as
                // strings. The first match is used.
                lstTestPrograms = AppData.Instance.ListTestProgram.Where(x =>
                    x.Lis_Code == rm5000.LocalCode && x.Sample_ID.ToString() == qcsamples[0].qc_sample_code &&
                    x.Instrument_ID.ToString() == thisinstrument.instrument_code).ToList();

                if (lstTestPrograms != null && lstTestPrograms.Count > 0)
                {
                    thistestprogram = lstTestPrograms[0];
                }

                if (thistestprogram == null)
                {
                    logger.Info("查找sample为" + sampleno + "测试：" + rm5000.TestName + "-->未找到");
                    return;
                }

                // The level test item is fetched through the API with the shared request headers.
                // A null reply stops processing, because its test_name_id is needed for the
                // history query below.
                QCLevelTestItem currentqcleveltestitem =
                    new QcLevelTestItemBll().APIGetQCLevelTestItem(thistestprogram.QC_Level_Test_Item_ID,
                        AppData.Instance.DicGetHeaders);
                if (currentqcleveltestitem == null)
                {
                    logger.Info("查找sample为" + sampleno + "编程项目测试：" + rm5000.LocalCode + "-->未找到");
                    return;
                }

                //开始计算z分数


                //z_sd的结果计算
                if (thistestprogram.Range_ID > 0 && double.TryParse(rm5000.ResultValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double resultdata))
                {
                    // The z-score is (result − Target) / SD, rounded to two places by formatting.
                    // For example, result 5.3, Target 5.0 and SD 0.2 give 1.5. It is computed only
                    // when the program has a range (Range_ID > 0) and the value parses with
                    // invariant culture, under which "5,3" reads as 53 because the comma counts as
                    // a thousands separator.
                    double resulttemp = (resultdata - thistestprogram.Target) / thistestprogram.SD;
                    // Formatting and parsing back both use the current culture, so the two-place
                    // rounding survives in any culture.
                    double.TryParse(resulttemp.ToString("0.00"), out double resultsd);
                    rm5000.Result_SD = resultsd;


                    // SI value = (result × SI_Ratio − Offset) / Slope. For example, 5.3 × 10 − 1 =
                    // 52, and with Slope 2 that gives 26.
                    rm5000.SI_Result = (resultdata * thistestprogram.SI_Ratio - thistestprogram.Offset) /
                                       thistestprogram.Slope;
                }
                else
                {
                    // A non-numeric result or a program without a range clears Result_SD and
                    // leaves SI_Result as the parser set it.
                    rm5000.Result_SD = null;
                }

                Westgard currentwestgard =
                    new WestgardBll().APIGetWestgard(thistestprogram.test_program_code.ToString(),
                        AppData.Instance.DicGetHeaders);
                // History for this level is fetched first, then history for every other QC sample
                // on the same instrument, whatever its enable flag, is appended. The evaluation
                // therefore sees results from all levels. Each query gets the record's completion
                // time as a string.
                List<QcResult> qcresult = new QcResultBll().APIGetResultList(thisinstrument.instrument_code,
                    qcsamples[0].qc_sample_code.ToString(), currentqcleveltestitem.test_name_id.ToString(),
                    rm5000.DateTimeTestCompleted.ToString(), AppData.Instance.DicGetHeaders);
                foreach (var other in AppData.Instance.QcSamples.Where(x => x.instrument_code == thisinstrument.instrument_code && x.qc_sample_code != qcsamples[0].qc_sample_code))//不同水平的质控结果
                    qcresult.AddRange(new QcResultBll().APIGetResultList(thisinstrument.instrument_code, other.qc_sample_code, currentqcleveltestitem.test_name_id.ToString(), rm5000.DateTimeTestCompleted.ToString(), AppData.Instance.DicGetHeaders));
                // The evaluation returns the record that is stored and published. Its is_reject
                // and result_sd drive the status updates below.
                APIResult apiResult = new WestgardBll().APIAddResultDXA5000(rm5000, thisinstrument, AppData.Instance.QcSamples,
                    sampleno, thistestprogram, currentqcleveltestitem, currentwestgard, qcresult);
                bool isRerun = false;
                // A rerun is posted only when all four conditions hold: the evaluation rejects,
                // the sample is not flagged only_send_vir, the program's own Auto_Rerun is false,
                // and the rule set's Auto_Rerun is true. When the first three hold but the rule
                // set flag is false, nothing is posted and nothing is logged here.
                if (apiResult.is_reject && qcsamples[0].only_send_vir == false && thistestprogram.Auto_Rerun == false)
                {
                    if (currentwestgard.Auto_Rerun)
                    {

                        if (thistestprogram == null)
                        {
                            logger.Info("失控重做时，没有找到虚拟项目，所以不发虚项目");
                        }
                        else
                        {
                            // The run task carries the program's First_Run_Time. Only the message
                            // from the reply is logged, and the status below is set to R whatever
                            // the reply says.
                            ReturnJson rj = new RunTaskBll().APIPostRunTask(thisinstrument.instrument_code,
                                qcsamples[0].qc_sample_code.ToString(),
                                thistestprogram.test_program_code.ToString(), thistestprogram.Lis_Code,
                                thistestprogram.First_Run_Time.ToString(), AppData.Instance.DicGetHeaders);
                            logger.Info(rj.msg);

                        }
                        //更改这个testprogram的状态为重做
                        new TestProgramBll().UpdateTestProgramStatus("R", true,
                            thistestprogram.test_program_code.ToString(),
                            thistestprogram.Sample_ID.ToString(), AppData.Instance.DicGetHeaders);
                        // Setting isRerun keeps the reject branch below from replacing status R
                        // with O.
                        isRerun = true;
                    }
                }
                else
                {
                    logger.Info("质控不会重做，因为" + apiResult.is_reject + "," + qcsamples[0].only_send_vir + "," +
                                thistestprogram.Auto_Rerun);
                }

                if (apiResult.is_reject && !isRerun)//已发重做任务时保留重做状态
                {
                    new TestProgramBll().UpdateTestProgramStatus("O", thistestprogram.Auto_Rerun,
                        thistestprogram.test_program_code.ToString(),
                        thistestprogram.Sample_ID.ToString(), AppData.Instance.DicGetHeaders);
                    logger.Info("更新TestProgram中" + thistestprogram.test_program_code.ToString() + "," +
                                thistestprogram.Sample_ID.ToString() + "的result_status结果状态为\"O\"");
                }
                else if (!apiResult.is_reject)
                {
                    if (apiResult.result_sd > 2)
                    {
                        new TestProgramBll().UpdateTestProgramStatus("W", thistestprogram.Auto_Rerun,
                            thistestprogram.test_program_code.ToString(),
                            thistestprogram.Sample_ID.ToString(), AppData.Instance.DicGetHeaders);
                        logger.Info("更新TestProgram中" + thistestprogram.test_program_code.ToString() + "," +
                                    thistestprogram.Sample_ID.ToString() + "的result_status结果状态为\"W\"");
                    }
                    else
                    {
                        new TestProgramBll().UpdateTestProgramStatus("I", thistestprogram.Auto_Rerun,
                            thistestprogram.test_program_code.ToString(),
                            thistestprogram.Sample_ID.ToString(), AppData.Instance.DicGetHeaders);
                        logger.Info("更新TestProgram中" + thistestprogram.test_program_code.ToString() + "," +
                                    thistestprogram.Sample_ID.ToString() + "的result_status结果状态为\"I\"");
                    }
                }

                // Publishing happens only when the local SQLite insert reports a positive count,
                // so a zero-row insert also skips the queue. The JSON is written to the debug log
                // before sending.
                if (new Bll.LocalSQLite.LocalResult().Add(apiResult) > 0)
                {
                    logger.Info("仪器: " + thisinstrument.instrument_name + "对应质控品ID: " + sampleno + "项目名称：" +
                                rm5000.TestName + "质控数据，写入数据，结果是：" + rm5000.ResultValue);
                    var sendJson = new ModelToJson<APIResult>().ModelDataToJson(apiResult);
                    logger.Debug(sendJson);
                    new MyRabbitMQ().SendJson(AppData.Instance.MQConn, "lorvivo.smartqc.receive.insert.result.queue",
                        sendJson);
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex, "WriteResultToDataBeckman5000:");
            }
        }

        /// <summary>
        /// Follows the same pipeline and status rules as the writer above, using the other parser
        /// and the plain evaluation call. The parsed model is not checked for null, so a record
        /// that fails to parse ends up as a logged error in the catch.
        /// </summary>
        public void APIWriteResultToDataBeckman(string[] temp, string sampleno)
        {
            try
            {
                AstmBeckmanPE.AstmFileToModel af = new AstmBeckmanPE.AstmFileToModel();
                AstmBeckmanPE.ResultModel rm = af.ResultFileToModel(temp, AppData.Instance.Configuration.Result_Complete_DateTime);

                string instrument_no = rm.InstrumentIdentification;
                logger.Info("结果行数组为{result}", temp);
                // The instrument filter runs twice, once to count and once to take the first
                // match. The result is the same as a single first-or-null lookup.
                Instrument currentInstrument =
                    AppData.Instance.Instruments.Where(x => x.instrument_no == instrument_no).ToList().Count > 0
                        ? AppData.Instance.Instruments.Where(x => x.instrument_no == instrument_no).ToList()[0]
                        : null;
                if (currentInstrument == null)
                {
                    logger.Info("查找automation ID为" + AppData.Instance.AutomationModel.automation_code + "下面的仪器：" +
                                rm.InstrumentIdentification + "-->未找到");
                    return;
                }

                // The same three conditions as above: on this instrument, with this sample number,
                // and enabled. Only the first match is used afterwards.
                List<QCSample> qcsamples = AppData.Instance.QcSamples.Where(x =>
                    x.instrument_code == currentInstrument.instrument_code.ToString() && x.qc_sample_no == sampleno &&
                    x.enable).ToList();
                if (qcsamples == null || qcsamples.Count == 0)
                {
                    logger.Info("查找instrument ID为" + currentInstrument.instrument_no + "下面的样本：" + sampleno + "-->未找到," +
                                temp[2]);
                    return;
                }

                List<TestProgram> lstTestPrograms = new List<TestProgram>();
                TestProgram currenttestprogram = null;
                lstTestPrograms = AppData.Instance.ListTestProgram.Where(x =>
                    x.Lis_Code == rm.LocalCode && x.Sample_ID.ToString() == qcsamples[0].qc_sample_code &&
                    x.Instrument_ID.ToString() == currentInstrument.instrument_code).ToList();

                if (lstTestPrograms != null && lstTestPrograms.Count > 0)
                {
                    currenttestprogram = lstTestPrograms[0];
                }

                if (currenttestprogram == null)
                {
                    logger.Info("查找sample为" + sampleno + "测试：" + rm.TestName + "-->未找到");
                    return;
                }

                QCLevelTestItem currentqcleveltestitem =
                    new QcLevelTestItemBll().APIGetQCLevelTestItem(currenttestprogram.QC_Level_Test_Item_ID,
                        AppData.Instance.DicGetHeaders);
                if (currentqcleveltestitem == null)
                {
                    logger.Info("查找sample为" + sampleno + "编程项目测试：" + rm.LocalCode + "-->未找到");
                    return;
                }
                //开始计算z分数


                //z_sd的结果计算
                if (currenttestprogram.Range_ID > 0 && double.TryParse(rm.ResultValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double resultdata))
                {
                    // The same z-score and SI arithmetic as above, for example (5.3 − 5.0) / 0.2 =
                    // 1.5. It needs Range_ID > 0 and a value that parses with invariant culture.
                    double resulttemp = (resultdata - currenttestprogram.Target) / currenttestprogram.SD;
                    double.TryParse(resulttemp.ToString("0.00"), out double resultsd);
                    rm.Result_SD = resultsd;


                    rm.SI_Result = (resultdata * currenttestprogram.SI_Ratio - currenttestprogram.Offset) /
                                   currenttestprogram.Slope;
                }
                else
                {
                    rm.Result_SD = null;
                }

                Westgard currentwestgard =
                    new WestgardBll().APIGetWestgard(currenttestprogram.test_program_code.ToString(),
                        AppData.Instance.DicGetHeaders);
                List<QcResult> qcresult = new QcResultBll().APIGetResultList(currentInstrument.instrument_code,
                    qcsamples[0].qc_sample_code.ToString(), currentqcleveltestitem.test_name_id.ToString(),
                    rm.DateTimeTestCompleted.ToString(), AppData.Instance.DicGetHeaders);
                // History for the other levels is appended as above, so multi-level rules see
                // every QC sample on this instrument.
                foreach (var other in AppData.Instance.QcSamples.Where(x => x.instrument_code == currentInstrument.instrument_code && x.qc_sample_code != qcsamples[0].qc_sample_code))//不同水平的质控结果
                    qcresult.AddRange(new QcResultBll().APIGetResultList(currentInstrument.instrument_code, other.qc_sample_code, currentqcleveltestitem.test_name_id.ToString(), rm.DateTimeTestCompleted.ToString(), AppData.Instance.DicGetHeaders));
                APIResult apiResult = new WestgardBll().APIAddResult(rm, currentInstrument, AppData.Instance.QcSamples,
                    sampleno, currenttestprogram, currentqcleveltestitem, currentwestgard, qcresult);
                bool isRerun = false;
                // Same four-way rerun condition as above: reject, not only_send_vir, program
                // Auto_Rerun false, rule set Auto_Rerun true.
                if (apiResult.is_reject && qcsamples[0].only_send_vir == false && currenttestprogram.Auto_Rerun == false)
                {
                    if (currentwestgard.Auto_Rerun)
                    {

                        if (currenttestprogram == null)
                        {
                            logger.Info("失控重做时，没有找到虚拟项目，所以不发虚项目");
                        }
                        else
                        {
                            ReturnJson rj = new RunTaskBll().APIPostRunTask(currentInstrument.instrument_code,
                                qcsamples[0].qc_sample_code.ToString(),
                                currenttestprogram.test_program_code.ToString(), currenttestprogram.Lis_Code,
                                currenttestprogram.First_Run_Time.ToString(), AppData.Instance.DicGetHeaders);
                            logger.Info(rj.msg);

                        }
                        //更改这个testprogram的状态为重做
                        new TestProgramBll().UpdateTestProgramStatus("R", true,
                            currenttestprogram.test_program_code.ToString(),
                            currenttestprogram.Sample_ID.ToString(), AppData.Instance.DicGetHeaders);
                        isRerun = true;
                    }
                }
                else
                {
                    logger.Info("质控不会重做，因为" + apiResult.is_reject + "," + qcsamples[0].only_send_vir + "," +
                                currenttestprogram.Auto_Rerun);
                }

                if (apiResult.is_reject && !isRerun)//已发重做任务时保留重做状态
                {
                    new TestProgramBll().UpdateTestProgramStatus("O", currenttestprogram.Auto_Rerun,
                        currenttestprogram.test_program_code.ToString(),
                        currenttestprogram.Sample_ID.ToString(), AppData.Instance.DicGetHeaders);
                    logger.Info("更新TestProgram中" + currenttestprogram.test_program_code.ToString() + "," +
                                currenttestprogram.Sample_ID.ToString() + "的result_status结果状态为\"O\"");
                }
                else if (!apiResult.is_reject)
                {
                    if (apiResult.result_sd > 2)
                    {
                        new TestProgramBll().UpdateTestProgramStatus("W", currenttestprogram.Auto_Rerun,
                            currenttestprogram.test_program_code.ToString(),
                            currenttestprogram.Sample_ID.ToString(), AppData.Instance.DicGetHeaders);
                        logger.Info("更新TestProgram中" + currenttestprogram.test_program_code.ToString() + "," +
                                    currenttestprogram.Sample_ID.ToString() + "的result_status结果状态为\"W\"");
                    }
                    else
                    {
                        new TestProgramBll().UpdateTestProgramStatus("I", currenttestprogram.Auto_Rerun,
                            currenttestprogram.test_program_code.ToString(),
                            currenttestprogram.Sample_ID.ToString(), AppData.Instance.DicGetHeaders);
                        logger.Info("更新TestProgram中" + currenttestprogram.test_program_code.ToString() + "," +
                                    currenttestprogram.Sample_ID.ToString() + "的result_status结果状态为\"I\"");
                    }
                }


                // The publish is again gated on a positive insert count, but here no debug copy of
                // the JSON is logged.
                if (new Bll.LocalSQLite.LocalResult().Add(apiResult) > 0)
                {
                    logger.Info("仪器: " + currentInstrument.instrument_name + "对应质控品ID: " + sampleno + "项目名称：" +
                                rm.TestName + "质控数据，写入数据，结果是：" + rm.ResultValue);
                    var sendJson = new ModelToJson<APIResult>().ModelDataToJson(apiResult);
                    new MyRabbitMQ().SendJson(AppData.Instance.MQConn, "lorvivo.smartqc.receive.insert.result.queue",
                        sendJson);
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex, "WriteResultToDataBeckman:");
            }


        }
        /// <summary>
        /// Follows the same pipeline for a third automation type with its own parsed model. The
        /// instrument is matched on SystemSerialNumber, the test program on ManufacturersCode, the
        /// value comes from DataValue, history is keyed by DateTest, and evaluation uses its own
        /// call. Status rules, the local store and the publish are the same as in the writers
        /// above.
        /// </summary>
        public void SimensAPIWriteResultToData(string[] temp, string sampleno)
        {
            try
            {

                AstmBeckmanPE.AstmFileToModel af = new AstmBeckmanPE.AstmFileToModel();
                // This parser is reached through the same parser class as the first case, but
                // through its separate method for this record layout.
                var rm = af.ResultFileToModelSimens(temp, AppData.Instance.Configuration.Result_Complete_DateTime);
                string icode = rm.SystemSerialNumber;
                logger.Info("结果行数组为{result}", temp);

                var instrumentList = AppData.Instance.Instruments.Where(x => x.instrument_no == icode).ToList();

                Instrument thisinstrument = instrumentList.Count > 0
                    ? AppData.Instance.Instruments.Where(x => x.instrument_no == icode).ToList()[0]
                    : null;
                if (thisinstrument == null)
                {
                    logger.Info("查找automation ID为" + AppData.Instance.AutomationModel.automation_code + "下面的仪器：" +
                                rm.SystemSerialNumber + "-->未找到");
                    return;
                }

                List<QCSample> qcsamples = AppData.Instance.QcSamples
                    .Where(x => x.instrument_code == thisinstrument.instrument_code.ToString() &&
                                x.qc_sample_no == sampleno && x.enable).ToList();

                if (qcsamples == null || qcsamples.Count == 0)
                {
                    // As above, temp[2] throws for a two-field record and the catch logs it.
                    logger.Info("查找instrument ID为" + thisinstrument.instrument_no + "下面的样本：" + sampleno + "-->未找到," +
                                temp[2]);
                    return;
                }



                List<TestProgram> lstTestPrograms = new List<TestProgram>();
                TestProgram thistestprogram = null;
                lstTestPrograms = AppData.Instance.ListTestProgram.Where(x =>
                    x.Lis_Code == rm.ManufacturersCode && x.Sample_ID.ToString() == qcsamples[0].qc_sample_code &&
                    x.Instrument_ID.ToString() == thisinstrument.instrument_code).ToList();

                if (lstTestPrograms != null && lstTestPrograms.Count > 0)
                {
                    thistestprogram = lstTestPrograms[0];
                }

                if (thistestprogram == null)
                {
                    logger.Info("查找sample为" + sampleno + "测试：" + rm.ManufacturersCode + "-->未找到");
                    return;
                }

                QCLevelTestItem currentqcleveltestitem =
                    new QcLevelTestItemBll().APIGetQCLevelTestItem(thistestprogram.QC_Level_Test_Item_ID,
                        AppData.Instance.DicGetHeaders);
                if (currentqcleveltestitem == null)
                {
                    logger.Info("查找sample为" + sampleno + "编程项目测试：" + rm.ManufacturersCode + "-->未找到");
                    return;
                }

                //开始计算z分数


                //z_sd的结果计算
                if (thistestprogram.Range_ID > 0 && double.TryParse(rm.DataValue.ToString(), out double resultdata))
                {
                    // The value comes from DataValue.ToString() and is parsed with the current
                    // culture and default styles, while the other paths parse with invariant
                    // culture. The arithmetic is the same, for example (5.3 − 5.0) / 0.2 = 1.5.
                    double resulttemp = (resultdata - thistestprogram.Target) / thistestprogram.SD;
                    double.TryParse(resulttemp.ToString("0.00"), out double resultsd);
                    rm.Result_SD = resultsd;


                    rm.SI_Result = (resultdata * thistestprogram.SI_Ratio - thistestprogram.Offset) /
                                   thistestprogram.Slope;
                }
                else
                {
                    rm.Result_SD = null;
                }

                Westgard currentwestgard =
                    new WestgardBll().APIGetWestgard(thistestprogram.test_program_code.ToString(),
                        AppData.Instance.DicGetHeaders);
                // The QC sample code is passed as it is here, with no ToString, and history is
                // keyed by the record's test date rather than a completion time.
                List<QcResult> qcresult = new QcResultBll().APIGetResultList(thisinstrument.instrument_code,
                    qcsamples[0].qc_sample_code, currentqcleveltestitem.test_name_id.ToString(),
                    rm.DateTest.ToString(), AppData.Instance.DicGetHeaders);
                foreach (var other in AppData.Instance.QcSamples.Where(x => x.instrument_code == thisinstrument.instrument_code && x.qc_sample_code != qcsamples[0].qc_sample_code))//不同水平的质控结果
                    qcresult.AddRange(new QcResultBll().APIGetResultList(thisinstrument.instrument_code, other.qc_sample_code, currentqcleveltestitem.test_name_id.ToString(), rm.DateTest.ToString(), AppData.Instance.DicGetHeaders));
                APIResult apiResult = new WestgardBll().APIAddResultSimens(rm, thisinstrument,
                    AppData.Instance.QcSamples,
                    sampleno, thistestprogram, currentqcleveltestitem, currentwestgard, qcresult);
                bool isRerun = false;
                // Same four-way rerun condition as above. The program code is passed to the run
                // task and the status update without conversion.
                if (apiResult.is_reject && qcsamples[0].only_send_vir == false && thistestprogram.Auto_Rerun == false)
                {
                    if (currentwestgard.Auto_Rerun)
                    {

                        if (thistestprogram == null)
                        {
                            logger.Info("失控重做时，没有找到虚拟项目，所以不发虚项目");
                        }
                        else
                        {
                            ReturnJson rj = new RunTaskBll().APIPostRunTask(thisinstrument.instrument_code,
                                qcsamples[0].qc_sample_code,
                                thistestprogram.test_program_code, thistestprogram.Lis_Code,
                                thistestprogram.First_Run_Time.ToString(), AppData.Instance.DicGetHeaders);
                            logger.Info(rj.msg);

                        }
                        //更改这个testprogram的状态为重做
                        new TestProgramBll().UpdateTestProgramStatus("R", true, thistestprogram.test_program_code,
                            thistestprogram.Sample_ID.ToString(), AppData.Instance.DicGetHeaders);
                        isRerun = true;
                    }
                }
                else
                {
                    logger.Info("质控不会重做，因为" + apiResult.is_reject + "," + qcsamples[0].only_send_vir + "," +
                                thistestprogram.Auto_Rerun);
                }

                if (apiResult.is_reject && !isRerun)//已发重做任务时保留重做状态
                {
                    new TestProgramBll().UpdateTestProgramStatus("O", thistestprogram.Auto_Rerun,
                        thistestprogram.test_program_code,
                        thistestprogram.Sample_ID.ToString(), AppData.Instance.DicGetHeaders);
                    // The log lines on this path print the program's ID, while the status update
                    // uses test_program_code.
                    logger.Info("更新TestProgram中" + thistestprogram.ID.ToString() + "," +
                                thistestprogram.Sample_ID.ToString() + "的result_status结果状态为\"O\"");
                }
                else if (!apiResult.is_reject)
                {
                    if (apiResult.result_sd > 2)
                    {
                        new TestProgramBll().UpdateTestProgramStatus("W", thistestprogram.Auto_Rerun,
                            thistestprogram.test_program_code,
                            thistestprogram.Sample_ID.ToString(), AppData.Instance.DicGetHeaders);
                        logger.Info("更新TestProgram中" + thistestprogram.ID.ToString() + "," +
                                    thistestprogram.Sample_ID.ToString() + "的result_status结果状态为\"W\"");
                    }
                    else
                    {
                        new TestProgramBll().UpdateTestProgramStatus("I", thistestprogram.Auto_Rerun,
                            thistestprogram.test_program_code,
                            thistestprogram.Sample_ID.ToString(), AppData.Instance.DicGetHeaders);
                        logger.Info("更新TestProgram中" + thistestprogram.ID.ToString() + "," +
                                    thistestprogram.Sample_ID.ToString() + "的result_status结果状态为\"I\"");
                    }
                }


                // Stored locally first, then published only on a positive insert count. The log
                // reports the sample code rather than the sample number.
                if (new Bll.LocalSQLite.LocalResult().Add(apiResult) > 0)
                {
                    logger.Info("仪器: " + thisinstrument.instrument_name + "对应质控品ID: " + qcsamples[0].qc_sample_code +
                                "项目名称：" + rm.ManufacturersCode + "质控数据，写入数据，结果是：" + rm.DataValue);
                    var sendJson = new ModelToJson<APIResult>().ModelDataToJson(apiResult);
                    new MyRabbitMQ().SendJson(AppData.Instance.MQConn, "lorvivo.smartqc.receive.insert.result.queue",
                        sendJson);
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex, "WriteResultToDataBeckman:");
            }


        }

        /// <summary>
        /// Follows the same pipeline for the parser from the SolraVel namespace, with three
        /// differences. The instrument is matched by instrument_name instead of instrument_no, and
        /// the test program by UniversalTestID. The result is only stored in local SQLite and never
        /// published to the queue.
        /// </summary>
        public void APIWriteResultToSolraVel(string[] temp, string sampleno)
        {
            try
            {

                var af = new AstmStrToModel();
                var rm = af.ResultFileToModel(temp, AppData.Instance.Configuration.Result_Complete_DateTime);
                string icode = rm.InstrumentIdentification;
                logger.Info("结果行数组为{result}", temp);
                // The match is on the instrument name. An empty list logs and returns at once, so
                // the null check below never sees a missing instrument.
                var instrumentList = AppData.Instance.Instruments.Where(x => x.instrument_name == icode).ToList();
                var thisinstrument = new Instrument();
                if (instrumentList.Count > 0)
                {
                    thisinstrument = instrumentList[0];
                }
                else
                {
                    logger.Info("流水线下没有对应的仪器");
                    return;
                }

                if (thisinstrument == null)
                {
                    logger.Info("查找automation ID为" + AppData.Instance.AutomationModel.automation_code + "下面的仪器：" +
                                rm.InstrumentIdentification + "-->未找到");
                    return;
                }

                List<QCSample> qcsamples = AppData.Instance.QcSamples
                    .Where(x => x.instrument_code == thisinstrument.instrument_code.ToString() &&
                                x.qc_sample_no == sampleno && x.enable).ToList();

                // As in the other writers, only enabled QC samples with this number on this
                // instrument count. temp[2] in the log needs at least three fields.
                if (qcsamples == null || qcsamples.Count == 0)
                {
                    logger.Info("查找instrument ID为" + thisinstrument.instrument_no + "下面的样本：" + sampleno + "-->未找到," +
                                temp[2]);
                    return;
                }

                List<TestProgram> lstTestPrograms = new List<TestProgram>();
                TestProgram thistestprogram = null;
                lstTestPrograms = AppData.Instance.ListTestProgram.Where(x =>
                    x.Lis_Code == rm.UniversalTestID && x.Sample_ID.ToString() == qcsamples[0].qc_sample_code &&
                    x.Instrument_ID.ToString() == thisinstrument.instrument_code).ToList();

                if (lstTestPrograms != null && lstTestPrograms.Count > 0)
                {
                    thistestprogram = lstTestPrograms[0];
                }

                if (thistestprogram == null)
                {
                    logger.Info("查找sample为" + sampleno + "测试：" + rm.UniversalTestID + "-->未找到");
                    return;
                }

                QCLevelTestItem currentqcleveltestitem =
                    new QcLevelTestItemBll().APIGetQCLevelTestItem(thistestprogram.QC_Level_Test_Item_ID,
                        AppData.Instance.DicGetHeaders);
                if (currentqcleveltestitem == null)
                {
                    logger.Info("查找sample为" + sampleno + "编程项目测试：" + rm.UniversalTestID + "-->未找到");
                    return;
                };

                //开始计算z分数

                //z_sd的结果计算
                if (thistestprogram.Range_ID > 0 && double.TryParse(rm.DataorMeasurementValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double resultdata))
                {
                    // The same z-score and SI arithmetic as in the other writers, with
                    // invariant-culture parsing of the measurement value.
                    double resulttemp = (resultdata - thistestprogram.Target) / thistestprogram.SD;
                    double.TryParse(resulttemp.ToString("0.00"), out double resultsd);
                    rm.Result_SD = resultsd;


                    rm.SI_Result = (resultdata * thistestprogram.SI_Ratio - thistestprogram.Offset) / thistestprogram.Slope;
                }
                else
                {
                    rm.Result_SD = null;
                }

                Westgard currentwestgard = new WestgardBll().APIGetWestgard(thistestprogram.test_program_code.ToString(), AppData.Instance.DicGetHeaders);
                List<QcResult> qcresult = new QcResultBll().APIGetResultList(thisinstrument.instrument_code, qcsamples[0].qc_sample_code.ToString(), currentqcleveltestitem.test_name_id.ToString(), rm.DateTimeTestCompleted.ToString(), AppData.Instance.DicGetHeaders);
                foreach (var other in AppData.Instance.QcSamples.Where(x => x.instrument_code == thisinstrument.instrument_code && x.qc_sample_code != qcsamples[0].qc_sample_code))//不同水平的质控结果
                    qcresult.AddRange(new QcResultBll().APIGetResultList(thisinstrument.instrument_code, other.qc_sample_code, currentqcleveltestitem.test_name_id.ToString(), rm.DateTimeTestCompleted.ToString(), AppData.Instance.DicGetHeaders));
                APIResult apiResult = new WestgardBll().APIAddResultSolraVel(rm, thisinstrument, AppData.Instance.QcSamples,
                    sampleno, thistestprogram, currentqcleveltestitem, currentwestgard, qcresult);
                bool isRerun = false;
                // Same four-way rerun condition as the other writers. Only the rule set flag
                // decides between posting and doing nothing once the first three hold.
                if (apiResult.is_reject && qcsamples[0].only_send_vir == false && thistestprogram.Auto_Rerun == false)
                {
                    if (currentwestgard.Auto_Rerun)
                    {

                        if (thistestprogram == null)
                        {
                            logger.Info("失控重做时，没有找到虚拟项目，所以不发虚项目");
                        }
                        else
                        {

                            ReturnJson rj = new RunTaskBll().APIPostRunTask(thisinstrument.instrument_code, qcsamples[0].qc_sample_code.ToString(),
                                thistestprogram.test_program_code.ToString(), thistestprogram.Lis_Code, thistestprogram.First_Run_Time.ToString(), AppData.Instance.DicGetHeaders);
                            logger.Info(rj.msg);

                        }
                        //更改这个testprogram的状态为重做
                        new TestProgramBll().UpdateTestProgramStatus("R", true, thistestprogram.test_program_code.ToString(), thistestprogram.Sample_ID.ToString(), AppData.Instance.DicGetHeaders);
                        isRerun = true;
                    }
                }
                else
                {
                    logger.Info("质控不会重做，因为" + apiResult.is_reject + "," + qcsamples[0].only_send_vir + "," + thistestprogram.Auto_Rerun);
                }
                if (apiResult.is_reject && !isRerun)//已发重做任务时保留重做状态
                {
                    new TestProgramBll().UpdateTestProgramStatus("O", thistestprogram.Auto_Rerun, thistestprogram.test_program_code.ToString(), thistestprogram.Sample_ID.ToString(), AppData.Instance.DicGetHeaders);
                    logger.Info("更新TestProgram中" + thistestprogram.test_program_code.ToString() + "," + thistestprogram.Sample_ID.ToString() + "的result_status结果状态为\"O\"");
                }
                else if (!apiResult.is_reject)
                {
                    if (apiResult.result_sd > 2)
                    {
                        new TestProgramBll().UpdateTestProgramStatus("W", thistestprogram.Auto_Rerun, thistestprogram.test_program_code.ToString(), thistestprogram.Sample_ID.ToString(), AppData.Instance.DicGetHeaders);
                        logger.Info("更新TestProgram中" + thistestprogram.test_program_code.ToString() + "," + thistestprogram.Sample_ID.ToString() + "的result_status结果状态为\"W\"");
                    }
                    else
                    {
                        new TestProgramBll().UpdateTestProgramStatus("I", thistestprogram.Auto_Rerun, thistestprogram.test_program_code.ToString(), thistestprogram.Sample_ID.ToString(), AppData.Instance.DicGetHeaders);
                        logger.Info("更新TestProgram中" + thistestprogram.test_program_code.ToString() + "," + thistestprogram.Sample_ID.ToString() + "的result_status结果状态为\"I\"");
                    }
                }

                // Only the local store is written on this path. A positive count adds a log line
                // and nothing else.
                if (new Bll.LocalSQLite.LocalResult().Add(apiResult) > 0)
                {
                    logger.Info("仪器: " + thisinstrument.instrument_name + "对应质控品ID: " + qcsamples[0].qc_sample_code + "项目名称：" + rm.UniversalTestID + "质控数据，写入数据，结果是：" + rm.DataorMeasurementValue);
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex, "WriteResultToDataBeckman:");
            }


        }

        /// <summary>
        /// 根据质控样本编号和仪器型号获取质控样本
        /// </summary>
        /// <param name="sampleCode">样本编号</param>
        /// <param name="instrumentModelName">仪器型号名称</param>
        /// <returns>符合条件的质控样本列表</returns>
        private List<QCSample> GetQcSamplesByInstrumentType(string sampleCode, string instrumentModelName)
        {
            // Finds the instrument model by exact name and collects the codes of all instruments
            // of that model, with the model ID compared as a string. It returns QC samples with
            // the given number on those instruments, whatever their enable flag. The result is
            // null for an unknown model, for a model with no instruments, or on error, and an
            // empty list when instruments exist but none carries the sample. ProcessQcSamples
            // treats null and empty alike.
            try
            {
                var instrumentModel = AppData.Instance.ListInstrumentModel
                    .FirstOrDefault(x => x.Instrument_Model_Name == instrumentModelName);

                if (instrumentModel == null)
                {
                    logger.Warn($"未找到仪器型号：{instrumentModelName}");
                    return null;
                }

                // 获取指定型号的仪器代码列表
                var instrumentCodes = AppData.Instance.Instruments
                    .Where(x => x.instrument_model_code == instrumentModel.ID.ToString())
                    .Select(x => x.instrument_code)
                    .ToList();
                if (instrumentCodes == null || instrumentCodes.Count == 0)
                {
                    logger.Warn($"仪器型号 {instrumentModelName} 下没有找到任何仪器");
                    return null;
                }

                // 筛选符合条件的质控样本
                var result = AppData.Instance.QcSamples
                    .Where(x => x.qc_sample_no == sampleCode &&
                                instrumentCodes.Contains(x.instrument_code))
                    .ToList();

                // After the guards above, result is never null; the null-safe count only guards
                // the log line.
                logger.Info($"仪器类型 {instrumentModelName}，样本 {sampleCode} 找到了 {result?.Count ?? 0} 条记录");
                return result;
            }
            catch (Exception ex)
            {
                logger.Error(ex, $"获取质控样本时发生错误，样本代码：{sampleCode}，仪器类型：{instrumentModelName}");
                return null;
            }
        }

        /// <summary>
        /// 处理质控样本
        /// </summary>
        /// <param name="sampleCode">样本编号</param>
        /// <param name="samples">质控样本列表</param>
        /// <param name="sampleType">样本类型（用于日志）</param>
        private void ProcessQcSamples(string sampleCode, List<QCSample> samples, string sampleType)
        {
            // Null and empty groups are logged and skipped, so a model that is missing or has no
            // instruments causes no clean-up.
            if (samples == null || samples.Count == 0)
            {
                logger.Info($"样本 {sampleCode} 的 {sampleType} 类型没有找到记录");
                return;
            }

            try
            {
                var testProgBll = new TestProgBll();

                // More than one matching sample in the group means several QC samples on this
                // model group, counted by sample entries rather than instruments, so the
                // shared-tube clean-up runs. Exactly one means the single-tube clean-up.
                if (samples.Count > 1)
                {
                    HandleSharedTube(sampleCode, testProgBll, sampleType);
                }
                else
                {
                    HandleSingleTube(sampleCode, testProgBll, sampleType);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, $"处理质控样本时发生错误，样本代码：{sampleCode}，样本类型：{sampleType}");
                // Rethrows after logging, so the caller's catch in AnylysisResult also logs the
                // error and the second group is not processed.
                throw;
            }
        }

        /// <summary>
        /// 处理共管质控（多个质控样本使用同一管血）
        /// </summary>
        private void HandleSharedTube(string sampleCode, TestProgBll testProgBll, string sampleType)
        {
            // Runs three calls on the sample in this order: DeleteTestProgSatus, then
            // UpdateAchargerSatus with the values 1 and 0, then DeleteVirTest. The arguments are
            // passed exactly as they stand.
            string logMessage = $"share质控样本：{sampleCode}收到结果，{sampleType}共管质控，删除testprog，更新acharges，删除离线测试";
            logger.Info(logMessage);

            testProgBll.DeleteTestProgSatus(sampleCode);
            testProgBll.UpdateAchargerSatus(sampleCode, 1, 0);
            testProgBll.DeleteVirTest(sampleCode);
        }

        /// <summary>
        /// 处理非共管质控（单个质控样本专用管血）
        /// </summary>
        private void HandleSingleTube(string sampleCode, TestProgBll testProgBll, string sampleType)
        {
            // Only DeleteVirTest runs here. Leaving out the other two calls is the whole
            // difference from the shared-tube case.
            string logMessage = $"share质控样本：{sampleCode}收到结果，{sampleType}不共管质控，删除离线测试";
            logger.Info(logMessage);

            testProgBll.DeleteVirTest(sampleCode);
        }
    }
}
