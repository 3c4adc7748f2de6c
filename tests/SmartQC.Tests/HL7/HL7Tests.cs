/*
 * Checks the Bll.HL7 segment readers, each of which splits one segment on the given separator and
 * fills a Model.DIRUI object, cast here from what IReadInfo returns. Fixed sample segments, and
 * segments built by Fields with "Fk" text at field k and a date at chosen fields, show which field
 * lands in which property and which fields are parsed as dates or numbers. Further tests empty or
 * cut off fields to see what the readers leave unset and what throws. One test shows how
 * HL7MsgResult.readResult passes each '\r'-separated segment of a whole message to its reader.
 */
using System;
using InterfaceClassLibrary;
using Xunit;
using M = Model.DIRUI;
using R = Bll.HL7;

namespace SmartQC.Tests.HL7
{
    /// <summary>Bll.HL7 segment readers: field k of a segment is ms[k], ms[0] the segment name.</summary>
    public class HL7Tests
    {
        /// <summary>
        /// OBX sample: field 5 is the value, field 14 a twelve-digit date that reads as When, and
        /// fields 4 and 17 are empty and read as empty strings.
        /// </summary>
        const string Obx = "OBX|1|ST|2345-7^Glu^LN||152|mg/dL|70-105|HIGH|||F|||202205061416||||Dip1&抗凝管|";
        /// <summary>
        /// MSH sample: the date at ms[6] has fourteen digits, the control id at ms[9] is read as
        /// the int 7, and the character set sits at ms[17].
        /// </summary>
        const string Msh = "MSH|^~\\&|Mindray|BS-200|LIS|Lab|20220506141600||ORU^R01|7|P|2.3.1|||2|0||UNICODE|";
        /// <summary>
        /// Together with the OBX and MSH digits, this text shows that the readers turn three date
        /// layouts into the same When.
        /// </summary>
        const string D = "2022-05-06 14:16:00";
        static readonly DateTime When = new DateTime(2022, 5, 6, 14, 16, 0);

        /// <summary>name|F1|...|Fn, with the reader's date text at the given fields.</summary>
        static string[] Fields(string name, int n, params int[] dateAt)
        {
            // There is one slot per field plus the segment name, so Fields("QRD", 12) gives 13
            // strings, which join into a segment with 12 fields.
            var f = new string[n + 1];
            f[0] = name;
            // Field k gets "Fk" unless k is in dateAt, in which case it gets D; for example,
            // Fields("QRF", 9, 2, 3) gives QRF|F1|D|D|F4|...|F9.
            for (int i = 1; i <= n; i++) f[i] = Array.IndexOf(dateAt, i) >= 0 ? D : "F" + i;
            return f;
        }
        /// <summary>
        /// Field 15 is set to kind, which the OBR02 reader returns as SpecimenSource.
        /// </summary>
        static string Obr(string kind) { var f = Fields("OBR", 43, 6, 7, 8, 22, 27); f[15] = kind; return string.Join("|", f); }
        /// <summary>
        /// PID field 25 is set to "2" because the reader returns it as the int BirthOrder and needs
        /// digits there.
        /// </summary>
        static string Pid() { var f = Fields("PID", 30, 7, 29); f[25] = "2"; return string.Join("|", f); }
        /// <summary>
        /// PV1 field 49 holds "125", which the reader returns as the decimal TotalPayments.
        /// </summary>
        static string Pv1() { var f = Fields("PV1", 52, 30, 35, 44, 45); f[49] = "125"; return string.Join("|", f); }
        static string Qrd() { return string.Join("|", Fields("QRD", 12, 1, 6)); }
        static string Qrf() { return string.Join("|", Fields("QRF", 9, 2, 3)); }
        const string Qak = "QAK|SR7|OK";
        /// <summary>
        /// Field 6 holds error code 0, which the reader turns into a fixed text rather than keeping
        /// the code.
        /// </summary>
        const string Msa = "MSA|AA|7|Message accepted|||0";

        [Fact]
        public void ObxReadsItsCommentExample()
        {
            var o = (M.OBX)new R.OBX().IReadInfo(Obx, '|');
            Assert.Equal("1", o.SetID);
            Assert.Equal("ST", o.ValueType);
            Assert.Equal("2345-7^Glu^LN", o.ObservationIdentifier);
            Assert.Equal("", o.ObservationSubID);
            Assert.Equal("152", o.ObservationValue);
            Assert.Equal("mg/dL", o.Units);
            Assert.Equal("70-105", o.ReferencesRange);
            Assert.Equal("HIGH", o.AbnormalFlags);
            Assert.Equal("F", o.ObserveResultStatus);
            Assert.Equal(When, o.DateTimeOfTheObservation);
            Assert.Equal("", o.ObservationMethod);
        }

        [Fact]
        public void MshReadsFieldsAfterTheSeparator()
        {
            var m = (M.MSH)new R.MSH().IReadInfo(Msh, '|');
            // EncodingCharacters is ms[1], so the readers count fields by ms index and not by HL7
            // field numbers, in which MSH-1 is the '|' itself.
            Assert.Equal("^~\\&", m.EncodingCharacters);
            Assert.Equal("Mindray", m.SendingApplication);
            Assert.Equal("BS-200", m.SendingFacility);
            Assert.Equal("Lab", m.ReceivingFacility);
            Assert.Equal(When, m.DateTimeOfMessage);
            Assert.Equal("ORU^R01", m.MessageType);
            Assert.Equal(7, m.MessageControlID);
            Assert.Equal("2.3.1", m.VersionID);
            Assert.Equal("2", m.AcceptAcknowledgmentType);
            Assert.Equal("UNICODE", m.CharacterSet);
        }

        [Fact]
        public void OrderAndPatientReadersPutFieldKAtPositionK()
        {
            var o2 = (M.OBR_02)new R.OBR02().IReadInfo(Obr("2"), '|');
            Assert.Equal("F1", o2.SetIDOBR);
            Assert.Equal("F3", o2.FillerOrderNumber);
            Assert.Equal("F4", o2.UniversalServiceID);
            Assert.Equal(When, o2.RequestedDateTime);
            Assert.Equal(When, o2.ObservationEndDateTime);
            Assert.Equal("F13", o2.RelevantClinicalInfo);
            // SpecimenSource is the kind written at field 15, here "2".
            Assert.Equal("2", o2.SpecimenSource);
            Assert.Equal(When, o2.ResultRptStatusChangeDateTime);
            Assert.Equal(When, o2.QuantityTiming);
            Assert.Equal("F43", o2.PlannedPatientTransportComment);

            var o4 = (M.OBR_4)new R.OBR4().IReadInfo(Obr("4"), '|');
            Assert.Equal("F1", o4.SetIDOBR);
            Assert.Equal("F3", o4.FillerOrderNumber);
            Assert.Equal(When, o4.ObservationDateTime);
            Assert.Equal("F12", o4.DangerCode);

            var p = (M.PID)new R.PID().IReadInfo(Pid(), '|');
            Assert.Equal("F1", p.SetID);
            Assert.Equal("F2", p.PatientID);
            Assert.Equal("F5", p.PatientName);
            Assert.Equal(When, p.DateTimeofBirth);
            Assert.Equal("F8", p.Sex);
            // BirthOrder is the int from field 25, and PatientDeathIndicator is the last field,
            // 30, read after the date at 29.
            Assert.Equal(2, p.BirthOrder);
            Assert.Equal(When, p.PatientDeathDateAndTime);
            Assert.Equal("F30", p.PatientDeathIndicator);

            var v = (M.PV1)new R.PV1().IReadInfo(Pv1(), '|');
            Assert.Equal("F1", v.SetID);
            Assert.Equal("F2", v.PatientClass);
            Assert.Equal("F7", v.AttendingDoctor);
            Assert.Equal(When, v.TransferToBadDebtDate);
            Assert.Equal(When, v.DeleteAccountDate);
            Assert.Equal(When, v.AdmitDateTime);
            Assert.Equal(When, v.DischargeDateTime);
            Assert.Equal(125m, v.TotalPayments);
            Assert.Equal("F52", v.OtherHealthcareProvider);
        }

        [Fact]
        public void QueryAndAckReadersPutFieldKAtPositionK()
        {
            var q = (M.QRD)new R.QRD().IReadInfo(Qrd(), '|');
            // QRD fields 1 and 6 carry D, and both read as When.
            Assert.Equal(When, q.QueryDateTime);
            Assert.Equal("F2", q.QueryFormatCode);
            Assert.Equal("F4", q.QueryID);
            Assert.Equal(When, q.DeferredResponseDateTime);
            Assert.Equal("F12", q.QueryResultsLevel);

            var f = (M.QRF)new R.QRF().IReadInfo(Qrf(), '|');
            Assert.Equal("F1", f.WhereSubjectFilter);
            Assert.Equal(When, f.WhenDataStartDateTime);
            Assert.Equal(When, f.WhenDataEndDateTime);
            Assert.Equal("F4", f.WhatUserQualifier);
            Assert.Equal("F9", f.WhenQuantityTimingQualifier);

            var k = (M.QAK)new R.QAK().IReadInfo(Qak, '|');
            Assert.Equal("SR7", k.QueryTag);
            Assert.Equal("OK", k.QueryResponseStatus);

            var a = (M.MSA)new R.MSA().IReadInfo(Msa, '|');
            Assert.Equal("AA", a.AcknowledgmentCode);
            Assert.Equal(7, a.MessageControlID);
            Assert.Equal("Message accepted", a.TextMessage);
            // The ErrorCondition text is compared verbatim: code 0 gives one fixed text and code
            // 101 another.
            Assert.Equal("成功", a.ErrorCondition);
            Assert.Equal("一个段中丢失必须的字段", ((M.MSA)new R.MSA().IReadInfo("MSA|AE|8||||101", '|')).ErrorCondition);
        }

        /// <summary>The segment with the given fields left empty.</summary>
        static string Empty(string segment, params int[] at)
        {
            // Splits the segment, blanks the listed fields and joins it again; the field count
            // stays the same, so only empty fields are tested, not short ones.
            var f = segment.Split('|');
            foreach (int i in at) f[i] = "";
            return string.Join("|", f);
        }

        [Fact]
        public void OptionalFieldsEmptyOrOmittedAreReadAsUnset()
        {
            // An MSH that stops at the version field gives no exception, and the character set
            // beyond its end stays null.
            var m = (M.MSH)new R.MSH().IReadInfo("MSH|^~\\&|Mindray|BS-200|LIS|Lab|20220506141600||ORU^R01|7|P|2.3.1", '|');
            Assert.Equal("2.3.1", m.VersionID);
            Assert.Null(m.CharacterSet);

            var a = (M.MSA)new R.MSA().IReadInfo("MSA|AA|7", '|');
            // When field 6 is absent, ErrorCondition is empty or null; the string join here does
            // not tell which.
            Assert.Equal("AA|7|", a.AcknowledgmentCode + "|" + a.MessageControlID + "|" + a.ErrorCondition);
            // When field 6 is present but empty, ErrorCondition is null.
            Assert.Null(((M.MSA)new R.MSA().IReadInfo("MSA|AE|8|Rejected|||", '|')).ErrorCondition);

            // Emptying fields 6, 8, 22 and 27 leaves only field 7 holding a date, and
            // ObservationDateTime still reads When, so it comes from field 7. Emptied date fields
            // become default(DateTime) rather than throwing.
            var o2 = (M.OBR_02)new R.OBR02().IReadInfo(Empty(Obr("2"), 6, 8, 22, 27), '|');
            Assert.Equal(When, o2.ObservationDateTime);
            Assert.Equal(default(DateTime), o2.QuantityTiming);
            Assert.Equal("F43", o2.PlannedPatientTransportComment);
            Assert.Equal(default(DateTime), ((M.OBR_4)new R.OBR4().IReadInfo(Empty(Obr("4"), 6, 8), '|')).RequestedDateTime);
            Assert.Equal(default(DateTime), ((M.OBX)new R.OBX().IReadInfo(Empty(Obx, 14), '|')).DateTimeOfTheObservation);

            // With PID dates 7 and 29 emptied, field 30 is still read after them.
            var p = (M.PID)new R.PID().IReadInfo(Empty(Pid(), 7, 29), '|');
            Assert.Equal(default(DateTime), p.PatientDeathDateAndTime);
            Assert.Equal("F30", p.PatientDeathIndicator);
            var v = (M.PV1)new R.PV1().IReadInfo(Empty(Pv1(), 30, 35, 44, 45), '|');
            Assert.Equal(default(DateTime), v.TransferToBadDebtDate);
            Assert.Equal("F52", v.OtherHealthcareProvider);

            var q = (M.QRD)new R.QRD().IReadInfo(Empty(Qrd(), 6), '|');
            Assert.Equal(When, q.QueryDateTime);
            Assert.Equal(default(DateTime), q.DeferredResponseDateTime);
            Assert.Equal("F12", q.QueryResultsLevel);
            Assert.Equal("F9", ((M.QRF)new R.QRF().IReadInfo(Empty(Qrf(), 2, 3), '|')).WhenQuantityTimingQualifier);
        }

        [Fact]
        public void ReadResultDispatchesAWholeMessage()
        {
            // The ten segments are in MSH, PID, PV1, OBR, OBR, OBX, QRD, QRF, QAK, MSA order. A
            // trailing '\r' leaves an empty last part, and the call passes if nothing throws.
            var msg = string.Join("\r", Msh, Pid(), Pv1(), Obr("2"), Obr("4"), Obx, Qrd(), Qrf(), Qak, Msa, "");
            new R.HL7MsgResult().readResult(msg, '\r');
            // a short segment inside the message reaches its reader
            Assert.Throws<IndexOutOfRangeException>(() => new R.HL7MsgResult().readResult(Msh + "\rOBX|1|ST\r", '\r'));
        }

        [Theory]
        [InlineData(typeof(R.MSH), "MSH|^~\\&|App")]
        [InlineData(typeof(R.OBR02), "OBR|1|F2")]
        [InlineData(typeof(R.OBR4), "OBR|1|F2")]
        [InlineData(typeof(R.OBX), "OBX|1|ST")]
        [InlineData(typeof(R.QRD), "QRD|2022-05-06 14:16:00|R")]
        [InlineData(typeof(R.PID), "PID|1|F2")]
        [InlineData(typeof(R.PV1), "PV1|1|O")]
        [InlineData(typeof(R.QRF), "QRF|BS-200")]
        [InlineData(typeof(R.QAK), "QAK|SR")]
        [InlineData(typeof(R.MSA), "MSA|AA")]
        public void ShortSegmentThrowsOtherSegmentGivesEmptyModel(Type reader, string segment)
        {
            // Each reader is created by its type and called through the IReadMsg interface; a
            // segment too short for it throws IndexOutOfRangeException.
            var r = (IReadMsg)Activator.CreateInstance(reader);
            Assert.Throws<IndexOutOfRangeException>(() => r.IReadInfo(segment, '|'));
            // A segment named XYZ is not the reader's own, so it returns a non-null model without
            // reading past its two fields; MSH is left out of this check.
            if (reader != typeof(R.MSH)) Assert.NotNull(r.IReadInfo("XYZ|1", '|'));
        }
    }
}
