/*
 * Holds the fields of an order record as strings; this type has no parsing or output code. The
 * comment block above shows sample P, O, R and C records for the message layout.
 */
namespace AstmBeckman5000
{
    // Message layout
    //P|1||817477|||||19800101|U||||||||||||||||||||||MS^^||U||||||
    //O|1|801210005^0^2|||CBC^|R||||||N||||||||||||||||||F|||||||||
    //R|1|SIEMENS^ATELLICA^PSE^CBC^CORE^B12345^7^1^SN1C0123456^SN1M2345678^STACK^^^^^V3.1.0.152|18|U/uL^|||||F|||||||1278|
    //C|1|I|Left arm^Siemens Comment1|I
    //C|2|I|artery^Siemens Comment2|I
    //C|3|I|Nurse said it went fine^Siemens Comment3|I

    public class TestOrderModel
    {
        /// <summary>
        /// All 31 properties are strings and default to null, so an unset field stays null rather
        /// than empty.
        /// </summary>
        public string RecordIdentifier { get; set; }
        public string SequenceNumber { get; set; }
        public string SpecimenID { get; set; }
        public string InstrumentSpecimenID { get; set; }
        public string UniversalTestID { get; set; }
        public string Priority { get; set; }
        /// <summary>
        /// The date-time properties here keep raw text, so any caller that needs a DateTime must
        /// parse it.
        /// </summary>
        public string RequestedDateTime { get; set; }
        public string CollectionDateTime { get; set; }
        public string CollectionEndTime { get; set; }
        public string CollectionVolume { get; set; }
        public string CollectorID { get; set; }
        public string ActionCode { get; set; }
        public string DangerCode { get; set; }
        public string TPResult { get; set; }
        public string SpecimenDateTime { get; set; }
        public string SpecimenType { get; set; }
        public string OrderingPhysician { get; set; }
        public string PhysiciaPhoneNumber { get; set; }
        public string UserField1 { get; set; }
        public string UserField2 { get; set; }
        public string LaboratoryField1 { get; set; }
        public string LaboratoryField2 { get; set; }
        public string ResultsReportedDateTime { get; set; }
        public string InstChargeComputer { get; set; }
        public string InstSectionID { get; set; }
        /// <summary>
        /// ReportTypes holds the raw report-type text; no values are checked or limited by this
        /// type.
        /// </summary>
        public string ReportTypes { get; set; }
        public string ReservedField { get; set; }
        public string LocSpecimenCollection { get; set; }
        public string NoscomialInfectionFlag { get; set; }
        public string SpecimenService { get; set; }
        public string SpecimenInstitution { get; set; }
    }
}
