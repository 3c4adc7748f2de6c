/*
 * Pulls run-task messages from a RabbitMQ queue named after the automation code and number, and
 * adds each one through LocalRunTask. StartGettingRunTasks first stops any earlier run. It then
 * makes sure AppData holds an open MQ connection through EnsureMqConnection and starts listening
 * on the queue. Finally it launches a background loop that, once a second and inside a daily time
 * window, drains mqmsg.msgstrs and parses each JSON string into a RunTask. Stop cancels that loop
 * and waits briefly for it; the token source and the task field are the state the two methods
 * share.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Bll.APIInfoToClient;
using Bll.LocalSQLite;
using Common;
using Model;
using static Model.APIModel.MQMsg;
using NLog;

namespace SMARTQC.Services
{
    /// <summary>
    /// MQ任务下载服务
    /// 负责启动和管理MQ任务下载服务，定时从MQ队列获取运行任务
    /// </summary>
    public class MQDownLoadService
    {
        private static readonly object _lock = new object();
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static MQDownLoadService _instance;

        /// <summary>
        /// 取消令牌源（用于停止定时任务）
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// 后台任务
        /// </summary>
        private Task _backgroundTask;

        /// <summary>
        /// 私有构造函数（单例模式）
        /// </summary>
        private MQDownLoadService()
        {
        }

        /// <summary>
        /// 获取单例实例
        /// </summary>
        public static MQDownLoadService Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new MQDownLoadService();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// 启动获取运行任务服务
        /// </summary>
        public void StartGettingRunTasks()
        {
            // 先停止可能正在运行的定时任务，避免重复订阅
            Stop();

            // 检查AppData配置
            if (string.IsNullOrEmpty(AppData.Instance.AutomationModel.automation_no))
            {
                // automation_no is part of the queue name, so no queue can be subscribed without
                // it.
                logger.Warn("自动化编号为空，无法启动获取运行任务");
                return;
            }

            try
            {
                // 保证MQ连接已建立，如果未建立则尝试重新连接
                EnsureMqConnection();
                // Checked again here because EnsureMqConnection only logs a failed reconnect; it
                // does not throw.
                if (AppData.Instance.MQConn == null || !AppData.Instance.MQConn.IsOpen)
                {
                    logger.Warn("MQ连接不可用，跳过启动获取运行任务服务");
                    return;
                }

                //【查询类型】请求队列名，动态生成的唯一不重复的队列名
                var queueName =
                    $"dynamic_queue_automationCode:{AppData.Instance.AutomationModel.automation_code}_automationNo:{AppData.Instance.AutomationModel.automation_no}";

                // For example, code A1 and number 3 give
                // dynamic_queue_automationCode:A1_automationNo:3.
                var rabbitMQ = new MyRabbitMQ();
                //持续监听消息队列
                rabbitMQ.GetJsonMsgNew(AppData.Instance.MQConn, queueName);
                // Logs whatever is already waiting in mqmsg.msgstrs at this point; the loop below
                // is what empties it.
                logger.Info(string.Format("这里是直接获取mq的消息{0}", string.Join(",", mqmsg.msgstrs.ToArray())));

                // 初始化取消令牌源
                _cancellationTokenSource = new CancellationTokenSource();

                // 启动后台任务处理MQ消息
                _backgroundTask = Task.Run(async () =>
                {
                    // 定义工作时间区间
                    var startTime = TimeSpan.Parse(Utils.GetConfig("runtasktime"));
                    // The window runs from runtasktime, parsed as a TimeSpan such as 08:00:00, to
                    // 23:59:59. Both bounds are exclusive, so at exactly either time nothing is
                    // taken.
                    var endTime = new TimeSpan(23, 59, 59);

                    while (!_cancellationTokenSource.IsCancellationRequested)
                    {
                        // Messages that arrive outside the window stay queued and are handled on
                        // the first pass after runtasktime.
                        var currentTime = DateTime.Now.TimeOfDay;
                        // 检查当前时间是否在工作时间内
                        if (currentTime > startTime && currentTime < endTime)
                        {
                            var messageList =new List<string>();
                            // Draining ends only when TryDequeue finds the queue empty; the saves
                            // below then run over this batch.
                            while (mqmsg.msgstrs.TryDequeue(out var msg))
                            {
                                messageList.Add(msg);
                            }

                            foreach (var item in messageList)
                            {
                                // Each message has already been dequeued, so one that fails to
                                // parse or save is logged and dropped while the rest of the batch
                                // continues.
                                try
                                {
                                    logger.Info("================================打印mq质控任务：" + item +
                                                "==========================");
                                    var newRunTask = (RunTask)new JsonToModel<RunTask>().GetJsonBaseFromJson(item);
                                    logger.Info($"打印mq质控任务：{newRunTask},接下来保存到本地数据库中。");
                                    new LocalRunTask().Add(newRunTask);
                                }
                                catch (Exception ex)
                                {
                                    logger.Error(ex, "保存mq质控任务时发生错误：" + item);
                                }
                            }
                        }

                        // Cancelling the token makes this Delay throw, so after Stop the task
                        // normally ends as cancelled rather than through the while condition.
                        await Task.Delay(1000, _cancellationTokenSource.Token);
                    }
                }, _cancellationTokenSource.Token);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "启动获取运行任务时发生错误");
            }
        }

        /// <summary>
        /// 确保MQ连接已建立，连接失败时尝试重新连接
        /// </summary>
        private void EnsureMqConnection()
        {
            try
            {
                // An open connection is reused; only a null or closed one is replaced.
                if (AppData.Instance.MQConn != null && AppData.Instance.MQConn.IsOpen)
                {
                    return;
                }

                logger.Info("检测到MQ连接为空或已断开，尝试重新连接");
                AppData.Instance.MQConn = new MyRabbitMQ().connection();

                if (AppData.Instance.MQConn != null && AppData.Instance.MQConn.IsOpen)
                {
                    logger.Info("MQ重新连接成功");
                }
                else
                {
                    logger.Warn("MQ重新连接失败");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "尝试重连MQ时发生错误");
                // Cleared on failure so the caller's IsOpen check sees no connection and returns.
                AppData.Instance.MQConn = null;
            }
        }

        /// <summary>
        /// 停止获取运行任务服务
        /// </summary>
        public void Stop()
        {
            try
            {
                // The guard means a Stop with nothing running, such as the one at the start of the
                // first StartGettingRunTasks, does nothing here.
                if (_cancellationTokenSource != null && !_cancellationTokenSource.IsCancellationRequested)
                {
                    _cancellationTokenSource.Cancel();
                    logger.Info("已请求停止获取运行任务");
                }

                // Waits at most five seconds. If the task ended cancelled, Wait throws and the
                // catch logs it, while finally still clears the fields.
                if (_backgroundTask != null)
                {
                    // 等待任务完成，最多等待5秒
                    _backgroundTask?.Wait(TimeSpan.FromSeconds(5));
                    logger.Info("后台任务已停止");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "停止获取运行任务时发生错误");
            }
            finally
            {
                // The fields are reset even when waiting failed, so the next start always gets a
                // new token source and task.
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = null;
                _backgroundTask = null;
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
