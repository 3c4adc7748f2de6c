namespace Model.APIModel
{
    public class JsonBaseData<T>
    {
        public JsonBaseData()
        {
            
        }
        /// <summary>
        /// 消息
        /// </summary>
        public string Msg { get; set; }
        /// <summary>
        /// 数据
        /// </summary>
        public T Data { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public int code { get; set; }
    }
}
