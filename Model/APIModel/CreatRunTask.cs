/*
 * The fields for creating a run task, which are the same five that LocalRunTask stores next to its
 * own bookkeeping columns.
 */
namespace Model.APIModel
{
    public class CreatRunTask
    {
        public int instrument_code { get; set; }

        public int sample_code { get; set; }

        public int test_program_code { get; set; }

        public string lis_code { get; set; }

        public string run_time { get; set; }
    }
}
