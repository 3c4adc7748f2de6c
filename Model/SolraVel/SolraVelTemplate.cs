/*
 * Record shapes for a delimited instrument message: a header record, a result record and a
 * terminator record, with every field kept as a string except the completion time and the two
 * nullable numeric values.
 */
using System;

namespace Model.SolraVel
{
    /// <summary>
    /// Every header field, including the date and time of the message, is held as a raw string.
    /// </summary>
    public class MessageHeaderRecord
    {
        public string RecordTypeID { get; set; }
        public string DelimiterDefinition { get; set; }
        public string MessageControlID { get; set; }
        public string AccessPassword { get; set; }
        public string SenderNameOrID { get; set; }
        public string SenderStreetAddress { get; set; }
        public string ReservedField { get; set; }
        public string SenderTelephoneNumber { get; set; }
        public string CharacteristicsofSender { get; set; }
        public string ReceiverID { get; set; }
        public string CommentorSpecialInstructions { get; set; }
        public string ProcessingID { get; set; }
        public string VersionNo { get; set; }
        public string DateAndTimeOfMessage { get; set; }
    }

    /// <summary>
    /// Closes a message; only a record type, sequence number and termination code are kept.
    /// </summary>
    public class MessageTerminatorRecord
    {
        public string RecordTypeID { get; set; }
        public string SequenceNumber { get; set; }
        public string TerminationCode { get; set; }
    }

    /// <summary>
    /// Unlike the other fields, DateTimeTestCompleted is a DateTime, so a parsed value must be
    /// convertible, while DateTimeTestStarted stays raw text.
    /// </summary>
    public class ResultRecord
    {
        /// <summary>
        /// 0 = No, I have NOT manually uploaded this to the LIS.
        /// 1 = Yes, I HAVE manually uploaded this to the LIS.
        /// </summary>
        public string ResultUploadtoLIS { get; set; }
        public string SequenceNumber { get; set; }
        /// <summary>
        /// 样本号 
        /// </summary>
        public string UniversalTestID { get; set; }
        /// <summary>
        /// The measured value is stored as text, so non-numeric results pass through unchanged.
        /// </summary>
        public string DataorMeasurementValue { get; set; }
        public string Units { get; set; }
        public string ReferenceRanges { get; set; }
        public string ResultAbnormalFlags { get; set; }
        public string NatureofAbnormalityTesting { get; set; }
        public string ResultStatus { get; set; }
        public string DataofChangeinInstrumentNormativeValuesorUnits { get; set; }
        public string OperatorIdentification { get; set; }
        public string DateTimeTestStarted { get; set; }
        /// <summary>
        /// 检查时间
        /// </summary>
        public DateTime DateTimeTestCompleted { get; set; }
        /// <summary>
        /// 仪器code 通过lis代码查询 命令编码
        /// </summary>
        public string InstrumentIdentification { get; set; }

        /// <summary>
        /// Null when no standard deviation is available, which is distinct from a value of zero.
        /// </summary>
        public double? Result_SD { get; set; }
        /// <summary>
        /// 质控SI值
        /// </summary>
        public double? SI_Result { get; set; }
    }


}
