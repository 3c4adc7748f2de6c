using System;

namespace Model
{
    public class HL7Model
    {
        public class MSH
        {
            /// <summary>
            /// 字段类型
            /// </summary>
            public string FieldType { get; set; }
            /// <summary>
            /// 编码字符
            /// </summary>
            public string EncodingCharacters { get; set; }
            /// <summary>
            /// 发送应用厂商/系统
            /// </summary>
            public string SendingApplication { get; set; }
            /// <summary>
            /// 发送者LIS系统
            /// </summary>
            public string SendingFacility { get; set; }
            /// <summary>
            /// 接收应用厂商/系统
            /// </summary>
            public string ReceivingApplication { get; set; }
            /// <summary>
            /// 接收来自LIS系统
            /// </summary>
            public string ReceivingFacility { get; set; }
            /// <summary>
            /// 消息日期 yyyyMMddHHmmss
            /// </summary>
            public string DateTimeOfMessage { get; set; }
            /// <summary>
            /// 消息类型 固定字段，如：QCK
            /// </summary>
            public string MessageType { get; set; }
            /// <summary>
            /// 消息控制标识 创建方唯一确定
            /// </summary>
            public string MessageControlID { get; set; }
            /// <summary>
            /// 处理标识	LIS系统内部识别用
            /// <para>可选字符集 R:Reference.T:Training.P:Parallel processing.D:Debugging</para>
            /// </summary>
            public string ProcessingID { get; set; }
            /// <summary>
            /// 版本ID	硬件对接用
            /// </summary>
            public string VersionID { get; set; }
            /// <summary>
            /// 类似确认消息类型
            /// <para>AL:Always to LIS</para>
            /// </summary>
            public string AcceptAcknowledgementType { get; set; }
            /// <summary>
            /// 应用类型
            /// <para>NE:Never</para>
            /// </summary>
            public string ApplicationAcknowledgementType { get; set; }
            /// <summary>
            /// 编码，默认 ASCLL
            /// </summary>
            public string CharacterSet { get; set; } 
            /// <summary>
            /// 消息配置文件标识
            /// </summary>
            public string MessageProfileIdentifier { get; set; }
        }

        public class MSA
        {
            /// <summary>
            /// 字段类型
            /// </summary>
            public string FieldType { get; set; }
            /// <summary>
            /// 消息控制ID
            /// </summary>
            public string MessageControlID { get; set; }
            /// <summary>
            /// 错误消息
            /// </summary>
            public string ErrorCodition { get; set; }
        }

        public class ERR
        {
            /// <summary>
            /// 消息块类型
            /// </summary>
            public string FieldType { get; set; }
            /// <summary>
            /// 错误代码，HL7 标准错误编码库
            /// </summary>
            public string HL7ErrorCode { get; set; }
            /// <summary>
            /// 非 NIs 错误严重性
            /// </summary>
            public string Severity { get; set; }
            /// <summary>
            /// 应用程序特定的错误代码
            /// </summary>
            public string ApplicationErrorCode { get; set; }
            /// <summary>
            /// 错误提示信息
            /// </summary>
            public string UserMessage { get; set; }
        }

        public class INV
        {
        }
        public class NTE
        {
        }

        public class PID
        {
            /// <summary>
            /// 字段类型
            /// </summary>
            public string FiledType { get; set; }
            /// <summary>
            /// 病历号
            /// </summary>
            public string PatientIdentifierList { get; set; }
            /// <summary>
            /// 姓名
            /// </summary>
            public string PatientName { get; set; }
            /// <summary>
            /// 出生日期
            /// </summary>
            public string DateOfBirth { get; set; }
            /// <summary>
            /// 性别
            /// </summary>
            public string Sex { get; set; }
        }

        public class PV1
        {
        }

        public class OBR
        {
            /// <summary>
            /// 字段类型
            /// </summary>
            public string FiledType { get; set; }
            /// <summary>
            /// 样本号
            /// </summary>
            public string OrderNo { get; set; }
            /// <summary>
            /// 项目编码^ 项目编码
            /// </summary>
            public string UniversalServiceIdentifier { get; set; }
            /// <summary>
            /// 样本动作编码，查询 O 控制码O 时生效
            /// </summary>
            public string SpecimenActionCode { get; set; }
            /// <summary>
            /// LIS 样本辅助信息占位符，固定字段 QC，牵引 OBX.15 字段
            /// </summary>
            public string PlacerSupplementalServiceInformation { get; set; }
        }

        public class OBX
        {
            /// <summary>
            /// 项目顺序
            /// </summary>
            public string SetID { get; set; }
            /// <summary>
            /// 数据类型，CWE/NM/TX/ST
            /// </summary>
            public string ValueType { get; set; }
            /// <summary>
            /// 项目代码[AD]^ 项目名称
            /// </summary>
            public string ObservationIdentifier { get; set; }
            /// <summary>
            /// 质控水平
            /// </summary>
            public string ObservationSubID { get; set; }
            /// <summary>
            /// 质控水平[ADD]^ 批号^ 有效期
            /// </summary>
            public string ObservationSubValue { get; set; }
            /// <summary>
            /// 项目单位
            /// </summary>
            public string Units { get; set; }
            /// <summary>
            /// 参考值
            /// </summary>
            public string ReferenceRange { get; set; }
            /// <summary>
            /// 解释
            /// </summary>
            public string InterpretationCodes { get; set; }
            /// <summary>
            /// 质控项目状态
            /// </summary>
            public string OvservationResultStatus { get; set; }
            /// <summary>
            /// 操作人
            /// </summary>
            public string ResponsibleObserver { get; set; }
            /// <summary>
            /// 仪器编码
            /// </summary>
            public string EquipmentInstanceIdentifier { get; set; }
            /// <summary>
            /// 检测时间
            /// </summary>
            public DateTime DateTimeOfAnalysis { get; set; }
            /// <summary>
            /// 报文内容 组合分隔符^
            /// S(0) -^S(1)- ^S(2)^ S(3)^ -^S(4)^ -^S(5)^ -^S(6)^ -^S(7)^ -^S(8)^ -^S(9)^ -^S(10)^ -^S(11)的顺序增加
            /// 内容：项目代码：项目名称：结果：时间：设备编码：通道ID：平均值：标准差（SD）：变异系数（CV）：SI值
            /// </summary>
            public string ObservationType { get; set; }
        }

        public class OCR
        {
            /// <summary>
            /// QAQ质控结果查询 OK填加质控样本
            /// </summary>
            public string OrderControl { get; set; }
            /// <summary>
            /// 样本编号
            /// </summary>
            public string PlacerOrderNumber { get; set; }
            /// <summary>
            /// 编组号（deviceId+日期）
            /// </summary>
            public string PlacerGroupNumber { get; set; }
            /// <summary>
            /// 等待
            /// </summary>
            public string OrderStatus { get; set; }
            /// <summary>
            /// 父位置 24
            /// </summary>
            public string Parent { get; set; }
        }

        public class SAC
        {
            /// <summary>
            /// 样本条码号
            /// </summary>
            public string ContainerIdentifier { get; set; }
            /// <summary>
            /// 试管条码号
            /// </summary>
            public string PrimaryContainerIdentifer { get; set; }
            /// <summary>
            /// 架子条码号
            /// </summary>
            public string CarrierIdentifier { get; set; }
            /// <summary>
            /// 架子位置
            /// </summary>
            public string PositionInCarrier { get; set; }
            /// <summary>
            /// 托盘条码号
            /// </summary>
            public string TrayIdentifier { get; set; }
            /// <summary>
            /// 托盘位置
            /// </summary>
            public string PositionInTray { get; set; }
            /// <summary>
            /// 稀释倍数
            /// </summary>
            public string DilutionFactor { get; set; }
        }

        public class SPM
        {
            /// <summary>
            /// 序号
            /// </summary>
            public string SetID { get; set; }
            /// <summary>
            /// 标本号
            /// </summary>
            public string SpecimenID { get; set; }
            /// <summary>
            /// 样本类型（ 写死），血清 Serum
            /// </summary>
            public string SpecimenType { get; set; }
            /// <summary>
            /// 样本类型平台选择，如果没有样本类型项为空 P
            /// </summary>
            public string SpecimenRole { get; set; }
            /// <summary>
            /// 样本取样时间
            /// </summary>
            public DateTime SpecimenCollectionDateTime { get; set; }
            /// <summary>
            /// 样本接收时间
            /// </summary>
            public DateTime SpecimenReceivedDateTime { get; set; }
            /// <summary>
            /// 试管类型
            /// </summary>
            public string ContainerType { get; set; }
        }

        public class TCD
        {
            /// <summary>
            /// 项目编号
            /// </summary>
            public string UniversalServiceIdentifier { get; set; }
            /// <summary>
            /// 自动稀释因子
            /// </summary>
            public string AutoDilutionFactor { get; set; }
            /// <summary>
            /// 自动稀释类型（自动稀释方式 0:不自动稀释 1:自动重检稀释 2:自动预稀释）
            /// </summary>
            public string AutoDilutionType { get; set; }
        }

        public class TQ1
        {
            /// <summary>
            /// 样本优先权
            /// </summary>
            public string Priority { get; set; }
        }
    }
}
