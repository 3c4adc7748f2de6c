/*
 * A local row for one test result, identified by sample number, test name code and instrument
 * code. It holds the result text with its units, flag, status, reagent lot, serial and factory id,
 * its run and timing fields, and rule_status. Like LocalOrder, it ends with addTime, updateTime
 * and isUpload.
 */
using System;

namespace Model.APIModel
{
    public class LocalResult
    {
        public int ID { get; set; }

        public int sample_no { get; set; }

        public int test_name_code { get; set; }

        public string result { get; set; }

        public DateTime complete_date_time { get; set; }

        public int instrument_code { get; set; }

        public int Run_ID { get; set; }

        public int range_code { get; set; }

        public int X_Count { get; set; }

        public string units { get; set; }

        public string flag { get; set; }

        public string status { get; set; }

        public string reagent_lot { get; set; }

        public string reagent_serial { get; set; }

        public DateTime receive_time { get; set; }

        /// <summary>
        /// result_sd and si_result are nullable doubles, so a missing value stays null instead of
        /// reading as zero; result itself is stored as text.
        /// </summary>
        public double? result_sd { get; set; }

        public bool is_reject { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string comment { get; set; }

        /// <summary>
        /// 质保status为1不通过
        /// </summary>
        public int rule_status { get; set; }

        public int reagent_factory_id { get; set; }

        public double? si_result { get; set; }

        public DateTime addTime { get; set; }

        public DateTime updateTime { get; set; }

        public bool isUpload { get; set; }
    }
}
