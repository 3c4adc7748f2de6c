/*
 * Declares reading one message segment split on a given separator character.
 */
namespace InterfaceClassLibrary
{
    /// <summary>
    /// 按分隔符解析一段消息(HL7段)
    /// </summary>
    public interface IReadMsg
    {
        object IReadInfo(string msg, char spliteChar);
    }
}
