/*
 * Drives the program's run-task paths end to end and checks what each one leaves behind. A task
 * either arrives over RabbitMQ or is seeded into the local run-task table, and AutoRunQCService
 * turns pending tasks into order files. The tests then check the order folder, the API
 * collections, the queue and the local table. The PowerExpress case also reads a binary frame from
 * a loopback socket and checks the shared SQL database. All five tests run in the "Sql"
 * collection, so they share one SqlEnv and run one at a time. Each one resets the config keys and
 * queues it touches.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Bll.APIInfoToClient;
using Bll.LocalSQLite;
using Common;
using Newtonsoft.Json.Linq;
using SMARTQC;
using SMARTQC.Services;
using Xunit;

namespace SmartQC.Tests.RunTasks
{
    /// <summary>
    /// Run tasks into order files: the MQ download, AutoRunQC (DxA 5000, POWER EXPRESS with the IDC/RMS stand-in),
    /// the scheduled LocalQCJob and the retrieve order of an exhausted QC sample.
    /// </summary>
    [Collection("Sql")]
    public class RunTaskTests
    {
        /// <summary>
        /// Queue that the tests drain before each run, so that afterwards it holds only the task
        /// messages this run produced.
        /// </summary>
        const string TaskQueue = "lorvivo.smartqc.receive.bus.task.queue";
        readonly SqlEnv env;
        public RunTaskTests(SqlEnv env) { this.env = env; }

        // takes every message now on the queue (declared as the program declares it)
        static List<string> Take(string queue)
        {
            // Bodies are decoded as UTF-8 in arrival order, so callers can compare ids by
            // position.
            var list = new List<string>();
            using (var ch = AppData.Instance.MQConn.CreateModel())
            {
                // The queue is declared durable, non-exclusive and not auto-deleted; a declaration
                // whose arguments differ from an existing queue's is refused by the broker.
                // BasicGet with autoAck true removes each message as it is read, and the loop
                // stops at the first null, so the queue is empty on return.
                ch.QueueDeclare(queue, true, false, false, null);
                RabbitMQ.Client.BasicGetResult r;
                while ((r = ch.BasicGet(queue, true)) != null) list.Add(Encoding.UTF8.GetString(r.Body.ToArray()));
            }
            return list;
        }

        static void Wait(Func<bool> done)
        {
            // Polls every 100 ms for at most 20 s and returns quietly on timeout, so the
            // assertions that follow are what report a condition that never came true.
            var end = DateTime.Now.AddSeconds(20);
            while (!done() && DateTime.Now < end) Thread.Sleep(100);
        }

        /// <summary>
        /// Ordinal sorting makes the order fixed: for one stem the ".ok" name comes before the
        /// ".txt" name, because 'o' sorts before 't'. Tests index into this array by position.
        /// </summary>
        static string[] Files(AppEnv app) { return Directory.GetFiles(app.OrderDir).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal).ToArray(); }

        // the API store's rows as "field:field..." joined by ','
        static string Store(AppEnv app, string coll, params string[] fields)
        {
            // The lock is taken because the server may be changing its collections on another
            // thread while the rows are read. Rows keep store order and fields keep the order
            // given, e.g. ("qc_sample_code","run_count") gives "201:1,202:0,203:1".
            lock (app.Api.Server.SyncRoot)
                return string.Join(",", app.Api.Server.Collection(coll).Select(o => string.Join(":", fields.Select(f => o[f]))));
        }

        static void NotYetRun(AppEnv app)
        {
            // Every test program is reset to "O", so a later "P" can only come from the run under
            // test.
            lock (app.Api.Server.SyncRoot) foreach (var p in app.Api.Server.Collection("testPrograms")) p["result_status"] = "O";
        }

        static LocalRunTask Pending(params Model.RunTask[] tasks)
        {
            // Clears the local run-task table first, so rows from earlier tests cannot turn into
            // orders. Run_Time and Create_Time are set to now so the tasks are due at once.
            var store = new LocalRunTask();
            store.ClearRuntask();
            foreach (var t in tasks) { t.Run_Time = t.Create_Time = DateTime.Now; store.Add(t); }
            return store;
        }

        static Model.RunTask T(int id, int ins, int sample, int prog, string lis)
        {
            return new Model.RunTask { ID = id, Instrument_Code = ins, Sample_Code = sample, Test_Program_Code = prog, Lis_Code = lis };
        }

        [Fact]
        public void MqRunTaskBecomesPendingRowOnlyAfterRunTaskTime()
        {
            using (new AppEnv().Start())
            {
                // Per-automation queue that MQDownLoadService reads. It is drained, together with
                // the in-memory msgstrs queue, so only the two messages sent below are handled.
                const string queue = "dynamic_queue_automationCode:3_automationNo:A01";
                var store = Pending();
                Take(queue);
                string s;
                while (Model.APIModel.MQMsg.mqmsg.msgstrs.TryDequeue(out s)) { }
                try
                {
                    // With runtasktime at 23:59:59 the service must not save anything yet; the 2.5
                    // s sleep and the empty check prove that a message on the queue alone does not
                    // create a row.
                    Utils.SetConfig("runtasktime", "23:59:59");
                    MQDownLoadService.Instance.StartGettingRunTasks();
                    new MyRabbitMQ().SendJson(AppData.Instance.MQConn, queue, "{\"id\":"); // a malformed one first: the task after it is still saved
                    new MyRabbitMQ().SendJson(AppData.Instance.MQConn, queue,
                        "{\"id\":501,\"instrument_code\":101,\"sample_code\":201,\"test_program_code\":1001,\"lis_code\":\"GLU\",\"run_time\":\"2024-06-01 08:00:00\",\"is_run\":false,\"create_time\":\"2024-06-01 07:00:00\"}");
                    Thread.Sleep(2500);
                    Assert.Empty(store.IListRunTask());

                    // At 00:00:00 the time has passed. Restarting the service makes it save the
                    // task, which the Single() and field checks show arrived intact after the
                    // malformed message.
                    Utils.SetConfig("runtasktime", "00:00:00");
                    MQDownLoadService.Instance.StartGettingRunTasks();
                    Wait(() => store.IListRunTask().Count > 0);
                    var t = store.ILocalListRunTask().Single();
                    Assert.Equal("501|101|201|1001|GLU", string.Join("|", t.runtaskID, t.instrument_code, t.sample_code, t.test_program_code, t.lis_code));
                    Assert.Equal(new DateTime(2024, 6, 1, 8, 0, 0), DateTime.Parse(t.run_time));
                }
                finally { MQDownLoadService.Instance.Stop(); }
            }
        }

        [Fact]
        public void DxA5000PendingTasksBecomeOneOrderFile()
        {
            // Uses the "DxA 5000" automation type. Both tasks name instrument 101 and sample 201,
            // so the assertions expect one .ok/.txt pair, not one pair per task.
            using (var app = new AppEnv("DxA 5000").Start())
            {
                NotYetRun(app);
                var store = Pending(T(501, 101, 201, 1001, "GLU"), T(502, 101, 201, 1003, "CREA"));
                Take(TaskQueue);

                AutoRunQCService.Instance.RunQCOnce();

                var files = Files(app);
                Assert.Equal(2, files.Length);
                // The names are compared as Files returns them, including the leading backslash,
                // and the path is built below by plain concatenation with OrderDir.
                Assert.Matches(@"^\\QC900201_DXC700AU-1_\d+\.ok$", files[0]);
                Assert.Equal(Path.GetFileNameWithoutExtension(files[0]) + ".txt", files[1]);
                // Both tests of the sample, GLU and CREA, are joined into one order line with a
                // "\" between them.
                Assert.Contains("O|1|900201||^^^GLU\\^^^CREA|R|", File.ReadAllText(app.OrderDir + files[1]));
                // Only sample 201 had tasks, and its expected count is 1 even though two tasks
                // named it.
                Assert.Equal("201:1,202:0,203:1", Store(app, "qcSamples", "qc_sample_code", "run_count")); // 202 had no task
                // Programs 1001 and 1003 had tasks and move from "O" to "P"; 1002 and 1004 stay as
                // NotYetRun left them.
                Assert.Equal("1001:P,1002:O,1003:P,1004:O", Store(app, "testPrograms", "test_program_code", "result_status"));
                // One message per task goes back to the task queue, in task order 501 then 502,
                // each marked is_run 1.
                Assert.Equal(new[] { 501, 502 }, Take(TaskQueue).Select(m => { var j = JObject.Parse(m); Assert.Equal(1, (int)j["is_run"]); return (int)j["id"]; }));
                // Every pending row that was sent is removed from the local table.
                Assert.Empty(store.ILocalListRunTask());
            }
        }

        [Fact]
        public void PowerExpressOrdersOnlyWhereTheInstrumentCanRun()
        {
            // Unit 1 is in Auto and unit 2 is not, so only the first task can run. Tube 501
            // carries three tests, and two of them have chiType 1.
            env.Seed("INSERT INTO InstrumentStatus (Unit,TimeStatusReached,Auto,Disable) VALUES (1,'2024-05-01 08:00:00',1,0),(2,'2024-05-01 08:00:00',0,0)",
                "INSERT INTO beckman.Programmation (ProgID,Tubid,AnalyseurID,ProgDateTime,sampleid) VALUES (11,501,34,datetime('now','localtime'),'900201')",
                "INSERT INTO beckman.CHIMIE (CHIID,CHICODE,CHILIBELLE,chiType) VALUES (1,'GLU','Glucose',0),(2,'VAU1','VAU1',1),(3,'CNM3000','CNM3000',1)",
                "INSERT INTO beckman.CHIMANA (ANAID,CHIANACODE,CHIID) VALUES (2001,'GLU',1),(2001,'VAU1',2),(2001,'CNM3000',3)",
                "INSERT INTO beckman.ANALYSE (TUBID,CHIID,ACHARGER) VALUES (501,1,1),(501,2,1),(501,3,1)");
            // Clears the local outbox table, so the outbox assertions below see only rows from
            // this run.
            SQLiteHelper.ExecuteNonQuery(ConfigurationManager.ConnectionStrings["localsqliteconnstr"].ToString(), "delete from sampleOutBox", CommandType.Text);
            Utils.SetConfig("isEnableBakResult", "true");
            Utils.SetConfig("isSendOneOutb", "true");
            string bakDir = TestEnv.TempDir();
            Utils.SetConfig("bakResultPath", bakDir);
            // Port 0 lets the OS pick a free port; LocalEndpoint then gives the port the peer
            // connects to.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (var peer = new TcpClient())
            using (var app = new AppEnv("POWER EXPRESS", c =>
            {
                c["query_instrument_status"] = "SELECT Unit,TimeStatusReached,Auto,CannotRunTestsDisable,Disable,DxCRunModeDisable,Lane,LaneThru,LossOfCommsDisable,PausesLoadingDisable FROM InstrumentStatus WHERE Unit=@Unit ORDER BY TimeStatusReached DESC";
                c["qc_instrument_list"] = "1,VQC1,2,1;2,VQC2,3,1";
                c["auto_retrive"] = true;
            }).Start())
            {
                try
                {
                    peer.Connect((IPEndPoint)listener.LocalEndpoint);
                    AppData.Instance.VirRALMETECSocket = listener.AcceptSocket();
                    NotYetRun(app);
                    var store = Pending(T(501, 101, 201, 1001, "GLU"), T(503, 102, 203, 1004, "TSH"));
                    Take(TaskQueue);

                    // Task 501 (instrument 101) runs; task 503 (instrument 102) is skipped because
                    // its unit is not in Auto.
                    AutoRunQCService.Instance.RunQCOnce(); // unit 2 is not in Auto: no order, a 10 s pause

                    var frame = new byte[52];
                    peer.ReceiveTimeout = 5000;
                    // Read can return fewer bytes than asked for, so the loop adds up until all 52
                    // arrive. ReceiveTimeout makes a missing frame fail the test instead of
                    // waiting forever.
                    for (int n = 0; n < frame.Length;) n += peer.GetStream().Read(frame, n, frame.Length - n);
                    // Reads six little-endian Int32 values at offsets 0 to 20. The first equals
                    // the frame length, 52.
                    Assert.Equal("52|7703|1122|2|1|1", string.Join("|", new[] { 0, 4, 8, 12, 16, 20 }.Select(i => BitConverter.ToInt32(frame, i))));
                    Assert.Equal("VQC1", Encoding.ASCII.GetString(frame, 28, 12).TrimEnd('\0'));
                    // Nothing follows the frame, so exactly one frame was sent for the one
                    // runnable task.
                    Assert.Equal(0, peer.Available);

                    var files = Files(app);
                    // Four files with one prefix. The "_1.txt" order must match the plain ".txt"
                    // order byte for byte.
                    Assert.Equal(4, files.Length);
                    Assert.All(files, f => Assert.StartsWith("\\QC900201_DXC700AU-1_", f));
                    var order = files.First(f => f.EndsWith("_1.txt"));
                    Assert.Equal(File.ReadAllText(app.OrderDir + order), File.ReadAllText(app.OrderDir + order.Replace("_1.txt", ".txt")));
                    // The backup copy goes under a folder named with today's date, and "_1" in the
                    // name is replaced by the QC sample code 201.
                    string bak = Path.Combine(bakDir, DateTime.Now.ToString("yyyy-MM-dd"), order.Replace("_1.txt", "_201.txt"));
                    Assert.Contains("O|1|900201||^^^GLU|R|", File.ReadAllText(bak));
                    // The sample that was ordered has an outbox row; the skipped sample 900203 on
                    // instrument 102 has none.
                    Assert.True(new LocalSamplesOutBox().HasSampleNotOutBox(101, "900201"));
                    Assert.False(new LocalSamplesOutBox().IsExist(102, "900203"));
                    // The row for CHIID 2 is gone from tube 501, while CHIID 1 and 3 keep ACHARGER
                    // 1.
                    Assert.Equal("1:1,3:1", env.Col("SELECT CHIID||':'||ACHARGER FROM beckman.ANALYSE WHERE TUBID=501 ORDER BY CHIID"));

                    Assert.Equal("201:1,202:0,203:1", Store(app, "qcSamples", "qc_sample_code", "run_count"));
                    Assert.Equal("1001:P,1002:O,1003:O,1004:O", Store(app, "testPrograms", "test_program_code", "result_status"));
                    Assert.Equal("501", string.Join(",", Take(TaskQueue).Select(m => (int)JObject.Parse(m)["id"])));
                    // The skipped task stays pending locally for a later round.
                    Assert.Equal(503, store.ILocalListRunTask().Single().runtaskID);
                }
                finally
                {
                    // Config and the shared socket live beyond this test, so they are put back
                    // here even when an assertion fails.
                    AppData.Instance.VirRALMETECSocket?.Close();
                    AppData.Instance.VirRALMETECSocket = null;
                    listener.Stop();
                    Utils.SetConfig("isEnableBakResult", "false");
                    Utils.SetConfig("isSendOneOutb", "false");
                    Utils.SetConfig("bakResultPath", "QcResultFile");
                }
            }
        }

        [Fact]
        public void LocalQCJobPostsARunTaskPerQcSampleTestProgram()
        {
            using (var app = new AppEnv().Start())
            {
                // Quartz cron fields are seconds, minutes, hours, day, month and "?" for
                // day-of-week. The cron is built to fire once, about 2 s from now, today.
                var at = DateTime.Now.AddSeconds(2);
                Utils.SetConfig("LocalAutoJob", "true");
                Utils.SetConfig("ScheduleTaskDate", at.Second + " " + at.Minute + " " + at.Hour + " * * ?");
                try
                {
                    LocalQCTaskScheduler.Instance.Start();
                    // Waits for the four expected tasks. The extra 500 ms lets any duplicate posts
                    // land, so that the exact list below fails on them.
                    Wait(() => { lock (app.Api.Server.SyncRoot) return app.Api.Server.Collection("runTasks").Count >= 4; });
                    Thread.Sleep(500);
                    var tasks = Store(app, "runTasks", "instrument_code", "sample_code", "test_program_code", "lis_code").Split(',').OrderBy(x => x);
                    // One task for each QC sample and test program pair. Sorting makes the check
                    // independent of post order.
                    Assert.Equal("101:201:1001:GLU,101:201:1003:CREA,101:202:1002:GLU,102:203:1004:TSH", string.Join(",", tasks));
                    // Every create request carried the same key_data and automationcode headers.
                    Assert.Equal(new[] { "token:3" }, app.Api.Server.Requests.Where(r => r.Endpoint == "bus/runTask/create").Select(r => r.Headers["key_data"] + ":" + r.Headers["automationcode"]).Distinct());
                }
                finally
                {
                    LocalQCTaskScheduler.Instance.Stop();
                    Utils.SetConfig("LocalAutoJob", "false");
                }
            }
        }

        [Fact]
        public void ExhaustedQcSampleGetsItsRetrieveOrderOnce()
        {
            // The API collections are edited before Start, so the program reads the changed rows
            // when it starts.
            using (var app = new AppEnv(configure: c => { c["auto_retrive"] = true; c["auto_retrive_code"] = "C201"; }))
            {
                var qc = app.Api.Server.Collection("qcSamples");
                qc[0]["run_count"] = 3; qc[0]["auto_retrive"] = true;  // exhausted
                qc[1]["run_count"] = 3;                                // exhausted, no auto retrieve
                qc[2]["auto_retrive"] = true;                          // 1 of 3 runs
                app.Start();

                // Only sample 201 is both exhausted and flagged for auto retrieve, so one order is
                // written. Its name is the sample code followed by auto_retrive_code.
                Assert.Equal(1, AutoRetrieveExhaustedQCTask.Instance.RetrieveOnce());
                Assert.Equal(new[] { "\\201C201.ok", "\\201C201.txt" }, Files(app));
                Assert.Contains("O|1|900201||^^^C201|R|", File.ReadAllText(app.OrderDir + "\\201C201.txt"));
                // retrive_status becomes True only for the sample that was ordered.
                Assert.Equal("201:3:True,202:3:False,203:1:False", Store(app, "qcSamples", "qc_sample_code", "run_count", "retrive_status"));

                foreach (var f in Directory.GetFiles(app.OrderDir)) File.Delete(f);
                // The folder is emptied first, so the absence of files shows that the second round
                // wrote nothing. It returns 0, which means a sample is ordered only once.
                Assert.Equal(0, AutoRetrieveExhaustedQCTask.Instance.RetrieveOnce());
                Assert.Empty(Files(app));
            }
        }
    }
}
