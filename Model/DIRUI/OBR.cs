using System;


namespace Model.DIRUI
{
    /// <summary>
    /// HL7的OBR扩展段，02，通常出现在OBR<=2时
    /// </summary>
    public class OBR_02
    {
        /// <summary>
        /// Set ID - OBR
        /// </summary>
        public string SetIDOBR { get; set; }
        /// <summary>
        /// Placer Order Number
        /// </summary>
        public string PlacerOrderNumber { get; set; }
        /// <summary>
        /// 唯一标本号
        /// </summary>
        public string FillerOrderNumber { get; set; }
        /// <summary>
        /// 检验项目代码
        /// </summary>
        public string UniversalServiceID { get; set; }
        /// <summary>
        /// 优先级
        /// </summary>
        public string Priority { get; set; }
        /// <summary>
        /// 测试申请时间
        /// </summary>
        public DateTime RequestedDateTime { get; set; }
        /// <summary>
        /// 采样时间
        /// </summary>
        public DateTime ObservationDateTime { get; set; }
        /// <summary>
        /// 采样结束时间
        /// </summary>
        public DateTime ObservationEndDateTime { get; set; }
        /// <summary>
        /// 量
        /// </summary>
        public string CollectionVolume { get; set; }
        /// <summary>
        /// 采样人
        /// </summary>
        public string CollectorIdentifier { get; set; }
        /// <summary>
        /// 处理状态
        /// </summary>
        public string SpecimenActionCode { get; set; }
        /// <summary>
        /// 传染性指标
        /// </summary>
        public string DangerCode { get; set; }
        /// <summary>
        /// 相关临床资料
        /// </summary>
        public string RelevantClinicalInfo { get; set; }
        /// <summary>
        /// 接收时间
        /// </summary>
        public string SpecimenReceivedDateTime { get; set; }

        /// <summary>
        /// 标本来源
        /// </summary>
        public string SpecimenSource { get; set; }
        /// <summary>
        /// 医师
        /// </summary>
        public string OrderingProvider { get; set; }
        /// <summary>
        /// 电话
        /// </summary>
        public string OrderCallbackPhoneNumber { get; set; }
        /// <summary>
        /// 备用字段1
        /// </summary>
        public string PlacerField1 { get; set; }
        /// <summary>
        /// 备用字段2
        /// </summary>
        public string PlacerField2 { get; set; }
        /// <summary>
        /// 备用字段3
        /// </summary>
        public string FillerField1 { get; set; }
        /// <summary>
        /// 备用字段4
        /// </summary>
        public string FillerField2 { get; set; }
        /// <summary>
        /// 报告时间
        /// </summary>
        public DateTime ResultRptStatusChangeDateTime { get; set; }
        /// <summary>
        /// 检验科室名称
        /// </summary>
        public string ChargeToPractice { get; set; }
        /// <summary>
        /// 检验科室代码
        /// </summary>
        public string DiagnosticServSectID { get; set; }
        /// <summary>
        /// 检验状态
        /// </summary>
        public string ResultStatus { get; set; }
        /// <summary>
        /// 上级结果标本号
        /// </summary>
        public string ParentResult { get; set; }
        /// <summary>
        /// 检验看收到第几个样本
        /// </summary>
        public DateTime QuantityTiming { get; set; }
        /// <summary>
        /// 上级结果
        /// </summary>
        public string ResultCopiesTo { get; set; }
        /// <summary>
        /// 上级
        /// </summary>
        public string Parent { get; set; }
        /// <summary>
        /// 运输模式
        /// </summary>
        public string TransportationMode { get; set; }
        /// <summary>
        /// 代号
        /// </summary>
        public string ReasonForStudy { get; set; }
        /// <summary>
        /// 检验员
        /// </summary>
        public string PrincipalResultInterpreter { get; set; }
        /// <summary>
        /// 检验结果确认人
        /// </summary>
        public string AssistantResultInterpreter { get; set; }
        /// <summary>
        /// 技术员
        /// </summary>
        public string Technician { get; set; }
        /// <summary>
        /// 抄录员
        /// </summary>
        public string Transcriptionist { get; set; }
        /// <summary>
        /// 计划日期时间
        /// </summary>
        public string ScheduledDateTime { get; set; }
        /// <summary>
        /// 样本容器数量
        /// </summary>
        public string NumberOfSampleContainers { get; set; }
        /// <summary>
        /// 传输物流收集样本
        /// </summary>
        public string TransportLogisticsOfCollectedSample { get; set; }
        /// <summary>
        /// 收集人备注
        /// </summary>
        public string CollectorsComment { get; set; }
        /// <summary>
        /// 运输安排责任
        /// </summary>
        public string TransportArrangementResponsibility { get; set; }
        /// <summary>
        /// 运输安排
        /// </summary>
        public string TransportArranged { get; set; }
        /// <summary>
        /// 护送要求
        /// </summary>
        public string EscortRequired { get; set; }
        /// <summary>
        /// 计划的患者运输评论
        /// </summary>
        public string PlannedPatientTransportComment { get; set; }
    }
    /// <summary>
    /// 03版HL7的OBR扩展段，4，200以前用02，之后用04
    /// </summary>
    public class OBR_4
    {
        #region 出现OBR时用默认的OBR_02解析
        /// <summary>
        /// Set ID - OBR
        /// </summary>
        public string SetIDOBR { get; set; }
        /// <summary>
        /// Placer Order Number
        /// </summary>
        public string PlacerOrderNumber { get; set; }
        /// <summary>
        /// 样本号
        /// </summary>
        public string FillerOrderNumber { get; set; }
        /// <summary>
        /// 检验项目代码
        /// </summary>
        public string UniversalServiceID { get; set; }
        /// <summary>
        /// 优先级
        /// </summary>
        public string Priority { get; set; }
        /// <summary>
        /// 测试日期
        /// </summary>
        public DateTime RequestedDateTime { get; set; }
        /// <summary>
        /// 采樣日期
        /// </summary>
        public DateTime ObservationDateTime { get; set; }
        /// <summary>
        /// 采樣日期结束时间
        /// </summary>
        public DateTime ObservationEndDateTime { get; set; }
        /// <summary>
        /// 采样量
        /// </summary>
        public string CollectionVolume { get; set; }
        /// <summary>
        /// 采样人
        /// </summary>
        public string CollectorIdentifier { get; set; }
        /// <summary>
        /// 处理状态
        /// </summary>
        public string SpecimenActionCode { get; set; }

        /// <summary>
        /// 传染性指标
        /// </summary>
        public string DangerCode { get; set; }

        #endregion        
    }

    /// <summary>
    /// HL7的OBX扩展段
    /// </summary>
    public class OBX
    {
        //结构OBX|1|ST|2345-7^Glu^LN||152|mg/dL|70-105|HIGH|||F|||202205061416||||Dip1&抗凝管|

        /// <summary>
        /// SetID - OBX
        /// </summary>
        public string SetID { get; set; }
        /// <summary>
        /// 值类型
        /// </summary>
        public string ValueType { get; set; }
        /// <summary>
        /// 检验项目代码
        /// </summary>
        public string ObservationIdentifier { get; set; }
        /// <summary>
        /// 检测信息的subid，队列串
        /// </summary>
        public string ObservationSubID { get; set; }
        /// <summary>
        /// 检验结果
        /// </summary>
        public string ObservationValue { get; set; }
        /// <summary>
        /// 结果单位
        /// </summary>
        public string Units { get; set; }
        /// <summary>
        /// 数值参考范围
        /// </summary>
        public string ReferencesRange { get; set; }
        /// <summary>
        /// 异常结果提示'H'、'L'等
        /// </summary>
        public string AbnormalFlags { get; set; }
        /// <summary>
        /// 异常可能性0-1之间的一个值表示异常可能性
        /// </summary>
        public string Probability { get; set; }
        /// <summary>
        /// 异常性质
        /// </summary>
        public string NatureOfAbnormalTest { get; set; }
        /// <summary>
        /// 结果状态,'F'为完成
        /// </summary>
        public string ObserveResultStatus { get; set; }
        /// <summary>
        /// 上次采集正常值的时间
        /// </summary>
        public string DateLastObserveNormalValues { get; set; }
        /// <summary>
        /// 用户访问权限
        /// </summary>
        public string UserDefinedAccessChecks { get; set; }
        /// <summary>
        /// 观察开始时间
        /// </summary>
        public DateTime DateTimeOfTheObservation { get; set; }
        /// <summary>
        /// 产生者ID
        /// </summary>
        public string ProducersID { get; set; }
        /// <summary>
        /// 责任医师
        /// </summary>
        public string ResponsibleObserver { get; set; }
        /// <summary>
        /// 观察方法
        /// </summary>
        public string ObservationMethod { get; set; }
    }

    /// <summary>
    /// HL7的QRD扩展段
    /// </summary>
    public class QRD
    {
        /// <summary>
        /// 查询日期/时间
        /// </summary>
        public DateTime QueryDateTime { get; set; }
        /// <summary>
        /// 查询格式代码
        /// </summary>
        public string QueryFormatCode { get; set; }
        /// <summary>
        /// 查询优先级
        /// </summary>
        public string QueryPriority { get; set; }
        /// <summary>
        /// 查询标记
        /// </summary>
        public string QueryID { get; set; }
        /// <summary>
        /// 延时响应类型
        /// </summary>
        public string DeferredResponseType { get; set; }
        /// <summary>
        /// 延时日期/时间
        /// </summary>
        public DateTime DeferredResponseDateTime { get; set; }
        /// <summary>
        /// 数量受限的请求
        /// </summary>
        public string QuantityLimitedRequest { get; set; }
        /// <summary>
        /// 谁的主题过滤器
        /// </summary>
        public string WhoSubjectFilter { get; set; }
        /// <summary>
        /// 什么部门数据代码
        /// </summary>
        public string WhatSubjectFilter { get; set; }
        /// <summary>
        /// 什么主体过滤器
        /// </summary>
        public string WhatDepartmentDataCode { get; set; }
        /// <summary>
        /// 什么数据代码值质量
        /// </summary>
        public string WhatDataCodeValueQual { get; set; }
        /// <summary>
        /// 查询结果级别
        /// </summary>
        public string QueryResultsLevel { get; set; }
    }

    /// <summary>
    /// HL7的PID扩展段
    /// </summary>
    public class PID
    {
        /// <summary>
        /// Set ID - PID
        /// </summary>
        public string SetID { get; set; }
        /// <summary>
        /// 病人ID
        /// </summary>
        public string PatientID { get; set; }
        /// <summary>
        /// 病人标志列表
        /// </summary>
        public string PatientIdentifierList { get; set; }
        /// <summary>
        /// 备用病人ID
        /// </summary>
        public string AlternatePatientID { get; set; }
        /// <summary>
        /// 病人姓名
        /// </summary>
        public string PatientName { get; set; }
        /// <summary>
        /// 母亲娘家姓氏
        /// </summary>
        public string MothersMaidenName { get; set; }
        /// <summary>
        /// 病人出生日期/时间
        /// </summary>
        public DateTime DateTimeofBirth { get; set; }
        /// <summary>
        /// 性别F-M U
        /// </summary>
        public string Sex { get; set; }
        /// <summary>
        /// 病人别名
        /// </summary>
        public string PatientAlias { get; set; }
        /// <summary>
        /// 种族
        /// </summary>
        public string Race { get; set; }
        /// <summary>
        /// 病人地址
        /// </summary>
        public string PatientAddress { get; set; }
        /// <summary>
        /// 县代号
        /// </summary>
        public string CountyCode { get; set; }
        /// <summary>
        /// 电话号码-住宅
        /// </summary>
        public string PhoneNumberHome { get; set; }
        /// <summary>
        /// 电话号码-商务
        /// </summary>
        public string PhoneNumberBusiness { get; set; }
        /// <summary>
        /// 主要语言
        /// </summary>
        public string PrimaryLanguage { get; set; }
        /// <summary>
        /// 婚姻状况
        /// </summary>
        public string MaritalStatus { get; set; }
        /// <summary>
        /// 宗教
        /// </summary>
        public string Religion { get; set; }
        /// <summary>
        /// 病人账户号
        /// </summary>
        public string PatientAccountNumber { get; set; }
        /// <summary>
        /// SSN号码-病人
        /// </summary>
        public string SSNNumberPatient { get; set; }
        /// <summary>
        /// 驾照号码-病人
        /// </summary>
        public string DriversLicenseNumberPatient { get; set; }
        /// <summary>
        /// 母亲标识
        /// </summary>
        public string MothersIdentifier { get; set; }
        /// <summary>
        /// 民族
        /// </summary>
        public string EthnicGroup { get; set; }
        /// <summary>
        /// 出生地
        /// </summary>
        public string BirthPlace { get; set; }
        /// <summary>
        /// 多胎出生指标
        /// </summary>
        public string MultipleBirthIndicator { get; set; }
        /// <summary>
        /// 出生顺序
        /// </summary>
        public int BirthOrder { get; set; }
        /// <summary>
        /// 公民
        /// </summary>
        public string Citizenship { get; set; }
        /// <summary>
        /// 退伍军人军事状况
        /// </summary>
        public string VeteransMilitaryStatus { get; set; }
        /// <summary>
        /// 国籍
        /// </summary>
        public string Nationality { get; set; }
        /// <summary>
        /// 病人死亡日期和时间
        /// </summary>
        public DateTime PatientDeathDateAndTime { get; set; }
        /// <summary>
        /// 病人死亡的指标
        /// </summary>
        public string PatientDeathIndicator { get; set; }
    }
    /// <summary>
    /// HL7的PV1扩展段
    /// </summary>
    public class PV1
    {
        /// <summary>
        /// SetID-PV1
        /// </summary>
        public string SetID { get; set; }
        /// <summary>
        /// 病人类别
        /// </summary>
        public string PatientClass { get; set; }
        /// <summary>
        /// 指定病人病房
        /// </summary>
        public string AssignedPatientLocation { get; set; }
        /// <summary>
        /// 入院类型
        /// </summary>
        public string AdmissionType { get; set; }
        /// <summary>
        /// 入院前号
        /// </summary>
        public string PreadmitNumber { get; set; }
        /// <summary>
        /// 优先/温度病人位置
        /// </summary>
        public string PriorTemporaryLocation { get; set; }
        /// <summary>
        /// 保险医生
        /// </summary>
        public string AttendingDoctor { get; set; }
        /// <summary>
        /// 转诊医生
        /// </summary>
        public string ReferringDoctor { get; set; }
        /// <summary>
        /// 会诊医生
        /// </summary>
        public string ConsultingDoctor { get; set; }
        /// <summary>
        /// 医院服务
        /// </summary>
        public string HospitalService { get; set; }
        /// <summary>
        /// 临时位置
        /// </summary>
        public string TemporaryLocation { get; set; }
        /// <summary>
        /// 入院前测试标记
        /// </summary>
        public string PreadmitTestIndicator { get; set; }
        /// <summary>
        /// 重入院指标
        /// </summary>
        public string ReAdmissionIndicator { get; set; }
        /// <summary>
        /// 入院来源
        /// </summary>
        public string AdmitSource { get; set; }
        /// <summary>
        /// 流动病人状况
        /// </summary>
        public string AmbulatoryStatus { get; set; }
        /// <summary>
        /// 病人重要性指示
        /// </summary>
        public string VIPIndicator { get; set; }
        /// <summary>
        /// 入院医生
        /// </summary>
        public string AdmittingDoctor { get; set; }
        /// <summary>
        /// 病人类型
        /// </summary>
        public string PatientType { get; set; }
        /// <summary>
        /// 访问记录
        /// </summary>
        public string VisitNumber { get; set; }
        /// <summary>
        /// 财政类
        /// </summary>
        public string FinancialClass { get; set; }
        /// <summary>
        /// 费用价格指示
        /// </summary>
        public string ChargePriceIndicator { get; set; }
        /// <summary>
        /// 法院认可指标
        /// </summary>
        public string CourtesyCode { get; set; }
        /// <summary>
        /// 信用评估
        /// </summary>
        public string CreditRating { get; set; }
        /// <summary>
        /// 合约类型
        /// </summary>
        public string ContractCode { get; set; }
        /// <summary>
        /// 合同生效日期
        /// </summary>
        public string ContractEffectiveDate { get; set; }
        /// <summary>
        /// 合同价格
        /// </summary>
        public string ContractAmount { get; set; }
        /// <summary>
        /// 合同期限
        /// </summary>
        public string ContractPeriod { get; set; }
        /// <summary>
        /// 利率代码
        /// </summary>
        public string InterestCode { get; set; }
        /// <summary>
        /// 差的代码转移-债务偿还
        /// </summary>
        public string TransferToBadDebtCode { get; set; }
        /// <summary>
        /// 坏账转账日期
        /// </summary>
        public DateTime TransferToBadDebtDate { get; set; }
        /// <summary>
        /// 坏账代理代码
        /// </summary>
        public string BadDebtAgencyCode { get; set; }
        /// <summary>
        /// 坏账转让代码
        /// </summary>
        public string BadDebtTransferAmount { get; set; }
        /// <summary>
        /// 坏账偿还金额
        /// </summary>
        public string BadDebtRecoveryAmount { get; set; }
        /// <summary>
        /// 删除账户指示
        /// </summary>
        public string DeleteAccountIndicator { get; set; }
        /// <summary>
        /// 删除账户日期
        /// </summary>
        public DateTime DeleteAccountDate { get; set; }
        /// <summary>
        /// 处置配属
        /// </summary>
        public string DischargeDisposition { get; set; }
        /// <summary>
        /// 放电到位置
        /// </summary>
        public string DischargedToLocation { get; set; }
        /// <summary>
        /// 病人饮食类型
        /// </summary>
        public string DietType { get; set; }
        /// <summary>
        /// 维修设备
        /// </summary>
        public string ServicingFacility { get; set; }
        /// <summary>
        /// 床状态
        /// </summary>
        public string BedStatus { get; set; }
        /// <summary>
        /// 帐户状态
        /// </summary>
        public string AccountStatus { get; set; }
        /// <summary>
        /// 挂起位置
        /// </summary>
        public string PendingLocation { get; set; }
        /// <summary>
        /// 优先/温度位置
        /// </summary>
        public string PriorTemporaryLocation1 { get; set; }
        /// <summary>
        /// 入院日期/时间
        /// </summary>
        public DateTime AdmitDateTime { get; set; }
        /// <summary>
        /// 出院日期/时间
        /// </summary>
        public DateTime DischargeDateTime { get; set; }
        /// <summary>
        /// 病人现余额
        /// </summary>
        public string CurrentPatientBalance { get; set; }
        /// <summary>
        /// 总费用
        /// </summary>
        public string TotalCharges { get; set; }
        /// <summary>
        /// 总调整
        /// </summary>
        public string TotalAdjustments { get; set; }
        /// <summary>
        /// 总付款
        /// </summary>
        public decimal TotalPayments { get; set; }
        /// <summary>
        /// 备用访问ID
        /// </summary>
        public string AlternateVisitID { get; set; }
        /// <summary>
        /// 采访指标
        /// </summary>
        public string VisitIndicator { get; set; }
        /// <summary>
        /// 报告医生id
        /// </summary>
        public string OtherHealthcareProvider { get; set; }
    }
    /// <summary>
    /// HL7的QRF扩展段
    /// </summary>
    public class QRF
    {
        /// <summary>
        /// 搜索条件
        /// </summary>
        public string WhereSubjectFilter { get; set; }
        /// <summary>
        /// 数据起始时间
        /// </summary>
        public DateTime WhenDataStartDateTime { get; set; }
        /// <summary>
        /// 数据结束时间
        /// </summary>
        public DateTime WhenDataEndDateTime { get; set; }
        /// <summary>
        /// 用户
        /// </summary>
        public string WhatUserQualifier { get; set; }
        /// <summary>
        /// 其它查询主题过滤器
        /// </summary>
        public string OtherQRYSubjectFilter { get; set; }
        /// <summary>
        /// 日期/时间限定符
        /// </summary>
        public string WhichDateTimeQualifier { get; set; }
        /// <summary>
        /// 日期/时间限定符
        /// </summary>
        public string WhichDateTimeQualifier1 { get; set; }
        /// <summary>
        /// 日期/时间选择性限定符
        /// </summary>
        public string DateTimeSelectionQualifier { get; set; }
        /// <summary>
        /// 定量计时限定符
        /// </summary>
        public string WhenQuantityTimingQualifier { get; set; }
    }
    /// <summary>
    /// HL7的QAK扩展段
    /// </summary>
    public class QAK
    {
        /// <summary>
        /// 查询标记
        /// </summary>
        public string QueryTag { get; set; }
        /// <summary>
        /// 查询回应状态
        /// </summary>
        public string QueryResponseStatus { get; set; }
    }
    /// <summary>
    /// HL7的MSA扩展段
    /// </summary>
    public class MSA
    {
        /// <summary>
        /// 结果码
        /// </summary>
        public string AcknowledgmentCode { get; set; }
        /// <summary>
        /// 控制Id
        /// </summary>
        public int MessageControlID { get; set; }
        /// <summary>
        /// 文本信息
        /// </summary>
        public string TextMessage { get; set; }
        /// <summary>
        /// 期望序列号
        /// </summary>
        public string ExpectedSequenceNumber { get; set; }
        /// <summary>
        /// 延时确认类型
        /// </summary>
        public string DelayedAcknowledgmentType { get; set; }
        /// <summary>
        /// 错误条件
        /// </summary>
        public string ErrorCondition { get; set; }
    }
}
