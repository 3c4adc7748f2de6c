/*
 * A plain data record for an automation type: its name, manufactory text, comments, enable flag,
 * integer id, and creation and update times.
 */
using System;

namespace Model.APIModel
{
    public class AutoMationType
    {
        /// <summary>
        /// The parameterless constructor leaves every property at its default: null strings, false
        /// enable, zero id and DateTime.MinValue times.
        /// </summary>
        public AutoMationType() { }

        public DateTime update_time { get; set; }

        public string comments { get; set; }

        public string automation_type_name { get; set; }

        public DateTime create_time { get; set; }

        public bool enable { get; set; }

        /// <summary>
        /// id
        /// </summary>
        public int id { get; set; }

        public string manufactory { get; set; }
    }
}
