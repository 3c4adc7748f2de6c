/*
 * Holds the fields of a track record whose sample lines are shown above; this type has no parsing
 * code. The trailing comments on each property are the values taken from the first sample line.
 */
using System;

namespace AstmBeckman5000
{
    //I3|1|13640|01|^|ICON^^^1|^|13639|01|KIT^^^1|^^|0^0^4680^2^^1^0|32811|_ADVIA%Chemistry%XPT|Chem_XPT|0010|20130709090136|
    //I3|2|13641|01|^|ICON^^^1|^|13641|01|ICON^^^1|^^|0^0^4680^2^^1^0|32811|_ADVIA%Chemistry%XPT|Chem_XPT|0011|20130709091911|
    //I3|3|13642|01|^|ICON^^^1|^|13642|01|ICON^^^1|^^|0^0^4680^2^^1^0|32811|_ADVIA%Chemistry%XPT|Chem_XPT|0012|20130709093741|
    //I3|4|13643|01|^|ICON^^^1|^|13643|01|ICON^^^1|^^|0^0^4680^2^^1^0|32811|_ADVIA%Chemistry%XPT|Chem_XPT|0013|20130709095447|


    public class TrackMessageModel
    {
        public string RecordIdentifier { get; set; }            // I
        public string SequenceNumber { get; set; }              // 1
        public string RecordSubidentifier { get; set; }         // 3
        public string PrimarySpecimenID { get; set; }           // 13640
        public string AliquotSpecimenID { get; set; }           // 01
        public string SpecimenStatus { get; set; }              // ^
        public string SpecimenError { get; set; }               // ICON^^^1
        /// <summary>
        /// DateAndTime is a non-nullable DateTime, so it is DateTime.MinValue until it is assigned.
        /// Empty or unparsable input cannot be told apart from a real minimum date.
        /// </summary>
        public DateTime DateAndTime { get; set; }               // ^
        public string TrackLineNumber { get; set; }             // 13639
        public string RackID { get; set; }                      // 01
        public string RackStatus { get; set; }                  // KIT^^^1
        public string EndCode { get; set; }                     // ^^
    }
}
