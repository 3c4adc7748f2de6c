namespace Model
{
    public class QcSampleLevel : BaseModel
    {
        /// <summary>
        /// 质控批号ID
        /// </summary>
        public int QC_Material_Lot_ID { get; set; }
        /// <summary>
        /// 质控水平
        /// </summary>
        public string Level_Name { get; set; }
        /// <summary>
        /// 水平批号
        /// </summary>
        public string Level_Lot_Number { get; set; }
        /// <summary>
        /// 启用
        /// </summary>
        public bool Active { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
    }
}
