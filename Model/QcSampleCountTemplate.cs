namespace Model
{
    /// <summary>
    /// qc SP返回的结果
    /// </summary>
    public class QcSamplesCount
    {
        /// <summary>
        /// qc code
        /// </summary>
        public string Qc_sample_code { get; set; }
        /// <summary>
        /// 可用数量
        /// </summary>
        public int Samples_Count { get; set; }
    }
}
