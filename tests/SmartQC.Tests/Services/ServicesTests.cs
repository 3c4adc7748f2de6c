/*
 * Starts each auxiliary service on its own and checks what it sends or changes. HTTP calls are
 * captured by a local recorder or the API server, and database work happens in the shared SQL
 * server. Shared helpers poll with a deadline and unpack the zip sent in a multipart upload body.
 * Some services run on background loops or Quartz jobs, so the tests wait on observable effects
 * and then stop the service and reset the config keys they set.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Model;
using Quartz;
using Quartz.Impl;
using Register;
using SMARTQC.Services;
using Xunit;

namespace SmartQC.Tests.Services
{
    /// <summary>The auxiliary services StartServicesAsync starts, against the stand-ins and loopback peers.</summary>
    [Collection("Sql")]
    public class ServicesTests
    {
        readonly SqlEnv env;
        public ServicesTests(SqlEnv env) { this.env = env; }

        static void Until(Func<bool> done, int seconds = 20)
        {
            // Polls every 50 ms until done or until the deadline, and does not fail itself.
            var end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end) Thread.Sleep(50);
        }

        // the zip in a multipart body, as "name=text" per entry
        static string Zip(byte[] body)
        {
            // Latin1 maps each byte to one char, so string indexes equal byte offsets into body.
            // The zip starts at the first local-file-header signature and ends before the last
            // multipart boundary line.
            string s = Encoding.Latin1.GetString(body);
            int a = s.IndexOf("PK\x03\x04"), b = s.LastIndexOf("\r\n--");
            using (var zip = new ZipArchive(new MemoryStream(body, a, b - a)))
                return string.Join(",", zip.Entries.Select(e => e.FullName + "=" + new StreamReader(e.Open()).ReadToEnd()));
        }

        [Fact]
        public void RegistrationFileNamesThisMachine()
        {
            // The file must start with the machine name and OS version lines, in that order.
            string file = Path.Combine(TestEnv.TempDir(), "computer.txt");
            RegistrationHelper.SaveComputerInfoToFile(file);
            var lines = File.ReadAllLines(file);
            Assert.Equal("MachineName=" + Environment.MachineName, lines[0]);
            Assert.Equal("OS=" + Environment.OSVersion, lines[1]);
        }

        [Fact]
        public void UploadLogsPostsAZipOfTheLogFolder()
        {
            using (var rec = new HttpRecorder())
            {
                Utils.SetConfig("RemoteControlServerUrl", rec.BaseUrl);
                string dir = TestEnv.TempDir();
                Directory.CreateDirectory(Path.Combine(dir, "old"));
                File.WriteAllText(Path.Combine(dir, "old", "b.log"), "line b");
                // FileShare.ReadWrite keeps a writer open on a.log while the upload runs, so the
                // service must read a file that is still held open.
                using (var w = new StreamWriter(new FileStream(Path.Combine(dir, "a.log"), FileMode.Create, FileAccess.Write, FileShare.ReadWrite)))
                {
                    w.Write("line a"); // still open, as NLog holds today's file
                    w.Flush();
                    Assert.Equal("ok", UploadLogService.Instance.UploadLogs(dir));
                }
                var r = rec.Next();
                Assert.Equal("POST /api/logs/upload", r.Method + " " + r.Url);
                Assert.Contains("name=automationCode", r.Text);
                // Entries keep paths relative to the folder, with "/" as the separator, and sort
                // with the top-level file first.
                Assert.Equal("a.log=line a,old/b.log=line b", Zip(r.Body));
                // A missing folder throws instead of posting, and a 500 reply surfaces as
                // HttpRequestException.
                Assert.Throws<DirectoryNotFoundException>(() => UploadLogService.Instance.UploadLogs(dir + "-none"));
                rec.Reply = q => Tuple.Create(500, "down");
                Assert.Throws<HttpRequestException>(() => UploadLogService.Instance.UploadLogs(dir));
            }
        }

        [Fact]
        public void RemoteControlRunsUploadLogsUpdateConfigAndReportsAnUnknownCommand()
        {
            using (var app = new AppEnv().Start())
            using (var rec = new HttpRecorder())
            {
                Utils.SetConfig("RemoteControlServerUrl", rec.BaseUrl + "/");
                string command = "upload_logs";
                // The lambda reads the captured command variable, so each reassignment below
                // changes what the next poll receives. Other URLs get "ok".
                rec.Reply = q => Tuple.Create(200, q.Url.StartsWith("/api/command") ? "{\"command\":\"" + command + "\"}" : "ok");
                var msgs = new List<string>();
                // PollOnce returns the command it received. The two recorded requests are the GET
                // for the command and then the log upload it triggered.
                Assert.Equal("upload_logs", RemoteControlService.Instance.PollOnce(msgs.Add));
                var get = rec.Next();
                Assert.StartsWith("GET /api/command?automationCode=", get.Method + " " + get.Url);
                var up = rec.Next();
                Assert.Equal("/api/logs/upload", up.Url);
                Assert.Contains(DateTime.Now.ToString("yyyy-MM-dd") + ".log=", Zip(up.Body)); // the program's own logs folder
                Assert.Equal(new[] { "收到远程命令：上传日志", "远程命令：上传日志完成" }, msgs);
                msgs.Clear();
                // Changed after start, so the assertion below sees it only if update_config
                // re-read the API into AppData.
                app.Api.Server.Collection("qcSamples")[0]["run_count"] = 2; // changed in the API after the start
                command = "update_config";
                Assert.Equal("update_config", RemoteControlService.Instance.PollOnce(msgs.Add));
                Assert.Equal(2, SMARTQC.AppData.Instance.QcSamples.First(q => q.qc_sample_code == "201").run_count);
                Assert.Equal(new[] { "收到远程命令：更新配置", "远程命令：更新配置完成" }, msgs);
                msgs.Clear();
                command = "reboot";
                // An unknown command is still returned, and only one message is reported.
                Assert.Equal("reboot", RemoteControlService.Instance.PollOnce(msgs.Add));
                Assert.Equal(new[] { "未知的远程命令：reboot" }, msgs);
                msgs.Clear();
                command = "";
                // An empty command returns "" and reports nothing.
                Assert.Equal("", RemoteControlService.Instance.PollOnce(msgs.Add));
                Assert.Empty(msgs);
            }
        }

        [Fact]
        public void HeartbeatReachesTheApiInWorkingHours()
        {
            using (var app = new AppEnv().Start())
            {
                Utils.SetConfig("HeartbeatUrl", app.Api.Server.BaseUrl + "api/instrument/@SubmitHeartbeat");
                var now = DateTime.Now.TimeOfDay;
                // Beats are expected only between 04:30 and 21:00. Outside that window the wait is
                // cut to 2 s and none may arrive.
                bool hours = now >= new TimeSpan(4, 30, 0) && now <= new TimeSpan(21, 0, 0);
                HeartbeatService.Instance.Start();
                Until(() => { lock (app.Api.Server.SyncRoot) return app.Api.Server.Collection("heartbeats").Count > 0; }, hours ? 20 : 2);
                HeartbeatService.Instance.Stop();
                var beats = app.Api.Server.Collection("heartbeats");
                // Counted after Stop, so exactly one beat reached the API while the service ran.
                Assert.Equal(hours ? 1 : 0, beats.Count);
                if (hours) Assert.Equal("3|" + Environment.MachineName, beats[0]["automationCode"] + "|" + beats[0]["computerName"]);
            }
        }

        [Fact]
        public void TodaysMismatchAlertsOfQcSamplesGoToAnAlertSamplesFile()
        {
            env.Seed("INSERT INTO LbSample (ID,SampleID,IsStat,BlobData) VALUES (1,'900201',1,X'414243'),(2,'900202',0,NULL),(3,'1234',0,NULL)",
                "INSERT INTO Alert (SampleID,Description,AlertDate) VALUES ('900201','样本900201已有样本不一致',datetime('now','localtime')),"
                + "('900202','条码读取错误',datetime('now','localtime')),('1234','样本1234已有样本不一致',datetime('now','localtime'))");
            // The folder is removed first so the single file read at the end comes from this run.
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AlertSamples");
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            var msgs = new ConcurrentQueue<string>();
            using (new AppEnv().Start())
            {
                Utils.SetConfig("EnableDeleteAlertSampleMonitor", "true");
                // a round whose file cannot be written reports nothing saved and leaves the samples for the next round
                File.WriteAllText(dir, "");
                SelectAlertSampleMonitorService.Instance.Start(msgs.Enqueue);
                Thread.Sleep(3000);
                File.Delete(dir);
                Assert.DoesNotContain(msgs, m => m.StartsWith("查询CNX不一致样本完成"));
                SelectAlertSampleMonitorService.Instance.Start(msgs.Enqueue);
                Until(() => msgs.Any(m => m.StartsWith("查询CNX不一致样本完成")));
                Utils.SetConfig("EnableDeleteAlertSampleMonitor", "false"); // the loop ends at its next round
            }
            // Of the three seeded alerts, only the one for sample 900201 is expected in the file,
            // and its blob is written as Base64.
            string text = File.ReadAllText(Directory.GetFiles(dir).Single());
            Assert.Contains("共 1 条记录", text);
            Assert.Contains("样本ID: 900201", text);
            Assert.Contains("BlobData (Base64): QUJD", text);
        }

        static List<ErrLog> ErrLogs(string csv)
        {
            // GetErrLogs is the pass after ERRCSV.exe has run and its fixed 60 s wait
            var m = typeof(ErrorPELogService).GetMethod("GetErrLogs", BindingFlags.NonPublic | BindingFlags.Instance);
            // Calls the private method through reflection with the CSV lines and 3; the 3 comes
            // back as automation_id on each entry.
            return (List<ErrLog>)m.Invoke(ErrorPELogService.Instance, new object[] { File.ReadAllLines(csv), 3 });
        }

        [Fact]
        public void PeErrorLogKeepsTheLast24Hours()
        {
            string csv = Path.Combine(TestEnv.TempDir(), "ERRLOG.CSV");
            Func<int, string> ago = h => DateTime.Now.AddHours(-h).ToString("yyyy-MM-dd HH:mm:ss");
            // A header row, then one row 2 h old and one 72 h old; only the recent row may
            // survive.
            File.WriteAllLines(csv, new[] { "SEQ,DATETIME,UNIT,MESSAGE,CODE", "12," + ago(2) + ",IOM 1,Tube jam,E101", "11," + ago(72) + ",IOM 1,Door open,E102" });
            var e = ErrLogs(csv).Single();
            Assert.Equal("3|12|IOM 1|Tube jam|E101|" + ago(2), string.Join("|", e.automation_id, e.SEQ, e.Unit_Name, e.Message, e.Error_Code, e.Event_DateTime));
            File.WriteAllText(csv, "");
            // An empty file gives an empty list, not an exception.
            Assert.Empty(ErrLogs(csv));
        }

        [Fact]
        public async Task RmsJobOnItsCronRemovesTheQcSampleTubes()
        {
            env.Seed("INSERT INTO beckman.TUBE VALUES (501,7001,'900201'),(601,7002,'1234')", "INSERT INTO beckman.ANALYSE (TUBID,CHIID) VALUES (501,1),(601,1)",
                "INSERT INTO beckman.demande VALUES (7001),(7002)", "INSERT INTO beckman.scandata VALUES (501),(601)");
            using (new AppEnv().Start())
            {
                // The cron "* * * * * ?" fires every second, so the job runs soon after Start.
                foreach (var kv in new[] { "ShareQcTube=true", "DeleteRmsShareTubeDate=true", "DeleteRmsSchedule=* * * * * ?", "RmsV=V8" })
                    Utils.SetConfig(kv.Split('=')[0], kv.Split('=')[1]);
                DeleRMSScheduler.Instance.Start();
                // The job has run once TUBE holds only one row.
                Until(() => env.Col("SELECT count(*) FROM beckman.TUBE") == "1");
                var scheduler = await StdSchedulerFactory.GetDefaultScheduler();
                DeleRMSScheduler.Instance.StopTaskScheduler();
                // StopTaskScheduler is expected to shut down the default Quartz scheduler, not
                // just pause it.
                Until(() => scheduler.IsShutdown, 5);
                Assert.True(scheduler.IsShutdown);
                Utils.SetConfig("ShareQcTube", "false");
                Utils.SetConfig("DeleteRmsShareTubeDate", "false");
            }
            // Only rows for tube 601 (sample '1234') remain in all four tables; the QC sample's
            // tube 501 and demande 7001 are gone.
            Assert.Equal("601|601|7002|601", string.Join("|", new[] { "TUBE", "ANALYSE", "demande", "scandata" }.Select(t => env.Col("SELECT " + (t == "demande" ? "dosid" : "tubid") + " FROM beckman." + t))));
        }
    }
}
