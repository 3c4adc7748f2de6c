namespace Model
{
    public class AutomationType : BaseModel
    {
        /// <summary>
        /// 轨道类型名
        /// </summary>
        public string Automation_Name { get; set; }

        /// <summary>
        /// 轨道厂家
        /// </summary>
        public string Manufactory { get; set; }
        /// <summary>
        /// 使用状态
        /// </summary>
        public bool Enable { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comments { get; set; }
    }
}
