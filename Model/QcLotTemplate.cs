using System;

namespace Model
{
    public class QcMaterialLot : BaseModel
    {
        /// <summary>
        /// 控品ID
        /// </summary>
        public int CtrlID { get; set; }
        /// <summary>
        /// 批号
        /// </summary>
        public string Lot_Number { get; set; }
        /// <summary>
        /// 有效期
        /// </summary>
        public DateTime DateExp { get; set; }
        /// <summary>
        /// 接收日期
        /// </summary>
        public DateTime Date_Recept { get; set; }
        /// <summary>
        /// 使用日期
        /// </summary>
        public DateTime Use_Date { get; set; }
        /// <summary>
        /// 美国适配
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 厂家
        /// </summary>
        public string Manufacturer { get; set; }
        /// <summary>
        /// 启用
        /// </summary>
        public bool Active { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
    }
}
