using System;

namespace Model
{
    public class TestProgram : BaseModel
    {
        /// <summary>
        /// 质控水平ID
        /// </summary>
        public int QC_Level_Test_Item_ID { get; set; }
        /// <summary>
        /// lis代码
        /// </summary>
        public string Lis_Code { get; set; }
        /// <summary>
        /// 仪器代码
        /// </summary>
        public string Instrument_Code { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 仪器ID
        /// </summary>
        public int Instrument_ID { get; set; }
        /// <summary>
        /// 样本Id
        /// </summary>
        public int Sample_ID { get; set; }
        /// <summary>
        /// 是否可用
        /// </summary>
        public bool Enable { get; set; }
        /// <summary>
        /// 虚拟测试
        /// </summary>
        public bool Is_Vir_Test { get; set; }
        /// <summary>
        /// 首次运行时间
        /// </summary>
        public DateTime First_Run_Time { get; set; }
        /// <summary>
        /// 运行间隔时间
        /// </summary>
        public int Run_Interval { get; set; }
        /// <summary>
        /// 间隔类型
        /// </summary>
        public int Interval_Type { get; set; }
        /// <summary>
        /// 运行次数
        /// </summary>
        public int Run_Times { get; set; }
        /// <summary>
        /// 参考范围ID
        /// </summary>
        public int Range_ID { get; set; }
        /// <summary>
        /// 结果状态
        /// </summary>
        public string Result_Status { get; set; }
        public bool Auto_Rerun { get; set; }
        /// <summary>
        /// 是否统计
        /// </summary>
        public bool Is_Statistics { get; set; }
        /// <summary>
        /// 统计次数
        /// </summary>
        public int Statistics_Count { get; set; }
        /// <summary>
        /// 测试项目的值
        /// </summary>
        public int Test_Value { get; set; }
        /// <summary>
        /// 试剂厂家Id
        /// </summary>
        public int Reagent_Factory_ID { get; set; }
        /// <summary>
        /// SI转换比例
        /// </summary>
        public double? SI_Ratio { get; set; }
        /// <summary>
        /// 转换So
        /// </summary>
        public double Slope { get; set; }
        /// <summary>
        /// 转换偏移量
        /// </summary>
        public double Offset { get; set; }
        /// <summary>
        /// 靶值
        /// </summary>
        public double Target { get; set; }
        /// <summary>
        /// SD
        /// </summary>
        public double SD { get; set; }
        /// <summary>
        /// 项目名称
        /// </summary>
        public string Test_Name { get; set; }
        /// <summary>
        /// 项目代码
        /// </summary>
        public string Test_Code { get; set; }
        /// <summary>
        /// 方案代码
        /// </summary>
        public string test_program_code { get; set; }
        public int clientOrder { get; set; }
    }

    public class UpdateTestProgram
    {
        /// <summary>
        /// 结果状态
        /// </summary>
        public string result_status { get; set; }
        /// <summary>
        /// 自动重测
        /// </summary>
        public string auto_rerun { get; set; }
        /// <summary>
        /// 方案代码
        /// </summary>
        public string test_program_code { get; set; }
        /// <summary>
        /// 样本代码
        /// </summary>
        public string sample_code { get; set; }
    }
}
