/*
 * Polls the remote control server on a background loop and runs the command it returns. The reply
 * names update_config, which clears the file cache and reloads app data and configuration, or
 * upload_logs, which hands the logs folder to UploadLogService. The loop is started once through
 * Start, and PollOnce can also be called directly for a single poll.
 */
using Common;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace SMARTQC.Services
{
    /// <summary>
    /// 远程控制：定时向远程控制服务器查询本流水线的命令并执行（更新配置、上传日志）
    /// </summary>
    public class RemoteControlService
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Created eagerly when the class is first used, so no locking is needed.
        /// </summary>
        public static RemoteControlService Instance { get; } = new RemoteControlService();
        private Task _loop;

        private RemoteControlService() { }

        public void Start(Action<string> callback)
        {
            // Later calls return at once, keeping the first call's callback and interval.
            if (_loop != null)
                return;
            // Read once at start. Changing the setting takes effect only after a restart. The
            // default is 60 seconds.
            int seconds = Utils.GetConfig("RemoteControlPollSeconds", 60);
            _loop = Task.Run(async () =>
            {
                while (true)
                {
                    try
                    {
                        PollOnce(callback);
                    }
                    catch (Exception ex)
                    {
                        logger.Warn(ex, "查询远程命令失败");
                    }
                    // The wait starts after the poll finishes, so the period is the poll time plus
                    // the interval.
                    await Task.Delay(seconds * 1000);
                }
            });
        }

        /// <summary>
        /// 查询一次：GET {RemoteControlServerUrl}/api/command?automationCode=...，应答 {"command":"update_config"|"upload_logs"|""}；执行命令并返回命令名
        /// </summary>
        public string PollOnce(Action<string> callback)
        {
            // Trailing slashes are removed so the joined URL does not get "//".
            string server = Utils.GetConfig("RemoteControlServerUrl", RemoteControlDefaults.ServerBaseUrl).TrimEnd('/');
            string automationCode = AppData.Instance.AutomationModel?.automation_code ?? "";
            string reply = Utils.Get(server + "/api/command", new Dictionary<string, string> { { "automationCode", automationCode } });
            // A reply without a command key gives "", and a reply that is not JSON throws here,
            // which the Start loop logs as a warning.
            string command = (string)JObject.Parse(reply)["command"] ?? "";
            if (command == "")
                return command;
            Action<string> report = msg => { logger.Info(msg); callback?.Invoke(msg); };
            // A failing command is reported through the log and callback, and its name is still
            // returned.
            try
            {
                switch (command)
                {
                    case "update_config":
                        report("收到远程命令：更新配置");
                        FileCacheHelper.Clear();
                        InitializeAppDataFromAPI.Instance.Initialize();
                        InitializeConfigurationService.Instance.InitializeWithoutProgress();
                        report("远程命令：更新配置完成");
                        break;
                    case "upload_logs":
                        report("收到远程命令：上传日志");
                        UploadLogService.Instance.UploadLogs(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs"));
                        report("远程命令：上传日志完成");
                        break;
                    default:
                        report("未知的远程命令：" + command);
                        break;
                }
            }
            catch (Exception ex)
            {
                report("远程命令" + command + "执行失败：" + ex.Message);
            }
            return command;
        }
    }
}
