/*
 * Sends automatic quality-control orders for one instrument at a time, through a single shared
 * instance. AutoRunQC stores a UI message callback, reports start-up and launches AutoRunQCByFile
 * on a background task; UpdateMessage then sends every status line to that callback and to the
 * log. For each enabled QC sample of the instrument that has matching local run tasks, the two
 * processors announce the instrument's tests and build an ASTM order. They write it as an order
 * file plus ok-file, raise the sample's run count, and mark each task as run on the message queue,
 * in local SQLite and in the test-program service. The PowerExpress path adds an availability
 * check, optional renaming, virtual-test handling and a second copy of the order file, while the
 * DXA 5000 path skips them.
 */
using Bll;
using Bll.APIInfoToClient;
using Bll.LocalSQLite;
using Common;
using RALMETECBll;
using MelneRo;
using Model.APIModel;
using NLog;
using RMSBll;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SMARTQC.Services
{
    public partial class AutoRunQCService
    {
        /// <summary>
        /// Created lazily by Instance and never replaced afterwards, so every caller shares one
        /// callback and one logger.
        /// </summary>
        private static AutoRunQCService _instance = null;
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();
        private static readonly object _lock = new object();
        /// <summary>
        /// Set by each AutoRunQC call, replacing any earlier callback; while it is null,
        /// UpdateMessage only writes to the log.
        /// </summary>
        private Action<string> updateMessageCallback;

        // 将构造函数改为私有
        private AutoRunQCService() { }

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops two threads that both passed the outer test from each creating an
        /// instance.
        /// </summary>
        public static AutoRunQCService Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new AutoRunQCService();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// 更新消息并触发回调
        /// </summary>
        /// <param name="message">要更新的消息内容</param>
        private void UpdateMessage(string message)
        {
            // 如果有回调函数，则通过回调传递消息
            if (updateMessageCallback != null)
            {
                // An exception thrown by the callback is logged and swallowed, so a failing UI
                // handler cannot abort the QC run, and the message is still written to the info
                // log below.
                try
                {
                    updateMessageCallback(message);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"调用消息更新回调时发生错误: {message}");
                }
            }

            // 记录日志
            logger.Info(message);
        }


        /// <summary>
        /// 运行自动质控任务
        /// </summary>
        /// <param name="callback">消息更新回调，用于将状态消息实时发送到UI界面</param>
        public void AutoRunQC(Action<string> callback)
        {
            // Assigned before the first UpdateMessage so the start-up message already reaches the
            // new callback.
            updateMessageCallback = callback;
            UpdateMessage("√自动质控任务进程启动成功");
            // Returns at once; the QC work runs on a thread-pool task, so callbacks arrive from
            // that thread rather than the caller's.
            Task.Run(AutoRunQCByFile);
        }

        /// <summary>
        /// 处理PowerExpress仪器的自动质控
        /// </summary>
        /// <param name="instrument">当前仪器对象</param>
        /// <param name="listRunTask">本地运行的任务列表</param>
        private void ProcessPowerExpressQCTask(Instrument instrument, List<Model.APIModel.LocalRunTask> listRunTask)
        {
            // When the position is not runnable, nothing is sent for any of this instrument's
            // samples and only the log entry in the else branch is written.
            if (QcUtility.InstrumentStatusRunable(instrument.automation_position))
            {
                var tempQCSample = AppData.Instance.QcSamples
                    .Where(x => x.instrument_code == instrument.instrument_code && x.enable).ToList();
                if (tempQCSample != null)
                {
                    foreach (var qcSample in tempQCSample)
                    {
                        // int.Parse throws a FormatException if a sample code or instrument code
                        // is not numeric, which ends processing of this instrument.
                        var tempRunTask = listRunTask
                            .Where(x => x.sample_code == int.Parse(qcSample.qc_sample_code) && x.instrument_code == int.Parse(instrument.instrument_code))
                                .ToList();
                        // Samples with no matching run task are skipped entirely: no order, no
                        // run-count change.
                        if (tempRunTask.Count > 0)
                        {
                            // The IsMatchFix setting defaults to false; when on, qc_sample_no is
                            // passed as both arguments and the returned count is logged.
                            if (Utils.GetConfig<bool>("IsMatchFix", false))
                            {
                                int num = new UpdateDemoNomBll().UpdateDemnomByDemipp(qcSample.qc_sample_no, qcSample.qc_sample_no);
                                logger.Info($"更新的姓名为{qcSample.qc_sample_no}，{num}");
                            }
                            int targetAutomationPosition = instrument.automation_position;
                            // Matches on the automation position rather than the instrument code,
                            // and sends one availability update per test entry at that position,
                            // with UpdateMessage passed in so the protocol service can report
                            // progress.
                            foreach (var tempInstrumentInfo in AppData.Instance.InstrumentAndTests.Where(x => x.InsID == targetAutomationPosition))
                            {
                                RALMETECProtocolMessageService.Instance.SendTestAvailabilityUpdate(tempInstrumentInfo.TestName, tempInstrumentInfo.InsID, tempInstrumentInfo.MaterialType, tempInstrumentInfo.InstrumentType, UpdateMessage);
                                var message = $"发送仪器项目及仪器号,仪器ID{tempInstrumentInfo.InsID},仪器项目:{tempInstrumentInfo.TestName},类型：{tempInstrumentInfo.MaterialType}";
                                UpdateMessage(message);
                            }
                            // 发送测试预约信息
                            new TestProgBll().DeleteVirTestExceptCNM3000(qcSample.qc_sample_no);
                            // Blocks this background thread for one second after the virtual-test
                            // deletion and before the order is built.
                            Task.Delay(1000).Wait();
                            string msgOrder = string.Empty;
                            var param = Utils.GetConfig<string>("AU_List_Code", "");
                            logger.Info("【AutoRunQCService】AU_List_Code:" + param);
                            // True is passed to APITestRequest only when the sample is
                            // virtual-only and its instrument code appears exactly in the
                            // comma-separated AU_List_Code setting; with "3,7" a code "7" matches,
                            // but "3, 7" would not match "7" because items are not trimmed.
                            if (qcSample.only_send_vir && param.Split(',').Contains(qcSample.instrument_code))
                            {
                                logger.Info($"【AutoRunQCService】删除虚拟项目{qcSample.qc_sample_code} ,仪器代码:{qcSample.instrument_code} 是否只发送虚拟项目:{qcSample.only_send_vir}");
                                msgOrder = new AstmBeckman5000.AstmModelToFile().APITestRequest(qcSample, new Bll.LocalSQLite.LocalRunTask().IListRunTask(tempRunTask), AppData.Instance.Configuration.Order_ActionCode, true);
                            }
                            else
                            {
                                logger.Info($"【AutoRunQCService】发送测试{qcSample.qc_sample_code} ,仪器代码:{qcSample.instrument_code} 是否只发送虚拟项目:{qcSample.only_send_vir}");
                                msgOrder = new AstmBeckman5000.AstmModelToFile().APITestRequest(qcSample, new Bll.LocalSQLite.LocalRunTask().IListRunTask(tempRunTask), AppData.Instance.Configuration.Order_ActionCode, false);
                            }

                            logger.Info("【AutoRunQCService】strMsg:" + msgOrder);

                            // Current second plus a random number from 100 to 998; at second 7
                            // with 452 the code is "7452". The order file and its ok-file share
                            // it, and the second copy below uses "7452_1".
                            var dateCode = DateTime.Now.Second.ToString() + new Random().Next(100, 999).ToString();
                            var fileFullName = AppData.Instance.Configuration.GetOrderFileNameWithInstrumentSeparated(qcSample.qc_sample_no, instrument.instrument_name, dateCode);
                            var okFileFullName = AppData.Instance.Configuration.GetOrderOkFileNameWithInstrumentSeparated(qcSample.qc_sample_no, instrument.instrument_name, dateCode);

                            // The order file and its ok-file come from the same sample number,
                            // instrument name and date code, so the two names stay paired.
                            FileHelper.WriteOrderFile(fileFullName, msgOrder, okFileFullName);
                            UpdateMessage(fileFullName + ":写文件成功！");
                            UpdateMessage(msgOrder);
                            logger.Info(msgOrder);
                            logger.Info("[RunQcTask]" + fileFullName + ":写文件成功！");
                            UpdateMessage(fileFullName + ":写文件成功！");
                            Task.Delay(100).Wait();

                            // 再次写入同一样本的测试请求，避免仪器询问时间导致的发送失败
                            var fileFullName2 = AppData.Instance.Configuration.GetOrderFileNameWithInstrumentSeparated(qcSample.qc_sample_no, instrument.instrument_name, dateCode + "_1");
                            // The content is the same msgOrder; only the names differ, and the
                            // optional backup below records only the first file name.
                            var okFileFullName2 = AppData.Instance.Configuration.GetOrderOkFileNameWithInstrumentSeparated(qcSample.qc_sample_no, instrument.instrument_name, dateCode + "_1");
                            FileHelper.WriteOrderFile(fileFullName2, msgOrder, okFileFullName2);
                            UpdateMessage(fileFullName2 + ":写文件成功！");
                            logger.Info(msgOrder);
                            logger.Info(fileFullName2 + ":写文件成功！");
                            Task.Delay(100).Wait();

                            // Backup is opt-in through isEnableBakResult, which defaults to false.
                            if (Utils.GetConfig<bool>("isEnableBakResult", false))
                                ResultProcessor.Instance.BackupOrderFileContent(fileFullName, msgOrder, qcSample.qc_sample_code);

                            //发送出仓条码
                            if (AppData.Instance.Configuration.Auto_Retrive && Utils.GetConfig<bool>("isSendOneOutb", false))
                            {
                                // Needs both Auto_Retrive and isSendOneOutb; the entry is keyed by
                                // the numeric instrument code and the sample number.
                                new LocalSamplesOutBox().AddIfNotExists(int.Parse(instrument.instrument_code), qcSample.qc_sample_no);
                            }

                            //修改为已经运行，并记录日志
                            //修改质控样品为运行次数+1====
                            qcSample.run_count += 1;
                            // run_count was raised on the same object held in
                            // AppData.Instance.QcSamples, so the cached sample already shows the
                            // new count whatever the service returns; the result string is only
                            // logged.
                            string result = new QcSampleBll().UpdateQCSampleRunCount(qcSample, new Dictionary<string, string>[] { AppData.Instance.DicGetHeaders });
                            logger.Info("====质控" + qcSample.qc_sample_name + "运行次数+1====" + ",返回的添加内容信息是" + result);

                            // For each matched task, an is_run=1 update with the current time is
                            // published to the queue, then the same task is marked run in local
                            // SQLite.
                            for (int i = 0; i < tempRunTask.Count; i++)
                            {
                                UpdateRunTask apiModel = new UpdateRunTask();
                                apiModel.id = tempRunTask[i].runtaskID;
                                apiModel.update_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                apiModel.is_run = 1;
                                string msg = new ModelToJson<UpdateRunTask>().ModelDataToJson(apiModel);
                                // A new MyRabbitMQ is created for each task, and the JSON holds
                                // only id, update_time and is_run.
                                new MyRabbitMQ().SendJson(AppData.Instance.MQConn, "lorvivo.smartqc.receive.bus.task.queue", msg);

                                tempRunTask[i].is_run = true;
                                tempRunTask[i].updateTime = DateTime.Now;
                                new Bll.LocalSQLite.LocalRunTask().Update(tempRunTask[i]);
                                logger.Info($"更新质控任务，{instrument.instrument_name}下质控样品{qcSample.qc_sample_name}下的项目项目通道号{ tempRunTask[i].lis_code}，ID:{tempRunTask[i].ID}为完成。");
                                //虚拟任务只在本地记录
                                if (!qcSample.only_send_vir)
                                {
                                    //更改到开发的系统中,生成此任务
                                    ReturnJson resultProg = new TestProgramBll().UpdateTestProgramStatus("P", false, tempRunTask[i].test_program_code.ToString(), null, new Dictionary<string, string>[] { AppData.Instance.DicGetHeaders });
                                    // Non-virtual samples get one status "P" update per task,
                                    // keyed by that task's test program code.
                                    logger.Info(resultProg);
                                }

                            }
                            // Virtual-only samples skip the per-task updates above and instead get
                            // a single status "P" update keyed by the QC sample code.
                            if (qcSample.only_send_vir)
                            {
                                ReturnJson resultProg = new TestProgramBll().UpdateTestProgramStatus("P", false, null, qcSample.qc_sample_code, new Dictionary<string, string>[] { AppData.Instance.DicGetHeaders });
                                logger.Info(resultProg);
                            }

                        }
                    }
                }
            }
            else
            {
                // NLog message template: the three arguments fill {postion}, {name} and {status}
                // in order, with status always "不可用".
                logger.Info(@"仪器位置:{postion},仪器名称:{name},状态为:{status},不能发送此仪器相关的质控编程信息", instrument.automation_position, instrument.instrument_name, "不可用");
            }
        }

        /// <summary>
        /// 处理DXA 5000仪器的自动质控
        /// </summary>
        /// <param name="instrument">当前仪器对象</param>
        /// <param name="listRunTask">本地运行的任务列表</param>
        private void ProcessDXA5000QCTask(Instrument instrument, List<Model.APIModel.LocalRunTask> listRunTask)
        {
            // Unlike the PowerExpress path, there is no check of whether the automation position
            // is runnable, so orders are written whatever the instrument's state.
            var tempQCSample = AppData.Instance.QcSamples
                .Where(x => x.instrument_code == instrument.instrument_code && x.enable).ToList();
            if (tempQCSample != null)
            {
                foreach (var qcSample in tempQCSample)
                {
                    // The same numeric matching as the PowerExpress path; a non-numeric code
                    // throws here too.
                    var tempRunTask = listRunTask
                        .Where(x => x.sample_code == int.Parse(qcSample.qc_sample_code) && x.instrument_code == int.Parse(instrument.instrument_code))
                            .ToList();
                    if (tempRunTask.Count > 0)
                    {
                        int targetAutomationPosition = instrument.automation_position;
                        // Availability updates are again chosen by automation position, one per
                        // test entry at that position.
                        foreach (var tempInstrumentInfo in AppData.Instance.InstrumentAndTests.Where(x => x.InsID == targetAutomationPosition))
                        {
                            RALMETECProtocolMessageService.Instance.SendTestAvailabilityUpdate(tempInstrumentInfo.TestName, tempInstrumentInfo.InsID, tempInstrumentInfo.MaterialType, tempInstrumentInfo.InstrumentType, UpdateMessage);
                            var message = $"发送仪器项目及仪器号,仪器ID{tempInstrumentInfo.InsID},仪器项目:{tempInstrumentInfo.TestName},类型：{tempInstrumentInfo.MaterialType}";
                            UpdateMessage(message);
                        }

                        // Always built with false as the last argument, and no virtual tests are
                        // deleted first, so only_send_vir only changes the status updates further
                        // down.
                        string msgOrder = new AstmBeckman5000.AstmModelToFile().APITestRequest(qcSample, new Bll.LocalSQLite.LocalRunTask().IListRunTask(tempRunTask), AppData.Instance.Configuration.Order_ActionCode, false);
                        logger.Info("【AutoRunQCService】发送测试" + qcSample.qc_sample_code + " ,仪器代码:" + qcSample.instrument_code + " 测试请求消息:" + msgOrder);

                        // Second plus random 100 to 998, as in the PowerExpress path; only one
                        // order file is written here, with no "_1" copy.
                        var dateCode = DateTime.Now.Second.ToString() + new Random().Next(100, 999).ToString();
                        var fileFullName = AppData.Instance.Configuration.GetOrderFileNameWithInstrumentSeparated(qcSample.qc_sample_no, instrument.instrument_name, dateCode);
                        var okFileFullName = AppData.Instance.Configuration.GetOrderOkFileNameWithInstrumentSeparated(qcSample.qc_sample_no, instrument.instrument_name, dateCode);

                        FileHelper.WriteOrderFile(fileFullName, msgOrder, okFileFullName);
                        UpdateMessage(fileFullName + ":写文件成功！");
                        UpdateMessage(msgOrder);
                        logger.Info(msgOrder);
                        logger.Info("[RunQcTask]" + fileFullName + ":写文件成功！");
                        UpdateMessage(fileFullName + ":写文件成功！");
                        Task.Delay(100).Wait();

                        // Backup of the written order stays behind the isEnableBakResult setting.
                        if (Utils.GetConfig<bool>("isEnableBakResult", false))
                            ResultProcessor.Instance.BackupOrderFileContent(fileFullName, msgOrder, qcSample.qc_sample_code);

                        //发送出仓条码
                        if (AppData.Instance.Configuration.Auto_Retrive && Utils.GetConfig<bool>("isSendOneOutb", false))
                        {
                            // Outbox entry added only when automatic retrieval and isSendOneOutb
                            // are both on.
                            new LocalSamplesOutBox().AddIfNotExists(int.Parse(instrument.instrument_code), qcSample.qc_sample_no);
                        }

                        //修改质控样品为运行次数+1====
                        qcSample.run_count += 1;
                        // The cached sample's run_count is raised before the remote update, and
                        // the reply is only logged.
                        string result = new QcSampleBll().UpdateQCSampleRunCount(qcSample, new Dictionary<string, string>[] { AppData.Instance.DicGetHeaders });
                        logger.Info("====质控" + qcSample.qc_sample_name + "运行次数+1====" + ",返回的添加内容信息是" + result);

                        // Each matched task is published as run to the queue and then saved as run
                        // locally.
                        for (int i = 0; i < tempRunTask.Count; i++)
                        {
                            UpdateRunTask apiModel = new UpdateRunTask();
                            apiModel.id = tempRunTask[i].runtaskID;
                            apiModel.update_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            apiModel.is_run = 1;
                            string msg = new ModelToJson<UpdateRunTask>().ModelDataToJson(apiModel);
                            new MyRabbitMQ().SendJson(AppData.Instance.MQConn, "lorvivo.smartqc.receive.bus.task.queue", msg);

                            tempRunTask[i].is_run = true;
                            tempRunTask[i].updateTime = DateTime.Now;
                            new Bll.LocalSQLite.LocalRunTask().Update(tempRunTask[i]);
                            logger.Info($"更新质控任务，{instrument.instrument_name}下质控样品{qcSample.qc_sample_name}下的项目项目通道号{ tempRunTask[i].lis_code}，ID:{tempRunTask[i].ID}为完成。");
                            //虚拟任务只在本地记录
                            if (!qcSample.only_send_vir)
                            {
                                // Per-task status "P" update for samples that are not
                                // virtual-only.
                                ReturnJson resultProg = new TestProgramBll().UpdateTestProgramStatus("P", false, tempRunTask[i].test_program_code.ToString(), null, new Dictionary<string, string>[] { AppData.Instance.DicGetHeaders });
                                logger.Info(resultProg);
                            }
                        }
                        if (qcSample.only_send_vir)
                        {
                            // Virtual-only samples get one status update keyed by sample code
                            // instead of per task.
                            ReturnJson resultProg = new TestProgramBll().UpdateTestProgramStatus("P", false, null, qcSample.qc_sample_code, new Dictionary<string, string>[] { AppData.Instance.DicGetHeaders });
                            logger.Info(resultProg);
                        }
                    }
                }
            }
        }
    }
}
