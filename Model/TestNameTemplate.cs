namespace Model
{
    public class TestName : BaseModel
    {
        /// <summary>
        /// 项目代码
        /// </summary>
        public string Test_Code { get; set; }
        /// <summary>
        /// 项目名称
        /// </summary>
        public string Test_Name { get; set; }
        /// <summary>
        /// 项目类型
        /// </summary>
        public int Test_Type_ID { get; set; }
        /// <summary>
        /// 检测方法
        /// </summary>
        public string Test_Methodology { get; set; }
        /// <summary>
        /// 检测单位
        /// </summary>
        public int Qc_Base_Unit_ID { get; set; }
        /// <summary>
        /// 是否可用
        /// </summary>
        public bool Enable { get; set; }
    }
}
