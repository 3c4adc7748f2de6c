/*
 * Holds one parsed ASTM result record. Parse fills every member except Result_SD and SI_Result,
 * and keeps most fields as raw strings.
 */
using System;

namespace AstmAbbott
{
    /// <summary>
    /// Abbott结果模型 (R记录), members as AstmBeckman5000.ResultModel
    /// </summary>
    public class AbbottResultModel
    {
        public string RecordIdentifier { get; set; }    //  记录标识
        public int SequenceNumber { get; set; }         //  序列编号
        /// <summary>
        /// Trimmed assay number, taken from component 3 of the test id field.
        /// </summary>
        public string LocalCode { get; set; }           //  项目号(assay number), = TestProgram.Lis_Code
        public string TestName { get; set; }            //  项目名称(assay name)
        public string Dilution { get; set; }            //  稀释
        public string TestStatus { get; set; }          //  测试状态
        public string ReagentLot { get; set; }          //  试剂批号
        public string ReagentSerial { get; set; }       //  试剂瓶号
        public string ControlLot { get; set; }          //  质控批号
        public string TestType { get; set; }            //  结果类型 F/P/I
        /// <summary>
        /// The leading value with spaces stripped, or the whole field without ^ when that leading
        /// part is empty.
        /// </summary>
        public string ResultValue { get; set; }         //  结果值
        public string Units { get; set; }               //  单位
        public string ReferenceRanges { get; set; }     //  参考范围
        public string AbnormalFlags { get; set; }       //  异常标志
        public string NatureofAbnormalityTesting { get; set; }
        public string ResultStatus { get; set; }
        public string DateofChange { get; set; }
        public string OperatorIdentification { get; set; }
        /// <summary>
        /// Raw field text, whereas the completion time below is parsed.
        /// </summary>
        public string DateTimeTestStarted { get; set; }
        /// <summary>
        /// Set to the local current time when the record's value cannot be parsed as
        /// yyyyMMddHHmmss.
        /// </summary>
        public DateTime DateTimeTestCompleted { get; set; }
        public string InstrumentIdentification { get; set; }  //  仪器(模块)序列号
        /// <summary>
        /// Parse leaves these two members null.
        /// </summary>
        public double? Result_SD { get; set; }
        public double? SI_Result { get; set; }
    }
}
