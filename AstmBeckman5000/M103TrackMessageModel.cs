/*
 * Parses one M103 record, already split on '|', into a model with three nested component objects.
 * Parse reads each position through SafeGet, which returns an empty string for a null array, an
 * out-of-range index or a null entry, so short records never throw. Positions 3, 6 and 7 are split
 * on '^', and their parts are trimmed with SafeGetTrim. The nested objects are created when the
 * model is constructed, so Parse can assign their members directly.
 */
using System;

namespace AstmBeckman5000
{
    /// <summary>
    /// 表示M103（样本跟踪）记录及其常用子域。
    /// 规范来源：SCL-IP-Volume-II-M103-Sample-Track-Message.docx。
    /// </summary>
    public class M103TrackMessageModel
    {
        public string RecordIdentifier { get; set; }
        public string SequenceNumber { get; set; }
        public string RecordSubidentifier { get; set; }

        public SampleInformationField SampleInformation { get; set; } = new SampleInformationField();
        public string Unused { get; set; }
        public string DateAndTimeRaw { get; set; }
        public DateTime? DateAndTime { get; set; }
        public FrameIdentifierField FrameIdentifier { get; set; } = new FrameIdentifierField();
        public SubsystemIdentifierField SubsystemIdentifier { get; set; } = new SubsystemIdentifierField();
        public string NameRegionOrAnalyzerName { get; set; }
        public string DrawerId { get; set; }
        public string RackIdentifier { get; set; }
        public string PositionInRack { get; set; }
        public string CentrifugationState { get; set; }
        public string SampleTrackingTrigger { get; set; }

        /// <summary>
        /// 解析原始字段数组为M103模型。
        /// </summary>
        public static M103TrackMessageModel Parse(string[] parts)
        {
            var model = new M103TrackMessageModel
            {
                RecordIdentifier = SafeGet(parts, 0),
                SequenceNumber = SafeGet(parts, 1),
                RecordSubidentifier = SafeGet(parts, 2)
            };

            // A component beyond the split length comes back empty. For example, "S1^5" gives
            // SpecimenId "S1", TotalVolume "5", and empty strings for the other four.
            var sample = SafeGet(parts, 3).Split('^');
            model.SampleInformation.SpecimenId = SafeGetTrim(sample, 0);
            model.SampleInformation.TotalVolume = SafeGetTrim(sample, 1);
            model.SampleInformation.CruorVolume = SafeGetTrim(sample, 2);
            model.SampleInformation.GelVolume = SafeGetTrim(sample, 3);
            model.SampleInformation.SerumVolume = SafeGetTrim(sample, 4);
            model.SampleInformation.ParentSpecimenId = SafeGetTrim(sample, 5);

            model.Unused = SafeGet(parts, 4);

            // DateAndTime has been observed in slightly shifted positions depending on upstream formatting.
            var rawDate = SafeGet(parts, 5);
            // If position 5 is blank, the date is read from position 7. Position 7 is also split
            // below as the subsystem identifier, so the same text can end up in both places.
            if (string.IsNullOrWhiteSpace(rawDate))
            {
                rawDate = SafeGet(parts, 7);
            }
            model.DateAndTimeRaw = rawDate;

            // A 14-digit value with seconds and a 12-digit value without them are both accepted;
            // the 12-digit form leaves seconds at zero. On any other text DateAndTime stays null,
            // and DateAndTimeRaw still keeps the raw string.
            if (DateTime.TryParseExact(rawDate, new[] { "yyyyMMddHHmmss", "yyyyMMddHHmm" }, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var parsedDate))
            {
                model.DateAndTime = parsedDate;
            }

            var frame = SafeGet(parts, 6).Split('^');
            model.FrameIdentifier.FrameType = SafeGetTrim(frame, 0);
            model.FrameIdentifier.FrameIndex = SafeGetTrim(frame, 1);

            var subsystem = SafeGet(parts, 7).Split('^');
            model.SubsystemIdentifier.SubsystemType = SafeGetTrim(subsystem, 0);
            model.SubsystemIdentifier.SubsystemIndex = SafeGetTrim(subsystem, 1);

            // Position 8 is never read; mapping resumes at position 9.
            model.NameRegionOrAnalyzerName = SafeGet(parts, 9);
            model.DrawerId = SafeGet(parts, 10);
            model.RackIdentifier = SafeGet(parts, 11);
            model.PositionInRack = SafeGet(parts, 12);
            model.CentrifugationState = SafeGet(parts, 13);
            // Trim('^') removes only leading and trailing carets, not whitespace. For example,
            // "A^^" becomes "A".
            model.SampleTrackingTrigger = SafeGet(parts, 14).Trim('^');

            return model;
        }

        /// <summary>
        /// Returns the entry unchanged, without trimming, so surrounding spaces in whole fields are
        /// kept.
        /// </summary>
        private static string SafeGet(string[] values, int index)
        {
            if (values == null || index < 0 || index >= values.Length)
            {
                return string.Empty;
            }

            return values[index] ?? string.Empty;
        }

        /// <summary>
        /// Uses the same bounds and null rules as SafeGet but trims whitespace. It is used for the
        /// '^' components.
        /// </summary>
        private static string SafeGetTrim(string[] values, int index)
        {
            if (values == null || index < 0 || index >= values.Length)
            {
                return string.Empty;
            }

            return values[index]?.Trim() ?? string.Empty;
        }
    }

    public class SampleInformationField
    {
        public string SpecimenId { get; set; }
        public string TotalVolume { get; set; }
        public string CruorVolume { get; set; }
        public string GelVolume { get; set; }
        public string SerumVolume { get; set; }
        public string ParentSpecimenId { get; set; }
    }

    public class FrameIdentifierField
    {
        public string FrameType { get; set; }
        public string FrameIndex { get; set; }
    }

    public class SubsystemIdentifierField
    {
        public string SubsystemType { get; set; }
        public string SubsystemIndex { get; set; }
    }
}
