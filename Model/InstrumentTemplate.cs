namespace Model
{
    public class Instrument : BaseModel
    {
        /// <summary>
        /// 自动流水线Id
        /// </summary>
        public int Automation_ID { get; set; }
        /// <summary>
        /// 仪器名称
        /// </summary>
        public string Instrument_Name { get; set; }
        /// <summary>
        /// 仪器型号Id
        /// </summary>
        public int Instrument_Model_ID { get; set; }
        /// <summary>
        /// 自动流水线上的位置
        /// </summary>
        public int Automation_Position { get; set; }
        /// <summary>
        /// 仪器代码
        /// </summary>
        public string Instrument_Code { get; set; }
        /// <summary>
        /// 是否可用
        /// </summary>
        public bool Enable { get; set; }
    }
}
