/*
 * Runs LocalQCJob on a cron timetable through a Quartz scheduler held by one shared instance.
 * Start reads the LocalAutoJob switch and, only when it is on, builds the default scheduler,
 * registers the job with a single cron trigger and starts it. Stop shuts that scheduler down and
 * clears the field, and Dispose just calls Stop. Errors in either path are logged rather than
 * thrown.
 */
using System;
using Common;
using NLog;
using Quartz;
using Quartz.Impl;
using SMARTQC.Services.Jobs;

namespace SMARTQC.Services
{
    /// <summary>
    /// 本地任务调度器
    /// 负责启动Quartz任务调度器，定时执行质控任务
    /// </summary>
    public class LocalQCTaskScheduler
    {
        /// <summary>
        /// Guards the first creation of _instance in Instance.
        /// </summary>
        private static readonly object _lock = new object();
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static LocalQCTaskScheduler _instance;
        /// <summary>
        /// Set by Start and cleared by Stop once shutdown has finished; null means no scheduler is
        /// held.
        /// </summary>
        private IScheduler _scheduler;

        /// <summary>
        /// 私有构造函数（单例模式）
        /// </summary>
        private LocalQCTaskScheduler()
        {
        }

        /// <summary>
        /// 获取单例实例
        /// </summary>
        public static LocalQCTaskScheduler Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        // The second null check inside the lock stops two threads that both saw
                        // null from each creating an instance.
                        if (_instance == null)
                        {
                            _instance = new LocalQCTaskScheduler();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// 启动本地任务调度器
        /// </summary>
        public void Start()
        {
            try
            {
                // 检查是否应该使用Quartz调度器
                if (!Utils.GetConfig("LocalAutoJob", false))
                {
                    // With the switch missing or false, nothing is scheduled and _scheduler keeps
                    // whatever value it had.
                    logger.Info("AuotQC未开启本地任务模式，不启动本地任务调度器！");
                    return;
                }

                logger.Info("AuotQCJob开启本地任务模式。");

                logger.Info("正在启动本地任务调度器...");

                // 创建调度器
                _scheduler = StdSchedulerFactory.GetDefaultScheduler().Result;

                // 创建任务
                var job = JobBuilder.Create<LocalQCJob>()
                    .WithIdentity("LocalTask")
                    .Build();
            
                    // The trigger below reads its cron string from ScheduleTaskDate; the
                    // fallback's fields are second, minute, hour, day-of-month, month and
                    // day-of-week, so it fires at 02:15:00 Monday to Friday.
                    logger.Info("正在AutoQCJob LocalQCJob方法。");

                // 创建CRON触发器（默认每周一到周五2:15执行）
                var trigger = TriggerBuilder.Create()
                    .WithIdentity("AutoQc")
                    .WithCronSchedule(Utils.GetConfig("ScheduleTaskDate", "0 15 2 ? * MON-FRI"))  // Quartz.NET使用这个CRON表达式
                    .Build();

                    logger.Info("正在设置自动执行质控时间任务。");

                // Links the job to its trigger; Quartz runs LocalQCJob each time the trigger
                // fires.
                _scheduler.ScheduleJob(job, trigger);
                // 启动调度器
                _scheduler.Start();

                logger.Info("本地任务调度器启动成功");
            }
            catch (Exception ex)
            {
                logger.Error(ex, "启动本地任务调度器时发生错误");
            }
        }

        /// <summary>
        /// 停止本地任务调度器
        /// </summary>
        public async void Stop()
        {
            try
            {
                // Skips the shutdown when Start never built a scheduler or it is already shut
                // down.
                if (_scheduler != null && !_scheduler.IsShutdown)
                {
                    logger.Info("正在停止本地任务调度器...");
                    // Because Stop is async void, callers (Dispose included) get control back at
                    // this await and do not wait for the shutdown to finish.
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
                // This runs after the shutdown completes or fails, so a later Start creates the
                // scheduler afresh.
                _scheduler = null;
            }
        }

        /// <summary>
        /// 资源清理
        /// </summary>
        public void Dispose()
        {
            Stop();
        }
    }
}
