using System;

namespace Model
{
    public class BaseModel
    {
        /// <summary>
        /// primary key
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// create time
        /// </summary>
        public DateTime Create_Time { get; set; }
        /// <summary>
        /// update time
        /// </summary>
        public DateTime Update_Time { get; set; }
    }
}
