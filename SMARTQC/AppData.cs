/*
 * Holds the application's shared state in one lazily created instance: a RabbitMQ connection,
 * sockets, lists of instruments, QC samples and test programs, request headers, configuration, and
 * customer and automation models. Callers reach all of it through Instance. Every collection
 * property starts empty, so code can enumerate it before any data is loaded, while the connection
 * and socket properties stay null until something assigns them.
 */
using Model;
using RabbitMQ.Client;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Security.Policy;
using Instrument = Model.APIModel.Instrument;

namespace SMARTQC
{
    public class AppData
    {
        private static AppData _instance;
        private static readonly object _lock = new object();
        public static AppData Instance
        {
            get
            {
                // Double-checked locking: this outer test skips the lock once the instance exists,
                // and the second test inside the lock makes sure that two threads which both saw
                // null create only one AppData.
                if (_instance == null)
                {
                    // 如果实例不存在，则线程安全地创建实例
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new AppData();
                        }
                    }
                }
                return _instance;
            }
        }
        // 私有化构造函数，避免外部直接创建实例
        private AppData()
        {
        }

        /// <summary>
        /// Assigned from outside; null until a connection is set.
        /// </summary>
        public IConnection MQConn { get; set; }
        public bool CanCreateOrderList { get; set; }

        public List<Instrument> Instruments { get; set; } = new List<Instrument>();

        public List<InstrumentModel> ListInstrumentModel { get; set; } = new List<InstrumentModel>();

        public List<Model.APIModel.QCSample> QcSamples { get; set; } = new List<Model.APIModel.QCSample>();

        public List<TestProgram> ListTestProgram { get; set; } = new List<TestProgram>();

        public List<QcLevelTestItem> ListQCLevelTestItem { get; set; } = new List<QcLevelTestItem>();
        /// <summary>
        /// Keyed by int and concurrent, so entries can be added and removed from several threads
        /// without a separate lock.
        /// </summary>
        public ConcurrentDictionary<int, RunTask> CondicRunTasks { get; set; } = new ConcurrentDictionary<int, RunTask>();

        public Dictionary<string, string> DicGetHeaders { get; set; } = new Dictionary<string, string>();

        public Configuration Configuration { get; set; } = new Configuration();

        public Model.APIModel.Customer CustomerModel { get; set; } = new Model.APIModel.Customer();

        public Model.APIModel.Automation AutomationModel { get; set; } = new Model.APIModel.Automation();

        public Model.APIModel.AutoMationType AutomationType { get; set; } = new Model.APIModel.AutoMationType();

        //用于数据排查重传，控制删除
        public Socket VirRALMETECSocket { get; set; }

        public Socket TrackConnectSocket { get; set; }
        public Socket OrderSocket { get; set; }
        public Socket ResultSocket { get; set; }

        public List<MelneRo.InstrumentAndTestName> InstrumentAndTests { get; set; } = new List<MelneRo.InstrumentAndTestName>();

        public List<MelneRo.qcSampleAndMessage> DoneMessageAndSamples { get; set; } = new List<MelneRo.qcSampleAndMessage>();

        /// <summary>
        /// Three separate lists of test programs, each starting empty and filled independently.
        /// </summary>
        public List<TestProgram> ListInControl { get; set; } = new List<TestProgram>();
        public List<TestProgram> ListOutControl { get; set; } = new List<TestProgram>();
        public List<TestProgram> ListPendingControl { get; set; } = new List<TestProgram>();
    }
}
