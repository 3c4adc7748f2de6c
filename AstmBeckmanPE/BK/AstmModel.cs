using Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AstmBeckmanPE
{
    // Header subtarih: https://www.ge.com/biopharma/froeviva/sites/default/files/2019-03/ASTM.pdf
    public class MessageHeaderModel
    {
        /// <summary>
        /// Record Type H
        /// </summary>
        public string RecordIdentifier { get; set; }
        /// <summary>
        /// Delimiter Definition backwhack hat ampersand '\^&amp;'
        /// </summary>
        public string Delimiters { get; set; }
        /// <summary>
        /// Message Control ID
        /// </summary>
        public string MessageControlID { get; set; }
        /// <summary>
        /// Access Password
        /// </summary>
        public string AccessPassword { get; set; }
        /// <summary>
        /// Sender Name or ID
        /// </summary>
        public string SenderName { get; set; }
        /// <summary>
        /// Sender Street Address
        /// </summary>
        public string SenderStreetAddress { get; set; }
        /// <summary>
        /// Reserved Field
        /// </summary>
        public string ReservedField { get; set; }
        /// <summary>
        /// Sender Telephone Number
        /// </summary>
        public string SenderTelephoneNumber { get; set; }
        /// <summary>
        /// Characteristics of Sender
        /// </summary>
        public string CharacteristicsofSender { get; set; }
        /// <summary>
        /// Receiver ID
        /// </summary>
        public string ReceiverID { get; set; }
        /// <summary>
        /// Comment or Special Instructions
        /// </summary>
        public string CommentSpecialInstructions { get; set; }
        /// <summary>
        /// Processing ID P
        /// </summary>
        public string ProcessingID { get; set; }
        /// <summary>
        /// Version Number 1
        /// </summary>
        public string VersionNumber { get; set; }
        /// <summary>
        /// Date and Time of Message
        /// </summary>
        public string DateTimeofMessage { get; set; }

        public MessageHeaderModel()
        {
            RecordIdentifier = "H";
            Delimiters = @"\^&";
            MessageControlID = "";
            AccessPassword = "";
            SenderName = "RMSTOOLS";
            SenderStreetAddress = "";
            ReservedField = "";
            SenderTelephoneNumber = "";
            CharacteristicsofSender = "";
            ReceiverID = "";
            CommentSpecialInstructions = "";
            ProcessingID = "";
            VersionNumber = "1";
            DateTimeofMessage = DateTime.Now.ToString("yyyyMMddHHmmss");
        }
        public string GetMessageString(MessageHeaderModel msh)
        {
            List<string> list = new List<string>();
            list.Add(msh.RecordIdentifier);
            list.Add(msh.Delimiters);
            list.Add(msh.MessageControlID);
            list.Add(msh.AccessPassword);
            list.Add(msh.SenderName);
            list.Add(msh.SenderStreetAddress);
            list.Add(msh.ReservedField);
            list.Add(msh.SenderTelephoneNumber);
            list.Add(msh.CharacteristicsofSender);
            list.Add(msh.ReceiverID);
            list.Add(msh.CommentSpecialInstructions);
            list.Add(msh.ProcessingID);
            list.Add(msh.VersionNumber);
            list.Add(msh.DateTimeofMessage);
            return string.Join("|", list);
        }
    }

    // Patient Subtarih: https://www.ge.com/biopharma/froeviva/sites/default/files/2019-03/ASTM.pdf
    public class PatientInfModel
    {
        /// <summary>
        /// Record Identifier: P
        /// </summary>
        public string RecordIdentifier { get; set; }
        /// <summary>
        /// Sequence Number: 1
        /// </summary>
        public string SequenceNumber { get; set; }
        /// <summary>
        /// Practice-Assigned Patient ID []
        /// </summary>
        public string PracticeAssignedPatientID { get; set; }
        /// <summary>
        /// Sample ID: RMS - 013 - 1^5^1^5.3^^Original^Primary
        /// </summary>
        public string SampleID { get; set; }
        /// <summary>
        /// Laboratory-Assigned Patient ID: RMS - 013
        /// </summary>
        public string LaboratoryAssignedPatientID { get; set; }
        /// <summary>
        /// Patient ID: RMS-013
        /// </summary>
        public string PatientID { get; set; }
        /// <summary>
        /// Patient Name: Level 2 untrace
        /// </summary>
        public string PatientName { get; set; }
        /// <summary>
        /// Mother’s Maiden Name [Unknown]
        /// </summary>
        public string MothersMaidenName { get; set; }
        /// <summary>
        /// Birthday (yyyymmddhhmmss) []
        /// </summary>
        public string Birthday { get; set; }
        /// <summary>
        /// Patient Sex []
        /// </summary>
        public string PatientSex { get; set; }
        /// <summary>
        /// Patient Race-Ethnic Origin []
        /// </summary>
        public string PatientRace { get; set; }
        /// <summary>
        /// Patient Address []
        /// </summary>
        public string PatientAddress { get; set; }
        /// <summary>
        /// Reserved Field []
        /// </summary>
        public string ReservedField { get; set; }
        /// <summary>
        /// Patient Telephone Number []
        /// </summary>
        public string PhoneNumber { get; set; }
        /// <summary>
        /// Attending Physician ID []
        /// </summary>
        public string AttendingPhysicianID { get; set; }
        /// <summary>
        /// Special Field 1 []
        /// </summary>
        public string SpecialField1 { get; set; }
        /// <summary>
        /// Special Field 2 []
        /// </summary>
        public string SpecialField2 { get; set; }
        /// <summary>
        /// Patient Height []
        /// </summary>
        public string PatientHeight { get; set; }
        /// <summary>
        /// Patient Weight []
        /// </summary>
        public string PatientWeight { get; set; }
        /// <summary>
        /// Patient’s Known or Suspected Diagnosis
        /// </summary>
        public string PatientDiagnosis { get; set; }
        /// <summary>
        /// Patient Active Medications []
        /// </summary>
        public string PatientMedications { get; set; }
        /// <summary>
        /// Patient’s Diet []
        /// </summary>
        public string PatientDiet { get; set; }
        /// <summary>
        /// Practice Field No. 1 []
        /// </summary>
        public string PracticeField1 { get; set; }
        /// <summary>
        /// Practice Field No. 2 []
        /// </summary>
        public string PracticeField2 { get; set; }
        /// <summary>
        /// Admission and Discharge Dates []
        /// </summary>
        public string AdmissionDischargeDates { get; set; }
        /// <summary>
        /// Admission Status []
        /// </summary>
        public string AdmissionStatus { get; set; }
        /// <summary>
        /// Location []
        /// </summary>
        public string Location { get; set; }
        /// <summary>
        /// Nature of Alternative Diagnostic Code and Classifiers []
        /// </summary>
        public string NatureofAltDiag { get; set; }
        /// <summary>
        /// Alternative Diagnostic Code and Classification []
        /// </summary>
        public string AltDiag { get; set; }
        /// <summary>
        /// Patient Religion []
        /// </summary>
        public string PatientReligion { get; set; }
        /// <summary>
        /// Marital Status []
        /// </summary>
        public string MaritalStatus { get; set; }
        /// <summary>
        /// Isolation Status []
        /// </summary>
        public string IsolationStatus { get; set; }
        /// <summary>
        /// Language []
        /// </summary>
        public string Language { get; set; }
        /// <summary>
        /// Hospital Service []
        /// </summary>
        public string HospitalService { get; set; }
        /// <summary>
        /// Hospital Institution []
        /// </summary>
        public string HospitalInstitution { get; set; }
        /// <summary>
        /// Dosage Category []
        /// </summary>
        public string DosageCategory { get; set; }
        public PatientInfModel()
        {

        }
    }
    //result Subtarih: https://www.ge.com/biopharma/froeviva/sites/default/files/2019-03/ASTM.pdf
    public class ResultModel
    {

        /// <summary>
        /// Record Identifier: R
        /// </summary>
        public string RecordIdentifier { get; set; }
        /// <summary>
        /// Sequence Number: 1
        /// </summary>
        public int SequenceNumber { get; set; }
        /// <summary>
        /// Manufacturers Test Name: 1
        /// </summary>
        public string TestName { get; set; }
        /// <summary>
        /// Manufacturers Test Type: TBI1802
        /// </summary>
        public string TestType { get; set; }
        /// <summary>
        /// Reagent Lot: TBI 18^02^18^09^996^°
        /// </summary>
        public string LocalCode { get; set; }
        /// <summary>
        /// Reagent Lot: 96553
        /// </summary>
        public string ReagentLot { get; set; }
        /// <summary>
        /// Reagent Serial: 96553
        /// </summary>
        public string ReagentSerial { get; set; }
        /// <summary>
        /// Result Value [^^^TBI 18^02^18^09^996^°^57.8]
        /// </summary>
        public string ResultValue { get; set; }
        /// <summary>
        /// Result Interpretation
        /// </summary>
        public string ResultInterpretation { get; set; }
        /// <summary>
        /// Units [^^^TBI 18^02^18^09^996^°^mg/dL]
        /// </summary>
        public string Units { get; set; }
        /// <summary>
        /// Reference Ranges
        /// </summary>
        public string ReferenceRanges { get; set; }
        /// <summary>
        /// Abnormal Flags
        /// </summary>
        public string AbnormalFlags { get; set; }
        /// <summary>
        /// Nature of Abnormality Testing
        /// </summary>
        public string NatureofAbnormalityTesting { get; set; }
        /// <summary>
        /// Result Status: Final
        /// </summary>
        public string ResultStatus { get; set; }
        /// <summary>
        /// Date of Change
        /// </summary>
        public string DateofChange { get; set; }
        /// <summary>
        /// Operator Identification: RMSTOOLS
        /// </summary>
        public string OperatorIdentification { get; set; }
        /// <summary>
        /// Date/Time Test Started
        /// </summary>
        public string DateTimeTestStarted { get; set; }
        /// <summary>
        /// Date/Time Test Completed
        /// </summary>
        public DateTime DateTimeTestCompleted { get; set; }
        /// <summary>
        /// Instrument Identification: AU480
        /// </summary>
        public string InstrumentIdentification { get; set; }
        /// <summary>
        /// Result SD value
        /// </summary>
        public double? Result_SD { get; set; }
        /// <summary>
        /// SI Result value
        /// </summary>
        public double? SI_Result { get; set; }

        public ResultModel()
        {

        }
    }
    public class SimensASTMModel
    {
        public SimensASTMModel()
        {

        }
        public class Header
        {
            public string RecordType { get; set; }
            public string DelimiterCharacter { get; set; } // Standart: "\^&"
            public string H3 { get; set; }
            public string H4 { get; set; }
            public string SenderID { get; set; }
            public string H6 { get; set; }
            public string H7 { get; set; }
            public string H8 { get; set; }
            public string H9 { get; set; }
            public string ReceiverID { get; set; }
            public string H11 { get; set; }
            public string ProcessingID { get; set; } // Here send Always should be set to ‘P’ (‘Q’ if it doesn’t work)
            public string VersionNumber { get; set; }
        }
        public class Patient
        {
            public string RecordTypeID { get; set; }
            public string SequenceNumber { get; set; } // Start “1”  and increments by “1” as records are added
            public string PID { get; set; }
            public string LaboratoryID { get; set; }
            public string P5 { get; set; }
            public string PatientName { get; set; }
            public string P7 { get; set; }
            public string DOB { get; set; }
            public string PationtSex { get; set; }
            public string P10 { get; set; }
            public string P11 { get; set; }
            public string P12 { get; set; }
            public string P13 { get; set; }
            public string AttendingPhysicianID { get; set; }
            public string P15 { get; set; }
            public string P16 { get; set; }
            public string P17 { get; set; }
            public string P18 { get; set; }
            public string P19 { get; set; }
            public string P20 { get; set; }
            public string P21 { get; set; }
            public string P22 { get; set; }
            public string P23 { get; set; }
            public string P24 { get; set; }
            public string PatientStatus { get; set; }
            public string Location { get; set; }
        }
        public class Order
        {
            public string RecodrTypeID { get; set; } // Always "O"
            public string SequenceNumber { get; set; } // Start “1”  and increments by “1” as records are added
            public string SpecimenID { get; set; }
            public string SampleID { get; set; }
            public string RackNumberID { get; set; }
            public string SamplePositionID { get; set; }
            public string O4 { get; set; }
            public string UniversalTestID { get; set; } // “0” + Code
            public string Priority { get; set; } // R = Routine   S = Stat  ~
            public string O7 { get; set; } // When including “CSSS” (assay with SST lot) [C =CSSS]
            public string O8 { get; set; }
            public string O9 { get; set; }
            public string O10 { get; set; }
            public string O11 { get; set; }
            public string ActionCode { get; set; } // A = Add, C = Cancellation
            public string O13 { get; set; }
            public string O14 { get; set; }
            public string O15 { get; set; }
            public string SpecimenDescriptor { get; set; } // S for Serum, P for Plasma
            public string O17 { get; set; }
            public string O18 { get; set; }
            public string O19 { get; set; }
            public string O20 { get; set; } // “1 for Training, 0 for Regular, 2 for CSSS (assay with lot SST only)
            public string O21 { get; set; }
            public string O22 { get; set; }
            public string O23 { get; set; }
            public string O24 { get; set; }
            public string O25 { get; set; }
            public string ReptorType { get; set; }
        }
        public class Result // The ASTM Result record is the main transmittal record for Finalized Result reporting. Only Finial results are provided without any calculations or the serial dilutions, replicates included.
        {
            public string RecordTypeID { get; set; }
            public int SequenceNumber { get; set; }
            public string UniversalTestID { get; set; }
            public string ManufacturersCode { get; set; }
            public string ResultAspects { get; set; }
            public string SetID { get; set; }
            public double DataValue { get; set; }
            public string Units { get; set; }
            public string ReferenceRanges { get; set; }
            public string ResultAbnormalFlags { get; set; }
            public string ResultStatus { get; set; }
            public DateTime DateTest { get; set; }
            public string SystemSerialNumber { get; set; }
            public string ModuleSerialNumber { get; set; }
            public double? Result_SD { get; set; }
            public double? SI_Result { get; set; }
        }
        public class Query // It is the instrument’s request for a programmed test by SID.
        {
            public string RecordType { get; set; }
            public int SequenceNumber { get; set; } // Start “1”  and increments by “1” as records are added
            public string PatientSampleID { get; set; }
            public string EndingRangeIDNumber { get; set; }
            public string UniversalTestID { get; set; } // All tests
            public string BeqinningRequestResultsDate { get; set; }
            public string EndingRequestResultsDate { get; set; }
            public string RequestInformationStatusCode { get; set; } // “O” Information needed to fill test requests
        }
        public class Comment // Comment records are used to send highly flagged results or individual log alerts.  Comments can be attached to any record
        {
            public string RecordType { get; set; }
            public int SequenceNumber { get; set; } // Start “1”  and increments by “1” as records are added
            public string CommentSource { get; set; }
            public string CommentCodeAndText { get; set; }
            public string CommentCode { get; set; }
            public string CommentText { get; set; }
            public string CommentType { get; set; }
        }
        public class Manufacturers
        {
            public string RecordType { get; set; }
            public int SequenceNumber { get; set; } // Start “1”  and increments by “1” as records are added
            public string ManufacturersOrderRecordID { get; set; }
            public string Manufacturer { get; set; }
            public string Instrument { get; set; }
            public string RecordVersion { get; set; }
            public string RecordTypeOrder { get; set; }
            public string ControlName { get; set; }
            public string ControlLotNumber { get; set; }
        }
        public class Scientific
        {

        }
        public class Termination
        {
            public string RecordType { get; set; }
            public int SequenceNumber { get; set; } // Start “1”  and increments by “1” as records are added
            public string TerminationCode { get; set; } // “N” normal “A” cancel
        }
    }
    public class TestOrderModel
    {
        /// <summary>
        /// Record Identifier: O
        /// </summary>
        public string RecordIdentifier { get; set; }
        /// <summary>
        /// Sequence Number: 1
        /// </summary>
        public string SequenceNumber { get; set; }
        /// <summary>
        /// Specimen ID [RMS-013]
        /// </summary>
        public string SpecimenID { get; set; }
        /// <summary>
        /// Instrument Specimen ID[]
        /// </summary>
        public string InstrumentSpecimenID { get; set; }
        /// <summary>
        /// Universal Test ID[]
        /// </summary>
        public string UniversalTestID { get; set; }
        /// <summary>
        /// Priority[]
        /// </summary>
        public string Priority { get; set; }
        /// <summary>
        /// Requested Date and Time(yyyymmddhhmmss)[]
        /// </summary>
        public string RequestedDateTime { get; set; }
        /// <summary>
        /// Collection Date and Time(yyyymmddhhmmss)[]
        /// </summary>
        public string CollectionDateTime { get; set; }
        /// <summary>
        /// Collection End Time(yyyymmddhhmmss)[]
        /// </summary>
        public string CollectionEndTime { get; set; }
        /// <summary>
        /// Collection Volume[]
        /// </summary>
        public string CollectionVolume { get; set; }
        /// <summary>
        /// Collector ID[]
        /// </summary>
        public string CollectorID { get; set; }
        /// <summary>
        /// Action Code[A|C|N|]
        /// </summary>
        public string ActionCode { get; set; }
        /// <summary>
        /// Danger Code[]
        /// </summary>
        public string DangerCode { get; set; }
        /// <summary>
        /// T/P Result[]
        /// </summary>
        public string TPResult { get; set; }
        /// <summary>
        /// Specimen Date and Time(yyyymmddhhmmss)[]
        /// </summary>
        public string SpecimenDateTime { get; set; }
        /// <summary>
        /// Specimen Type : Specimen Descriptor[Serum]
        /// </summary>
        public string SpecimenType { get; set; }
        /// <summary>
        /// Ordering Physician[]
        /// </summary>
        public string OrderingPhysician { get; set; }
        /// <summary>
        /// Physicia Phone Number[]
        /// </summary>
        public string PhysiciaPhoneNumber { get; set; }
        /// <summary>
        /// User Field 1[]
        /// </summary>
        public string UserField1 { get; set; }
        /// <summary>
        /// User Field 2[]
        /// </summary>
        public string UserField2 { get; set; }
        /// <summary>
        /// Laboratory Field 1[]
        /// </summary>
        public string LaboratoryField1 { get; set; }
        /// <summary>
        /// Laboratory Field 2[]
        /// </summary>
        public string LaboratoryField2 { get; set; }
        /// <summary>
        /// Result(s) Reported Date and Time[]
        /// </summary>
        public string ResultsReportedDateTime { get; set; }
        /// <summary>
        /// Inst. Charge Computer[]
        /// </summary>
        public string InstChargeComputer { get; set; }
        /// <summary>
        /// Inst. Section ID[]
        /// </summary>
        public string InstSectionID { get; set; }
        /// <summary>
        /// Report Types[]
        /// </summary>
        public string ReportTypes { get; set; }
        /// <summary>
        /// Reserved Field[]
        /// </summary>
        public string ReservedField { get; set; }
        /// <summary>
        /// Location of Specimen Collection[]
        /// </summary>
        public string LocSpecimenCollection { get; set; }
        /// <summary>
        /// Nosocomial Infection ? Flag[]
        /// </summary>
        public string NoscomialInfectionFlag { get; set; }
        /// <summary>
        /// Specimen Service[]
        /// </summary>
        public string SpecimenService { get; set; }
        /// <summary>
        /// Specimen Institution[]
        /// </summary>
        public string SpecimenInstitution { get; set; }
    }
    public class TrackMessageModel
    {
        /// <summary>
        /// Record Identifier Required
        ///T, track message
        /// </summary>
        public string RecordIdentifier { get; set; }
        /// <summary>
        /// Sequence Number Required
        /// 1 to 4294967295.Indicates the sequence number of the record.
        /// </summary>
        public string SequenceNumber { get; set; }
        /// <summary>
        /// Record Subidentifier Required
        /// Indicates the type of information about the specimen that is contained within the message.
        /// P, primary specimen tube information
        /// A, aliquot specimen information
        /// R, rack information
        /// C, comment
        /// </summary>
        public string RecordSubidentifier { get; set; }
        /// <summary>
        /// Primary Specimen ID Required
        /// Identifies the primary specimen on the rack.
        /// 1 to 25 alphanumeric characters.
        /// No blanks.
        /// [52] – defines this as a “specimen ID”.
        /// </summary>
        public string PrimarySpecimenID { get; set; }
        /// <summary>
        /// Aliquot Specimen ID Required
        /// Identifies the aliquot specimen on the rack.
        /// 1 to 25 alphanumeric characters.
        /// No blanks.
        /// [53] – defines this as an “aliquot specimen ID”.
        /// </summary>
        public string AliquotSpecimenID { get; set; }
        /// <summary>
        /// Specimen Status Required
        /// Indicates specimen status as received by order entry.
        /// RMS 0 Rejected Specimen (specimen rejected by the instrument)
        /// RMS 1 Error (see cause below)
        /// RMS 2 Request from Order Entry (specimen results ok)
        /// RMS 3 In Process and on board (specimen in the system)
        /// RMS 4 Request Found (specimen results are ok)
        /// RMS 5 Error in Request List (see cause below)
        /// RMS 6 Request Complete (results sent, specimen not in system)
        /// </summary>
        public string SpecimenStatus { get; set; }
        /// <summary>
        /// Specimen Error Conditional
        /// Required when SPECIMEN STATUS is 0 or 1; else omitted.
        /// Provides the cause of the error.
        /// 0 = Track file error
        /// 1 = Rack file error
        /// 2 = Specimen Length error
        /// 3 = NA
        /// 4 = Specimen Column Position error
        /// 5 = Specimen Cap Color/ Additive error
        /// 6 = Invalid Additive error
        /// 7 = Specimen Unidentified error
        /// 8 = Bar Code Error
        /// 9 = NA
        /// 11 = Gauge Error –Specimen Height is Incorrect
        /// 12 = NA
        /// 13 = Packet Machine Error - Clot, Gel or Cell Layer Detected
        /// 14 = Gauge Arm Jam
        /// 15 = Error reading height of specimen TU301 or lowphase2 measured too low
        /// 16 = Specimen top detected low due to bubbles or foam
        /// 17 = No Sensing Head detected at the middle station
        /// 18 = Specimen inverted or turned upside down
        /// 19 = Out of range small specimen detected
        /// 20 = Out of range large specimen detected, third try
        /// 21 = Failed top detected exception or low
        /// 22 = Data missing or unable to update Barcodes due to clot, zero or invalid data
        /// 23 = Packet Diverted for re-analyses
        /// 24 = Data already read by SE-SRR 1 exception
        /// 25 = Data already read by SE-SRR 2 exception
        /// 26 = Angle range error
        /// 27 = Specimen at Black Stripe error
        /// 28 = No specimen detected – no exception - Error could either be a bad
        /// sensor gap or the liquid level is low or absent.
        /// 29 = Specimen broken
        /// </summary>
        public string SpecimenError { get; set; }
        /// <summary>
        /// Date and Time Required
        /// Positions the sample to be aspirated.  Standard ASTM date format.
        ///YYYYMMDDHHMMSS
        /// </summary>
        public DateTime DateAndTime { get; set; }
        /// <summary>
        /// Track Line Number Required
        /// Always 1 for current software.
        /// 1 = normal
        /// 2 = bypass
        /// 3 = 2nd pass analysis line
        /// 4 = 2nd pass bypass line
        /// 5 = buffer line
        /// </summary>
        public string TrackLineNumber { get; set; }
        /// <summary>
        /// Rack ID Required
        /// Indicates the rack containing the row of tube to be aspirated.
        /// 1 thru 5 alphanumeric.  No blanks.  Same name as Rack File name.
        /// </summary>
        public string RackID { get; set; }
        /// <summary>
        /// Rack status Required
        /// Current rack status.
        /// 0 Loaded, ready to start
        /// 1 Running (aspirating)
        /// 2 Ignored, Undefined Rack ID (not in the Rack file)
        /// 3 Error, Undefined Rack Type
        /// 4 Paused, still in the instrument
        /// 5 Not defined RACK ID or Type
        /// </summary>
        public string RackStatus { get; set; }
        /// <summary>
        /// End Code Required
        /// Status of track.
        /// </summary>
        public string EndCode { get; set; }
    }
}
