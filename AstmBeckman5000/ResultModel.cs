using System;

namespace AstmBeckman5000
{
    /// <summary>
    /// 结果模型
    /// aspect: 0：normal results  1：verified results  2：results that were reported before verification  
    /// </summary>
    public class ResultModel
    {
        public string RecordIdentifier { get; set; }    //  记录标识
        public int SequenceNumber { get; set; }         //  序列编号
        public string TestName { get; set; }             //  测试名称

        public string TestType { get; set; }             //  测试类型
        public string LocalCode { get; set; }            //  本地代码
        public string ReagentLot { get; set; }           //  试剂批号
        public string ReagentSerial { get; set; }        //  试剂系列号
        public string ResultValue { get; set; }          //  结果值
        public string ResultInterpretation { get; set; } //  类型
        public string Units { get; set; }                //  单位
        public string ReferenceRanges { get; set; }      //  参考范围
        public string AbnormalFlags { get; set; }        //  异常标志 Ａ:异常，H:高，L:低,I：干扰，Ｎ：正常，ＵＮ：未知，ＦＲ：阴性危急值,FL：阳性危急值

        public string NatureofAbnormalityTesting { get; set; }//  异常性质测试
        public string ResultStatus { get; set; }
        public string DateofChange { get; set; }//  日期更改
        public string OperatorIdentification { get; set; }//  运营商识别
        public string DateTimeTestStarted { get; set; }//  开始测试日期时间
        public DateTime DateTimeTestCompleted { get; set; }//  测试完成日期时间
        public string InstrumentIdentification { get; set; }//  工具识别
        public double? Result_SD { get; set; }
        public double? SI_Result { get; set; }
    }
}
