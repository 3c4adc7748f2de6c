/*
 * Periodically turns the PE error log into alarm records on a message queue. When the PEErrLog
 * setting is on, AutoPEErrLog starts a background loop. Each cycle of that loop runs an external
 * converter program, waits a fixed minute, reads the resulting CSV and hands its lines to
 * GetErrLogs, which turns recent rows into ErrLog models. Each model is serialized to JSON and
 * published through ErrLogBll over the MQ connection held in AppData. Every call to AutoPEErrLog
 * starts another such loop.
 */
using Bll.APIInfoToClient;
using Common;
using Model;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Bll;

namespace SMARTQC.Services
{
    public class ErrorPELogService
    {
        private static ErrorPELogService _instance = null;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static readonly object _lock = new object();
        private Action<string> updateMessageCallback;

        private ErrorPELogService() { }

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops two threads that both saw null from creating two instances.
        /// </summary>
        public static ErrorPELogService Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ErrorPELogService();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Passes the message to the optional callback and always writes it to the Info log; an
        /// exception thrown by the callback is logged with the message and is not passed on to the
        /// caller.
        /// </summary>
        private void UpdateMessage(string message)
        {
            if (updateMessageCallback != null)
            {
                try
                {
                    updateMessageCallback(message);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "调用消息更新回调时发生错误: " + message);
                }
            }
            logger.Info(message);
        }

        public void AutoPEErrLog()
        {
            // The feature stays off unless PEErrLog is configured true; a missing setting defaults
            // to false.
            if (!Utils.GetConfig<bool>("PEErrLog", false))
                return;

            // The converter path is read once here, so a change to errorlogStartInfoFileName only
            // counts on the next AutoPEErrLog call, while the arguments and CSV path below are
            // read again every cycle.
            string processfile = string.IsNullOrEmpty(Utils.GetConfig("errorlogStartInfoFileName"))
                ? @"C:\USR\BCI_PEXP\EXE\ERRCSV.exe"
                : Utils.GetConfig("errorlogStartInfoFileName");
            if (string.IsNullOrEmpty(processfile))
            {
                logger.Warn("没有配置ERRLOG.exe的路径，无法生成PE错误日志");
                return;
            }
            logger.Info("自动生成LCC错误日志{errorlog}", Utils.GetConfig<bool>("PEErrLog", false));
            logger.Info("自动输出PE日志计划计划启动。");
            // The loop runs on a thread-pool thread, and nothing inside it ends the loop.
            Task.Run(() =>
            {
                while (true)
                {
                    try
                    {
                        // Without an automation code a cycle only waits. The code is also parsed
                        // as an int below, so a non-numeric value throws and lands in the catch.
                        if (!string.IsNullOrEmpty(AppData.Instance.AutomationModel.automation_code))
                        {
                            logger.Info("ErrLog日志开始生成");
                            Process Errorlog = new Process();
                            Errorlog.StartInfo.FileName = processfile;

                            Errorlog.StartInfo.Arguments = string.IsNullOrEmpty(Utils.GetConfig("errorlogStartInfoArguments"))
                                ? @"C:\USR\BCI_PEXP\FILE\ERRLOG.DAT"
                                : Utils.GetConfig("errorlogStartInfoArguments");
                            // The converter is not awaited with WaitForExit; the CSV is read after
                            // a fixed 60 × 1000 ms = 60 seconds.
                            Errorlog.Start();
                            Task.Delay(60 * 1000).Wait();
                            logger.Info("ErrLog日志生成结束");

                            logger.Info("开始读取ErrLog文件");
                            var ERRCSV = File.ReadAllLines(string.IsNullOrEmpty(Utils.GetConfig("errorlogFileName"))
                                ? @"C:\LOG\ERRLOG.CSV"
                                : Utils.GetConfig("errorlogFileName"));
                            List<Model.ErrLog> errLogs = GetErrLogs(ERRCSV, int.Parse(AppData.Instance.AutomationModel.automation_code));
                            if (errLogs != null)
                            {
                                string queueName = "lorvivo.smartqc.receive.insert.pipeline.alarm.queue";
                                // One MQ message is sent per error row, each serialized separately
                                // to JSON and sent to the fixed pipeline alarm queue.
                                for (int i = 0; i < errLogs.Count; i++)
                                {
                                    string json = new ModelToJson<ErrLog>().ModelDataToJson(errLogs[i]);
                                    new ErrLogBll().InsertIntoErrLog(AppData.Instance.MQConn, queueName, json);
                                }
                                logger.Info(string.Format("写入日志文件{0}条", errLogs.Count));
                            }
                            else
                            {
                                logger.Info("24小时内没有错误发生，非常好！");
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "在生成PE ERRLOG时出错。等待半小时后再读取");
                        Task.Delay(1800 * 1000);
                    }
                    // 6 × 3600 × 1000 = 21,600,000 ms, so cycles repeat about every six hours plus
                    // the minute spent on the converter; a failed cycle also ends with this wait.
                    Task.Delay(6 * 3600 * 1000).Wait();
                }
            });
        }

        /// <summary>
        /// Row 0 is treated as a header and skipped. Rows are split on commas with empty fields
        /// dropped, and each row must then have exactly five fields: sequence, time, unit, message
        /// and error code. The scan stops at the first row with another field count, or the first
        /// row 24 hours old or more, and returns the rows collected before it. A file holding only
        /// a header gives an empty list.
        /// </summary>
        private List<ErrLog> GetErrLogs(string[] errs, int automationid)
        {
            List<ErrLog> list = new List<ErrLog>();
            for (int i = 1; i < errs.Length; i++)
            {
                string[] s = errs[i].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                TimeSpan ts1, ts2;
                DateTime time2, time1;
                time1 = System.DateTime.Now;
                ts2 = new TimeSpan(time1.Ticks);
                time2 = DateTime.Parse(s[1].Trim());
                // A time in the hour after midnight is moved 12 hours later before the age check,
                // so 00:30 is treated as 12:30 of the same day.
                if (time2.Hour >= 0 && time2.Hour < 1)
                    time2 = time2.AddHours(12);
                ts1 = new TimeSpan(time2.Ticks);
                if (s.Length == 5)
                {
                    // Age is the current time minus the row time, in hours: a row 23.9 hours old
                    // is kept, and one 24 hours old ends the scan.
                    if (ts2.Subtract(ts1).TotalHours < 24)
                    {
                        DateTime result;
                        // Event_DateTime is normalized to yyyy-MM-dd HH:mm:ss. A 14-digit
                        // yyyyMMddHHmmss value is parsed exactly and anything else goes through
                        // the general parser, so both forms reach the queue in the same text
                        // layout.
                        ErrLog errLog = new ErrLog()
                        {
                            automation_id = automationid,
                            SEQ = int.Parse(s[0].Trim()),
                            Event_DateTime = !DateTime.TryParseExact(s[1].Trim(), "yyyyMMddHHmmss", CultureInfo.CurrentCulture, DateTimeStyles.None, out result)
                            ? DateTime.Parse(s[1].Trim()).ToString("yyyy-MM-dd HH:mm:ss")
                            : System.DateTime.ParseExact(s[1].Trim(), "yyyyMMddHHmmss", CultureInfo.CurrentCulture).ToString("yyyy-MM-dd HH:mm:ss"),
                            Unit_Name = s[2].Trim(),
                            Message = s[3].Trim(),
                            Error_Code = s[4].Trim()
                        };
                        list.Add(errLog);
                    }
                    else
                    {
                        return list;
                    }
                }
                else
                {
                    return list;
                }
            }
            return list;
        }
    }
}
