namespace Model
{
    public class InstrumentType : BaseModel
    {
        /// <summary>
        /// 仪器类型名
        /// </summary>
        public string Type_Name { get; set; }

        /// <summary>
        /// 是否可用
        /// </summary>
        public bool Enable { get; set; }
    }
}
