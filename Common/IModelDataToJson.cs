/*
 * Declares a conversion from a model of type T into JSON text.
 */
namespace InterfaceClassLibrary
{
    /// <summary>
    /// 把模型序列化为JSON文本
    /// </summary>
    public interface IModelDataToJson<T>
    {
        string ModelDataToJson(T t);
    }
}
