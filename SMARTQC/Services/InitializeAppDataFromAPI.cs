/*
 * Loads the application's shared data from the web API into AppData in a fixed order: customer,
 * then automation line, then automation type and configuration in parallel, then instruments with
 * their test programs and instrument models. It finishes by opening the RabbitMQ connection unless
 * only barcode printing is configured. Each step needs the previous result, so a null customer or
 * automation ends the load early with AutomationModel set to null. Lookups send the headers in
 * DicGetHeaders, which carry the token key and, once the automation is found, its code.
 * Collections are filled from thread-pool tasks, with a lock wherever several tasks append to the
 * same list.
 */
using Bll;
using Bll.APIInfoToClient;
using Common;
using RALMETECBll;
using MelneRo;
using Model;
using Model.APIModel;
using SMARTQC.Services.Jobs;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SMARTQC.Services
{
    /// <summary>
    /// Process-wide singleton whose Initialize can be called again to reload, because it clears the
    /// collections it fills before refilling them.
    /// </summary>
    public class InitializeAppDataFromAPI
    {
        private static InitializeAppDataFromAPI _instance = null;
        private static readonly object _lock = new object();

        private InitializeAppDataFromAPI() { }

        public static InitializeAppDataFromAPI Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        // The second check inside the lock stops two threads that both saw null
                        // from each creating an instance.
                        if (_instance == null)
                        {
                            _instance = new InitializeAppDataFromAPI();
                        }
                    }
                }
                return _instance;
            }
        }

        public void Initialize()
        {
            // Clearing the headers first matters because Dictionary.Add throws on a duplicate key,
            // so a repeated Initialize would otherwise fail at the key_data or automationcode Add.
            AppData.Instance.DicGetHeaders.Clear();
            AppData.Instance.ListTestProgram.Clear();
            AppData.Instance.ListInstrumentModel.Clear();
            AppData.Instance.InstrumentAndTests.Clear();
            AppData.Instance.DoneMessageAndSamples.Clear();
            AppData.Instance.DicGetHeaders.Add("key_data", Utils.GetConfig("tokenkey"));
            string customerCode = Utils.GetConfig("customerCode");
            string automationCode = Utils.GetConfig("AutomationCode");
            var customerTask = Task.Run(() =>
            {
                var result = new Bll.Customer().APIGetCustomer(customerCode,AppData.Instance.DicGetHeaders);
                if (result != null)
                {
                    AppData.Instance.CustomerModel = result;
                }
                return result;
            });
            // Blocks until the customer is loaded, because the automation lookup needs
            // customerModel.id.
            var customerModel = customerTask.Result;
            //读取自动线设置
            if (customerModel == null)
            {
                AppData.Instance.AutomationModel = null;
                return;
            }
            var automationTask = Task.Run(() =>
            {
                var result = new AutomationBll().APIGetAutomation(customerModel.id, automationCode,AppData.Instance.DicGetHeaders);
                if (result != null)
                {
                    AppData.Instance.AutomationModel = result;
                }
                return result;
            });
            var automationModel = automationTask.Result;
            if (automationModel == null)
            {
                AppData.Instance.AutomationModel = null;
                return;
            }

            if (!string.IsNullOrEmpty(automationModel.automation_code))
            {
                AppData.Instance.DicGetHeaders.Add("automationcode", automationModel.automation_code);
            }
           //添加任务
            //获取自动线类型
            var ATypeTask = Task.Run(() =>
            {
                var result = new AutomationTypeBll().APIGetAutomationType(automationModel.automation_type_id,AppData.Instance.DicGetHeaders);
                if (result != null)
                {
                    AppData.Instance.AutomationType = result;
                }
                return result;
            });

            // The type and configuration lookups depend only on automationModel, so they run side
            // by side and are joined by the WaitAll below.
            var ConfigTask = Task.Run(() =>
            {
                var result = new ConfigurationBll().APIGetConfiguration(automationModel.automation_code, AppData.Instance.DicGetHeaders);
                if (result != null)
                {
                    AppData.Instance.Configuration = result;
                }
                return result;
            });

            Task.WaitAll(ATypeTask, ConfigTask);
            
            // AutomationType and Configuration are not cleared at the start, and the tasks write
            // only non-null results, so a null API answer leaves a value from an earlier
            // Initialize in place.
            if (AppData.Instance.AutomationType == null)
            {
                AppData.Instance.AutomationType = ATypeTask.Result;
            }

            if (AppData.Instance.Configuration == null)
            {
                AppData.Instance.Configuration = ConfigTask.Result;
            }
            //添加任务
            
            List<Task> TasksList = new List<Task>();
            //获取仪器线类型
            var InstrumentsTask = Task.Run(() =>
            {
                // int.Parse throws a FormatException if automation_code is not numeric; it
                // surfaces, wrapped in an AggregateException, when InstrumentsTask.Result is read.
                return new InstrumentBll().APIGetInstruments(int.Parse(automationModel.automation_code), AppData.Instance.DicGetHeaders);
            });
            // Configuration is read after the WaitAll above, and each optional list load is queued
            // only when its configuration string is non-empty.
            if (AppData.Instance.Configuration != null)
            {
                if (!string.IsNullOrEmpty(AppData.Instance.Configuration.Qc_Instrument_List))
                {
                    TasksList.Add(Task.Run(() =>
                    {
                        return  AppData.Instance.InstrumentAndTests = new InstrumentAndTestNameBll().GetInstrumentAndTestNames(AppData.Instance.Configuration.Qc_Instrument_List);
                    }));
                        }
                if (!string.IsNullOrEmpty(AppData.Instance.Configuration.Donemessage_And_Sample))
                {
                    TasksList.Add(Task.Run(() =>
                    {
                        return AppData.Instance.DoneMessageAndSamples = new QcSampleAndMessageBll().GetDoneMessageAndSamples(AppData.Instance.Configuration.Donemessage_And_Sample);
                    }));
                }
            }

            // Blocks until the instrument list arrives while the configuration-list tasks keep
            // running.
            AppData.Instance.Instruments = InstrumentsTask.Result;

            if (AppData.Instance.Instruments != null && AppData.Instance.Instruments.Count > 0)
            {
                // 优化 tempInstrumentModelType 的访问，确保线程安全
                ConcurrentBag<string> tempInstrumentModelType = new ConcurrentBag<string>();
                // Instruments are grouped by index / 5 into batches of up to five, one task per
                // batch: 12 instruments give indexes 0–4, 5–9 and 10–11, so three tasks handle 5,
                // 5 and 2 instruments in sequence.
                foreach (var batch in AppData.Instance.Instruments.Select((instrument, index) => new { instrument, index })
                                                                    .GroupBy(x => x.index / 5) // 每批 5 个 Task
                                                                    .Select(g => g.Select(x => x.instrument).ToList()))
                {
                    TasksList.Add(Task.Run(() =>
                    {
                        foreach (var item in batch)
                        {
                            var result = new TestProgramBll().APIGetListTestProgram(int.Parse(item.instrument_code), "", AppData.Instance.DicGetHeaders);
                            // Several batch tasks append to the same list, so each add is made
                            // under a lock on the list itself, as the model loop below also does.
                            lock (AppData.Instance.ListTestProgram)
                            {
                                AppData.Instance.ListTestProgram.AddRange(result);
                            }
                            if (!tempInstrumentModelType.Contains(item.instrument_model_code))
                            {
                                tempInstrumentModelType.Add(item.instrument_model_code);
                            }
                        }
                    }));
                }
                // Every batch must finish before the model codes are read, or the bag could still
                // be growing; this wait also covers the configuration tasks queued earlier.
                Task.WaitAll(TasksList.ToArray());
                if (tempInstrumentModelType.Count > 0)
                {
                    foreach (var batch in tempInstrumentModelType.Select((model, index) => new { model, index })
                                                                 .GroupBy(x => x.index / 5) // 每批 5 个 Task
                                                                 .Select(g => g.Select(x => x.model).ToList()))
                    {
                        // New tasks go into the same TasksList, so the final WaitAll waits for
                        // them together with the tasks that have already finished.
                        TasksList.Add(Task.Run(() =>
                        {
                            foreach (var item in batch)
                            {
                                var result = new InstrumentBll().APIGetInstrumentModel(item, AppData.Instance.DicGetHeaders);
                                lock (AppData.Instance.ListInstrumentModel)
                                {
                                    AppData.Instance.ListInstrumentModel.Add(result);
                                }
                            }
                        }));
                    }
                }
            }

            // Waits for the instrument model tasks, or only for the configuration-list tasks when
            // no instruments were returned.
            if (TasksList.Count > 0)
            { Task.WaitAll(TasksList.ToArray()
            );
            }

            // OnlyPrintBarcode defaults to false when unset, so a queue connection is opened
            // unless the setting is true.
            if (!Utils.GetConfig<bool>("OnlyPrintBarcode", false))
            {
                AppData.Instance.MQConn = new MyRabbitMQ().connection();
            }
            else
            {
                AppData.Instance.MQConn = null;
            }
        }

    }
}
