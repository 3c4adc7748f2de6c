/*
 * A heartbeat record carrying an automation code, app version, heartbeat time, computer name and
 * operating system text.
 */
using System;

namespace Model.APIModel
{
    public class SubmitHeartbeat
    {
        public string automationCode { get; set; }
        public string appVersion { get; set; }
        public DateTime heartbeatTime { get; set; }
        public string computerName { get; set; }
        public string osInfo { get; set; }
    }
}
