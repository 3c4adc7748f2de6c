using System;
using System.IO;
using Common;
using Newtonsoft.Json.Linq;
using SMARTQC;
using SMARTQC.Services;

namespace SmartQC.Tests
{
    /// <summary>
    /// The program's start-up against the API stand-in, as MainWindow.ContinueInitialization runs it:
    /// appSettings customerCode/AutomationCode/tokenkey, the automation type and configuration set in the
    /// stand-in's store (folders under a temporary root), then InitializeAppDataFromAPI and InitializeConfigurationService.
    /// </summary>
    internal sealed class AppEnv : IDisposable
    {
        public readonly ApiEnv Api = new ApiEnv();
        public readonly string Root = TestEnv.TempDir();
        public JObject Config { get { return (JObject)Api.Server.Collection("configurations")[0]; } }

        /// <summary>Folders end in '/' so that the Windows '\' the Configuration model appends stays inside them.</summary>
        public string OrderDir { get { return Path.Combine(Root, "Order") + "/"; } }
        public string ResultDir { get { return Path.Combine(Root, "Result") + "/"; } }
        public string LisDir { get { return Path.Combine(Root, "Lis") + "/"; } }

        public AppEnv(string automationType = "DxA 5000", Action<JObject> configure = null)
        {
            Api.Server.Collection("automationTypes")[0]["automation_type_name"] = automationType;
            Config["order_file_path"] = OrderDir;
            Config["result_file_path"] = ResultDir;
            Config["lisresult_file_path"] = LisDir;
            if (configure != null) configure(Config);
            Directory.CreateDirectory(ResultDir); // the result loop, once started, reads each env's folder: a missing one makes it wait 60 s
            Utils.SetConfig("tokenkey", "token");
            Utils.SetConfig("customerCode", "C001");
            Utils.SetConfig("AutomationCode", "A01");
            Utils.SetConfig("OnlyPrintBarcode", "false");
        }

        /// <summary>Runs the start-up chain (InitializeAppDataFromAPI, then InitializeConfigurationService).</summary>
        public AppEnv Start()
        {
            InitializeAppDataFromAPI.Instance.Initialize();
            InitializeConfigurationService.Instance.InitializeWithoutProgress();
            return this;
        }

        public void Dispose()
        {
            if (AppData.Instance.MQConn != null) AppData.Instance.MQConn.Dispose();
            AppData.Instance.MQConn = null;
            Api.Dispose();
        }
    }
}
