/*
 * Row of an event log for an automation line: sequence number, event time as text, unit name,
 * message and error code.
 */
namespace Model
{
    public class ErrLog
    {
        /// <summary>
        /// automation表自动生成
        /// </summary>
        public int automation_id { get; set; }
        public int SEQ { get; set; }
        public string Event_DateTime { get; set; }
        public string Unit_Name { get; set; }
        public string Message { get; set; }
        public string Error_Code { get; set; }
    }
}
