/*
 * A plain record for an instrument: its code, name, number and model code, an automation_code
 * string, an integer automation_position, an enable flag and timestamps.
 */
using System;

namespace Model.APIModel
{
    public class Instrument
    {
        public DateTime update_time { get; set; }

        /// <summary>
        /// 仪器编码
        /// </summary>
        public string instrument_code { get; set; }

        public DateTime create_time { get; set; }

        public string instrument_name { get; set; }

        /// <summary>
        /// 联机位置
        /// </summary>
        public int automation_position { get; set; }

        public bool enable { get; set; }

        public string instrument_no { get; set; }

        public string instrument_model_code { get; set; }

        public string automation_code { get; set; }

        /// <summary>
        /// The id is an int, while instrument_code here is a string; CreatRunTask, LocalRunTask and
        /// LocalResult hold their instrument_code as an int.
        /// </summary>
        public int id { get; set; }
    }
}
