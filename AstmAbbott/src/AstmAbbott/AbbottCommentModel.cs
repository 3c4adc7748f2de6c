/*
 * Holds a parsed ASTM comment record, with its ^-separated text split into a CommentText.
 */
namespace AstmAbbott
{
    /// <summary>
    /// Abbott注释记录 C|seq|source|text|type
    /// </summary>
    public class AbbottCommentModel
    {
        public string RecordIdentifier { get; set; }
        public int SequenceNumber { get; set; }
        public string CommentSource { get; set; }
        public CommentText CommentText { get; set; }
        public string CommentType { get; set; }
    }

    /// <summary>
    /// 注释内容 code^yyyyMMddHHmmss^冰箱^架号^位置, 例如 SS^20240101120000^RSM1^12^5 (SS=进冰箱)
    /// </summary>
    public class CommentText
    {
        public string CommentCode { get; set; }
        /// <summary>
        /// Kept as the raw timestamp text; CommentToModel does not parse it.
        /// </summary>
        public string MessageDT { get; set; }
        public string RefrigeratorCode { get; set; }
        /// <summary>
        /// Rack and position are 0 when the record's components are missing or not numeric, because
        /// CommentToModel uses TryParse.
        /// </summary>
        public int RackID { get; set; }
        public int Position { get; set; }
    }
}
