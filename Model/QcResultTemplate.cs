using System;
using Newtonsoft.Json;

namespace Model
{
    public class QcResult : BaseModel
    {
        /// <summary>
        /// 质控/样本ID
        /// </summary>
        [JsonProperty("sample_no")] public int Sample_ID { get; set; }
        /// <summary>
        /// 测试项目ID
        /// </summary>
        [JsonProperty("test_name_code")] public int Test_Name_ID { get; set; }
        /// <summary>
        /// 结果
        /// </summary>
        public string Result { get; set; }
        /// <summary>
        /// 完成时间
        /// </summary>
        public DateTime Complete_Date_Time { get; set; }
        /// <summary>
        /// 仪器ID
        /// </summary>
        [JsonProperty("instrument_code")] public int Instrument_ID { get; set; }
        public int Run_ID { get; set; }
        /// <summary>
        /// 参考范围Id
        /// </summary>
        public int Range_ID { get; set; }
        public int X_Count { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string Units { get; set; }
        /// <summary>
        /// 标识
        /// </summary>
        public string Flag { get; set;}
        /// <summary>
        /// 状态
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// 试剂批号
        /// </summary>
        public string Reagent_Lot { get; set; }
        /// <summary>
        /// 试剂序列号
        /// </summary>
        public string Reagent_Serial { get; set; }
        /// <summary>
        /// 结果接收时间
        /// </summary>
        public DateTime Receive_Time { get; set; }
        /// <summary>
        /// 标准差
        /// </summary>
        public double? Result_SD { get; set; }
        /// <summary>
        /// 是否拒绝
        /// </summary>
        public bool Is_Reject { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        public int Rule_Status { get; set; }
        /// <summary>
        /// 试剂厂家ID
        /// </summary>
        public int Reagent_Factory_ID { get; set; }
        /// <summary>
        /// SI值
        /// </summary>
        public double? SI_Result { get; set; }
    }

    public class QcResultTemp : BaseModel
    {
        /// <summary>
        /// 质控/样本ID
        /// </summary>
        public int Sample_ID { get; set; }
        /// <summary>
        /// 测试项目ID
        /// </summary>
        public int Test_Name_ID { get; set; }
        /// <summary>
        /// 结果
        /// </summary>
        public string Result { get; set; }
        /// <summary>
        /// 完成时间
        /// </summary>
        public DateTime Complete_Date_Time { get; set; }
        /// <summary>
        /// 仪器ID
        /// </summary>
        public int Instrument_ID { get; set; }
        public int Run_ID { get; set; }
        /// <summary>
        /// 参考范围Id
        /// </summary>
        public int Range_ID { get; set; }
        public int X_Count { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string Units { get; set; }
        /// <summary>
        /// 标识
        /// </summary>
        public string Flag { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// 试剂批号
        /// </summary>
        public string Reagent_Lot { get; set; }
        /// <summary>
        /// 试剂序列号
        /// </summary>
        public string Reagent_Serial { get; set; }
        /// <summary>
        /// 结果接收时间
        /// </summary>
        public DateTime Receive_Time { get; set; }
        /// <summary>
        /// 标准差
        /// </summary>
        public double? Result_SD { get; set; }
        /// <summary>
        /// 是否拒绝
        /// </summary>
        public bool Is_Reject { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        public int Rule_Status { get; set; }
        /// <summary>
        /// 试剂厂家ID
        /// </summary>
        public int Reagent_Factory_ID { get; set; }
        /// <summary>
        /// SI值
        /// </summary>
        public double? SI_Result { get; set; }
        /// <summary>
        /// lis代码
        /// </summary>
        public string liscode { get; set; }
        /// <summary>
        /// 质控样本代码
        /// </summary>
        public string qcsamplecode { get; set; }
    }

    /// <summary>
    /// api 传过来的Result字段
    /// </summary>
    public class APIResult
    {
        /// <summary>
        /// id
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 样本代码
        /// </summary>
        public int sample_no { get; set; }
        /// <summary>
        /// 项目代码
        /// </summary>
        public int test_name_code { get; set; }
        /// <summary>
        /// 结果
        /// </summary>
        public string result { get; set; }
        /// <summary>
        /// 完成日期
        /// </summary>
        public string complete_date_time { get; set; }
        /// <summary>
        /// 仪器代码
        /// </summary>
        public int instrument_code { get; set; }
        public int Run_ID { get; set; }
        /// <summary>
        /// 参考范围代码
        /// </summary>
        public int range_code { get; set; }
        public int X_Count { get; set; }
        /// <summary>
        /// 项目单位
        /// </summary>
        public string units { get; set; }
        /// <summary>
        /// 结果标识
        /// </summary>
        public string flag { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public string status { get; set; }
        /// <summary>
        /// 试剂批号
        /// </summary>
        public string reagent_lot { get; set; }
        /// <summary>
        /// 试剂序列号
        /// </summary>
        public string reagent_serial { get; set; }
        /// <summary>
        /// 结果接收时间
        /// </summary>
        public string receive_time { get; set; }
        /// <summary>
        /// 标准差
        /// </summary>
        public double? result_sd { get; set; }
        /// <summary>
        /// 是否拒绝
        /// </summary>
        public bool is_reject { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string comment { get; set; }
        public int rule_status { get; set; }
        /// <summary>
        /// 试剂厂家ID
        /// </summary>
        public int reagent_factory_id { get; set; }
        /// <summary>
        /// SI值
        /// </summary>
        public double? si_result { get; set; }
        public string create_time { get; set; }
    }

    /// <summary>
    /// 待插入到result的结果数据
    /// </summary>
    public class AddResult
    {
        /// <summary>
        /// 样本代码
        /// </summary>
        public int sample_no { get; set; }
        /// <summary>
        /// 项目代码
        /// </summary>
        public int test_name_code { get; set; }
        /// <summary>
        /// 结果
        /// </summary>
        public string result { get; set; }
        /// <summary>
        /// 完成日期
        /// </summary>
        public string complete_date_time { get; set; }
        /// <summary>
        /// 仪器代码
        /// </summary>
        public int instrument_code { get; set; }
        public int Run_ID { get; set; }
        /// <summary>
        /// 参考范围代码
        /// </summary>
        public int range_code { get; set; }
        public int X_Count { get; set; }
        /// <summary>
        /// 项目单位
        /// </summary>
        public string units { get; set; }
        /// <summary>
        /// 结果标识
        /// </summary>
        public string flag { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public string status { get; set; }
        /// <summary>
        /// 试剂批号
        /// </summary>
        public string reagent_lot { get; set; }
        /// <summary>
        /// 试剂序列号
        /// </summary>
        public string reagent_serial { get; set; }
        /// <summary>
        /// 结果接收时间
        /// </summary>
        public string receive_time { get; set; }
        /// <summary>
        /// 标准差
        /// </summary>
        public double? result_sd { get; set; }
        /// <summary>
        /// 是否拒绝
        /// </summary>
        public bool is_reject { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string comment { get; set; }
        public int rule_status { get; set; }
        /// <summary>
        /// 试剂厂家ID
        /// </summary>
        public int reagent_factory_id { get; set; }
        /// <summary>
        /// SI值
        /// </summary>
        public double? si_result { get; set; }
    }
}
