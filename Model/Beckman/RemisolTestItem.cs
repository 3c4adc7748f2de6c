namespace Model.Beckman
{
    public  class RemisolTestItem
    {
        /// <summary>
        /// PK
        /// </summary>
        public int ChiId { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        public string TestName { get; set; }
        /// <summary>
        /// 德灵项目通道编码
        /// </summary>
        public string TestCode { get; set; }

        /// <summary>
        /// LIS项目通道编码
        /// </summary>
        public string LisCode { get; set; }
    }
}
