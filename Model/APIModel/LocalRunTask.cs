/*
 * A local copy of a run task: the CreatRunTask fields plus its own ID, a separate runtaskID, add
 * and update times and a bool is_run flag.
 */
using System;

namespace Model.APIModel
{
    public class LocalRunTask
    {
        public int ID { get; set; }


        public int runtaskID { get; set; }

        public int instrument_code { get; set; }

        public int sample_code { get; set; }

        public int test_program_code { get; set; }

        public string lis_code { get; set; }

        public string run_time { get; set; }

        public DateTime addTime { get; set; }

        public DateTime updateTime { get; set; }

        public bool is_run { get; set; }


    }
}
