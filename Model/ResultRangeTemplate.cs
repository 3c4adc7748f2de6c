namespace Model
{
    public class ResultRange : BaseModel
    {
        /// <summary>
        /// 靶值
        /// </summary>
        public double Target { get; set; }
        /// <summary>
        /// SD
        /// </summary>
        public double SD { get; set; }
        /// <summary>
        /// 是否启用
        /// </summary>
        public bool Enable { get; set; }
    }
}
