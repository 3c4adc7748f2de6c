/*
 * Zips the logs folder in memory and posts it to the remote control server as a multipart form
 * with the automation code. UploadLogs is synchronous and throws on failure. The remote-control
 * poller calls it directly, and UploadLogsAsync runs it off the UI thread and shows the outcome in
 * a message box.
 */
using Common;
using NLog;
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;

namespace SMARTQC.Services
{
    /// <summary>
    /// 打包日志文件夹并上传到远程控制服务器
    /// </summary>
    public class UploadLogService
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        public static UploadLogService Instance { get; } = new UploadLogService();

        private UploadLogService() { }

        public async Task UploadLogsAsync(Window owner)
        {
            string logDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
            try
            {
                // Running on the thread pool keeps the UI responsive during the blocking upload,
                // and the MessageBox calls run back on the UI context after the await.
                string reply = await Task.Run(() => UploadLogs(logDir));
                MessageBox.Show(owner, "日志上传成功：" + reply, "上传日志", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "上传日志失败");
                MessageBox.Show(owner, "日志上传失败：" + ex.Message, "上传日志", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 把logDir打成zip，以multipart表单(file, automationCode)POST到 {RemoteControlServerUrl}/api/logs/upload，返回服务器应答
        /// </summary>
        public string UploadLogs(string logDir)
        {
            // Throws when the folder is missing, so callers get an error instead of an empty
            // upload.
            if (!Directory.Exists(logDir))
                throw new DirectoryNotFoundException("日志文件目录不存在：" + logDir);
            string automationCode = AppData.Instance.AutomationModel?.automation_code ?? "";
            var ms = new MemoryStream();
            // leaveOpen is true so the MemoryStream stays usable after the archive is disposed.
            // Disposing the archive writes its directory, which must happen before ToArray below.
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                foreach (var file in Directory.GetFiles(logDir, "*", SearchOption.AllDirectories))
                {
                    // NLog可能正在写日志文件，按共享方式读取
                    using (var src = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    using (var dst = zip.CreateEntry(Path.GetRelativePath(logDir, file).Replace('\\', '/')).Open())
                    {
                        src.CopyTo(dst);
                    }
                }
            }
            string url = Utils.GetConfig("RemoteControlServerUrl", RemoteControlDefaults.ServerBaseUrl).TrimEnd('/') + "/api/logs/upload";
            using (var client = new HttpClient())
            using (var form = new MultipartFormDataContent())
            {
                form.Add(new StringContent(automationCode), "automationCode");
                // The file name is logs_, the automation code, _, a local timestamp in
                // yyyyMMddHHmmss form and .zip.
                form.Add(new ByteArrayContent(ms.ToArray()), "file", "logs_" + automationCode + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip");
                // Blocking on the task is used because this method is synchronous.
                using (var response = client.PostAsync(url, form).GetAwaiter().GetResult())
                {
                    // A non-success HTTP status throws HttpRequestException and no reply is
                    // returned.
                    response.EnsureSuccessStatusCode();
                    string reply = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    logger.Info("日志已上传到{Url}，应答：{Reply}", url, reply);
                    return reply;
                }
            }
        }
    }
}
