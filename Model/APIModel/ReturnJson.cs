namespace Model.APIModel
{
    /// <summary>
    /// JSON返回实体
    /// </summary>
    public class ReturnJson
    {
        /// <summary>
        /// 消息
        /// </summary>
        public string msg { get; set; }
        /// <summary>
        /// 结果
        /// </summary>
        public int code { get; set; }
    }
}
