using System;

namespace Model.DIRUI
{
    /// <summary>
    /// HL7 基本组件MSH
    /// </summary>
    public class MSH
    {
        /// <summary>
        /// 字段分割符
        /// </summary>
        public string FieldSeparator { get; set; }
        /// <summary>
        /// 编码字符^~\&
        /// </summary>
        public string EncodingCharacters { get; set; }
        /// <summary>
        /// 发送系统
        /// </summary>
        public string SendingApplication { get; set; }
        /// <summary>
        /// 发送机构
        /// </summary>
        public string SendingFacility { get; set; }
        /// <summary>
        /// 接收系统
        /// </summary>
        public string ReceivingApplication { get; set; }
        /// <summary>
        /// 接收机构
        /// </summary>
        public string ReceivingFacility { get; set; }
        /// <summary>
        /// 消息时间
        /// </summary>
        public DateTime DateTimeOfMessage { get; set; }
        /// <summary>
        /// 安全性
        /// </summary>
        public string Security { get; set; }
        /// <summary>
        /// 消息类型
        /// </summary>
        public string MessageType { get; set; }
        /// <summary>
        /// 控制ID
        /// </summary>
        public int MessageControlID { get; set; }
        /// <summary>
        /// 处理ID
        /// </summary>
        public string ProcessingID { get; set; }
        /// <summary>
        /// 版本ID
        /// </summary>
        public string VersionID { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string SequenceNumber { get; set; }
        /// <summary>
        /// 指针
        /// </summary>
        public string ContinuationPointer { get; set; }
        /// <summary>
        /// 接受确认
        /// </summary>
        public string AcceptAcknowledgmentType { get; set; }
        /// <summary>
        /// 应用程序确认
        /// </summary>
        public string ApplicationAcknowledgmentType { get; set; }
        /// <summary>
        /// 国家代码
        /// </summary>
        public string CountryCode { get; set; }
        /// <summary>
        /// 字符集
        /// </summary>
        public string CharacterSet { get; set; }
        /// <summary>
        /// 消息语言
        /// </summary>
        public string PrincipalLanguageOfMessage { get; set; }
    }
}
