/*
 * Schedules the AutoDeleteQcSampleRMSJob on a cron expression taken from configuration and shuts
 * the scheduler down on request. Start does nothing unless both ShareQcTube and
 * DeleteRmsShareTubeDate are true. It reads AppData's customer and automation models, so it must
 * run after InitializeAppDataFromAPI.Initialize has loaded them.
 */
using Common;
using NLog;
using Quartz;
using Quartz.Impl;
using System;
using System.Data.Common;

namespace SMARTQC.Services
{
    public class DeleRMSScheduler
    {

        private static DeleRMSScheduler _instance;
        private static readonly object _lock = new object();
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private IScheduler _scheduler;

        private DeleRMSScheduler() { }

        public static DeleRMSScheduler Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new DeleRMSScheduler();
                        }
                    }
                }
                return _instance;
            }
        }

        //启动开关
        public void Start()
        {
            if (!Utils.GetConfig<bool>("ShareQcTube", false) || !Utils.GetConfig<bool>("DeleteRmsShareTubeDate", false)) 
            {
                return; 
            }
            logger.Info("共享质控管{},自动删除Remisol数据{rms}", Utils.GetConfig<bool>("ShareQcTube", false), Utils.GetConfig<bool>("DeleteRmsShareTubeDate", false));
            // 定时删除Remisol中已完成试管的任务（关联原有任务保持不变）
            logger.Info("自动定时删除RMS样本信息计划启动。");
            // The default scheduler is fetched synchronously and kept in _scheduler so
            // StopTaskScheduler can later shut it down.
            IScheduler deleteScheduler = _scheduler = StdSchedulerFactory.GetDefaultScheduler().Result;
            IJobDetail deleteJob = JobBuilder.Create<SMARTQC.Services.Jobs.AutoDeleteQcSampleRMSJob>()
                .WithIdentity("DELETERMS")
                .Build();
            // 添加删除任务所需参数
            deleteJob.JobDataMap.Put("AutomationID", AppData.Instance.AutomationModel.automation_code);
            deleteJob.JobDataMap.Put("Version", Utils.GetConfig("RmsV"));
            deleteJob.JobDataMap.Put("customerid", AppData.Instance.CustomerModel.customer_code);
            deleteJob.JobDataMap.Put("automationCode", AppData.Instance.AutomationModel.automation_code);

            ITrigger deleteTrigger = TriggerBuilder.Create()
                .WithIdentity("DELETE")
                .WithCronSchedule(Utils.GetConfig("DeleteRmsSchedule"))
                .Build();

            deleteScheduler.ScheduleJob(deleteJob, deleteTrigger);
            deleteScheduler.Start();
        }


        //关闭开关
        public async void StopTaskScheduler()
        {
            try
            {
                // A second call skips the shutdown, because the finally block has already set
                // _scheduler to null.
                if (_scheduler != null && !_scheduler.IsShutdown)
                {
                    logger.Info("正在停止本地任务调度器...");
                    await _scheduler.Shutdown();
                    logger.Info("本地任务调度器已停止");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "停止本地任务调度器时发生错误");
            }
            finally
            {
                _scheduler = null;
            }
        }

        public void Dispose()
        {
            // StopTaskScheduler is async void, so Dispose returns at its first await, possibly
            // before the scheduler has finished shutting down.
            StopTaskScheduler();
        }
    }
}
