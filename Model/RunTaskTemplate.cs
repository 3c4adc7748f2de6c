using System;

namespace Model
{
    public class RunTask : BaseModel
    {
        /// <summary>
        /// 仪器代码
        /// </summary>
        public int Instrument_Code { get; set; }
        /// <summary>
        /// 样本代码
        /// </summary>
        public int Sample_Code { get; set; }
        /// <summary>
        /// 项目代码
        /// </summary>
        public int Test_Program_Code { get; set; }
        /// <summary>
        /// lis代码
        /// </summary>
        public string Lis_Code { get; set; }
        /// <summary>
        /// 运行时间
        /// </summary>
        public DateTime Run_Time { get; set; }
        /// <summary>
        /// 运行状态
        /// </summary>
        public bool Is_Run { get; set; }

        /// <summary>
        /// 扫描到的数据作为条码号
        /// </summary>
        public string automation_no {  get; set; }
        /// <summary>
        /// 请求轨道code
        /// </summary>
        public string automation_code {  get; set; }
        /// <summary>
        /// 请求信息的仪器代码
        /// </summary>
        public string automation_name {  get; set; }
    }

    public class RabbitMQRunTask
    {
        public int id { get; set; }
        public int is_run { get; set; }
        public int update_time {  get; set; }
    }
}
