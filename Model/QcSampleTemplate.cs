using System;

namespace Model
{
    public class QcSample : BaseModel
    {
        /// <summary>
        /// 质控品代码
        /// </summary>
        public string QC_Sample_Code { get; set; }
        /// <summary>
        /// 质控品名称
        /// </summary>
        public string QC_Sample_Name { get; set; }
        /// <summary>
        /// 仪器ID
        /// </summary>
        public int Instrument_ID { get; set; }
        /// <summary>
        /// 运行次数
        /// </summary>
        public int Run_Count { get; set; }
        /// <summary>
        /// 运行最大次数
        /// </summary>
        public int Run_Max { get; set; }
        /// <summary>
        /// 是否可用
        /// </summary>
        public bool Enable { get; set; }
        /// <summary>
        /// 切片名称
        /// </summary>
        public string Comments_name { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// 只送VIR测试
        /// </summary>
        public bool Only_Send_Vir { get; set; }
        /// <summary>
        /// 批号ID
        /// </summary>
        public int QC_Lot_ID { get; set; }
        /// <summary>
        /// 质控水平ID
        /// </summary>
        public int QC_Level_ID { get; set; }
        /// <summary>
        /// 优先级
        /// </summary>
        public string Priority { get; set; }
        /// <summary>
        /// 采样类型
        /// </summary>
        public string Sample_Type { get; set; }
        /// <summary>
        /// 自动装盒时间
        /// </summary>
        public DateTime Autobox_Time { get; set; }
        /// <summary>
        /// 是否自动取出
        /// </summary>
        public bool Auto_Retrive { get; set; }
        /// <summary>
        /// 取出状态
        /// </summary>
        public bool Retrive_Status { get; set; }
        /// <summary>
        /// 备用管ID；
        /// </summary>
        public int? Backup_Tube_Id { get; set; }
        /// <summary>
        /// 取出类型
        /// </summary>
        public string Retrive_Type { get; set; }
        /// <summary>
        /// 根据SP sumit_qc_sample_time 依据 dispense_time的发送质控本子
        /// </summary>
        public bool is_dispense_time { get; set; }

        /// <summary>
        /// 质控本上机确认时间点
        /// </summary>
        public string dispense_time { get; set; }
    }
}
