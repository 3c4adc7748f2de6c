/*
 * Builds test-request messages in a second record layout. The header is joined locally, the
 * patient record carries fixed demographic values, and the TestProgram-only order overload uses
 * its own Order model with a serum descriptor. The other ModelToOrder overloads build the same
 * TestOrderModel layout as AstmModelToFile. Each request method joins header, patient and order
 * with CRLF and appends "L|1"; all of them take the API sample and use qc_sample_no as both the
 * patient name and the specimen ID.
 */
using static AstmBeckman5000.SimensASTMModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AstmBeckman5000
{
    public class SimensModelToFileInfo
    {
        /// <summary>
        /// ASTM头部信息
        /// </summary>
        public string ModelToFileHeader()
        {
            // Unlike the other header builder, no message time is set; the resulting line is
            // "H|\^&|||System_LIS|||||LIS_ID||P|1".
            var HeaderM = new Header
            {
                RecordType = "H",
                DelimiterCharacter = @"\^&",
                H3 = "",
                H4 = "",
                SenderID = "System_LIS",
                H6 = "",
                H7 = "",
                H8 = "",
                H9 = "",
                ReceiverID = "LIS_ID",
                H11 = "",
                ProcessingID = "P",
                VersionNumber = "1"
            };
            return GetMessageString(HeaderM);
        }

        /// <summary>
        /// Joins the 13 header values with '|' in a fixed order; any null value becomes an empty
        /// field.
        /// </summary>
        private string GetMessageString(Header msh)
        {
            var list = new List<string>
            {
               msh.RecordType,
               msh.DelimiterCharacter,
               msh.H3,
               msh.H4,
               msh.SenderID,
               msh.H6,
               msh.H7,
               msh.H8,
               msh.H9,
               msh.ReceiverID,
               msh.H11,
               msh.ProcessingID,
               msh.VersionNumber
            };
            return String.Join("|", list);
        }
        public string ModelToFilePatient(Model.APIModel.QCSample s)
        {
            // Sequence number, birth date, sex, physician ID and status are constants; only the
            // name comes from the sample.
            var patientInfM = new SimensASTMModel.Patient
            {
                RecordTypeID = "P",
                SequenceNumber = "12",
                PID = "",
                LaboratoryID = "",
                P5 = "",
                PatientName = s.qc_sample_no,
                DOB = "20240418",
                PationtSex = "F",
                P10 = "",
                P11 = "",
                P12 = "",
                P13 = "",
                AttendingPhysicianID = "201",
                P15 = "",
                P16 = "",
                P17 = "",
                P18 = "",
                P19 = "",
                P20 = "",
                P21 = "",
                P22 = "",
                P23 = "",
                P24 = "",
                PatientStatus = "IP",
                Location = ""
            };

            // The empty slots after sex and after the physician ID come from the pipe literals.
            // Placed between separators, a literal of n pipes yields n+1 empty fields, so "|||"
            // gives four empty fields between sex and physician ID. Status and location follow at
            // the end.
            var list = new List<string>
            {
                patientInfM.RecordTypeID,
                patientInfM.SequenceNumber,
                patientInfM.PID,
                patientInfM.LaboratoryID,
                patientInfM.P5,
                patientInfM.PatientName,
                patientInfM.DOB,
                patientInfM.PationtSex,
                "|||",
                patientInfM.AttendingPhysicianID,
                "|||||||||",
                patientInfM.PatientStatus,
                patientInfM.Location
            };
            return string.Join("|", list);
        }
        public string ModelToOrder(string barcode, List<Model.TestProgram> list, string Priority, string ActionCode)
        {
            // This overload's own layout: the descriptor is fixed to "Serum" and the report type
            // to "F"; no collection time or specimen type code is written.
            var testOrderM = new Order
            {
                RecodrTypeID = "O",
                SequenceNumber = "1",
                SpecimenID = barcode,
                O4 = "",
                Priority = Priority,
                ActionCode = ActionCode,
                SpecimenDescriptor = "Serum",
                ReptorType = "F"
            };
            string st = "||||";
            var testlist = new List<string>
            {

            };
            for (int i = 0; i < list.Count(); i++)
            {
                testlist.Add($"^^^{list[i].Lis_Code.Trim()}");
            }
            string comtest = string.Join(@"\", testlist);
            // Counting the record type as field 1, priority lands in 6, action code in 12, "Serum"
            // in 16 and "F" in 26. Each n-pipe literal adds n+1 empty fields: st gives five after
            // the priority, "||" gives three after the action code, and st plus "|||" give nine
            // before the report type.
            string[] strArry =
            {
                testOrderM.RecodrTypeID,
                testOrderM.SequenceNumber,
                testOrderM.SpecimenID,
                testOrderM.O4,
                comtest,
                testOrderM.Priority,
                st,
                testOrderM.ActionCode,
                "||",
                testOrderM.SpecimenDescriptor,
                st,
                "|||",
                testOrderM.ReptorType
            };
            return string.Join("|", strArry);
        }


        public string ModelToOrder(string barcode, List<Model.TestProgram> list,
            List<Model.TestProgram> listVir, string Priority, string ActionCode)
        {
            // This overload and the ones after it build the TestOrderModel layout with specimen
            // type "S", matching AstmModelToFile rather than the serum layout above; list codes
            // come before listVir codes.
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
            // OnlySendVir true drops the run-task codes, leaving only the listVir codes.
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
        /// <summary>
        /// The specimen type comes from sampletype, and this overload has no OnlySendVir switch.
        /// </summary>
        public string ModelToOrder(string barcode, List<Model.RunTask> listruntask, string Priority, string ActionCode, string sampletype)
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


        public string TestRequestQC(Model.APIModel.QCSample s, List<Model.TestProgram> list, string Priority, string ActionCode)
        {
            // Header, patient and order lines are joined with CRLF and ended by "L|1". This
            // method, TestRequest and APITestRequest with the same parameters produce the same
            // text.
            return $"{ModelToFileHeader()}\r\n{ModelToFilePatient(s)}\r\n{ModelToOrder(s.qc_sample_no, list, Priority, ActionCode)}\r\nL|1";
        }
        public string TestRequest(Model.APIModel.QCSample s, List<Model.TestProgram> list, string Priority, string ActionCode)
        {
            return $"{ModelToFileHeader()}\r\n{ModelToFilePatient(s)}\r\n{ModelToOrder(s.qc_sample_no, list, Priority, ActionCode)}\r\nL|1";
        }

        public string APITestRequest(Model.APIModel.QCSample s, List<Model.TestProgram> list, string Priority, string ActionCode)
        {
            return $"{ModelToFileHeader()}\r\n{ModelToFilePatient(s)}\r\n{ModelToOrder(s.qc_sample_no, list, Priority, ActionCode)}\r\nL|1";
        }
        public string TestRequest(Model.APIModel.QCSample s, List<Model.TestProgram> list,
            List<Model.TestProgram> listVir, string Priority, string ActionCode)
        {
            return $"{ModelToFileHeader()}\r\n{ModelToFilePatient(s)}\r\n{ModelToOrder(s.qc_sample_no, list, listVir, Priority, ActionCode)}\r\nL|1";
        }

        public string TestRequest(Model.APIModel.QCSample s, List<Model.RunTask> list,
            List<Model.TestProgram> listVir, string Priority, string ActionCode, bool OnlySendVir)
        {
            return $"{ModelToFileHeader()}\r\n{ModelToFilePatient(s)}\r\n{ModelToOrder(s.qc_sample_no, list, listVir, Priority, ActionCode, OnlySendVir)}\r\nL|1";
        }

        public string TestRequest(Model.APIModel.QCSample s, List<Model.RunTask> list, string ActionCode)
        {
            // Priority and specimen type are read from the sample's priority and sample_type.
            return $"{ModelToFileHeader()}\r\n{ModelToFilePatient(s)}\r\n{ModelToOrder(s.qc_sample_no, list, s.priority, ActionCode, s.sample_type)}\r\nL|1";
        }
        public string APITestRequest(Model.APIModel.QCSample s, List<Model.RunTask> list, string ActionCode)
        {
            // Produces the same text as the preceding TestRequest overload.
            return $"{ModelToFileHeader()}\r\n{ModelToFilePatient(s)}\r\n{ModelToOrder(s.qc_sample_no, list, s.priority, ActionCode, s.sample_type)}\r\nL|1";
        }
    }
}
