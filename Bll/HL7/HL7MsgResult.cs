/*
 * Parses pipe-delimited HL7 v2 segments into the Model.DIRUI classes. Each reader implements
 * IReadMsg: it splits one segment line on the given character and copies fields by fixed position
 * into a new model. The OBR, OBX, QRD, PID, PV1, QRF and QAK readers return an untouched model
 * when the first field is not their segment name. HL7MsgResult.readResult splits a whole message
 * into segment lines, sends each line to the matching reader by its first field, and keeps the
 * last parsed instance of each type. The MSA reader also turns numeric error conditions into the
 * Description text of MSACode members.
 */
using Common;
using Model;
using Model.DIRUI;
using System;

using System.ComponentModel;


namespace Bll.HL7
{
    /// <summary>
    /// HL7 基本组件MSH
    /// </summary>
    public class MSH : InterfaceClassLibrary.IReadMsg
    {
        /// <summary>
        /// Fields are taken purely by position. After the split, ms[0] goes to FieldSeparator and
        /// ms[1] to EncodingCharacters, continuing up to index 11. Indexes 12 to 18 are optional.
        /// The message time and the control ID are parsed, so a badly formed value in either makes
        /// ParseExact or int.Parse throw.
        /// </summary>
        public object IReadInfo(string msg, char spliteChar)
        {
            Model.DIRUI.MSH mSH = new Model.DIRUI.MSH();
            string[] ms = msg.Split(spliteChar);

            if (ms.Length > 0)
            {
                mSH.FieldSeparator = ms[0];
                mSH.EncodingCharacters = ms[1];
                mSH.SendingApplication = ms[2];
                mSH.SendingFacility = ms[3];
                mSH.ReceivingApplication = ms[4];
                mSH.ReceivingFacility = ms[5];
                // The format string fixes a 14-digit layout split 4-2-2-2-2-2 into year, month,
                // day, hour, minute and second, with no separators. Culture is the current one.
                mSH.DateTimeOfMessage = DateTime.ParseExact(ms[6], "yyyyMMddHHmmss", System.Globalization.CultureInfo.CurrentCulture);
                mSH.Security = ms[7];
                mSH.MessageType = ms[8];
                mSH.MessageControlID = int.Parse(ms[9]);
                mSH.ProcessingID = ms[10];
                mSH.VersionID = ms[11];
                // From here on each field is guarded by the array length because a segment may end
                // after the version ID. For example, 13 elements fill SequenceNumber and leave the
                // six later properties null.
                mSH.SequenceNumber = ms.Length > 12 ? ms[12] : null;
                mSH.ContinuationPointer = ms.Length > 13 ? ms[13] : null;
                mSH.AcceptAcknowledgmentType = ms.Length > 14 ? ms[14] : null;
                mSH.ApplicationAcknowledgmentType = ms.Length > 15 ? ms[15] : null;
                mSH.CountryCode = ms.Length > 16 ? ms[16] : null;
                mSH.CharacterSet = ms.Length > 17 ? ms[17] : null;
                mSH.PrincipalLanguageOfMessage = ms.Length > 18 ? ms[18] : null;
            }
            return mSH;
        }
    }
    /// <summary>
    /// HL7的OBR扩展段，02，通常出现在OBR<=2时
    /// </summary>
    public class OBR02 : InterfaceClassLibrary.IReadMsg
    {

        /// <summary>
        /// Reads the long OBR layout that readResult picks when the segment's element at index 15
        /// is 0 or 2. Every index from 1 to 43 is read directly, so the line must split into at
        /// least 44 elements or an IndexOutOfRangeException is thrown.
        /// </summary>
        public object IReadInfo(string result, char spliteChar)
        {
            OBR_02 oBR_02 = new OBR_02();
            string[] ms = result.Split(spliteChar);

            if (ms.Length > 0)
            {
                // The comparison is exact and case-sensitive. Any other first field returns a
                // model whose strings are null and whose dates are DateTime.MinValue.
                if (ms[0].Equals("OBR"))
                {
                    // Index 1 is the first field after the segment name, so ms[n] holds OBR field
                    // n.
                    oBR_02.SetIDOBR = ms[1];
                    oBR_02.PlacerOrderNumber = ms[2];
                    oBR_02.FillerOrderNumber = ms[3];
                    oBR_02.UniversalServiceID = ms[4];
                    oBR_02.Priority = ms[5];
                    // Optional timestamps are parsed only when non-empty, using the dashed
                    // yyyy-MM-dd HH:mm:ss layout and the invariant culture. An empty field leaves
                    // the property at DateTime.MinValue.
                    if (!string.IsNullOrEmpty(ms[6])) oBR_02.RequestedDateTime = DateTime.ParseExact(ms[6], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    // ObservationDateTime has no emptiness guard. An empty or differently
                    // formatted field here makes ParseExact throw FormatException.
                    oBR_02.ObservationDateTime = DateTime.ParseExact(ms[7], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    if (!string.IsNullOrEmpty(ms[8])) oBR_02.ObservationEndDateTime = DateTime.ParseExact(ms[8], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    oBR_02.CollectionVolume = ms[9];
                    oBR_02.CollectorIdentifier = ms[10];
                    oBR_02.SpecimenActionCode = ms[11];
                    oBR_02.DangerCode = ms[12];
                    oBR_02.RelevantClinicalInfo = ms[13];
                    // SpecimenReceivedDateTime and the later time-like ScheduledDateTime are
                    // stored as raw strings, not parsed.
                    oBR_02.SpecimenReceivedDateTime = ms[14];
                    oBR_02.SpecimenSource = ms[15];
                    oBR_02.OrderingProvider = ms[16];
                    oBR_02.OrderCallbackPhoneNumber = ms[17];
                    oBR_02.PlacerField1 = ms[18];
                    oBR_02.PlacerField2 = ms[19];
                    oBR_02.FillerField1 = ms[20];
                    oBR_02.FillerField2 = ms[21];
                    if (!string.IsNullOrEmpty(ms[22])) oBR_02.ResultRptStatusChangeDateTime = DateTime.ParseExact(ms[22], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    oBR_02.ChargeToPractice = ms[23];
                    oBR_02.DiagnosticServSectID = ms[24];
                    oBR_02.ResultStatus = ms[25];
                    oBR_02.ParentResult = ms[26];
                    // QuantityTiming is typed DateTime in the model, so when present this field
                    // must also use the dashed timestamp layout.
                    if (!string.IsNullOrEmpty(ms[27])) oBR_02.QuantityTiming = DateTime.ParseExact(ms[27], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    oBR_02.ResultCopiesTo = ms[28];
                    oBR_02.Parent = ms[29];
                    oBR_02.TransportationMode = ms[30];
                    oBR_02.ReasonForStudy = ms[31];
                    oBR_02.PrincipalResultInterpreter = ms[32];
                    oBR_02.AssistantResultInterpreter = ms[33];
                    oBR_02.Technician = ms[34];
                    oBR_02.Transcriptionist = ms[35];
                    oBR_02.ScheduledDateTime = ms[36];
                    oBR_02.NumberOfSampleContainers = ms[37];
                    oBR_02.TransportLogisticsOfCollectedSample = ms[38];
                    oBR_02.CollectorsComment = ms[39];
                    oBR_02.TransportArrangementResponsibility = ms[40];
                    oBR_02.TransportArranged = ms[41];
                    oBR_02.EscortRequired = ms[42];
                    oBR_02.PlannedPatientTransportComment = ms[43];
                }
            }
            return oBR_02;
        }
    }

    /// <summary>
    /// 03版HL7的OBR扩展段，4，200以前用02，之后用04
    /// </summary>
    public class OBR4 : InterfaceClassLibrary.IReadMsg
    {
        /// <summary>
        /// Reads only indexes 1 to 12 of the OBR line, and readResult uses it when index 15 holds
        /// 4. Dates are handled as in OBR02, so ObservationDateTime at index 7 is again required.
        /// </summary>
        public object IReadInfo(string result, char spliteChar)
        {
            OBR_4 oBR_4 = new OBR_4();
            string[] ms = result.Split(spliteChar);

            if (ms.Length > 0)
            {
                if (ms[0].Equals("OBR"))
                {
                    oBR_4.SetIDOBR = ms[1];
                    oBR_4.PlacerOrderNumber = ms[2];
                    oBR_4.FillerOrderNumber = ms[3];
                    oBR_4.UniversalServiceID = ms[4];
                    oBR_4.Priority = ms[5];
                    if (!string.IsNullOrEmpty(ms[6])) oBR_4.RequestedDateTime = DateTime.ParseExact(ms[6], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    oBR_4.ObservationDateTime = DateTime.ParseExact(ms[7], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    if (!string.IsNullOrEmpty(ms[8])) oBR_4.ObservationEndDateTime = DateTime.ParseExact(ms[8], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    oBR_4.CollectionVolume = ms[9];
                    oBR_4.CollectorIdentifier = ms[10];
                    oBR_4.SpecimenActionCode = ms[11];
                    oBR_4.DangerCode = ms[12];
                }
            }
            return oBR_4;
        }
    }
    /// <summary>
    /// HL7的OBX扩展段
    /// </summary>
    public class OBX : InterfaceClassLibrary.IReadMsg
    {
        //结构OBX|1|ST|2345-7^Glu^LN||152|mg/dL|70-105|HIGH|||F|||202205061416||||Dip1&抗凝管|

        public object IReadInfo(string result, char spliteChar)
        {
            // Fields map by position to the sample in the comment above. In that sample, index 3
            // holds the code 2345-7^Glu^LN, index 5 the value 152, index 6 mg/dL, index 7 the
            // range 70-105, index 8 HIGH and index 11 F. Component separators such as ^ are kept
            // inside the strings, not split.
            Model.DIRUI.OBX oBX = new Model.DIRUI.OBX();
            string[] ms = result.Split(spliteChar);

            if (ms.Length > 0)
            {
                if (ms[0].Equals("OBX"))
                {
                    oBX.SetID = ms[1];
                    oBX.ValueType = ms[2];
                    oBX.ObservationIdentifier = ms[3];
                    oBX.ObservationSubID = ms[4];
                    oBX.ObservationValue = ms[5];
                    oBX.Units = ms[6];
                    oBX.ReferencesRange = ms[7];
                    oBX.AbnormalFlags = ms[8];
                    oBX.Probability = ms[9];
                    oBX.NatureOfAbnormalTest = ms[10];
                    oBX.ObserveResultStatus = ms[11];
                    oBX.DateLastObserveNormalValues = ms[12];
                    oBX.UserDefinedAccessChecks = ms[13];
                    // Unlike the other segments, the observation time uses the compact 12-digit
                    // yyyyMMddHHmm layout with no seconds, parsed in the current culture. An empty
                    // field leaves DateTime.MinValue.
                    if (!string.IsNullOrEmpty(ms[14])) oBX.DateTimeOfTheObservation = DateTime.ParseExact(ms[14], "yyyyMMddHHmm", System.Globalization.CultureInfo.CurrentCulture);
                    oBX.ProducersID = ms[15];
                    oBX.ResponsibleObserver = ms[16];
                    oBX.ObservationMethod = ms[17];
                }
            }
            return oBX;
        }
    }
    /// <summary>
    /// HL7的QRD扩展段
    /// </summary>
    public class QRD : InterfaceClassLibrary.IReadMsg
    {

        public object IReadInfo(string result, char spliteChar)
        {
            // QueryDateTime at index 1 is parsed without an emptiness check, so a QRD line must
            // carry it in the dashed layout. Indexes up to 12 are read, so the line needs at least
            // 13 elements.
            Model.DIRUI.QRD qRD = new Model.DIRUI.QRD();
            string[] ms = result.Split(spliteChar);

            if (ms.Length > 0)
            {
                if (ms[0].Equals("QRD"))
                {
                    qRD.QueryDateTime = DateTime.ParseExact(ms[1], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    qRD.QueryFormatCode = ms[2];
                    qRD.QueryPriority = ms[3];
                    qRD.QueryID = ms[4];
                    qRD.DeferredResponseType = ms[5];
                    if (!string.IsNullOrEmpty(ms[6])) qRD.DeferredResponseDateTime = DateTime.ParseExact(ms[6], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    qRD.QuantityLimitedRequest = ms[7];
                    qRD.WhoSubjectFilter = ms[8];
                    qRD.WhatSubjectFilter = ms[9];
                    qRD.WhatDepartmentDataCode = ms[10];
                    qRD.WhatDataCodeValueQual = ms[11];
                    qRD.QueryResultsLevel = ms[12];
                }
            }
            return qRD;
        }
    }
    /// <summary>
    /// HL7的PID扩展段
    /// </summary>
    public class PID : InterfaceClassLibrary.IReadMsg
    {
        public object IReadInfo(string result, char spliteChar)
        {
            // Reads indexes 1 to 30, so a PID line must split into at least 31 elements. Birth and
            // death times are optional dashed timestamps.
            Model.DIRUI.PID pID = new Model.DIRUI.PID();
            string[] ms = result.Split(spliteChar);

            if (ms.Length > 0)
            {
                if (ms[0].Equals("PID"))
                {
                    pID.SetID = ms[1];
                    pID.PatientID = ms[2];
                    pID.PatientIdentifierList = ms[3];
                    pID.AlternatePatientID = ms[4];
                    pID.PatientName = ms[5];
                    pID.MothersMaidenName = ms[6];
                    if (!string.IsNullOrEmpty(ms[7])) pID.DateTimeofBirth = DateTime.ParseExact(ms[7], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    pID.Sex = ms[8];
                    pID.PatientAlias = ms[9];
                    pID.Race = ms[10];
                    pID.PatientAddress = ms[11];
                    pID.CountyCode = ms[12];
                    pID.PhoneNumberHome = ms[13];
                    pID.PhoneNumberBusiness = ms[14];
                    pID.PrimaryLanguage = ms[15];
                    pID.MaritalStatus = ms[16];
                    pID.Religion = ms[17];
                    pID.PatientAccountNumber = ms[18];
                    pID.SSNNumberPatient = ms[19];
                    pID.DriversLicenseNumberPatient = ms[20];
                    pID.MothersIdentifier = ms[21];
                    pID.EthnicGroup = ms[22];
                    pID.BirthPlace = ms[23];
                    pID.MultipleBirthIndicator = ms[24];
                    // An empty birth-order field is replaced by the text "18" before parsing, so
                    // BirthOrder becomes 18 rather than 0. A non-numeric value throws
                    // FormatException.
                    pID.BirthOrder = int.Parse(string.IsNullOrEmpty(ms[25]) ? "18" : ms[25]);
                    pID.Citizenship = ms[26];
                    pID.VeteransMilitaryStatus = ms[27];
                    pID.Nationality = ms[28];
                    if (!string.IsNullOrEmpty(ms[29])) pID.PatientDeathDateAndTime = DateTime.ParseExact(ms[29], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    pID.PatientDeathIndicator = ms[30];
                }
            }
            return pID;
        }
    }
    /// <summary>
    /// HL7的PV1扩展段
    /// </summary>
    public class PV1 : InterfaceClassLibrary.IReadMsg
    {

        public object IReadInfo(string result, char spliteChar)
        {
            // Reads up to index 52, so the line must split into at least 53 elements. The five
            // DateTime fields are optional and parsed only when non-empty.
            Model.DIRUI.PV1 pV1 = new Model.DIRUI.PV1();
            string[] ms = result.Split(spliteChar);

            if (ms.Length > 0)
            {
                if (ms[0].Equals("PV1"))
                {
                    pV1.SetID = ms[1];
                    pV1.PatientClass = ms[2];
                    pV1.AssignedPatientLocation = ms[3];
                    pV1.AdmissionType = ms[4];
                    pV1.PreadmitNumber = ms[5];
                    pV1.PriorTemporaryLocation = ms[6];
                    pV1.AttendingDoctor = ms[7];
                    pV1.ReferringDoctor = ms[8];
                    pV1.ConsultingDoctor = ms[9];
                    pV1.HospitalService = ms[10];
                    pV1.TemporaryLocation = ms[11];
                    pV1.PreadmitTestIndicator = ms[12];
                    pV1.ReAdmissionIndicator = ms[13];
                    pV1.AdmitSource = ms[14];
                    pV1.AmbulatoryStatus = ms[15];
                    pV1.VIPIndicator = ms[16];
                    pV1.AdmittingDoctor = ms[17];
                    pV1.PatientType = ms[18];
                    pV1.VisitNumber = ms[19];
                    pV1.FinancialClass = ms[20];
                    pV1.ChargePriceIndicator = ms[21];
                    pV1.CourtesyCode = ms[22];
                    pV1.CreditRating = ms[23];
                    pV1.ContractCode = ms[24];
                    pV1.ContractEffectiveDate = ms[25];
                    pV1.ContractAmount = ms[26];
                    pV1.ContractPeriod = ms[27];
                    pV1.InterestCode = ms[28];
                    pV1.TransferToBadDebtCode = ms[29];
                    if (!string.IsNullOrEmpty(ms[30])) pV1.TransferToBadDebtDate = DateTime.ParseExact(ms[30], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    pV1.BadDebtAgencyCode = ms[31];
                    pV1.BadDebtTransferAmount = ms[32];
                    pV1.BadDebtRecoveryAmount = ms[33];
                    pV1.DeleteAccountIndicator = ms[34];
                    if (!string.IsNullOrEmpty(ms[35])) pV1.DeleteAccountDate = DateTime.ParseExact(ms[35], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    pV1.DischargeDisposition = ms[36];
                    pV1.DischargedToLocation = ms[37];
                    pV1.DietType = ms[38];
                    pV1.ServicingFacility = ms[39];
                    pV1.BedStatus = ms[40];
                    pV1.AccountStatus = ms[41];
                    pV1.PendingLocation = ms[42];
                    pV1.PriorTemporaryLocation = ms[43];
                    if (!string.IsNullOrEmpty(ms[44])) pV1.AdmitDateTime = DateTime.ParseExact(ms[44], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    if (!string.IsNullOrEmpty(ms[45])) pV1.DischargeDateTime = DateTime.ParseExact(ms[45], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    pV1.CurrentPatientBalance = ms[46];
                    pV1.TotalCharges = ms[47];
                    pV1.TotalAdjustments = ms[48];
                    // TotalPayments is the only decimal field. An empty value becomes 0, and
                    // anything else goes through decimal.Parse under the current culture, so the
                    // decimal separator depends on the machine's settings.
                    pV1.TotalPayments = decimal.Parse(string.IsNullOrEmpty(ms[49]) ? "0" : ms[49]);
                    pV1.AlternateVisitID = ms[50];
                    pV1.VisitIndicator = ms[51];
                    pV1.OtherHealthcareProvider = ms[52];
                }
            }
            return pV1;
        }
    }
    /// <summary>
    /// HL7的QRF扩展段
    /// </summary>
    public class QRF : InterfaceClassLibrary.IReadMsg
    {
        public object IReadInfo(string result, char spliteChar)
        {
            Model.DIRUI.QRF qRF = new Model.DIRUI.QRF();
            // Indexes 1 to 9 are read, so the line needs at least 10 elements. The start and end
            // times at indexes 2 and 3 are optional dashed timestamps.
            string[] ms = result.Split(spliteChar);

            if (ms.Length > 0)
            {
                if (ms[0].Equals("QRF"))
                {
                    qRF.WhereSubjectFilter = ms[1];
                    if (!string.IsNullOrEmpty(ms[2])) qRF.WhenDataStartDateTime = DateTime.ParseExact(ms[2], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    if (!string.IsNullOrEmpty(ms[3])) qRF.WhenDataEndDateTime = DateTime.ParseExact(ms[3], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    qRF.WhatUserQualifier = ms[4];
                    qRF.OtherQRYSubjectFilter = ms[5];
                    qRF.WhichDateTimeQualifier = ms[6];
                    qRF.WhichDateTimeQualifier = ms[7];
                    qRF.DateTimeSelectionQualifier = ms[8];
                    qRF.WhenQuantityTimingQualifier = ms[9];
                }
            }
            return qRF;
        }
    }
    /// <summary>
    /// HL7的QAK扩展段
    /// </summary>
    public class QAK : InterfaceClassLibrary.IReadMsg
    {
        public object IReadInfo(string result, char spliteChar)
        {
            Model.DIRUI.QAK qAK = new Model.DIRUI.QAK();
            // Only the query tag at index 1 and the response status at index 2 are kept.
            string[] ms = result.Split(spliteChar);

            if (ms.Length > 0)
            {
                if (ms[0].Equals("QAK"))
                {
                    qAK.QueryTag = ms[1];
                    qAK.QueryResponseStatus = ms[2];
                }
            }
            return qAK;
        }
    }

    /// <summary>
    /// HL7的MSA扩展段
    /// </summary>
    public class MSA : InterfaceClassLibrary.IReadMsg
    {
        public MSA()
        {

        }
        /// <summary>
        /// Unlike the other readers, the guard here is a substring test. Any non-empty line
        /// containing MSA anywhere is parsed by position, while a null or empty line returns a
        /// blank model.
        /// </summary>
        public object IReadInfo(string msg, char spliteChar)
        {
            Model.DIRUI.MSA mSA = new Model.DIRUI.MSA();
            if (!string.IsNullOrEmpty(msg) && msg.Contains("MSA"))
            {
                string[] ms = msg.Split(spliteChar);

                if (ms.Length > 0)
                {
                    mSA.AcknowledgmentCode = ms[1];
                    // The control ID at index 2 must be an integer, or int.Parse throws.
                    mSA.MessageControlID = int.Parse(ms[2]);
                    // Fields 3 to 5 are optional and become null when the segment ends earlier.
                    mSA.TextMessage = ms.Length > 3 ? ms[3] : null;
                    mSA.ExpectedSequenceNumber = ms.Length > 4 ? ms[4] : null;
                    mSA.DelayedAcknowledgmentType = ms.Length > 5 ? ms[5] : null;
                    // The error condition at index 6 is optional. When it is missing or empty the
                    // switch gets -1, and like any unlisted code this leaves ErrorCondition null.
                    // Example: MSA|AE|42||||101 splits with ms[6] = 101, which stores the
                    // RequiredFieldMissing description.
                    switch (ms.Length > 6 && ms[6] != "" ? int.Parse(ms[6]) : -1)
                    {
                        case 0:
                            mSA.ErrorCondition = GetEnumDescription(MSACode.MessageAccepted);
                            break;
                        case 100:
                            mSA.ErrorCondition = GetEnumDescription(MSACode.SegmentSequenceError);
                            break;
                        case 101:
                            mSA.ErrorCondition = GetEnumDescription(MSACode.RequiredFieldMissing);
                            break;
                        case 102:
                            mSA.ErrorCondition = GetEnumDescription(MSACode.DataTypeError);
                            break;
                        case 103:
                            mSA.ErrorCondition = GetEnumDescription(MSACode.TableValueNotFound);
                            break;
                        case 200:
                            mSA.ErrorCondition = GetEnumDescription(MSACode.UnsupportedMessageType);
                            break;
                        case 201:
                            mSA.ErrorCondition = GetEnumDescription(MSACode.UnsupportedEventCode);
                            break;
                        case 202:
                            mSA.ErrorCondition = GetEnumDescription(MSACode.Unsupported);
                            break;
                        case 203:
                            mSA.ErrorCondition = GetEnumDescription(MSACode.UnsupportedVersionId);
                            break;
                        case 204:
                            mSA.ErrorCondition = GetEnumDescription(MSACode.UnknownKeyIdentifier);
                            break;
                        case 205:
                            mSA.ErrorCondition = GetEnumDescription(MSACode.DuplicateKeyIdentifier);
                            break;
                        case 206:
                            mSA.ErrorCondition = GetEnumDescription(MSACode.ApplicationRecordLocked);
                            break;
                        case 207:
                            mSA.ErrorCondition = GetEnumDescription(MSACode.ApplicationInternalError);
                            break;
                        default:
                            break;
                    }
                }
            }

            return mSA;
        }

        /// <summary>
        /// 获取特性枚举的描述文本
        /// </summary>
        public string GetEnumDescription(MSACode myEnum)
        {
            // Finds the enum member's field by name through reflection and returns its
            // DescriptionAttribute text. Every MSACode member carries one, but a numeric value
            // that is not a defined member has no name, so GetName returns null and GetField
            // throws.
            var type = myEnum.GetType();
            var valueName = Enum.GetName(typeof(MSACode), myEnum);
            var field = type.GetField(valueName);
            return (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute), false) as DescriptionAttribute).Description;
        }
    }

    public class mydata : System.Attribute
    {

    }


    public class HL7MsgAck
    {

    }


    /// <summary>
    /// readResult parses a whole message into local segment models and returns nothing.
    /// </summary>
    public class HL7MsgResult
    {
        /// <summary>
        /// 读取HL7单组分消息体
        /// </summary>
        public void readResult(string result, char spliteChar)
        {
            // Each segment model starts as an empty instance, so a message without that segment
            // still leaves a non-null object for it.
            Model.DIRUI.MSH mSH = new Model.DIRUI.MSH();
            Model.DIRUI.MSA mSA = new Model.DIRUI.MSA();
            Model.DIRUI.OBX oBX = new Model.DIRUI.OBX();
            Model.DIRUI.QRD qRD = new Model.DIRUI.QRD();
            Model.DIRUI.PID pID = new Model.DIRUI.PID();
            Model.DIRUI.PV1 pV1 = new Model.DIRUI.PV1();
            Model.DIRUI.QRF qRF = new Model.DIRUI.QRF();
            OBR_02 oBR02 = new OBR_02();
            OBR_4 oBR = new OBR_4();
            Model.DIRUI.QAK qAK = new Model.DIRUI.QAK();
            Automation automation = new Automation();
            Instrument instrument = new Instrument();


            #region 读取标本基本信息并存储

            // spliteChar separates segments. Inside each segment the field separator is fixed to
            // '|', both for this split and in every reader call below.
            string[] info = result.Split(spliteChar); //分段解析
            bool isAna = false;
            // Segments are handled in message order. A later segment of the same type replaces the
            // model from an earlier one, and isAna set by an MSH line affects only OBR lines after
            // it.
            for (int i = 0; i < info.Length; i++) //info.Length=节点数
            {
                string[] data = info[i].Split('|');
                switch (data[0])
                {
                    case "MSH":
                        mSH = (Model.DIRUI.MSH)new MSH().IReadInfo(info[i], '|');
                        // isAna is true only when element 14 of the MSH split is exactly "2".
                        // Reading it requires the MSH line to have at least 15 elements.
                        if (data[14] == "2")
                        {
                            isAna = true;
                        }
                        else
                        {
                            isAna = false;
                        }
                        break;
                    case "PID":
                        pID = (Model.DIRUI.PID)new PID().IReadInfo(info[i], '|');
                        break;
                    case "PV1":
                        pV1 = (Model.DIRUI.PV1)new PV1().IReadInfo(info[i], '|');
                        break;
                    case "OBR":
                        // Element 15 of the OBR line selects the layout: 0 or 2 selects the long
                        // OBR02 reader, 4 selects the short OBR4 reader, and any other value
                        // leaves both OBR models as they were.
                        if (data[15] == "0" || data[15] == "2")
                        {
                            oBR02 = (OBR_02)new OBR02().IReadInfo(info[i], '|');
                            if (isAna)
                            {
                                var v = oBR02.FillerOrderNumber;
                                var kv = oBR02.RelevantClinicalInfo;
                            }
                        }
                        if (data[15] == "4")
                        {
                            oBR = (OBR_4)new OBR4().IReadInfo(info[i], '|');
                        }
                        break;
                    case "OBX":
                        oBX = (Model.DIRUI.OBX)new OBX().IReadInfo(info[i], '|');
                        break;
                    case "QRD":
                        qRD = (Model.DIRUI.QRD)new QRD().IReadInfo(info[i], '|');
                        break;
                    case "QRF":
                        qRF = (Model.DIRUI.QRF)new QRF().IReadInfo(info[i], '|');
                        break;
                    case "QAK":
                        qAK = (Model.DIRUI.QAK)new QAK().IReadInfo(info[i], '|');
                        break;
                    case "MSA":
                        mSA = (Model.DIRUI.MSA)new MSA().IReadInfo(info[i], '|');
                        break;
                    default:
                        break;
                }
            }

            #endregion

            if (isAna)
            {
                QcResult qcresult = new QcResult();
                qcresult.Instrument_ID = 0;
            }
        }
    }
}
