namespace Model.SolraVel
{
    public class TestOrderRecord
    {
        /// <summary>
        /// 记录类型标志
        /// </summary>
        public string RecordTypeID { get; set; }
        
        /// <summary>
        /// 顺序号
        /// </summary>
        public string SequenceNuber { get; set; }

        /// <summary>
        /// 标本条码号
        /// </summary>
        public string SpecimenID { get; set; }

        /// <summary>
        /// 仪器条码号
        /// </summary>
        public string InstrumentSpecimenID { get; set; }

        /// <summary>
        /// 标本项目名称
        /// </summary>
        public string UniversalTestID { get; set; }

        /// <summary>
        /// 优先级
        /// </summary>
        public string Priority { get; set; }

        /// <summary>
        /// 申请日期和时间
        /// </summary>
        public string OrderedDateAndTime { get; set; }

        /// <summary>
        /// 标本采集日期和时间
        /// </summary>
        public string SpecimentCollectionDateAndTime { get; set; }

        /// <summary>
        /// 标本采集结束时间（目前 HIS 系统接口没有传输该字段）
        /// </summary>
        public string CollectionEndTime { get; set; }

        /// <summary>
        /// 标本采集量（目前 HIS 系统接口没有传输该字段）
        /// </summary>
        public string CollectionVolume { get; set; }

        /// <summary>
        /// 采集者
        /// </summary>
        public string ColectorID { get; set; }
        /// <summary>
        /// 操作处理代码(主要指操作标本的动作：撤消、取消、覆盖等)
        /// </summary>
        public string ActionCode { get; set; }
        /// <summary>
        /// 生物危害标识（HIS 系统中存在的字段，目前 HIS 系统接口没有传输该字段）
        /// </summary>
        public string DangerCode { get; set; }
        /// <summary>
        /// 相关临床信息
        /// </summary>
        public string RelevantClinicalInformation { get; set; }
        /// <summary>
        /// 接收标本的日期和时间
        /// </summary>
        public string DateTimeSpecimenReceived { get; set; }
        /// <summary>
        /// 标本状态代码（列入 HIS 系统标本单传输的字段，目前 HIS 系统接口没有传输该字段）
        /// </summary>
        public string SpecimenDescriptor { get; set; }
        /// <summary>
        /// 送检医师
        /// </summary>
        public string OrderingPhysician { get; set; }
        /// <summary>
        /// 送检医师所用电话（目前 HIS 系统接口没有传输该字段）
        /// </summary>
        public string PhysiciansTelephone { get; set; }
        /// <summary>
        /// 该标本的用户字段1,2
        /// </summary>
        public string UserFieldNo1 { get; set; }
        public string UserFieldNo2 { get; set; }
        /// <summary>
        /// 实验室字段1,2
        /// </summary>
        public string LaboratoryFieldNo1 { get; set; }
        public string LaboratoryFieldNo2 { get; set; }

        /// <summary>
        /// 结果报告和(或)上次修饰的日期和时间(主要指检查结果报告的时间)
        /// </summary>
        public string DateTimeResultsReportedorLastModified { get; set; }

        /// <summary>
        /// 仪器能否收费(此功能暂无)
        /// </summary>
        public string InstrumentChargeToComputerSystem { get; set; }
        /// <summary>
        /// 仪器部门识别码
        /// </summary>
        public string InstrumentSectionID { get; set; }
        /// <summary>
        /// 报告/传送状态
        /// </summary>
        public string ReportType { get; set; }
        /// <summary>
        /// 保留字段
        /// </summary>
        public string ReservedField { get; set; }
        /// <summary>
        /// 标本位置（HIS 系统中存在的字段，但 HIS 系统目前没有传输该字段）
        /// </summary>
        public string LocationorWardofSpecimenCollection { get; set; }
        /// <summary>
        /// 医院感染状态（HIS 系统中存在的字段，目前 HIS 系统接口没有传输该字段）
        /// </summary>
        public string Nosocomial { get; set; }
        /// <summary>
        /// 感染标志（HIS 系统中存在的字段，目前 HIS 系统接口没有传输该字段）
        /// </summary>
        public string InfectionFlag { get; set; }
        /// <summary>
        /// 标本接收科室代码（列入 HIS 系统标本单传输的字段）
        /// </summary>
        public string SpecimenService { get; set; }
        /// <summary>
        /// 标本来源代码（列入 HIS 系统标本单传输的字段，目前 HIS 系统接口没有传输该字段）
        /// </summary>
        public string Specimen { get; set; }
        /// <summary>
        /// 病人接收医院代码（列入 HIS 系统标本单传输的字段，目前 HIS 系统接口没有传输该字段）
        /// </summary>
        public string Institution { get; set; }
    }
}
