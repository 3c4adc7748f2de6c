/*
 * An update for a QC sample's run_count and retrive_status, identified by integer sample code and
 * instrument id.
 */
namespace Model.APIModel
{
    public class QCSampleUpdateModel
    {
        public int qc_sample_code { get; set; }

        public int instrument_id { get; set; }

        public int run_count { get; set; }

        public bool retrive_status { get; set; }
    }
}
