namespace Model
{
    class ReagentFactory : BaseModel
    {
        /// <summary>
        /// 厂家名
        /// </summary>
        public string Reagent_Factory_Name { get; set; }

        /// <summary>
        /// 厂家代码
        /// </summary>
        public string Reagent_Factory_Code { get; set; }

        /// <summary>
        /// 是否可用
        /// </summary>
        public bool Enable { get; set; }
    }
}
