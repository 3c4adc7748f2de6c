/*
 * Runs the program's start-up chain against the API server and checks the AppData it fills.
 * UpdateConfiguration reruns the same two initialization steps after clearing the file cache, as a
 * config refresh does. Each test builds its own AppEnv with extra instrument, done-message and
 * auto-copy settings, and Dispose puts OnlyPrintBarcode back. A second class checks that
 * App.xaml's StartupUri names a page compiled into the assembly resources.
 */
using System;
using System.IO;
using System.Linq;
using Bll;
using Common;
using Newtonsoft.Json.Linq;
using SMARTQC;
using SMARTQC.Services;
using Xunit;

namespace SmartQC.Tests.Startup
{
    /// <summary>MainWindow.ContinueInitialization and the "update configuration" round against the API stand-in.</summary>
    public class StartupTests : IDisposable
    {
        private readonly AppEnv env = new AppEnv(configure: c =>
        {
            c["qc_instrument_list"] = "1,GLU,1,5,CREA,1,5;2,TSH,2,5";
            c["donemessage_and_sample"] = "900201,22掉瓶;900203,293故障";
            c["result_autocopy_tolis"] = true;
        });
        /// <summary>
        /// OnlyPrintBarcode is a shared config key one test turns on, so it is reset here after
        /// every test.
        /// </summary>
        public void Dispose() { Utils.SetConfig("OnlyPrintBarcode", "false"); env.Dispose(); }

        private static AppData App { get { return AppData.Instance; } }
        /// <summary>
        /// Values are sorted as strings, so the checks do not depend on the order the API returned
        /// them in.
        /// </summary>
        private static string Codes<T>(System.Collections.Generic.IEnumerable<T> items, Func<T, object> f) { return string.Join(",", items.Select(f).Select(o => o.ToString()).OrderBy(s => s)); }

        private static void UpdateConfiguration()
        {
            // The cache is cleared before the two initialization steps, which then run in the same
            // order as at start.
            FileCacheHelper.Clear();
            InitializeAppDataFromAPI.Instance.Initialize();
            InitializeConfigurationService.Instance.InitializeWithoutProgress();
        }

        [Fact]
        public void StartUpFillsAppDataOpensMqAndCreatesTheFolders()
        {
            env.Start();
            Assert.Equal("key_data=token,automationcode=3", string.Join(",", App.DicGetHeaders.Select(h => h.Key + "=" + h.Value)));
            Assert.Equal("C001", App.CustomerModel.customer_code);
            Assert.Equal("DxA 5000 line 1", App.AutomationModel.automation_name);
            Assert.Equal("DxA 5000", App.AutomationType.automation_type_name);
            Assert.Equal(".ok", App.Configuration.Okfile_ExtendName);
            Assert.Equal("101,102", Codes(App.Instruments, i => i.instrument_code));
            Assert.Equal("1001,1002,1003,1004", Codes(App.ListTestProgram, p => p.test_program_code));
            Assert.Equal("DxC 700 AU,DxI 800", Codes(App.ListInstrumentModel, m => m.Instrument_Model_Name));
            Assert.Equal("1:CREA,1:GLU,2:TSH", Codes(App.InstrumentAndTests, t => t.InsID + ":" + t.TestName));
            Assert.Equal("900201:22掉瓶,900203:293故障", Codes(App.DoneMessageAndSamples, d => d.SampleID + ":" + d.Message));
            Assert.Equal("900201,900202,900203", Codes(App.QcSamples, s => s.qc_sample_no));
            Assert.True(App.MQConn.IsOpen);
            Assert.True(Directory.Exists(env.OrderDir) && Directory.Exists(env.LisDir) && Directory.Exists("QcResultFile"));

            App.MQConn.Dispose();
            Utils.SetConfig("OnlyPrintBarcode", "true");
            // With OnlyPrintBarcode true, a fresh initialization leaves MQConn null instead of
            // opening a connection.
            InitializeAppDataFromAPI.Instance.Initialize();
            Assert.Null(App.MQConn);
        }

        [Fact]
        public void UpdateConfigurationRoundLeavesAppDataAsAFirstRoundWould()
        {
            env.Start();
            // The edits are made under SyncRoot, since the API server may be reading its
            // collections on another thread.
            lock (env.Api.Server.SyncRoot)
            {
                env.Api.Server.Collection("automations")[0]["automation_name"] = "line 1 renamed";
                foreach (var name in new[] { "instruments", "qcSamples", "testPrograms" })
                    foreach (var o in env.Api.Server.Collection(name).Children<JObject>().Where(o => (string)o["instrument_code"] == "102").ToList()) o.Remove();
                var added = (JObject)env.Api.Server.Collection("testPrograms")[0].DeepClone();
                added["id"] = 5; added["test_program_code"] = "1005";
                env.Api.Server.Collection("testPrograms").Add(added);
                env.Config["qc_instrument_list"] = "";
                env.Config["donemessage_and_sample"] = "";
                env.Config["order_file_path"] = env.Root + "/Order2/";
            }
            UpdateConfiguration();
            // The headers are replaced, not appended, so there are still two after a second round.
            Assert.Equal(2, App.DicGetHeaders.Count);
            Assert.Equal("line 1 renamed", App.AutomationModel.automation_name);
            Assert.Equal("101", Codes(App.Instruments, i => i.instrument_code));
            Assert.Equal("1001,1002,1003,1005", Codes(App.ListTestProgram, p => p.test_program_code));
            Assert.Equal("DxC 700 AU", Codes(App.ListInstrumentModel, m => m.Instrument_Model_Name));
            Assert.Empty(App.InstrumentAndTests);
            Assert.Empty(App.DoneMessageAndSamples);
            Assert.Equal("900201,900202", Codes(App.QcSamples, s => s.qc_sample_no));
            Assert.True(Directory.Exists(env.Root + "/Order2/"));
        }

        [Fact]
        public void UnknownCustomerOrMissingAutomationStopsTheChain()
        {
            env.Start();
            Action<string, string> stops = (customer, automation) =>
            {
                Utils.SetConfig("customerCode", customer);
                Utils.SetConfig("AutomationCode", automation);
                // A wrong customer, a wrong automation code and an empty automation list all end
                // with the same exception and message.
                var ex = Assert.Throws<Exception>(() => UpdateConfiguration());
                Assert.Equal("自动化模型未加载", ex.Message);
            };
            stops("NOPE", "A01");
            stops("C001", "A99");
            env.Api.Server.Collection("automations").Clear();
            stops("C001", "A01");
        }

        [Fact]
        public void ProgramListTheQcStatusReadsShowsPostedStatuses()
        {
            env.Start();
            // Posts "I" for 1001 and "O" for 1003 on sample 201. The listing for instrument 101
            // must show them, while 1002 keeps "P".
            new TestProgramBll().UpdateTestProgramStatus("I", false, "1001", "201", App.DicGetHeaders);
            new TestProgramBll().UpdateTestProgramStatus("O", false, "1003", "201", App.DicGetHeaders);
            var tests = new TestProgramBll().APIGetListTestProgram(101, "", App.DicGetHeaders);
            Assert.Equal("1001:I,1002:P,1003:O", Codes(tests, p => p.test_program_code + ":" + p.Result_Status));
        }
    }

    /// <summary>The start: App.xaml's StartupUri names a page the build put in SMARTQC.g.resources.</summary>
    public class StartupUriTests
    {
        [Fact]
        public void StartupUriNamesTheCompiledMainWindow()
        {
            // Walks up from the output folder until it finds the solution file, to reach App.xaml
            // in the source tree.
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "SmartQC.sln"))) dir = dir.Parent;
            var appXaml = System.Xml.Linq.XElement.Load(Path.Combine(dir.FullName, "SMARTQC/App.xaml"));
            // The page path is changed to .baml and lowercased to match the keys in the compiled
            // resource list.
            string baml = Path.ChangeExtension((string)appXaml.Attribute("StartupUri"), ".baml").ToLowerInvariant();
            using (var stream = typeof(AppData).Assembly.GetManifestResourceStream("SMARTQC.g.resources"))
            using (var reader = new System.Resources.ResourceReader(stream))
                Assert.Contains(baml, reader.Cast<System.Collections.DictionaryEntry>().Select(e => (string)e.Key));
        }
    }
}
