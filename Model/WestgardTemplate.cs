/*
 * Westgard rule settings for one test program, with nine boolean flags R1–R9, nine message strings
 * Msg1–Msg9, and Enable and Auto_Rerun switches.
 */
namespace Model
{
    /// <summary>
    /// Westgard 规则 (westgard 表, bus/qc/rule/get)
    /// </summary>
    public class Westgard : BaseModel
    {
        public int Test_Program_ID { get; set; }
        public bool R1 { get; set; }
        public bool R2 { get; set; }
        public bool R3 { get; set; }
        public bool R4 { get; set; }
        public bool R5 { get; set; }
        public bool R6 { get; set; }
        public bool R7 { get; set; }
        public bool R8 { get; set; }
        public bool R9 { get; set; }
        public string Msg1 { get; set; }
        public string Msg2 { get; set; }
        public string Msg3 { get; set; }
        public string Msg4 { get; set; }
        public string Msg5 { get; set; }
        public string Msg6 { get; set; }
        public string Msg7 { get; set; }
        public string Msg8 { get; set; }
        public string Msg9 { get; set; }
        public bool Enable { get; set; }
        /// <summary>
        /// The Abbott result path sends a rerun task for a rejected result only when this is true,
        /// the test program's own Auto_Rerun is false and the sample is not only_send_vir.
        /// </summary>
        public bool Auto_Rerun { get; set; }
    }
}
