/*
 * A per test program record of nine boolean flags, r1 to r9, plus auto_rerun and enable flags and
 * create and update times.
 */
using System;

namespace Model.APIModel
{
    public class WestgardNew
    {
        public int id { get; set; }

        public bool r1 { get; set; }

        public bool r2 { get; set; }

        public bool r3 { get; set; }

        public bool auto_rerun { get; set; }

        public bool r4 { get; set; }

        public bool r5 { get; set; }

        /// <summary>
        /// test_program_code is a string here, while CreatRunTask and LocalRunTask hold
        /// test_program_code as an int.
        /// </summary>
        public string test_program_code { get; set; }

        public bool r6 { get; set; }

        public bool r7 { get; set; }

        public bool r8 { get; set; }

        public bool r9 { get; set; }

        public DateTime create_time { get; set; }

        public DateTime update_time { get; set; }

        public bool enable { get; set; }
    }
}
