/*
 * Plain data holder for one ASTM patient (P) record, with one string property per field in the
 * record's field order. Every value, including birth date, height and weight, is kept as raw text,
 * and nothing here parses or checks it. Code that maps record fields to this class by position
 * depends on the property order.
 */
namespace Model.SolraVel
{
    /// <summary>
    /// 病人信息记录 (ASTM P record, fields in record order)
    /// </summary>
    public class PatientInformationRecord
    {
        /// <summary>
        /// In ASTM this field carries the record type identifier, which is "P" for a patient
        /// record.
        /// </summary>
        public string RecordType { get; set; }
        /// <summary>
        /// In ASTM this counts patient records within a message, starting at 1.
        /// </summary>
        public string SequenceNumber { get; set; }
        public string PracticeAssignedPatientID { get; set; }
        public string LaboratoryAssignedPatientID { get; set; }
        public string PatientID { get; set; }
        public string PatientName { get; set; }
        public string MothersMaidenName { get; set; }
        public string Birthdate { get; set; }
        public string PatientSex { get; set; }
        public string PatientRacethnicOrigin { get; set; }
        public string PatientAddress { get; set; }
        /// <summary>
        /// Holds a position with no meaning here so that the properties after it keep their record
        /// positions.
        /// </summary>
        public string ReservedField { get; set; }
        public string PatientTelephoneNumber { get; set; }
        public string AttendingPhysicianID { get; set; }
        public string SpecialField1 { get; set; }
        public string SpecialField2 { get; set; }
        public string PatientHeight { get; set; }
        public string PatientWeight { get; set; }
        public string PatientsKnownOrSuspectedDiagnosis { get; set; }
        public string PatientActiveMedications { get; set; }
        public string PatientsDiet { get; set; }
        public string PracticeFieldNo1 { get; set; }
        public string PracticeFieldNo2 { get; set; }
        public string AdmissionAndDischargeDates { get; set; }
        public string AdmissionStatus { get; set; }
        public string Location { get; set; }
        public string NatureofAlternativeDiagnosticCodeAndClassifiers { get; set; }
        public string AlternativeDiagnosticCodeAndClassification { get; set; }
        public string PatientReligion { get; set; }
        public string MaritalStatus { get; set; }
        public string IsolationStatus { get; set; }
        public string Language { get; set; }
        public string HospitalService { get; set; }
        public string HospitalInstitution { get; set; }
        public string DosageCategory { get; set; }
    }
}
