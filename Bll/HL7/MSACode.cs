/*
 * Numeric codes for HL7 acknowledgments. MSACode values match the error-condition numbers that the
 * MSA reader switches on, and their Description texts are what it stores in ErrorCondition.
 */
using System.ComponentModel;

namespace Bll.HL7
{
    public enum MSAType
    {
        AA=0,AE=10,AR=20,NF=30
    }
    /// <summary>
    /// GetEnumDescription reads these Description attributes by reflection, so each member needs
    /// one. Code 0 means accepted, 1xx codes cover message structure and 2xx codes cover support or
    /// processing errors.
    /// </summary>
    public enum MSACode
    {
        [Description("成功")]
        MessageAccepted=0,
        [Description("消息中段的顺序不正确，或者丢失必须的段")]
        SegmentSequenceError = 100,
        [Description("一个段中丢失必须的字段")]
        RequiredFieldMissing = 101,
        [Description("字段的数据类型错误，如数字的成了字符")]
        DataTypeError = 102,
        [Description("表值未找到，暂不用")]
        TableValueNotFound = 103,
        [Description("消息类型不支持")]
        UnsupportedMessageType = 200,
        [Description("事件代号不支持")]
        UnsupportedEventCode = 201,
        [Description("处理ID不支持")]
        Unsupported = 202,
        [Description("版本ID不支持")]
        UnsupportedVersionId = 203,
        [Description("不明关键字标识，如传输一个不存在的病人信息")]
        UnknownKeyIdentifier = 204,
        [Description("已存在重复的关键字")]
        DuplicateKeyIdentifier = 205,
        [Description("事务在应用程序存储级不能执行，如数据库被锁")]
        ApplicationRecordLocked = 206,
        [Description("不明的应用程序内部其它错误")]
        ApplicationInternalError = 207
    }
}
