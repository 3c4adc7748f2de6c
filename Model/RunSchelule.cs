using System;

namespace Model
{
    public class RunSchelule : BaseModel
    {
        /// <summary>
        /// 关系表ID
        /// </summary>
        public int Relation_ID { get; set; }
        /// <summary>
        /// 任务类型
        /// </summary>
        public int Schedule_Type_ID { get; set; }
        /// <summary>
        /// 运行时间
        /// </summary>
        public DateTime Run_Date { get; set; }
    }
}
