namespace Model
{
    public class InstrumentModel : BaseModel
    {
        /// <summary>
        /// 仪器型号名
        /// </summary>
        public string Instrument_Model_Name { get; set; }
        /// <summary>
        /// 仪器类型Id
        /// </summary>
        public int Instrument_Type_ID { get; set; }
        /// <summary>
        /// 是否可用
        /// </summary>
        public bool Enable { get; set; }
    }
}
