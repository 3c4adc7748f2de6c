using System;

namespace AstmBeckman5000
{
    public class SimensASTMModel
    {
        public SimensASTMModel()
        {
        }

        /// <summary>
        /// Header message specifications
        /// </summary>

        //H|\^&|||
        //Siemens Atellica COAG System|||Siemens||||AX||A2|1394-97|20130313 16:23:25


        public class Header
        {
            /// <summary>
            /// Record Type ID
            ///  The record type ID for the Header message is "H"
            /// </summary>
            public string RecordType { get; set; }
            /// <summary>
            /// Delimiter definition
            /// The delimiters, in the order pipe(|), caret (^), ampersand (&amp;). ASCII (007C),((ASCII 005E)) (ASCII 0026)
            /// </summary>
            public string DelimiterCharacter { get; set; }
            /// <summary>
            /// Reserved
            /// Reserved
            /// </summary>
            public string H3 { get; set; }
            /// <summary>
            /// Reserved
            /// Reserved
            /// </summary>
            public string H4 { get; set; }
            /// <summary>
            /// Sender Name or ID
            ///     Siemens Atellica COAG System
            ///     AX
            /// </summary>
            public string SenderID { get; set; }
            /// <summary>
            /// Reserved
            ///         Reserved
            /// </summary>
            public string H6 { get; set; }
            /// <summary>
            /// Reserved
            /// Sender Street Address
            /// </summary>
            public string H7 { get; set; }
            /// <summary>
            /// Reserved
            /// Sender Telephone Number
            /// </summary>
            public string H8 { get; set; }
            /// <summary>
            /// Reserved
            /// Characteristics of Sender
            /// </summary>
            public string H9 { get; set; }
            /// <summary>
            /// Receiver ID
            /// Receiver ID
            /// </summary>
            public string ReceiverID { get; set; }
            /// <summary>
            /// Reserved
            /// Comment or special instructions
            /// </summary>
            public string H11 { get; set; }
            /// <summary>
            /// Reserved Processing ID
            /// Processing ID
            /// </summary>
            public string ProcessingID { get; set; }
            /// <summary>
            /// Version number
            ///     The following message version numbers are being used in the Siemens Atellica COAG Analyzer
            ///         Host Query: 1
            ///         Host Order:1394-97
            ///         Host Request:A2
            ///         Patient Data: 1
            ///Result via Host Query: 1
            ///Result(s): 1394-97 (previous structure was E1394-97)
            ///Result via Host Request: A2
            ///Result Update: 1394-97 (previous structure was E1394-97)
            ///         Result Inquiry:1
            /// </summary>
            public string VersionNumber { get; set; }

        }

        /// <summary>
        ///     P Patient message specifications
        /// </summary>
        //P|2||^1234||ABCDEFG|||||||||||||||||||||||N||||||||||
        public class Patient
        {
            /// <summary>
            /// P Record Type ID  P
            ///  The record type ID for the Patient message is "P".
            /// </summary>
            public string RecordTypeID { get; set; }
            /// <summary>
            /// Sequence Number
            /// Patient record message sequence number starting with 1
            /// </summary>
            public string SequenceNumber { get; set; }
            /// <summary>
            /// Practice-assigned patient ID
            /// Practice- assigned patient identifier (PID)
            /// </summary>
            public string PID { get; set; }
            /// <summary>
            /// Laboratory-assigned patient ID
            /// Laboratory-assigned patient identifier.  SID^SMP/PosCode
            /// If provided in the host order, the value for paragraph P3, Practice- Assigned Patient ID, replicated here.
            /// </summary>
            public string LaboratoryID { get; set; }
            /// <summary>
            /// Reserved
            /// </summary>
            public string P5 { get; set; }
            /// <summary>
            /// Patient Name
            /// Laboratory patient name. 
            /// </summary>
            public string PatientName { get; set; }
            /// <summary>
            /// Reserved
            /// </summary>
            public string P7 { get; set; }
            /// <summary>
            /// Date of Birth
            /// If none is provided in the Host order , the value is 01/01/1970
            /// Format YYYYMMDD
            /// </summary>
            public string DOB { get; set; }
            /// <summary>
            /// Patient Sex
            /// Patient gender: "M," "F," or "U."
            /// </summary>
            public string PationtSex { get; set; }
            /// <summary>
            /// Reserved
            /// </summary>
            public string P10 { get; set; }
            /// <summary>
            /// Reserved
            /// </summary>
            public string P11 { get; set; }
            /// <summary>
            /// Reserved
            /// </summary>
            public string P12 { get; set; }
            /// <summary>
            /// Reserved
            ///  Patient’s location.  Not currently used.
            /// </summary>
            public string P13 { get; set; }
            /// <summary>
            /// Attending Physician ID
            /// The NPI of the attending physician.
            /// </summary>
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
            /// <summary>
            /// Reserved
            /// </summary>
            public string PatientStatus { get; set; }
            /// <summary>
            /// Patient’s location.  Not currently used.
            /// Reserved
            /// </summary>
            public string Location { get; set; }

        }

        /// <summary>
        /// O Order message specifications
        /// </summary>
        //O|2|||Lab Number||||B!|||||||||||||||O||||||||||
        public class Order
        {
            /// <summary>
            /// Record Type ID
            /// The record type ID for the Order Record message is "O"
            /// </summary>
            public string RecodrTypeID { get; set; }
            /// <summary>
            /// Sequence number 从1开始
            /// </summary>
            public string SequenceNumber { get; set; }
            /// <summary>
            /// Specimen ID
            ///  If provided in the host order, the value for paragraph O3, Specimen ID, SID, else it's what was scanned from the barcode label.
            /// </summary>
            public string SpecimenID { get; set; }
            /// <summary>
            ///  Instrument Specimen ID   Sample ID, If provided in the host order, the value for paragraph O4, Instrument Specimen ID, Sample ID, else the Order Specimen ID is used.  SampleID^SampleType^PosCode
            /// </summary>
            public string SampleID { get; set; }
            /// <summary>
            /// Rack Number ID
            /// Not used
            /// </summary>
            public string RackNumberID { get; set; }
            /// <summary>
            /// Position Number ID
            /// If provided in the host order, the value for paragraph O4, Instrument Specimen ID
            /// </summary>
            public string SamplePositionID { get; set; }
            /// <summary>
            /// Reserved
            /// </summary>
            public string O4 { get; set; }
            /// <summary>
            /// UniversalTestID
            /// Orderable test code, based on source paragraph O5 and laboratory’s orderable tests
            /// no components
            /// </summary>
            public string UniversalTestID { get; set; }
            /// <summary>
            /// Priority
            /// “F,”  Reserved for IDs on implicit calibrators.
            /// “S,”  Reserved for IDs on either detail or implicit calibrators.
            /// “L,”  Reserved for IDs on implicit QC.
            /// “R”   Reserved for IDs on implicit repeat tests if the original order’s priority is "R".
            /// Not Used.
            ///  If provided in the host order, the value for paragraph O6, test priority
            /// </summary>
            public string Priority { get; set; }
            /// <summary>
            /// Reserved
            /// </summary>
            public string O7 { get; set; }
            /// <summary>
            /// Reserved
            /// </summary>
            public string O8 { get; set; }
            /// <summary>
            /// Reserved
            /// </summary>
            public string O9 { get; set; }
            /// <summary>
            /// Reserved
            /// </summary>
            public string O10 { get; set; }
            /// <summary>
            /// Reserved
            /// Not Used.
            ///     If provided in the host order, the value for paragraph O11, specimen action code.
            /// </summary>
            public string O11 { get; set; }
            /// <summary>
            /// Actionn Code Action code or test action code may be received with Order messages.
            /// Reserved
            /// </summary>
            public string ActionCode { get; set; }
            /// <summary>
            /// Reserved
            /// </summary>
            public string O13 { get; set; }
            /// <summary>
            /// Reserved
            /// </summary>
            public string O14 { get; set; }
            /// <summary>
            /// Reserved
            /// </summary>
            public string O15 { get; set; }
            /// <summary>
            /// Specimen Descriptor (Specimen Source)
            /// "" - serum
            ///
            ///     Blood
            ///     Bone Marrow Aspiration
            ///     Body Fluid
            ///     Bacteria Culture
            ///     Amniotic Fluid
            ///     Abscess
            ///     Tissues
            ///     Urine
            ///     Synovial Fluid
            ///     Swabs
            ///     Serum
            ///     Pericardial Fluid
            ///     Fluid
            ///     Cord Blood
            ///     Cath tip
            ///     Cerebrospinal Fluid
            ///     Capillary Blood
            ///     Blood Culture
            ///     Body Wash
            ///     Ascites Fluid
            ///     Aspirate
            ///     Amniotic
            ///     Vein Blood
            ///     Plasma
            ///     Peritoneal Fluid
            ///     Sputum
            ///     Wound
            /// </summary>
            public string SpecimenDescriptor { get; set; }
            /// <summary>
            /// Reserved
            /// </summary>
            public string O17 { get; set; }
            /// <summary>
            /// Reserved
            /// </summary>
            public string O18 { get; set; }
            /// <summary>
            /// Reserved
            /// </summary>
            public string O19 { get; set; }
            /// <summary>
            /// Reserved
            /// </summary>
            public string O20 { get; set; }
            /// <summary>
            /// Reserved
            /// </summary>
            public string O21 { get; set; }
            /// <summary>
            /// Reserved
            /// </summary>
            public string O22 { get; set; }
            /// <summary>
            /// Not Used.
            ///  If provided in the host order, the value for paragraph O23, date and time the specimen was drawn.
            ///Reserved
            /// </summary>
            public string O23 { get; set; }
            /// <summary>
            /// Reserved
            /// </summary>
            public string O24 { get; set; }
            /// <summary>
            /// Reserved
            /// </summary>
            public string O25 { get; set; }
            /// <summary>
            /// Report Type, "O"
            /// </summary>
            public string ReptorType { get; set; }

        }





        //Result message specifications
        public class Result
        {
            /// <summary>
            /// Row 1, Position 1
            ///Result record type identifier. Always “R.”
            /// </summary>
            public string RecordTypeID { get; set; }
            /// <summary>
            /// Sequence Number
            /// The value is 1 on the first record of a series of R messages per patient. For information on record sequencing with repeats, see the important note.
            /// </summary>
            public int SequenceNumber { get; set; }

            //Row 1, Position 3
            /// <summary>
            /// Universal Test ID
            ///  Test code as it's defined on the analyzer, ASTM Reserved+MI²+SiemensStandards+cartridgeIndex+Module+ReagentLot+probe+OperatorID+Profile 
            /// </summary>
            public string UniversalTestID { get; set; }

            /// <summary>
            /// Row 1, Position 4
            /// Manufacturers Code
            ///  : Code assigned by that vendor  Not Used
            /// </summary>
            public string ManufacturersCode { get; set; }

            /// <summary>
            /// Row 1, Position 6
            /// Result Aspects
            /// 1:Normal  
            /// 2: Discard
            /// </summary>
            public string ResultAspects { get; set; }

            /// <summary>
            /// Row 1, Position 7
            /// Normal
            /// 2nd data record for each result and subsequent contain replicate measurements
            ///Discard
            /// A multiple numeric value indicating the superset of all results
            /// </summary>
            public string SetID { get; set; }


            /// <summary>
            /// Row 1, Position 8
            /// Data/measurement Value
            /// </summary>
            public double DataValue { get; set; }

            /// <summary>
            /// Row 1, Position 9
            /// Measurement unit as defined by the analyzer
            /// Alphanumeric.
            /// </summary>
            public string Units { get; set; }

            /// <summary>
            /// Row 1, Position 10
            /// Range Result 
            /// ReferenceRanges
            /// </summary>
            public string ReferenceRanges { get; set; }

            /// <summary>
            /// Row 1, Position 11
            /// Result Qualifier 
            /// ResultAbnormalFlags? Flag : L（low），H（High）
            /// </summary>
            public string ResultAbnormalFlags { get; set; }

            /// <summary>
            /// Row 1, Position 12
            /// Value indicating whether the result is final
            /// </summary>
            public string ResultStatus { get; set; }

            /// <summary>
            /// Row 1, Position 14
            /// The date and time of result submission
            /// </summary>
            public DateTime DateTest { get; set; }


            /// <summary>
            /// Row 1, Position 17
            /// Not used
            /// System Serial Number
            /// </summary>
            public string SystemSerialNumber { get; set; }

            /// <summary>
            /// Row 1, Position 18
            /// Module Serial Number
            /// </summary>
            public string ModuleSerialNumber { get; set; }

            /// <summary>
            /// Row 2, Position 1
            /// Second data record for each result and subsequent contain replicate measurements
            /// Replicate Data Value
            /// Each subsequent record contains one replicate of a series of repeat measurements taken on the same sample
            /// </summary>
            public double? Result_SD { get; set; }

            /// <summary>
            /// Row 3, Position 1
            /// Second data record for each result and subsequent contain replicate measurements
            /// Replicate Data Value
            /// Each subsequent record contains one replicate of a series of repeat measurements taken on the same sample
            /// </summary>
            public double? SI_Result { get; set; }

        }

        //Query specifications


        /// <summary>
        /// The query requests from host systems for results, or the result record from analyzer for requested results, can never be out of order.
        ///The vertical bar (|) is the ASTM field delimiter.The backslash (\) is the repeat delimiter, and the carat (^) is the component delimiter.
        /// 表数字字段
        /// Row 1, Position 1 行中位置
        /// </summary>
        public class Query
        {
            /// <summary>
            /// Row 1, Position 1 行中位置
            /// The record type identifier. 
            /// "Q"
            /// </summary>
            public string RecordType { get; set; }
            /// <summary>
            /// Row 1, Position 2
            /// The sequence number starts with 1.
            /// </summary>
            public int SequenceNumber { get; set; }
            /// <summary>
            /// Row 1, Position 3
            /// Patient / Sample ID
            /// </summary>
            public string PatientSampleID { get; set; }
            /// <summary>
            /// Row 1, Position 4
            /// The laboratory accession number of an ending range (optioneal)
            /// </summary>
            public string EndingRangeIDNumber { get; set; }
            /// <summary>
            /// Row 1, Position 5
            /// Test code as it's defined on analyzer ASTM report header
            /// </summary>
            public string UniversalTestID { get; set; }
            /// <summary>
            /// Row 1, Position 6
            /// The beginning day/date for results
            /// </summary>
            public string BeqinningRequestResultsDate { get; set; }
            /// <summary>
            /// Row 1, Position 7
            /// THe ending day/date for the data
            /// </summary>
            public string EndingRequestResultsDate { get; set; }
            /// <summary>
            /// Row 1, Position 8
            /// The current status of the host query request, "0"
            /// </summary>
            public string RequestInformationStatusCode { get; set; }




    }

        //Comment specifications


        public class Comment
        {
            /// <summary>
            /// Row 1, Position 1 行中位置
            ///   Record type identifier, “C”
            /// </summary>
            public string RecordType { get; set; }
            /// <summary>
            /// Row 1, Position 2
            ///  Sequence number starting with 1
            /// </summary>
            public int SequenceNumber { get; set; }
            /// <summary>
            /// Row 1, Position 3
            /// Comment source: "I," "L," "M," "O,"
            /// </summary>
            public string CommentSource { get; set; }
            /// <summary>
            /// Row 1, Position 4
            /// Structured interpretive comment code and text
            /// </summary>
            public string CommentCodeAndText { get; set; }

            /// <summary>
            /// Reserved
            /// </summary>
            public string CommentCode { get; set; }
            /// <summary>
            /// Reserved
            /// </summary>
            public string CommentText { get; set; }
            /// <summary>
            /// Reserved
            /// </summary>
            public string CommentType { get; set; }

        }

        /// <summary>
        /// The Manufacturers message provides information specific to the analyzers used at a customer site:
        ///Manufacturer - Siemens Healthcare Diagnostics
        ///Instrument(s) - "Siemens Atellica COAG System" (from the Header message, paragraph 5)
        ///M 103 ID - 103
        ///M 103 Order Record ID –
        /// Children must immediately follow their parents
        /// </summary>
        public class Manufacturers
        {
            /// <summary>
            /// Row 1, Position 1 
            /// The record type identifier. “M."
            /// </summary>
            public string RecordType { get; set; }
            /// <summary>
            /// Row 1, Position 2
            /// Message sequence number starting with 1
            /// </summary>
            public int SequenceNumber { get; set; }
            /// <summary>
            /// Row 1, Position 3
            /// </summary>
            public string ManufacturersOrderRecordID { get; set; }
            /// <summary>
            /// Manufacturer
            /// </summary>
            public string Manufacturer { get; set; }
            /// <summary>
            /// Instrument
            /// </summary>
            public string Instrument { get; set; }
            /// <summary>
            /// Record Version Identifier
            /// </summary>
            public string RecordVersion { get; set; }
            /// <summary>
            /// Order Record Type Identifier
            /// H - Header record
            /// P - Patient record
            /// O - Order record
            /// R - Result record
            /// W - Worklist record
            /// C - comment
            /// M - manufacturer
            /// S - scientific
            /// Q - Query (reserved for future use)
            /// L - Termination
            /// </summary>
            public string RecordTypeOrder { get; set; }

            /// <summary>
            /// Reserved
            /// Control Name
            /// </summary>
            public string ControlName { get; set; }
            /// <summary>
            /// Reserved
            /// Control Lot Number
            /// </summary>
            public string ControlLotNumber { get; set; }

        }




        //### Message termination specifications

        //The following codes identifies why the Siemens Atellica COAG Analyzer may have terminated message communications.

        //| Termination | Termination Values and Description |
        //| ----------- | --------------------------------------------------------------------- |
        //| Normal | Processing completed normally |
        //| Session |Sender confirms session was terminated after receiver requested end session. For example: After requesting an end session using 'ENQ,' the sender may receive an 'ENQ.' The sender transmits a negative acknowledgment, then this termination code, and completes the termination process with an 'EOT.' |
        //| SystemReset | Reset all states and counters, but maintain any configuration, set the time and date to the current time and date (see section 10.2) and do a power on reset to move to the /waiting for SOH/ state. |
        //| MessageError | The message is not well formed |
        //| E-QueryError | Error processing query |
        //| E-OrderError | Error processing order |
        //| E-ResultError | Error processing request |
        //| E-ScientificError | Error processing scientific |
        //| E-ManufacturersError | Error processing manufacturer |
        //| E-WorklistError | Error processing listed work |
        //| E-UnknownRecordError | Unknown Record Type |
        //| E-TransmitError |Error transmitting message to peer or receiving Nak (negative acknowledgement) |



        /// <summary>
        /// Siemens Atellica术语规范
        /// </summary>
        public class Scientific
        {
            public Scientific()
            {
            }

        }

        /// <summary>
        /// Termination message specifications
        /// </summary>
        public class Termination
        {
            /// <summary>
            /// Termination
            /// </summary>
            public string RecordType { get; set; }
            /// <summary>
            /// Termination
            /// </summary>
            public int SequenceNumber { get; set; }
            /// <summary>
            /// Termination
            /// </summary>
            public string TerminationCode { get; set; }


        }
    }
}
