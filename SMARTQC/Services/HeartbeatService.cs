/*
 * Keeps one lazily created background loop that, about once a minute between 04:30 and 21:00 local
 * time, posts a JSON heartbeat to a configured URL. The heartbeat carries the automation code,
 * assembly version, current time, machine name and OS string. Start calls Stop first, so a
 * repeated Start replaces the running loop rather than adding a second one. Stop takes the
 * cancellation source and task out under _stateLock, cancels, and waits a bounded time. Exceptions
 * are swallowed at every level, so a failed post is silent and the loop tries again on its next
 * pass. Dispose is a plain method that only calls Stop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bll.APIInfoToClient;
using Model;
using Model.APIModel;
using Common;

namespace SMARTQC.Services
{
    public class HeartbeatService
    {
        private static HeartbeatService _instance;
        private static readonly object _lock = new object();
        private CancellationTokenSource _cancellationTokenSource;
        private Task _backgroundTask;
        /// <summary>
        /// Guards the cancellation source and task as a pair, so Start and Stop always see them set
        /// or cleared together.
        /// </summary>
        private readonly object _stateLock = new object();

        private HeartbeatService()
        {
        }

        /// <summary>
        /// Double-checked locking: _lock is taken only while no instance exists yet, and the second
        /// null check stops two threads from both creating one.
        /// </summary>
        public static HeartbeatService Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new HeartbeatService();
                        }
                    }
                }
                return _instance;
            }
        }

        public void Start()
        {
            try
            {
                Stop();
                // The URL is read once per Start and captured by the loop, so a changed setting
                // only takes effect after Start is called again.
                var heartbeatUrl = Utils.GetConfig("HeartbeatUrl", "https://api.example/api/instrument/@SubmitHeartbeat");
                var cts = new CancellationTokenSource();
                var token = cts.Token;
                lock (_stateLock)
                {
                    _cancellationTokenSource = cts;
                    _backgroundTask = Task.Run(async () =>
                    {
                        try
                        {
                            var startTime = new TimeSpan(4, 30, 0);
                            var endTime = new TimeSpan(21, 0, 0);
                            while (!token.IsCancellationRequested)
                            {
                                try
                                {
                                    var currentTime = DateTime.Now.TimeOfDay;
                                    // Both bounds are inclusive. At exactly 21:00:00 a post is
                                    // sent, but TimeOfDay keeps fractions, so 21:00:00.5 already
                                    // falls outside the window.
                                    if (currentTime >= startTime && currentTime <= endTime)
                                    {
                                        SubmitHeartbeatData(heartbeatUrl);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                try
                                {
                                    // Passing the token lets Stop end the one-minute wait at once.
                                    // The resulting TaskCanceledException is the normal way out of
                                    // the loop.
                                    await Task.Delay(60000, token);
                                }
                                catch (TaskCanceledException)
                                {
                                    break;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }, token);
                }
            }
            catch (Exception)
            {
            }
        }

        private void SubmitHeartbeatData(string heartbeatUrl)
        {
            try
            {
                string automationCode = "";
                var appData = AppData.Instance;
                if (appData.AutomationModel != null)
                {
                    // A null automation code is sent as an empty string, just like a missing
                    // AutomationModel.
                    automationCode = appData.AutomationModel.automation_code ?? "";
                }

                var heartbeat = new SubmitHeartbeat
                {
                    automationCode = automationCode,
                    appVersion = Utils.GetAssemblyVersion(),
                    heartbeatTime = DateTime.Now,
                    computerName = Environment.MachineName,
                    osInfo = Environment.OSVersion.ToString()
                };

                string json = new ModelToJson<SubmitHeartbeat>().ModelDataToJson(heartbeat);
                // The post can take up to 30000 ms before the one-minute delay starts, so the time
                // between heartbeats is 60 seconds plus the duration of the post.
                string strResponse = Utils.PostSubmit(heartbeatUrl, json, 30000);
                var jsondata = (ReturnJson)new JsonToModel<ReturnJson>().GetJsonBaseFromJson(strResponse);
            }
            catch (Exception)
            {
            }
        }

        public void Stop()
        {
            CancellationTokenSource ctsToCancel = null;
            Task taskToWait = null;
            try
            {
                lock (_stateLock)
                {
                    ctsToCancel = _cancellationTokenSource;
                    taskToWait = _backgroundTask;
                    _cancellationTokenSource = null;
                    _backgroundTask = null;
                }
                if (ctsToCancel != null && !ctsToCancel.IsCancellationRequested)
                {
                    ctsToCancel.Cancel();
                }
                if (taskToWait != null)
                {
                    // Waits at most five seconds. If a post is still running after that, Stop
                    // returns without waiting further.
                    taskToWait.Wait(TimeSpan.FromSeconds(5));
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs even if Cancel or Wait throws, so the taken cancellation source is released
                // on every path.
                ctsToCancel?.Dispose();
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
