using System;

namespace Model
{
    public class Location : BaseModel
    {
        /// <summary>
        /// 自动流水线Id
        /// </summary>
        public int Automation_ID { get; set; }
        /// <summary>
        /// 样本号
        /// </summary>
        public string Sample_Code { get; set; }
        /// <summary>
        /// 消息类型(9种)
        /// </summary>
        public string Message_Type { get; set; }
        /// <summary>
        /// 消息时间
        /// </summary>
        public DateTime Message_DT { get; set; }
        /// <summary>
        /// 试管状态
        /// </summary>
        public int Specimen_Status { get; set; }
        /// <summary>
        /// 试管错误码
        /// </summary>
        public int Specimen_Error { get; set; }
        /// <summary>
        /// 单元号
        /// </summary>
        public int Unit { get; set; }
        /// <summary>
        /// 模块名
        /// </summary>
        public string Model_Name { get; set; }
        /// <summary>
        /// 架子状态
        /// </summary>
        public int Rack_Status { get; set; }
        /// <summary>
        /// 架子条码Id
        /// </summary>
        public int Rack_ID { get; set; }
        public int Shelf { get; set; }
        public int Position { get; set; }
        public int Model_ID { get; set; }
    }

    /// <summary>
    /// API传递的样本动作信息实体
    /// </summary>
    public class APILocation
    {
        /// <summary>
        /// 自动流水线code
        /// </summary>
        public string automation_code { get; set; }
        /// <summary>
        /// 条码号
        /// </summary>
        public string sample_no { get; set; }
        /// <summary>
        /// 类型 1吸样完成 2进入流水线 3等候架 4准备检测 5仪器检测中 6检测完成
        /// </summary>
        public string message_type { get; set; }
        /// <summary>
        /// 消息时间
        /// </summary>
        public string message_dt { get; set; }
        /// <summary>
        /// 试管状态
        /// </summary>
        public int specimen_status { get; set; }
        /// <summary>
        /// 试管错误码
        /// </summary>
        public int specimen_error { get; set; }
        /// <summary>
        /// 单元号
        /// </summary>
        public int unit_code { get; set; }
        /// <summary>
        /// 模块名
        /// </summary>
        public string model_name { get; set; }
        /// <summary>
        /// 架子状态
        /// </summary>
        public int rack_status { get; set; }
        /// <summary>
        /// 架子条码号
        /// </summary>
        public int rack_id { get; set; }
        /// <summary>
        /// 架子条码号
        /// </summary>
        public int shelf { get; set; }
        /// <summary>
        /// 前面项有效
        /// </summary>
        public int position { get; set; }
        public int model_id { get; set; }
        /// <summary>
        /// 样本动作创建时间
        /// </summary>
        public string create_time { get; set; }
        /// <summary>
        /// 样本动作记录修改时间
        /// </summary>
        public string update_time { get; set; }
    }
}
