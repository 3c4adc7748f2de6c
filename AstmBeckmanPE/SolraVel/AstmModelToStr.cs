/*
 * Builds the outgoing ASTM test-request text for a QC sample. Each ModelTo method fills a header,
 * patient or order record object with fixed values and sample data, then passes it to the matching
 * Get...String method. That method lists the fields in wire order and joins them with "|".
 * APITestRequest is the entry point: it calls the three builders in header, patient, order
 * sequence, separates them with CRLF and appends a terminator record. The class keeps no state, so
 * its methods can be called repeatedly and in any order.
 */
using Model;
using Model.APIModel;
using Model.SolraVel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AstmBeckmanPE.SolraVel
{
    public class AstmModelToStr
    {
        #region bi000022
        /// <summary>
        /// BASTM Record Sequence
        ///H[Message Header: compulsory]
        ///P[Patient Information: optional]
        ///O[Test Order: Required in the case of uploading requested test order]
        ///R[Result: Required in the case of uploading results]
        ///C[Comment: optional]
        ///Q[Request Information : compulsory in the case of downloading test request]
        ///L[Message Terminator: compulsory]
        /// </summary>
        #region ModelToModel
        public string ModelToHeader()
        {
            // Only the record type, delimiters, ProcessingID, VersionNo and timestamp carry
            // values. The nine fields between the delimiters and "P" are empty, so the line
            // serializes as "H|\^&||||||||||P|1|" followed by the 14-digit local time.
            MessageHeaderRecord header = new MessageHeaderRecord()
            {
                RecordTypeID = "H",
                DelimiterDefinition = @"\^&",
                MessageControlID = "",
                AccessPassword = "",
                SenderNameOrID = "",
                SenderStreetAddress = "",
                ReservedField = "",
                SenderTelephoneNumber = "",
                CharacteristicsofSender = "",
                ReceiverID = "",
                CommentorSpecialInstructions = "",
                ProcessingID = "P",
                VersionNo = "1",
                DateAndTimeOfMessage = DateTime.Now.ToString("yyyyMMddHHmmss"),
            };
            return GetMessageString(header);
        }

        /// <summary>
        /// The position of each Add sets the field's index on the wire, so inserting, removing or
        /// reordering one shifts every later field. The delimiter definition is second, so the join
        /// puts it right after "H" to give the "H|\^&amp;" start. Null properties become empty
        /// fields because string.Join writes null elements as empty strings.
        /// </summary>
        public string GetMessageString(MessageHeaderRecord msh)
        {
            List<string> list = new List<string>();
            list.Add(msh.RecordTypeID);
            list.Add(msh.DelimiterDefinition);
            list.Add(msh.MessageControlID);
            list.Add(msh.AccessPassword);
            list.Add(msh.SenderNameOrID);
            list.Add(msh.SenderStreetAddress);
            list.Add(msh.ReservedField);
            list.Add(msh.SenderTelephoneNumber);
            list.Add(msh.CharacteristicsofSender);
            list.Add(msh.ReceiverID);
            list.Add(msh.CommentorSpecialInstructions);
            list.Add(msh.ProcessingID);
            list.Add(msh.VersionNo);
            list.Add(msh.DateAndTimeOfMessage);
            return string.Join("|", list);
        }

        /// <summary>
        /// A null qcs throws NullReferenceException when its members are read. The sample number
        /// fills both the laboratory-assigned ID and the patient ID, and the sample name fills the
        /// patient name.
        /// </summary>
        public string ModelToPatient(QCSample qcs)
        {
            // The sequence number is fixed at "1" because each message built by APITestRequest
            // carries a single patient record. Birthdate and sex are constants rather than values
            // taken from the sample, and every remaining field is empty.
            PatientInformationRecord patient = new PatientInformationRecord()
            {
                RecordType = "P",
                SequenceNumber = "1",
                PracticeAssignedPatientID = "",
                LaboratoryAssignedPatientID = qcs.qc_sample_no, // The sample id, which shall be the barcode number scanned from the barcode on
                                                                //the sample rack is entered in the format→barcode number^sample number^rack
                                                                //number^position number^pipetting volume^sample ndex number^sample type^sample
                                                                //cup type 
                PatientID = qcs.qc_sample_no,
                PatientName = qcs.qc_sample_name,
                MothersMaidenName = "",
                Birthdate = "20240620",
                PatientSex = "M",
                PatientRacethnicOrigin = "",
                PatientAddress = "",
                ReservedField = "",
                PatientTelephoneNumber = "",
                AttendingPhysicianID = "",
                SpecialField1 = "",
                SpecialField2 = "",
                PatientHeight = "",
                PatientWeight = "",
                PatientsKnownOrSuspectedDiagnosis = "",
                PatientActiveMedications = "",
                PatientsDiet = "",
                PracticeFieldNo1 = "",
                PracticeFieldNo2 = "",
                AdmissionAndDischargeDates = "",
                AdmissionStatus = "",
                Location = "",
                NatureofAlternativeDiagnosticCodeAndClassifiers = "",
                AlternativeDiagnosticCodeAndClassification = "",
                PatientReligion = "",
                MaritalStatus = "",
                IsolationStatus = "",
                Language = "",
                HospitalService = "",
                HospitalInstitution = "",
                DosageCategory = ""
            };
            return GetPatientMessageString(patient);
        }

        /// <summary>
        /// Joins 35 fields in their ASTM patient-record order. As with the header, moving any Add
        /// shifts all later positions, and null values come out as empty fields.
        /// </summary>
        public string GetPatientMessageString(PatientInformationRecord p)
        {
            List<string> list = new List<string>();
            list.Add(p.RecordType);
            list.Add(p.SequenceNumber);
            list.Add(p.PracticeAssignedPatientID);
            list.Add(p.LaboratoryAssignedPatientID);
            list.Add(p.PatientID);
            list.Add(p.PatientName);
            list.Add(p.MothersMaidenName);
            list.Add(p.Birthdate);
            list.Add(p.PatientSex);
            list.Add(p.PatientRacethnicOrigin);
            list.Add(p.PatientAddress);
            list.Add(p.ReservedField);
            list.Add(p.PatientTelephoneNumber);
            list.Add(p.AttendingPhysicianID);
            list.Add(p.SpecialField1);
            list.Add(p.SpecialField2);
            list.Add(p.PatientHeight);
            list.Add(p.PatientWeight);
            list.Add(p.PatientsKnownOrSuspectedDiagnosis);
            list.Add(p.PatientActiveMedications);
            list.Add(p.PatientsDiet);
            list.Add(p.PracticeFieldNo1);
            list.Add(p.PracticeFieldNo2);
            list.Add(p.AdmissionAndDischargeDates);
            list.Add(p.AdmissionStatus);
            list.Add(p.Location);
            list.Add(p.NatureofAlternativeDiagnosticCodeAndClassifiers);
            list.Add(p.AlternativeDiagnosticCodeAndClassification);
            list.Add(p.PatientReligion);
            list.Add(p.MaritalStatus);
            list.Add(p.IsolationStatus);
            list.Add(p.Language);
            list.Add(p.HospitalService);
            list.Add(p.HospitalInstitution);
            list.Add(p.DosageCategory);
            return string.Join("|", list);
        }

        /// <summary>
        /// Each task's Lis_Code is trimmed and prefixed with "^^^", which leaves three empty
        /// components before the test code. The results are joined with "\", the repeat delimiter
        /// declared in the header. For example, codes "GLU" and " ALT " give "^^^GLU\^^^ALT". An
        /// empty task list gives an empty UniversalTestID, and a null Lis_Code throws from Trim.
        /// </summary>
        public string ModelToOrder(string barcode, List<RunTask> listruntask, string Priority, string actionCode, string sampletype)
        {
            List<string> list = new List<string>();
            for (int m = 0; m < listruntask.Count(); m++)
            {
                list.Add($"^^^{listruntask[m].Lis_Code.Trim()}");
            }
            string str = string.Join("\\", list);
            // A null or empty actionCode becomes "A", and a null or empty sampletype becomes
            // "Serum". Priority is passed through unchanged, so a null value serializes as an
            // empty field. The collection time is stamped with the current local time, and the
            // sequence number is fixed at "1" for the single order.
            TestOrderRecord record = new TestOrderRecord()
            {
                RecordTypeID = "O",
                SequenceNuber = "1",
                SpecimenID = barcode,
                InstrumentSpecimenID = "",
                UniversalTestID = str,
                Priority = Priority,
                OrderedDateAndTime = "",
                SpecimentCollectionDateAndTime = DateTime.Now.ToString("yyyyMMddHHmmss"),
                CollectionEndTime = "",
                CollectionVolume = "",
                ColectorID = "",
                ActionCode = (string.IsNullOrEmpty(actionCode) ? "A" : actionCode),
                DangerCode = "",
                RelevantClinicalInformation = "",
                DateTimeSpecimenReceived = "",
                SpecimenDescriptor = (string.IsNullOrEmpty(sampletype) ? "Serum" : sampletype),
                OrderingPhysician = "",
                PhysiciansTelephone = "",
                UserFieldNo1 = "",
                UserFieldNo2 = "",
                LaboratoryFieldNo1 = "",
                LaboratoryFieldNo2 = "",
                DateTimeResultsReportedorLastModified = "",
                InstrumentChargeToComputerSystem = "",
                InstrumentSectionID = "",
                ReportType = "",
                ReservedField = "",
                LocationorWardofSpecimenCollection = "",
                Nosocomial = "",
                InfectionFlag = "",
                SpecimenService = "",
                Specimen = "",
                Institution = ""
            };
            return GetOrderMessingString(record);
        }

        /// <summary>
        /// Joins 33 fields in order-record sequence, with UniversalTestID fifth. The field count
        /// and order must match what the receiver expects, because positions, not names, identify
        /// the values.
        /// </summary>
        public string GetOrderMessingString(TestOrderRecord order)
        {
            List<string> list = new List<string>();
            list.Add(order.RecordTypeID);
            list.Add(order.SequenceNuber);
            list.Add(order.SpecimenID);
            list.Add(order.InstrumentSpecimenID);
            list.Add(order.UniversalTestID);
            list.Add(order.Priority);
            list.Add(order.OrderedDateAndTime);
            list.Add(order.SpecimentCollectionDateAndTime);
            list.Add(order.CollectionEndTime);
            list.Add(order.CollectionVolume);
            list.Add(order.ColectorID);
            list.Add(order.ActionCode);
            list.Add(order.DangerCode);
            list.Add(order.RelevantClinicalInformation);
            list.Add(order.DateTimeSpecimenReceived);
            list.Add(order.SpecimenDescriptor);
            list.Add(order.OrderingPhysician);
            list.Add(order.PhysiciansTelephone);
            list.Add(order.UserFieldNo1);
            list.Add(order.UserFieldNo2);
            list.Add(order.LaboratoryFieldNo1);
            list.Add(order.LaboratoryFieldNo2);
            list.Add(order.DateTimeResultsReportedorLastModified);
            list.Add(order.InstrumentChargeToComputerSystem);
            list.Add(order.InstrumentSectionID);
            list.Add(order.ReportType);
            list.Add(order.ReservedField);
            list.Add(order.LocationorWardofSpecimenCollection);
            list.Add(order.Nosocomial);
            list.Add(order.InfectionFlag);
            list.Add(order.SpecimenService);
            list.Add(order.Specimen);
            list.Add(order.Institution);
            return string.Join("|", list);
        }
        #endregion
        #region ModelToStr
        /// <summary>
        /// The records are emitted as header, patient, order, each ended by CRLF, followed by the
        /// terminator "L|1|N" with no trailing line break. Passing the sample number as the order's
        /// specimen ID ties the order to the patient ID written just before it. The default empty
        /// ActionCode is turned into "A" by ModelToOrder.
        /// </summary>
        public string APITestRequest(QCSample s, List<RunTask> list,string ActionCode="")
        {
            string str = ModelToHeader() + "\r\n";
            str += ModelToPatient(s) + "\r\n";
            str += ModelToOrder(s.qc_sample_no, list,s.priority, ActionCode,s.sample_type) + "\r\n";
            return str + "L|1|N";
        }
        #endregion
        #endregion
    }
}
