/*
 * A plain record for a quality-control sample, holding its codes, name, level, material lot,
 * sample type, priority, instrument code, retrieval settings, enable flag and run counters.
 */
using System;

namespace Model.APIModel
{
    public class QCSample
    {
        public QCSample() { }

        public bool only_send_vir { get; set; }

        public bool retrive_status { get; set; }

        public string qc_level_code { get; set; }

        public string comments { get; set; }

        public bool auto_retrive { get; set; }

        public string priority { get; set; }

        public string qc_sample_code { get; set; }

        public string sample_type { get; set; }

        public string qc_sample_name { get; set; }

        public string qc_material_lot_code { get; set; }

        public string retrive_type { get; set; }

        /// <summary>
        /// run_count and retrive_status are the values that QCSampleUpdateModel and
        /// UpdateQCSampleRunCount carry, though those classes identify the sample by integer codes,
        /// while qc_sample_code here is a string.
        /// </summary>
        public int run_count { get; set; }

        public bool is_backup_tube { get; set; }

        public string instrument_code { get; set; }

        public bool enable { get; set; }

        public DateTime autobox_time { get; set; }

        public int run_max { get; set; }

        public string qc_sample_no { get; set; }

        public int id { get; set; }
    }
}
