using System;

namespace Model.APIModel
{
    public class LocalTrackMessage
    {
        public int ID { get; set; }

        public int msgId { get; set; }

        public int automationCode { get; set; }
        public string trackmessage { get; set; }

        public DateTime addTime { get; set; }

        public DateTime updateTime { get; set; }

        public bool isUpload { get; set; }
    }
}
