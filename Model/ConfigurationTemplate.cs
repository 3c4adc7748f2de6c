using System;

namespace Model
{
    /// <summary>
    /// “Configuration”表包含与网络兼容的轨道管理器设置
    /// </summary>
    public class Configuration : BaseModel
    {
        /// <summary>
        /// 自动流水线id
        /// </summary>
        public int Automation_ID { get; set; }
        /// <summary>
        /// 自动流水线code
        /// </summary>
        public int Automation_Code { get; set; }
        /// <summary>
        /// 虚拟仪器id
        /// </summary>
        public int Virtual_Instrument_ID { get; set; }
        /// <summary>
        /// 虚拟名称
        /// </summary>
        public string Virtual_Test_Name { get; set; }
        /// <summary>
        /// 虚拟端口
        /// </summary>
        public int Cnx_Vir_Instrument_Port { get; set; }
        /// <summary>
        /// 监视路径
        /// </summary>
        [Obsolete("此字段已过期，不再使用。请使用其他替代方案。")]
        public string Watch_File_Path { get; set; }
        /// <summary>
        /// 文件扩展名
        /// </summary>
        [Obsolete("此字段已过期，不再使用。请使用其他替代方案。")]
        public string File_ExtendName { get; set; }

        private string _order_File_Path;
        /// <summary>
        /// 远程访问存放 order文件路径
        /// </summary>
        public string Order_File_Path
        {
            get
            {
                // 如果_order_File_Path不为空且不以反斜杠结尾，则在末尾添加一个反斜杠
                if (!string.IsNullOrEmpty(_order_File_Path) && !_order_File_Path.EndsWith("\\"))
                {
                    _order_File_Path += "\\";
                }
                return _order_File_Path; }
            set {
                // 确保存储的值总以反斜杠结尾
                if (!string.IsNullOrEmpty(value) && !value.EndsWith("\\"))
                {
                    _order_File_Path = value + "\\";
                }
                else
                {
                    _order_File_Path = value;
                }
            }
        }
        /// <summary>
        /// order文件名前缀
        /// </summary>
        public string Order_File_Prefix { get; set; }
        /// <summary>
        /// order文件拓展名
        /// </summary>
        public string Order_File_ExtendName { get; set; }
        /// <summary>
        /// order文件优先级标志 R:急 S:常规
        /// </summary>
        public string Order_Priority { get; set; }
        /// <summary>
        /// order文件检测内容标志 Q: 定性 C：定量
        /// </summary>
        public string Order_ActionCode { get; set; }
        /// <summary>
        /// 云端上传
        /// </summary>
        public bool Up_Cloud { get; set; }
        /// <summary>
        /// 完成后处理文件方式 True移动到备份文件夹,False删除
        /// </summary>
        [Obsolete("此字段已过期，不再使用。请使用其他替代方案。")]
        public bool Result_Complete_DateTime { get; set; }
        /// <summary>
        /// 结果文件路径
        /// </summary>
        public string Result_File_Path { get; set; }
        /// <summary>
        /// 结果文件拓展名
        /// </summary>
        public string Result_File_ExtendName { get; set; }
        /// <summary>
        /// OK文件拓展名
        /// </summary>
        public string Okfile_ExtendName { get; set; }
        /// <summary>
        /// 是否把结果文件复制到LIS文件夹 True是 False否
        /// </summary>
        public bool Result_AutoCopy_ToLis { get; set; }
        /// <summary>
        /// LIS文件路径
        /// </summary>
        public string LisResult_File_Path { get; set; }
        /// <summary>
        /// 查询仪器状态代码
        /// </summary>
        public string Query_Instrument_Status { get; set; }
        /// <summary>
        /// 质控信息
        /// </summary>
        public string Qc_Instrument_List { get; set; }
        /// <summary>
        /// 是否需要连接Cnx
        /// </summary>
        public bool Connect_Cnx { get; set; }
        /// <summary>
        /// Cnx监听端口
        /// </summary>
        public int Cnx_Port { get; set; }
        /// <summary>
        /// 自动取消采样
        /// </summary>
        public bool Auto_Retrive { get; set; }
        /// <summary>
        /// 自动取消清除数据的testcode 例如C201
        /// </summary>
        public string Auto_Retrive_Code { get; set; }
        /// <summary>
        /// 发送取消医嘱 True是False否
        /// </summary>
        public bool Send_Cancel_Order { get; set; }
        /// <summary>
        /// 发送采样
        /// </summary>
        public bool Send_Donemessage_Bytrackmessage { get; set; }
        /// <summary>
        /// 发送采样model TA:Type+AccessionID TMP:Type+MatchPattern ACC:AccessionID
        /// </summary>
        public string Donemessage_And_Sample { get; set; }
        /// <summary>
        /// 离线测试功能
        /// </summary>
        public bool Off_Line_Test { get; set; }
        /// <summary>
        /// 离线测试危机列表
        /// </summary>
        public string Off_Line_Test_Str { get; set; }
        /// <summary>
        /// 查询离线测试报警信息报文
        /// </summary>
        public string Query_Offline_Testcode { get; set; }
        /// <summary>
        /// 是否执行翻转
        /// </summary>
        public bool Circle_Sample { get; set; }
        /// <summary>
        /// 执行翻转指定的信息
        /// </summary>
        public string Circle_Trackmessage { get; set; }
        /// <summary>
        /// 最大次数
        /// </summary>
        public int Max_Circle { get; set; }
        /// <summary>
        /// 字体大小
        /// </summary>
        public int Font_Size { get; set; }
        /// <summary>
        /// 二维码横坐标
        /// </summary>
        public int Barcode_X { get; set; }
        /// <summary>
        /// 二维码纵坐标
        /// </summary>
        public int Barcode_Y { get; set; }
        /// <summary>
        /// 条码号横坐标
        /// </summary>
        public int Infor_X { get; set; }
        /// <summary>
        /// 条码号纵坐标
        /// </summary>
        public int Infor_Y { get; set; }
        /// <summary>
        /// 是否启用Y N
        /// </summary>
        public bool Enable { get; set; }

        /// <summary>
        /// 组合order文件名
        /// </summary>
        /// <param name="sampleNo">样本号</param>
        /// <returns></returns>
        public string GetOrderFileName(string sampleNo)
        {
            string date = DateTime.Now.ToString("yyyyMMddHHmmss");

            return $"{Order_File_Path}{Order_File_Prefix}{sampleNo}_{date}{Order_File_ExtendName}";
        }
        public string GetOrderFileName(string sampleNo, string suffix)
        {
            string date = DateTime.Now.ToString("yyyyMMddHHmmss");

            return $"{Order_File_Path}{Order_File_Prefix}{sampleNo}_{date}{suffix}{Order_File_ExtendName}";
        }

        /// <summary>
        /// 组合order ok文件名
        /// </summary>
        /// <param name="sampleNo">样本号</param>
        /// <returns></returns>
        public string GetOrderOkFileName(string sampleNo)
        {
            string date = DateTime.Now.ToString("yyyyMMddHHmmss");

            return $"{Order_File_Path}{Order_File_Prefix}{sampleNo}_{date}{Okfile_ExtendName}";
        }
        public string GetOrderOkFileName(string sampleNo, string suffix)
        {
            string date = DateTime.Now.ToString("yyyyMMddHHmmss");

            return $"{Order_File_Path}{Order_File_Prefix}{sampleNo}_{date}{suffix}{Okfile_ExtendName}";
        }
        /// <summary>
        /// 组合order文件名
        /// </summary>
        /// <param name="sampleNo">样本号</param>
        /// <param name="instrumentName">仪器 名称</param>
        /// <param name="randNo"></param>
        /// <returns></returns>
        public string GetOrderFileNameWithInstrument(string sampleNo, string instrumentName, string randNo)
        {
            return $"{Order_File_Path}{Order_File_Prefix}{sampleNo}{instrumentName}{randNo}{Order_File_ExtendName}";
        }

        public string GetOrderFileNameWithInstrumentSeparated(string sampleNo, string instrumentName, string randNo)
        {
            return $"{Order_File_Path}{Order_File_Prefix}{sampleNo}_{instrumentName}_{randNo}{Order_File_ExtendName}";
        }

        /// <summary>
        /// 组合order ok文件名
        /// </summary>
        /// <param name="sampleNo">样本号</param>
        /// /// <param name="instrumentName">仪器 名称</param>
        /// <param name="randNo"></param>
        /// <returns></returns>
        public string GetOrderOkFileNameWithInstrument(string sampleNo, string instrumentName, string randNo)
        {
            return $"{Order_File_Path}{Order_File_Prefix}{sampleNo}{instrumentName}{randNo}{Okfile_ExtendName}";
        }

        public string GetOrderOkFileNameWithInstrumentSeparated(string sampleNo, string instrumentName, string randNo)
        {
            return $"{Order_File_Path}{Order_File_Prefix}{sampleNo}_{instrumentName}_{randNo}{Okfile_ExtendName}";
        }

    }
}
