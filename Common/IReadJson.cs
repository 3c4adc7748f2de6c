/*
 * Declares parsing JSON text into a model object, returned as object.
 */
namespace InterfaceClassLibrary
{
    /// <summary>
    /// 把JSON文本解析为模型
    /// </summary>
    public interface IReadJson<T>
    {
        object GetJsonBaseFromJson(string json);
    }
}
