/*
 * Drives the result pipeline end to end. Flow builds record-delimited result messages and either
 * drops them into an environment's result folder or hands them straight to a writer. It then polls
 * the local result store, the RabbitMQ result and location queues, and the environment's API
 * collections for what the program produced. ResultFileTests cover file pickup, LIS copying,
 * backup, cleanup and the Westgard outcomes of each automation type's writer; DxA5000ResultTests
 * adds a track line that reaches the shared SQL fixture; WestgardBllTests calls WestgardBll
 * directly with hand-built models. Flow.Start clears local results and drains both queues, so each
 * later poll sees only what that test caused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Bll;
using Bll.LocalSQLite;
using Common;
using Newtonsoft.Json.Linq;
using RabbitMQ.Client;
using SMARTQC;
using SMARTQC.Services;
using Xunit;

namespace SmartQC.Tests.Results
{
    /// <summary>
    /// The result flow as the program runs it: ResultProcessor.DeliveryResultFile is started once per process and follows
    /// AppData.Configuration, i.e. the Result folder of the latest AppEnv (which creates it before Start).
    /// </summary>
    internal static class Flow
    {
        /// <summary>
        /// These are the queues the program publishes result and location (orbit) messages to;
        /// Drain and Msg read them here.
        /// </summary>
        public const string ResultQ = "lorvivo.smartqc.receive.insert.result.queue", OrbitQ = "lorvivo.smartqc.receive.insert.orbit.queue";
        /// <summary>
        /// This flag is process-wide and is set after the first Start, so the delivery loop is
        /// started only once.
        /// </summary>
        static bool looping;

        public static AppEnv Start(string type, Action<AppEnv> setup = null)
        {
            var env = new AppEnv(type);
            if (setup != null) setup(env);
            env.Start();
            // Leftover rows or queued messages from an earlier test would otherwise satisfy Row
            // and Msg at once.
            new LocalResult().ClearResult();
            Drain(ResultQ);
            Drain(OrbitQ);
            if (!looping) ResultProcessor.Instance.DeliveryResultFile(null);
            looping = true;
            return env;
        }

        /// <summary>A result record of 900201's GLU (LIS code lis) on AU01 as the parser of the automation type reads it.</summary>
        public static string RLine(string type, string lis, string value)
        {
            // Types whose name starts with 'A' carry the test name, an UNDILUTED marker, lot and
            // serial in the universal test id, one type gets ^CORE, and the rest get ^1 with lot
            // and serial. For example, a type outside those branches with RLine(t, "GLU", "5.6")
            // gives R|1|^^^GLU^1^LOT01^SER01|5.6|mmol/L|3.9-6.1|N||F||OP||20240603120000|AU01.
            string mid = type == "Simens" ? "^CORE" : type[0] == 'A' ? "^Glucose^UNDILUTED^^LOT01^SER01^^F" : "^1^LOT01^SER01";
            return "R|1|^^^" + lis + mid + "|" + value + "|mmol/L|3.9-6.1|N||F||OP||20240603120000|" + (type == "SolraVel" ? "DXC700AU-1" : "AU01") + (type == "Simens" ? "-1" : "");
        }

        /// <summary>The result line through the writer of the automation type (SolraVel's writer is called on the R record itself).</summary>
        public static void Analyse(string type, string value)
        {
            // This writer takes the split fields of the bare R record plus the sample number;
            // every other type gets the whole message built by Lines.
            if (type == "SolraVel") ResultProcessor.Instance.APIWriteResultToSolraVel(RLine(type, "GLU", value).Split('|'), "900201");
            else ResultProcessor.Instance.AnylysisResult(Lines("900201", RLine(type, "GLU", value)));
        }

        public static string[] Lines(string sample, params string[] records)
        {
            // Wraps the given records between a header, a patient record and an order record for
            // sample^1, and closes them with an L record.
            return new[] { @"H|\^&|||LIS||||||||1|20240603120000", "P|1", "O|1|" + sample + "^1||^^^GLU|R" }.Concat(records).Concat(new[] { "L|1" }).ToArray();
        }

        public static void Drop(AppEnv env, string name, string sample, bool ok, params string[] records)
        {
            // The .txt is written before its .ok marker; a .txt without a marker is left in the
            // folder, as the lone file in the copy test shows.
            File.WriteAllLines(env.ResultDir + name + ".txt", Lines(sample, records));
            if (ok) File.WriteAllText(env.ResultDir + name + ".ok", "");
        }

        public static void Until(Func<bool> done)
        {
            // UtcNow keeps the 20-second deadline steady while tests move the process's time zone.
            var end = DateTime.UtcNow.AddSeconds(20);
            while (!done()) { Assert.True(DateTime.UtcNow < end, "timed out"); Thread.Sleep(100); }
        }

        /// <summary>The single local result row of instrument 101, once there is one.</summary>
        public static Model.APIModel.LocalResult Row()
        {
            Until(() => new LocalResult().IListResult(101).Count > 0);
            // Single fails if the program wrote more than one row.
            return new LocalResult().IListResult(101).Single();
        }

        public static List<JObject> Drain(string queue)
        {
            var list = new List<JObject>();
            // Uses the program's own connection from AppData. Declaring the queue first lets
            // BasicGet run even before anything has created it, because a get on a missing queue
            // closes the channel.
            using (var ch = AppData.Instance.MQConn.CreateModel())
            {
                ch.QueueDeclare(queue, true, false, false, null);
                BasicGetResult r;
                while ((r = ch.BasicGet(queue, true)) != null) list.Add(JObject.Parse(Encoding.UTF8.GetString(r.Body.ToArray())));
            }
            return list;
        }

        public static JObject Msg(string queue, Func<JObject, bool> match)
        {
            JObject found = null;
            // Each poll drains the queue with auto-ack, so messages that do not match are consumed
            // and lost to later polls.
            Until(() => (found = Drain(queue).FirstOrDefault(match)) != null);
            return found;
        }
    }

    public class ResultFileTests
    {
        [Theory]
        [InlineData("POWER EXPRESS")]
        [InlineData("Simens")]
        [InlineData("Abbott AlinIQ AMS")]
        public void ResultFileGivesRowAndResultMessage(string type)
        {
            using (var env = Flow.Start(type))
            {
                // Sample 900201 gets a .ok marker, so the file is picked up.
                Flow.Drop(env, "r1", "900201", true, Flow.RLine(type, "GLU", "5.6"));
                var row = Flow.Row();
                // QC sample number 900201 is stored as sample 201 and GLU as test 31; comparing
                // one joined string shows every field when the check fails.
                Assert.Equal("5.6|201|31|QC OK", row.result + "|" + row.sample_no + "|" + row.test_name_code + "|" + row.comment);
                Flow.Msg(Flow.ResultQ, m => (int)m["sample_no"] == 201 && (string)m["result"] == "5.6" && (int)m["instrument_code"] == 101);
            }
        }

        [Fact]
        public void A3600ResultAndSsCommentGiveRowOrbitMessageAndCancelRetrieveOrder()
        {
            const string type = "Accelerator A3600";
            using (var env = Flow.Start(type, e =>
            {
                // Retrieval is switched on for the QC sample, with three runs counted and RT as
                // the retrieve test code.
                e.Config["auto_retrive_code"] = "RT";
                e.Api.Server.Collection("qcSamples")[0]["retrive_status"] = true;
                e.Api.Server.Collection("qcSamples")[0]["run_count"] = 3;
            }))
            {
                // The C comment record before the result carries the SS location (model RSM1, rack
                // 12, position 5), which the orbit message must repeat.
                Flow.Drop(env, "r1", "900201", true, "C|1|I|SS^20240603130000^RSM1^12^5|G", Flow.RLine(type, "GLU", "5.6"));
                Assert.Equal("QC OK", Flow.Row().comment);
                Flow.Msg(Flow.ResultQ, m => (int)m["sample_no"] == 201);
                var loc = Flow.Msg(Flow.OrbitQ, m => (string)m["sample_no"] == "900201");
                Assert.Equal("SS|RSM1|12|5", loc["message_type"] + "|" + loc["model_name"] + "|" + loc["rack_id"] + "|" + loc["position"]);
                // Exactly one order file must be written: an order for test RT on sample 900201
                // that carries the C action code.
                string order = File.ReadAllText(Directory.GetFiles(env.OrderDir, "*.txt").Single());
                Assert.Contains("O|1|900201||^^^RT|", order);
                Assert.Contains("||||C||", order);
                var qc = env.Api.Server.Collection("qcSamples")[0];
                // Afterwards the sample's run count is reset to 0 and retrieval is switched off.
                Assert.Equal("0False", (string)qc["run_count"] + (string)qc["retrive_status"]);
            }
        }

        [Fact]
        public void OkFilesAreCopiedToLisBackedUpAndOnlyQcResultsOfKnownTestsKept()
        {
            const string type = "DxA 5000";
            string bak = "bak-" + Guid.NewGuid().ToString("N");
            // Backup goes into a fresh folder under the base directory, so the check below sees
            // only this test's file.
            Utils.SetConfig("isEnableBakResult", "true");
            Utils.SetConfig("bakResultPath", bak);
            using (var env = Flow.Start(type, e => e.Config["result_autocopy_tolis"] = true))
            {
                // The lone file has no .ok marker, patient is not a QC sample number, and qc holds
                // an unknown test XXX beside GLU.
                Flow.Drop(env, "lone", "900201", false, Flow.RLine(type, "GLU", "5.7"));
                Flow.Drop(env, "patient", "123456", true, Flow.RLine(type, "GLU", "5.8"));
                Flow.Drop(env, "qc", "900201", true, Flow.RLine(type, "XXX", "9.9"), Flow.RLine(type, "GLU", "5.6"));
                // Waits until both marked files and their markers are gone, leaving only lone.txt.
                Flow.Until(() => Directory.GetFiles(env.ResultDir).Length == 1);
                // Only the GLU result of the QC file is stored; the patient file and the XXX
                // record give no row.
                Assert.Equal("5.6", Flow.Row().result);
                Assert.True(File.Exists(env.ResultDir + "lone.txt"));
                // Both marked pairs are copied to the LIS folder, including the patient pair.
                Assert.Equal("patient.ok,patient.txt,qc.ok,qc.txt", string.Join(",", Directory.GetFiles(env.LisDir).Select(Path.GetFileName).OrderBy(x => x)));
                string day = Path.Combine(AppContext.BaseDirectory, bak, DateTime.Now.ToString("yyyy-MM-dd"));
                // Only the QC file is backed up, in a folder named by today's date and renamed to
                // name_sample.
                Assert.Equal("qc_900201.txt", Path.GetFileName(Directory.GetFiles(day).Single()));
            }
        }

        [Fact]
        public void WestgardOutcomesThroughEachWriter()
        {
            // These are the z-scores posted as history for sample 201 before each case: one at
            // +2.15, or three or ten at +1.5.
            double[] one = { 2.15 }, three = Enumerable.Repeat(1.5, 3).ToArray(), ten = Enumerable.Repeat(1.5, 10).ToArray();
            // R is the rule switched on (1 to 6, 7 for all, 0 for no range), V the instrument
            // value, H the history, C the expected comment and S the expected test-program status.
            // By the cross-level comment below, 5.95 sits at +2.25 SD. Alone it passes +2 SD (W:1
            // 2s). After +2.15 it makes two in a row past 2 SD (2_2s). After three at +1.5 it
            // makes four past 1 SD (4_1s). After ten at +1.5 it makes eleven on one side (10s).
            var cases = new[]
            {
                new { R = 2, V = "5.6", H = one, C = "QC OK", S = "I" },
                new { R = 2, V = "6.3", H = one, C = "O:1_3s", S = "R" }, // rerun posted: the program keeps its rerun status
                new { R = 2, V = "5.95", H = one, C = "W:1 2s", S = "W" },
                new { R = 3, V = "5.95", H = one, C = "O:2_2s", S = "O" },
                new { R = 5, V = "5.95", H = three, C = "O:R_41s", S = "O" }, // this result and three before it
                new { R = 6, V = "5.95", H = ten, C = "O:R_10s", S = "O" },
                new { R = 0, V = "5.6", H = one, C = "SD is null", S = "O" }, // no range: no z-score
                new { R = 7, V = "5.95", H = one, C = "O:2_2s", S = "O" },    // R = 7: every rule on, 2_2s is judged past 1_3s
                new { R = 7, V = "5.95", H = three, C = "O:R_41s", S = "O" }, // and 4_1s past 2_2s and R_4s
            };
            using (var env = Flow.Start("POWER EXPRESS"))
            {
                var api = env.Api.Server;
                var rule = api.Collection("rules")[0];
                var tp = api.Collection("testPrograms")[0];
                var prog = AppData.Instance.ListTestProgram.First(x => x.test_program_code == "1001");
                foreach (var type in new[] { "POWER EXPRESS", "DxA 5000", "Simens", "Accelerator A3600", "Abbott AlinIQ AMS", "SolraVel" })
                {
                    AppData.Instance.AutomationType.automation_type_name = type;
                    foreach (var c in cases)
                    {
                        // The API server reads these collections while serving the program, so
                        // they are changed under its SyncRoot.
                        lock (api.SyncRoot)
                        {
                            for (int i = 1; i <= 6; i++) rule["r" + i] = i == c.R || c.R == 7;
                            // Auto rerun is on only for the 1_3s case, which must add exactly one
                            // run task, as the second assert checks.
                            rule["auto_rerun"] = c.C == "O:1_3s";
                            // Status is reset to P so each case's posted status is seen afresh.
                            tp["result_status"] = "P";
                            api.Collection("results").Clear();
                            for (int i = 0; i < c.H.Length; i++)
                                api.Collection("results").Add(new JObject { { "sample_no", 201 }, { "test_name_code", 31 }, { "instrument_code", 101 }, { "result_sd", c.H[i] }, { "complete_date_time", "2024-06-02 0" + i + ":00:00" } });
                        }
                        // Range_ID 0 leaves the program without a range, which gives the SD is
                        // null case.
                        prog.Range_ID = c.R == 0 ? 0 : 1;
                        int reruns = api.Collection("runTasks").Count;
                        new LocalResult().ClearResult();
                        Flow.Analyse(type, c.V);
                        var rows = new LocalResult().IListResult(101);
                        // The type is prefixed on both sides so that a failure names the writer.
                        Assert.Equal(type + ":" + c.C + ":" + c.S, type + ":" + string.Join(",", rows.Select(r => r.comment)) + ":" + tp["result_status"]);
                        Assert.Equal(type + (c.C == "O:1_3s" ? 1 : 0), type + (api.Collection("runTasks").Count - reruns));
                    }
                    // across levels, every rule on: level 2 (202) of the instrument at +2.5 SD, then level 1 at +2.25 or -2.5 SD
                    lock (api.SyncRoot)
                    {
                        api.Collection("results").Clear();
                        api.Collection("results").Add(new JObject { { "sample_no", 202 }, { "test_name_code", 31 }, { "instrument_code", 101 }, { "result_sd", 2.5 }, { "complete_date_time", "2024-06-02 00:00:00" } });
                    }
                    // These two run with every rule on, as left by the last case. +2.25 after
                    // level 2's +2.5 is a 2_2s across levels. -2.5 after +2.5 spans 5 SD, which is
                    // an R_4s. Both must reject the result.
                    foreach (var x in new[] { Tuple.Create("5.95", Bll.RuleStatus.O2_2S_CROSS_LEVEL), Tuple.Create("5.0", Bll.RuleStatus.OR_4S) })
                    {
                        new LocalResult().ClearResult();
                        Flow.Analyse(type, x.Item1);
                        var cross = new LocalResult().IListResult(101).Single();
                        Assert.Equal(type + ":" + x.Item2 + ":True", type + ":" + (Bll.RuleStatus)cross.rule_status + ":" + cross.is_reject);
                    }
                    // The newest run task is the one the 1_3s case added.
                    var rerun = api.Collection("runTasks").Last();
                    Assert.Equal(type + ":101,201,1001,GLU", type + ":" + rerun["instrument_code"] + "," + rerun["sample_code"] + "," + rerun["test_program_code"] + "," + rerun["lis_code"]);
                    // on a machine whose culture writes decimals with a comma the instrument's "5.6" is still 5.6
                    lock (api.SyncRoot) api.Collection("results").Clear();
                    new LocalResult().ClearResult();
                    TestEnv.InCommaCulture(() => Flow.Analyse(type, "5.6"));
                    Assert.Equal(type + ":QC OK", type + ":" + new LocalResult().IListResult(101).Single().comment);
                }
            }
        }

        [Fact]
        public void RemoveStaleResultsDeletesOldBackupsAfter23AndMovesClearDataTime()
        {
            // Sets up a dated folder past the retention period, a file directly under the backup
            // root, and today's folder, which must survive.
            string bak = "bak-" + Guid.NewGuid().ToString("N"), dir = AppContext.BaseDirectory + bak, tz = Environment.GetEnvironmentVariable("TZ");
            string old = Path.Combine(dir, "2024-01-01", "a.txt"), top = Path.Combine(dir, "b.txt"), keep = Path.Combine(dir, DateTime.Now.ToString("yyyy-MM-dd"), "c.txt");
            foreach (var f in new[] { old, top, keep })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(f));
                File.WriteAllText(f, "");
            }
            // Both old entries are three months old, the last cleanup was two months ago and
            // retention is one month, so a cleanup is due.
            File.SetLastWriteTime(old, DateTime.Now.AddMonths(-3));
            File.SetLastWriteTime(top, DateTime.Now.AddMonths(-3));
            var last = DateTime.Now.AddMonths(-2);
            Utils.SetConfig("clearDataTime", last.ToString());
            Utils.SetConfig("clearDbAndResultFileMonth", "1");
            Utils.SetConfig("bakResultPath", bak);
            // the cleanup runs only after 23:00 local time: move this process's clock into that hour by its time zone
            int off = (23 - DateTime.UtcNow.AddSeconds(15).Hour + 24) % 24;
            if (off > 14) off -= 24;
            TestEnv.SetTimeZone("Etc/GMT" + (off > 0 ? "-" : "+") + Math.Abs(off));
            try
            {
                ResultProcessor.Instance.RemoveStaleResults();
                // The wait ends when clearDataTime has moved more than a day past its old value.
                Flow.Until(() => Utils.GetConfig("clearDataTime", last) > last.AddDays(1));
                Assert.False(File.Exists(top));
                // The whole dated folder is removed, not only its file.
                Assert.False(Directory.Exists(Path.GetDirectoryName(old)));
                Assert.True(File.Exists(keep));
            }
            finally
            {
                TestEnv.SetTimeZone(tz);
                Utils.SetConfig("clearDbAndResultFileMonth", "0");
                Utils.SetConfig("bakResultPath", "QcResultFile");
                Directory.Delete(dir, true); // the loop keeps running: leave it nothing to clean
            }
        }
    }

    /// <summary>
    /// Shares the SqlEnv fixture of the Sql collection, so xUnit does not run it in parallel with
    /// RmsTests.
    /// </summary>
    [Collection("Sql")]
    public class DxA5000ResultTests
    {
        readonly SqlEnv sql;
        public DxA5000ResultTests(SqlEnv sql) { this.sql = sql; }

        [Fact]
        public void ResultAndM103TrackLineReachQueuesAndRms()
        {
            const string type = "DxA 5000";
            string bak = "bak-" + Guid.NewGuid().ToString("N");
            // Sample 900201 is programmed on tube 501 with channel 1 (GLU) and channel 2 (VAU1),
            // both loaded.
            sql.Seed("INSERT INTO beckman.Programmation (ProgID,Tubid,sampleid) VALUES (11,501,'900201')",
                "INSERT INTO beckman.CHIMANA (ANAID,CHIANACODE,CHIID) VALUES (2001,'GLU',1),(2001,'VAU1',2)",
                "INSERT INTO beckman.ANALYSE (TUBID,CHIID,ACHARGER) VALUES (501,1,1),(501,2,1)");
            // The mapping names AU5800-1, the instrument in the track line below, together with
            // the VAU1 code.
            Utils.SetConfig("DxA5000InstrumentTestMapping", "DXC700AU-1,AU5800-1,VAU1");
            Utils.SetConfig("isEnableBakResult", "false");
            Utils.SetConfig("bakResultPath", bak);
            using (var env = Flow.Start(type))
            {
                Flow.Drop(env, "r1", "900201", true, Flow.RLine(type, "GLU", "5.6"),
                    "M|1|103|900201^5^1^0^3^P||20240603120000|F^1|S^2||AnalyzerA|DxI|Rack01|3|1|^AU5800-1^");
                Assert.Equal("QC OK", Flow.Row().comment);
                Flow.Msg(Flow.ResultQ, m => (int)m["sample_no"] == 201);
                Flow.Msg(Flow.OrbitQ, m => (string)m["sample_no"] == "900201" && (string)m["message_type"] == "103");
                // After the track line only channel 1 is left on tube 501, so the VAU1 row is
                // gone.
                Assert.Equal("1", sql.Col("SELECT CHIID FROM beckman.ANALYSE WHERE TUBID=501"));
                // Backup is off, so no backup folder is created.
                Assert.False(Directory.Exists(AppContext.BaseDirectory + bak));
            }
        }
    }

    /// <summary>WestgardBll's judgement on the models the writers hand it.</summary>
    public class WestgardBllTests
    {
        /// <summary>
        /// Instrument 101 has database id 1, GLU is test 31, and the program has a range.
        /// </summary>
        static readonly Model.APIModel.Instrument Au01 = new Model.APIModel.Instrument { id = 1, instrument_code = "101" };
        static readonly Model.APIModel.QCLevelTestItem Glu = new Model.APIModel.QCLevelTestItem { test_name_id = "31" };
        static readonly Model.TestProgram Program = new Model.TestProgram { Range_ID = 1 };
        /// <summary>
        /// Returns a new list on each call with one enabled QC sample: number 900201, code 201, on
        /// instrument 101.
        /// </summary>
        static List<Model.APIModel.QCSample> Samples() { return new List<Model.APIModel.QCSample> { new Model.APIModel.QCSample { id = 1, qc_sample_code = "201", qc_sample_no = "900201", instrument_code = "101", enable = true } }; }

        [Fact]
        public void CopiesWithoutCallerJudgeTheSampleOwnHistory()
        {
            // sample 201 (database id 1) of instrument 101 (database id 1): +2.5 SD, then nine at +1.5 SD
            var history = Enumerable.Range(0, 10).Select(i => new Model.QcResult { Instrument_ID = 101, Sample_ID = 201, Test_Name_ID = 31, Result_SD = i == 0 ? 2.5 : 1.5 }).ToList();
            // Against a current +2.5, this history gives two past 2 SD (2_2s), four past 1 SD
            // (4_1s) and ten on one side (10s).
            foreach (var rule in new[] { "3:O:2_2s", "5:O:R_41s", "6:O:R_10s" })
            {
                int r = int.Parse(rule.Substring(0, 1));
                // Only the one rule under test is on.
                var westgard = new Model.Westgard { R3 = r == 3, R5 = r == 5, R6 = r == 6 };
                var pe = new WestgardBll().GetAPIResult(new AstmBeckmanPE.ResultModel { Result_SD = 2.5 }, Au01, Samples(), Program, Glu, westgard, history);
                var abbott = new WestgardBll().GetAPIResult(new AstmAbbott.AbbottResultModel { Result_SD = 2.5 }, Au01, Samples(), Program, Glu, westgard, history);
                // Both result models must reach the same comment for each rule.
                Assert.Equal(rule + "|" + rule, r + ":" + pe.Comment + "|" + r + ":" + abbott.Comment);
            }
        }

        [Fact]
        public void SampleNumberWithoutEnabledSampleIsStillJudged()
        {
            var westgard = new Model.Westgard { R3 = true };
            // 999999 matches no enabled sample, so sample_no comes back 0; even so, with only R3
            // on and no history, +2.5 SD still gives the warning.
            var pe = new WestgardBll().APIAddResult(new AstmBeckmanPE.ResultModel { Result_SD = 2.5 }, Au01, Samples(), "999999", Program, Glu, westgard, new List<Model.QcResult>());
            Assert.Equal("0:W:1 2s", pe.sample_no + ":" + pe.comment);
            var abbott = new WestgardBll().APIAddResultAbbott(new AstmAbbott.AbbottResultModel { Result_SD = 2.5 }, Au01, Samples(), "999999", Program, Glu, westgard, new List<Model.APIResult>());
            Assert.Equal("0:W:1 2s", abbott.sample_no + ":" + abbott.comment);
            var ams = new WestgardBll().APIAddResultAbbottAlinIQAMS(new AstmAbbottAlinIQAMS.AbbottResultModel { Result_SD = 2.5 }, Au01, Samples(), "999999", Program, Glu, westgard, new List<Model.APIResult>());
            Assert.Equal("0:W:1 2s", ams.sample_no + ":" + ams.comment);
        }
    }
}
