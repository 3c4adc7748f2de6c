namespace Model
{
    public class Automation : BaseModel
    {
        /// <summary>
        /// 客户ID
        /// </summary>
        public int Customer_ID { get; set; }
        /// <summary>
        /// 轨道代码
        /// </summary>
        public string Automation_Code { get; set; }
        /// <summary>
        /// 轨道名称
        /// </summary>
        public string Automation_Name { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public bool Enable { get; set; }
        /// <summary>
        /// 轨道类型ID
        /// </summary>
        public int Automation_Type_ID { get; set; }
    }
}
