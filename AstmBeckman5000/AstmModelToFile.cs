/*
 * Builds an outgoing test-request message as text: a header record, a patient record and an order
 * record, each a '|'-joined line, separated by CRLF and closed by the terminator "L|1". The
 * TestRequest-style methods are the entry points and call ModelToFileHeader, one
 * ModelToFilePatient variant and one ModelToOrder overload, in that order. The builders share no
 * state; each creates its own model and reads the clock itself, so the header time and the order
 * collection time are separate reads. The overloads differ in where the sample ID, test codes,
 * priority and specimen type come from.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AstmBeckman5000
{
    public class AstmModelToFile
    {
        /// <summary>
        /// ASTM头部信息
        /// </summary>
        public string ModelToFileHeader()
        {  
            // Delimiters carries the three characters after the field separator; the order
            // builders below use '\' between repeated tests and '^' between components, matching
            // it. The message time is fourteen digits, yyyyMMddHHmmss, with no separators.
            var HeaderM = new MessageHeaderModel
            {
                RecordIdentifier = "H",
                Delimiters = @"\^&",
                MessageControlID = "",
                AccessPassword = "",
                SenderName = "SMARTQC",
                SenderStreetAddress = "",
                ReservedField = "",
                SenderTelephoneNumber = "",
                CharacteristicsofSender = "",
                ReceiverID = "",
                CommentSpecialInstructions = "",
                ProcessingID = "",
                VersionNumber = "1",
                DateTimeofMessage = DateTime.Now.ToString ("yyyyMMddHHmmss")//必须到年月日时分秒
            };
            // Serialization is handed to the model's own GetMessageString, which is passed the
            // same instance.
            return HeaderM.GetMessageString(HeaderM);
        }

        /// <summary>
        /// ASTM病人信息
        /// </summary>
        public string ModelToFilePatient(Model.QcSample s)
        {
            // Lab-assigned ID and patient ID both carry the sample code, and the name field
            // carries the sample name; birthday and sex are fixed constants, not read from the
            // sample.
            var patientInfM = new AstmBeckmanPE.PatientInfModel
            {
                RecordIdentifier = "P",
                SequenceNumber = "1",
                PracticeAssignedPatientID = "",
                LaboratoryAssignedPatientID = s.QC_Sample_Code,
                PatientID = s.QC_Sample_Code,
                PatientName = s.QC_Sample_Name,
                Birthday = "20190611",
                PatientSex = "M"
            };
            
            // Joined with '|', these values fill fields 1 to 9, from record type through sex.
            // MothersMaidenName is not set above, so it is written as the model holds it, and
            // string.Join writes null as an empty field. The final literal of pipes then adds a
            // run of empty trailing fields.
            var list = new List<string>
            {
                patientInfM.RecordIdentifier,
                patientInfM.SequenceNumber,
                patientInfM.PracticeAssignedPatientID,
                patientInfM.LaboratoryAssignedPatientID,
                patientInfM.PatientID,
                patientInfM.PatientName,
                patientInfM.MothersMaidenName,
                patientInfM.Birthday,
                patientInfM.PatientSex,
                "|||||||||||||||||||||"
            };
            return string.Join("|", list);
        }
        public string ModelToFilePatient(Model.APIModel.QCSample s)
        {
            // Same layout as the QcSample overload, but the API sample's qc_sample_no fills the
            // lab-assigned ID, the patient ID and the name.
            var patientInfM = new AstmBeckmanPE.PatientInfModel
            {
                RecordIdentifier = "P",
                SequenceNumber = "1",
                PracticeAssignedPatientID = "",
                LaboratoryAssignedPatientID = s.qc_sample_no,
                PatientID = s.qc_sample_no,
                PatientName = s.qc_sample_no,
                Birthday = "20190611",
                PatientSex = "M"
            };

            var list = new List<string>
            {
                patientInfM.RecordIdentifier,
                patientInfM.SequenceNumber,
                patientInfM.PracticeAssignedPatientID,
                patientInfM.LaboratoryAssignedPatientID,
                patientInfM.PatientID,
                patientInfM.PatientName,
                patientInfM.MothersMaidenName,
                patientInfM.Birthday,
                patientInfM.PatientSex,
                "|||||||||||||||||||||"
            };
            return string.Join("|", list);
        }
        /// <summary>
        /// Produces the same record as ModelToFilePatient(Model.QcSample) for the same sample.
        /// </summary>
        public string ModelToFilePatient1(Model.QcSample s)
        {

            var patientInfM = new AstmBeckmanPE.PatientInfModel
            {
                RecordIdentifier = "P",
                SequenceNumber = "1",
                PracticeAssignedPatientID = "",
                LaboratoryAssignedPatientID = s.QC_Sample_Code,
                PatientID = s.QC_Sample_Code,
                PatientName = s.QC_Sample_Name,
                Birthday = "20190611",
                PatientSex = "M"
            };
            var list = new List<string>
            {
                patientInfM.RecordIdentifier,
                patientInfM.SequenceNumber,
                patientInfM.PracticeAssignedPatientID,
                patientInfM.LaboratoryAssignedPatientID,
                patientInfM.PatientID,
                patientInfM.PatientName,
                patientInfM.MothersMaidenName,
                patientInfM.Birthday,
                patientInfM.PatientSex,
                "|||||||||||||||||||||"
            };
            return string.Join("|", list);
        }
        /// <summary>生成病人信息</summary>
        public string ModelToFilePatientNoPatientID(Model.QcSample s)
        {
            // Leaves the lab-assigned ID empty, so field 4 is blank and the sample code appears
            // only as the patient ID in field 5.
            var patientInfM = new AstmBeckmanPE.PatientInfModel
            {
                RecordIdentifier = "P",
                SequenceNumber = "1",
                PracticeAssignedPatientID = "",
                LaboratoryAssignedPatientID = "",
                PatientID = s.QC_Sample_Code,
                PatientName = s.QC_Sample_Name,
                Birthday = "20190611",
                PatientSex = "M"
            };
            var list = new List<string>
            {
                patientInfM.RecordIdentifier,
                patientInfM.SequenceNumber,
                patientInfM.PracticeAssignedPatientID,
                patientInfM.LaboratoryAssignedPatientID,
                patientInfM.PatientID,
                patientInfM.PatientName,
                patientInfM.MothersMaidenName,
                patientInfM.Birthday,
                patientInfM.PatientSex,
                "|||||||||||||||||||||"
            };
            return string.Join("|", list);
        }
        /// <summary>
        /// ASTM测试请求
        /// </summary>
        public string ModelToOrder(string barcode, List<Model.TestProgram> list, string Priority, string ActionCode)
        {
            // TPResult, DangerCode and SpecimenDateTime are not set here; they are written as the
            // model holds them, with null becoming an empty field. CollectionVolume holds two
            // pipes so that it spans several field positions once joined.
            var testOrderM = new TestOrderModel
            {
                RecordIdentifier = "O",
                SequenceNumber = "1",
                SpecimenID = barcode,
                InstrumentSpecimenID = "",
                Priority= Priority,
                RequestedDateTime = "",
                CollectionDateTime = DateTime.Now.ToString("yyyyMMddHHmmss"),
                CollectionVolume = "||",
                ActionCode = ActionCode,
                SpecimenType = "S"
            };
            // Trailing run of separators: together with the '|' placed before it, the record ends
            // in seven pipes, giving empty fields 17 to 23 after the specimen type in field 16.
            string st = "||||||";
            var testlist = new List<string>
            {

            };
            for (int i = 0; i < list.Count(); i++)
            {
                // Each test becomes a universal test ID with three empty leading components. For
                // example, codes "ALB" and " TP " give "^^^ALB\^^^TP" after trimming and joining
                // with the repeat separator. An empty list yields an empty test field, and a null
                // Lis_Code throws.
                testlist.Add($"^^^{list[i].Lis_Code.Trim()}");
            }
            string comtest = string.Join(@"\", testlist);
            // Field positions, counting the record type as 1: 3 is the specimen ID, 5 the tests, 6
            // the priority, 7 the requested time and 8 the collection time. The "||" in
            // CollectionVolume adds two separators, so it spans fields 9 to 11 and the action code
            // lands in 12. TPResult, DangerCode, SpecimenDateTime and the specimen type follow in
            // 13 to 16.
            string[] strArry =
            {
                testOrderM.RecordIdentifier,
                testOrderM.SequenceNumber,
                testOrderM.SpecimenID,
                testOrderM.InstrumentSpecimenID,
                comtest,
                testOrderM.Priority,
                testOrderM.RequestedDateTime,
                testOrderM.CollectionDateTime,
                testOrderM.CollectionVolume,
                testOrderM.ActionCode,
                testOrderM.TPResult,
                testOrderM.DangerCode,
                testOrderM.SpecimenDateTime,
                testOrderM.SpecimenType,
                st
            };
            return string.Join("|", strArry);
        }

        /// <summary>
        /// Builds the same record as the first ModelToOrder overload for the same arguments.
        /// </summary>
        public string ModelToOrder1(string barcode, List<Model.TestProgram> list, string Priority, string ActionCode)
        {
            var testOrderM = new TestOrderModel
            {
                RecordIdentifier = "O",
                SequenceNumber = "1",
                SpecimenID = barcode,
                InstrumentSpecimenID = "",
                Priority = Priority,
                RequestedDateTime = "",
                CollectionDateTime = DateTime.Now.ToString("yyyyMMddHHmmss"),
                CollectionVolume = "||",
                ActionCode = ActionCode,
                SpecimenType = "S"
            };
            string st = "||||||";
            var testlist = new List<string>
            {

            };
            for (int i = 0; i < list.Count(); i++)
            {
                testlist.Add($"^^^{list[i].Lis_Code.Trim()}");
            }
            string comtest = string.Join(@"\", testlist);
            string[] strArry =
            {
                testOrderM.RecordIdentifier,
                testOrderM.SequenceNumber,
                testOrderM.SpecimenID,
                testOrderM.InstrumentSpecimenID,
                comtest,
                testOrderM.Priority,
                testOrderM.RequestedDateTime,
                testOrderM.CollectionDateTime,
                testOrderM.CollectionVolume,
                testOrderM.ActionCode,
                testOrderM.TPResult,
                testOrderM.DangerCode,
                testOrderM.SpecimenDateTime,
                testOrderM.SpecimenType,
                st
            };
            return string.Join("|", strArry);
        }

        public string ModelToOrder(string barcode, List<Model.TestProgram> list,
            List<Model.TestProgram> listVir, string Priority, string ActionCode)
        {
            var testOrderM = new TestOrderModel
            {
                RecordIdentifier = "O",
                SequenceNumber = "1",
                SpecimenID = barcode,
                InstrumentSpecimenID = "",
                Priority= Priority,
                RequestedDateTime = "",
                CollectionDateTime = DateTime.Now.ToString("yyyyMMddHHmmss"),
                CollectionVolume = "||",
                ActionCode = ActionCode,
                SpecimenType = "S"
            };
            string st = "||||||";
            var testlist = new List<string>
            {

            };
            for (int i = 0; i < list.Count(); i++)
            {
                testlist.Add($"^^^{list[i].Lis_Code.Trim()}");
            }
            // Codes from listVir follow those from list in the same repeat field, each list in its
            // own order.
            for (var i = 0; i < listVir.Count; i++)
            {
                testlist.Add($"^^^{listVir[i].Lis_Code.Trim()}");
            }
            string comtest = string.Join(@"\", testlist);
            string[] strArry =
            {
                testOrderM.RecordIdentifier,
                testOrderM.SequenceNumber,
                testOrderM.SpecimenID,
                testOrderM.InstrumentSpecimenID,
                comtest,
                testOrderM.Priority,
                testOrderM.RequestedDateTime,
                testOrderM.CollectionDateTime,
                testOrderM.CollectionVolume,
                testOrderM.ActionCode,
                testOrderM.TPResult,
                testOrderM.DangerCode,
                testOrderM.SpecimenDateTime,
                testOrderM.SpecimenType,
                st
            };
            return string.Join("|", strArry);
        }

        public string ModelToOrder(string barcode, List<Model.RunTask> listruntask,
            List<Model.TestProgram> listVir, string Priority, string ActionCode, bool OnlySendVir)
        {
            var testOrderM = new TestOrderModel
            {
                RecordIdentifier = "O",
                SequenceNumber = "1",
                SpecimenID = barcode,
                InstrumentSpecimenID = "",
                Priority = Priority,
                RequestedDateTime = "",
                CollectionDateTime = DateTime.Now.ToString("yyyyMMddHHmmss"),
                CollectionVolume = "||",
                ActionCode = ActionCode,
                SpecimenType = "S"
            };
            string st = "||||||";
            var testlist = new List<string>
            {

            };
            // When OnlySendVir is true, the run-task codes are skipped and only listVir codes are
            // sent; if listVir is then empty, the test field is empty.
            if (!OnlySendVir)
            {
                for (int i = 0; i < listruntask.Count(); i++)
                {
                    testlist.Add($"^^^{listruntask[i].Lis_Code.Trim()}");
                }
            }

            for (var i = 0; i < listVir.Count; i++)
            {
                testlist.Add($"^^^{listVir[i].Lis_Code.Trim()}");
            }
            string comtest = string.Join(@"\", testlist);
            string[] strArry =
            {
                testOrderM.RecordIdentifier,
                testOrderM.SequenceNumber,
                testOrderM.SpecimenID,
                testOrderM.InstrumentSpecimenID,
                comtest,
                testOrderM.Priority,
                testOrderM.RequestedDateTime,
                testOrderM.CollectionDateTime,
                testOrderM.CollectionVolume,
                testOrderM.ActionCode,
                testOrderM.TPResult,
                testOrderM.DangerCode,
                testOrderM.SpecimenDateTime,
                testOrderM.SpecimenType,
                st
            };
            return string.Join("|", strArry);
        }

        public string ModelToOrder(string barcode, List<Model.RunTask> listruntask, string Priority, string ActionCode, string sampletype, bool OnlySendVir = false)
        {
            // The specimen type comes from the caller instead of the fixed "S" used by the other
            // overloads.
            var testOrderM = new TestOrderModel
            {
                RecordIdentifier = "O",
                SequenceNumber = "1",
                SpecimenID = barcode,
                InstrumentSpecimenID = "",
                Priority = Priority,
                RequestedDateTime = "",
                CollectionDateTime = DateTime.Now.ToString("yyyyMMddHHmmss"),
                CollectionVolume = "||",
                ActionCode = ActionCode,
                SpecimenType = sampletype
            };
            string st = "||||||";
            var testlist = new List<string>
            {

            };
            for (int i = 0; i < listruntask.Count(); i++)
            {
                testlist.Add($"^^^{listruntask[i].Lis_Code.Trim()}");
            }
            // With OnlySendVir true, the fixed code CNM3000 is appended after the run-task codes
            // rather than replacing them.
            if (OnlySendVir)
            {
                testlist.Add($"^^^{"CNM3000"}");
            }
            string comtest = string.Join(@"\", testlist);
            string[] strArry =
            {
                testOrderM.RecordIdentifier,
                testOrderM.SequenceNumber,
                testOrderM.SpecimenID,
                testOrderM.InstrumentSpecimenID,
                comtest,
                testOrderM.Priority,
                testOrderM.RequestedDateTime,
                testOrderM.CollectionDateTime,
                testOrderM.CollectionVolume,
                testOrderM.ActionCode,
                testOrderM.TPResult,
                testOrderM.DangerCode,
                testOrderM.SpecimenDateTime,
                testOrderM.SpecimenType,
                st
            };
            return string.Join("|", strArry);
        }

        /// <summary>
        /// ASTM全部的请求
        /// </summary>
        public string TestRequestQC(Model.QcSample s, List<Model.TestProgram> list, string Priority, string ActionCode)
        {
            // Full message: header, patient and order records on CRLF-separated lines, then the
            // terminator record "L|1" with no trailing CRLF. The sample code doubles as the
            // order's specimen ID.
            return $"{ModelToFileHeader()}\r\n{ModelToFilePatient(s)}\r\n{ModelToOrder(s.QC_Sample_Code, list, Priority, ActionCode)}\r\nL|1";
        }


        public string TestRequest(Model.QcSample s, List<Model.TestProgram> list, string Priority, string ActionCode)
        {
            // Produces the same text as TestRequestQC for the same arguments.
            return $"{ModelToFileHeader()}\r\n{ModelToFilePatient(s)}\r\n{ModelToOrder(s.QC_Sample_Code, list, Priority, ActionCode)}\r\nL|1";
        }

        public string APITestRequest(Model.APIModel.QCSample s, List<Model.TestProgram> list, string Priority, string ActionCode)
        {
            // API sample variant: qc_sample_no serves as the patient IDs, the name and the
            // specimen ID.
            return $"{ModelToFileHeader()}\r\n{ModelToFilePatient(s)}\r\n{ModelToOrder(s.qc_sample_no, list, Priority, ActionCode)}\r\nL|1";
        }
        public string TestRequest(Model.QcSample s, List<Model.TestProgram> list,
            List<Model.TestProgram> listVir, string Priority, string ActionCode)
        {
            return $"{ModelToFileHeader()}\r\n{ModelToFilePatient(s)}\r\n{ModelToOrder(s.QC_Sample_Code, list, listVir, Priority, ActionCode)}\r\nL|1";
        }

        public string TestRequest(Model.QcSample s, List<Model.RunTask> list,
            List<Model.TestProgram> listVir, string Priority, string ActionCode, bool OnlySendVir)
        {
            // Passes OnlySendVir through, so with true the order lists only the listVir codes.
            return $"{ModelToFileHeader()}\r\n{ModelToFilePatient(s)}\r\n{ModelToOrder(s.QC_Sample_Code,list, listVir, Priority, ActionCode, OnlySendVir)}\r\nL|1";
        }

        public string TestRequest(Model.QcSample s, List<Model.RunTask> list, string ActionCode)
        {
            // Priority and specimen type are read from the sample itself rather than from
            // arguments.
            return $"{ModelToFileHeader()}\r\n{ModelToFilePatient(s)}\r\n{ModelToOrder(s.QC_Sample_Code,list, s.Priority, ActionCode, s.Sample_Type)}\r\nL|1";
        }

        public string APITestRequest(Model.APIModel.QCSample s, List<Model.RunTask> list, string ActionCode, bool OnlySendVir = false)
        {
            // OnlySendVir defaults to false; when true, the order gets the extra fixed test code
            // after the run-task codes.
            return $"{ModelToFileHeader()}\r\n{ModelToFilePatient(s)}\r\n{ModelToOrder(s.qc_sample_no, list, s.priority, ActionCode, s.sample_type, OnlySendVir)}\r\nL|1";
        }
        public string TestRequestNoPatientID(Model.QcSample s, List<Model.RunTask> list,
            List<Model.TestProgram> listVir, string Priority, string ActionCode, bool OnlySendVir)
        {
            // Same as the OnlySendVir TestRequest overload, except that the patient record leaves
            // the lab-assigned ID empty.
            return $"{ModelToFileHeader()}\r\n{ModelToFilePatientNoPatientID(s)}\r\n{ModelToOrder(s.QC_Sample_Code, list, listVir, Priority, ActionCode, OnlySendVir)}\r\nL|1";
        }

    }
}
