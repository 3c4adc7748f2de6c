/*
 * Exercises the IDC business-logic classes against a database seeded per test through the shared
 * SqlEnv fixture. The seeded data covers sample history events, sample locator rows, instrument
 * status, LbSample blobs, alerts, barcode error logs and HhSBM rows. Most tests seed rows with
 * small SQL-building helpers, call the Bll methods, and compare one joined string of selected
 * fields, so a single assertion checks both order and content. Several Bll methods take their SQL
 * text from the caller, so the query is written inline. A query against a nonexistent table checks
 * that failures surface as SqlException number 208, invalid object name.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using IDCBLL;
using MelneRo;
using RALMETECBll;
using Xunit;

namespace SmartQC.Tests.Idc
{
    /// <summary>The IDC (Cabernet/CNX track) database jobs against the SQL Server stand-in.</summary>
    [Collection("Sql")]
    public class IdcTests
    {
        const string S = "QC0001";
        const string Arrival = "AU5800-1^1^2|401^1|";
        readonly SqlEnv env;
        public IdcTests(SqlEnv env) { this.env = env; }

        /// <summary>
        /// Values are spliced into the SQL as literals, so IDs passed here must not contain a
        /// quote.
        /// </summary>
        static string Sample(int no, string id) { return "INSERT INTO SampleHistory VALUES (" + no + ",'" + id + "')"; }

        // one history event: resource 132 arrival, 511 programming, 184 reschedule, 78/94; time of day on 2024-05-01
        static string Ev(int no, int id, int res, string time, string par)
        {
            // Writes two rows: the event with its ID, sample number and time, and a details row
            // tying that event ID to a resource and parameter string. Event IDs must therefore be
            // unique within one seeding.
            return "INSERT INTO SampleHistoryEvent VALUES (" + id + "," + no + ",'2024-05-01 " + time + ".000'); INSERT INTO SampleHistoryEventDetails VALUES (" + id + "," + res + ",'" + par + "')";
        }

        void SeedHistory(params string[] rows)
        {
            // Registers resource IDs 78, 94, 132, 184 and 511, with 132 and 511 also under a
            // second LanguageID. These go ahead of the caller's rows in the same Seed batch.
            env.Seed(new[] { "INSERT INTO SampleHistoryEventResource (SHEventResourceID,LanguageID) VALUES (78,105),(94,105),(132,105),(184,105),(511,105),(132,9),(511,9)" }.Concat(rows).ToArray());
        }

        [Fact]
        public void QcOfflineListsQcTubesInOutputOrOffline()
        {
            env.Seed();
            // With nothing seeded, the expected result is null rather than an empty list.
            Assert.Null(new QcOfflineBll().GetQCOffLines());
            env.Server.Execute(@"INSERT INTO SampleLocator (ID,SampleID,Status,StorageRackID,RackID,RackGroupID,Position,[When]) VALUES
                (1,'Q0001',3,12,'R09','G1',4,'2024-05-01 10:00:00'),(2,'9990002',6,NULL,'R01','G1',2,'2024-05-01 10:01:00'),
                (3,'Q0003',6,NULL,'','G5',1,'2024-05-01 10:02:00'),(4,'1234',6,NULL,'R01','G1',3,'2024-05-01 10:03:00'),(5,'Q0005',8,NULL,'R01','G1',5,'2024-05-01 10:04:00')");
            var list = new QcOfflineBll().GetQCOffLines().ToList();
            // Expected: row 1 (status 3) as OUTPUT, reporting its StorageRackID 12 as RackID. Rows
            // 3 and 2 (status 6) follow as OFFLine, in that order. Row 3's empty RackID is
            // reported as its group G5. Rows 4 ('1234') and 5 (status 8) are left out.
            Assert.Equal("1|Q0001|12|4|OUTPUT,3|Q0003|G5|1|OFFLine,2|9990002|R01|2|OFFLine", string.Join(",", list.Select(q => q.ID + "|" + q.SampleID + "|" + q.RackID + "|" + q.Position + "|" + q.Status)));
            Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0), list[0].When);
        }

        [Fact]
        public void SampleCircleCountsArrivalsLessReturns()
        {
            // QC0005 has three arrivals and one resource-78 event. QC0006 has two arrivals
            // followed by a resource-94 event. QC0007 has two arrivals only.
            SeedHistory(Sample(5, "QC0005"), Ev(5, 1, 132, "10:00:00", Arrival), Ev(5, 2, 132, "11:00:00", Arrival), Ev(5, 3, 78, "11:30:00", "1"),
                Ev(5, 4, 132, "12:00:00", "AU480-3^1^2|401^1|"), Sample(6, "QC0006"), Ev(6, 5, 132, "10:00:00", Arrival), Ev(6, 6, 132, "11:00:00", Arrival),
                Ev(6, 7, 94, "11:30:00", "1^1^0"), Sample(7, "QC0007"), Ev(7, 8, 132, "10:00:00", Arrival), Ev(7, 9, 132, "11:00:00", Arrival));
            var bll = new SampleCircleBll();
            // QC0005 passes threshold 1 but not 2, and QC0007 passes 1. QC0006 fails even
            // threshold 0, as does an unseeded sample.
            Assert.True(bll.IsCircleSample("QC0005", 1));
            Assert.False(bll.IsCircleSample("QC0005", 2));
            Assert.True(bll.IsCircleSample("QC0007", 1));
            Assert.False(bll.IsCircleSample("QC0006", 0));
            Assert.False(bll.IsCircleSample("QC9999", 0));
            var circle = bll.GetSampleCircleModels("QC0005");
            Assert.Equal(3, circle.Count);
            // The first circle model is QC0005's 12:00 arrival at AU480-3, its latest.
            Assert.Equal("AU480-3", circle[0].InstrumentName.Split('^')[0]);
            Assert.Null(bll.GetSampleCircleModels("QC0006"));
        }

        // QC0001: programmed (511) at 09:00, rescheduled (184) at 10:00, programmed again at 11:00; QC0002: programmed only
        void SeedProgramming()
        {
            // In each programming string, the third '|' field holds the chemistry codes and the
            // fifth holds the acronyms. For example, "AU5800^1|1|101,102^2|0|GLU,VAU1^2" gives
            // "101,102^2" and "GLU,VAU1^2".
            SeedHistory(Sample(1, S), Ev(1, 1, 511, "09:00:00", "AU5800^1|1|101,102^2|0|GLU,VAU1^2"), Ev(1, 2, 184, "10:00:00", "1^1"),
                Ev(1, 3, 511, "11:00:00", "AU5800^1|1|101,201^2|0|GLU,HBA1C^2"), Sample(2, "QC0002"), Ev(2, 4, 511, "09:00:00", "AU5800^1|1|102^1|0|VAU1^1"),
                "INSERT INTO ChemCode VALUES ('101','GLU'),('102','VAU1'),('201','HBA1C')");
        }

        [Fact]
        public void TestItemIncludesTestsAfterLatestRescheduleAndGetsOfflineCodes()
        {
            SeedProgramming();
            var bll = new TestItemBll();
            // VAU1 was programmed at 09:00 but not after the 10:00 reschedule, so it no longer
            // counts for QC0001. One matching acronym, HBA1C, is enough even though CNM3000 is
            // listed alongside it.
            Assert.False(bll.IsIncludeTestOf(new[] { "VAU1" }, S));
            Assert.True(bll.IsIncludeTestOf(new[] { "HBA1C", "CNM3000" }, S));
            Assert.True(bll.IsIncludeTestOf(new[] { "VAU1" }, "QC0002"));
            Assert.False(bll.IsIncludeTestOf(new[] { "VAU1" }, "QC9999"));

            // Configuration.Query_Offline_Testcode, then the ChemCode lookup, as CnxTrackService.HandleOfflineTest does
            const string offline = "SELECT TOP 1 SH.SampleNo,SH.SampleID,ET.ProcessDate,ETD.Parameters FROM SampleHistory SH WITH (NOLOCK) INNER JOIN SampleHistoryEvent ET WITH (NOLOCK) ON SH.SampleNo=ET.SampleNo INNER JOIN SampleHistoryEventDetails ETD WITH (NOLOCK) ON ET.HistoryEventID=ETD.HistoryEventID WHERE ETD.SHEventResourceID=511 AND SH.SampleID=@SampleID AND ETD.Parameters LIKE @InsName+'^%' ORDER BY ET.ProcessDate DESC";
            List<string> codes = bll.GetTestCode(offline, S, "AU5800");
            // TOP 1 with ProcessDate DESC picks the 11:00 event, whose code field is "101,201^2".
            // The test expects the codes without the "^2" suffix.
            Assert.Equal(new[] { "101", "201" }, codes);
            // No programming parameters start with "DXC700^", so the result is null.
            Assert.Null(bll.GetTestCode(offline, S, "DXC700"));
            // One named parameter per code (@code0, @code1, ...) keeps the IN list parameterised.
            SqlParameter[] ps = codes.Select((c, i) => new SqlParameter("@code" + i, c)).ToArray();
            var done = new GetTestDoneBodyBll().GetTestDoneBodyList("Select Acronym From ChemCode where Code in (" + string.Join(",", ps.Select(p => p.ParameterName)) + ")", ps);
            Assert.Equal("GLU:0,HBA1C:0", string.Join(",", done.Select(d => d.ChemID + ":" + d.ResultStatus)));
            // An unknown code gives an empty list here, not null, unlike most lookups in this
            // class.
            Assert.Empty(new GetTestDoneBodyBll().GetTestDoneBodyList("Select Acronym From ChemCode where Code in (@code0)", new SqlParameter("@code0", "999")));
        }

        [Fact]
        public void GetTestItemListReadsProgrammingEvents()
        {
            SeedProgramming();
            var items = new GetTestItemListBll().GetTestItemModels(S).ToList();
            // Both resource-511 events for QC0001 are expected in time order, 09:00 then 11:00.
            // Field 4 of the parameters is the acronym list.
            Assert.Equal("1|QC0001|09:00|GLU,VAU1^2,1|QC0001|11:00|GLU,HBA1C^2", string.Join(",", items.Select(t => t.SampleNo + "|" + t.SampleID + "|" + t.ProcessDate.ToString("HH:mm") + "|" + t.Parameters.Split('|')[4])));
            Assert.Null(new GetTestItemListBll().GetTestItemModels("QC9999"));
            // Filtering on resource 184 returns only the reschedule event and its "1^1"
            // parameters.
            var list = new GetTestItemListBll().GetTestList("SELECT SH.SampleNo,SH.SampleID,ET.ProcessDate,ETD.Parameters FROM SampleHistory SH JOIN SampleHistoryEvent ET ON SH.SampleNo=ET.SampleNo JOIN SampleHistoryEventDetails ETD ON ET.HistoryEventID=ETD.HistoryEventID WHERE ETD.SHEventResourceID=@Res", new SqlParameter("@Res", 184));
            Assert.Equal("1^1", list.Single().Parameters);
            Assert.Equal(2, new TestItemBll().GetTestItems(S).Count);
        }

        [Fact]
        public void InstrumentStatusFromConfiguredQuery()
        {
            env.Seed("INSERT INTO InstrumentStatus (Unit,TimeStatusReached,Auto,Disable) VALUES (4,'2024-05-01 08:00:00',1,0),(5,'2024-05-01 08:05:00',0,1)");
            const string sql = "SELECT Unit,TimeStatusReached,Auto,CannotRunTestsDisable,Disable,DxCRunModeDisable,Lane,LaneThru,LossOfCommsDisable,PausesLoadingDisable FROM InstrumentStatus WITH (NOLOCK) WHERE Unit=@Unit ORDER BY TimeStatusReached DESC";
            var bll = new GetInstrumentStatusBll();
            var s4 = bll.GetInstrumentStatusList(sql, 4).Single();
            // Only Unit, TimeStatusReached, Auto and Disable were seeded. Every other selected
            // flag is expected to read back as 0.
            Assert.Equal("4|1|0|0|0|0|0|0|0", string.Join("|", s4.Unit, s4.Auto, s4.CannotRunTestsDisable, s4.Disable, s4.DxCRunModeDisable, s4.Lane, s4.LaneThru, s4.LossOfCommsDisable, s4.PausesLoadingDisable));
            Assert.Equal(new DateTime(2024, 5, 1, 8, 0, 0), s4.TimeStatusReached);
            var s5 = bll.GetInstrumentStatusList(sql, 5).Single();
            Assert.Equal(0, s5.Auto);
            Assert.Equal(1, s5.Disable);
            // A unit with no rows gives null.
            Assert.Null(bll.GetInstrumentStatusList(sql, 9));
            var e = Assert.Throws<SqlException>(() => bll.GetInstrumentStatusList("SELECT Unit FROM InstrumentState WHERE Unit=@Unit", 4));
            Assert.Equal(208, e.Number);
        }

        [Fact]
        public void QcSampleArrivalsAfterProgrammingPickInstruments()
        {
            SeedHistory(Sample(3, "QC0003"), Ev(3, 10, 132, "08:00:00", "AU5800-2^1^2|401^1|"), Ev(3, 11, 511, "09:00:00", "AU5800^1|1|101^1|0|GLU^1"),
                Ev(3, 12, 132, "10:00:00", Arrival), Ev(3, 13, 132, "10:30:00", Arrival), Ev(3, 14, 132, "11:00:00", "AU480-3^1^2|401^1|"),
                Ev(3, 15, 132, "11:30:00", "AU480-3^1^2|401^2|"), Ev(3, 16, 132, "12:00:00", "DXC700-1^1^2|401^1|"),
                Sample(4, "QC0004"), Ev(4, 17, 132, "10:00:00", Arrival));
            var bll = new QcSampleArriveBll();
            // Expected: arrivals after the 09:00 programming event, newest first (11:00 AU480-3,
            // then 10:30 and 10:00). The 08:00 arrival, the 11:30 one ending "401^2|" and the
            // DXC700-1 arrival are not included.
            Assert.Equal("AU480-3^1^2|401^1|," + Arrival + "," + Arrival, string.Join(",", bll.GetSampleArriveModelList("QC0003").Select(a => a.InstrumentName)));
            Assert.Equal("QC0003", bll.GetQcSampleArrive("QC0003").SampleID);
            // QC0004 has an arrival but no programming event. Its list is expected to be empty and
            // its single arrival null.
            Assert.Empty(bll.GetSampleArriveModelList("QC0004"));
            Assert.Null(bll.GetQcSampleArrive("QC0004"));

            var instruments = new List<Model.APIModel.Instrument>
            {
                new Model.APIModel.Instrument { id = 1, instrument_name = "AU5800-1" }, new Model.APIModel.Instrument { id = 2, instrument_name = "AU480-3" },
                new Model.APIModel.Instrument { id = 3, instrument_name = "AU5800-2" }
            };
            // Expected: ids 2 (AU480-3) and 1 (AU5800-1), in that order. Id 3 (AU5800-2), whose
            // only arrival precedes programming, is not returned.
            Assert.Equal(new[] { 2, 1 }, new Bll.InstrumentBll().GetInstruments("QC0003", instruments).Select(i => i.id));
            Assert.Empty(new Bll.InstrumentBll().GetInstruments("QC0004", instruments));
        }

        /// <summary>
        /// The blob argument is inserted as raw SQL text, either NULL or an X'..' hex literal.
        /// Every row gets the same processed time, IsStat 1 and no aliquots.
        /// </summary>
        static string Lb(int id, string sample, string blob) { return "INSERT INTO LbSample (ID,SampleID,DateTimeLastProcessed,IsAliquot,NumberOfAliquots,IsStat,BlobData) VALUES (" + id + ",'" + sample + "','2024-05-01 10:00:00',0,0,1," + blob + ")"; }

        [Fact]
        public void SelectAlertSampleFindsTodaysMismatchAlerts()
        {
            // Only QC0001 has a mismatch alert stamped today. QC0002's alert has a different
            // description, QC0003's is a day old, and QC0009 has no row at all.
            env.Seed(Lb(1, "QC0001", "NULL"), Lb(2, "QC0002", "NULL"), Lb(3, "QC0003", "NULL"),
                "INSERT INTO Alert (SampleID,Description,AlertDate) VALUES ('QC0001','样本QC0001已有样本不一致',strftime('%Y-%m-%d %H:%M:%f','now','localtime')),"
                + "('QC0002','条码读取错误',strftime('%Y-%m-%d %H:%M:%f','now','localtime')),('QC0003','样本QC0003已有样本不一致',strftime('%Y-%m-%d %H:%M:%f','now','localtime','-1 days'))");
            var list = new SelectAlertSampleBll().SelectAlertSample(new[] { "QC0001", "QC0002", "QC0003", "QC0009" });
            Assert.Equal("QC0001", list.Single().SampleID);
            // An empty ID array gives an empty list, not null.
            Assert.Empty(new SelectAlertSampleBll().SelectAlertSample(new string[0]));
        }

        [Fact]
        public void LbSampleBlobGivesPatientLastNameAndMatchFixDeletes()
        {
            // Latin-1 keeps Ü as one byte. Convert.ToHexString gives uppercase hex of STX, MÜLLER,
            // RS, ANNA and ETX.
            string hex = Convert.ToHexString(Encoding.Latin1.GetBytes("\u0002MÜLLER\u001eANNA\u0003"));
            // The blob stores the ASCII bytes of that hex text, not the raw bytes, so the reader
            // must decode the hex itself.
            env.Seed(Lb(1, S, "X'" + Convert.ToHexString(Encoding.ASCII.GetBytes(hex)) + "'"), Lb(2, "QC0002", "NULL"));
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ParsedData", S + ".txt");
            // Deleting any earlier file means the assertion at 244 proves this call wrote it.
            if (File.Exists(file)) File.Delete(file);
            var bll = new LbSampleBll();
            var m = bll.GetLbSampleBySampleID(S).Single();
            // IsStat 1 reads as True and IsAliquot 0 as False. StorageTime stays null because Lb
            // never sets it.
            Assert.Equal("1|True|False|0|True", m.ID + "|" + m.IsStat + "|" + m.IsAliquot + "|" + m.NumberOfAliquots + "|" + (m.StorageTime == null));
            Assert.Equal("MÜLLER", bll.GetPatientLastNameBySampleID(S));
            Assert.Equal(hex, File.ReadAllText(file, Encoding.Latin1));
            // With a NULL blob, or with no row at all, the sample ID itself comes back in place of
            // a name.
            Assert.Equal("QC0002", bll.GetPatientLastNameBySampleID("QC0002"));
            Assert.Equal("QC0009", bll.GetPatientLastNameBySampleID("QC0009"));
            Assert.Null(bll.GetLbSampleBySampleID("QC0009"));
            // An unknown ID gives null, but an empty ID gives an empty list.
            Assert.Empty(bll.GetLbSampleBySampleID(""));
            Assert.Equal(2, bll.GetAllLbSampleList().Count);

            // Returns the rows deleted: 1 the first time, 0 once QC0001 is already gone. QC0002 is
            // left untouched.
            Assert.Equal(1, new SampleMatchFix().DeleteSampleMatchFix(S));
            Assert.Equal(0, new SampleMatchFix().DeleteSampleMatchFix(S));
            Assert.Equal("QC0002", env.Col("SELECT SampleID FROM LbSample"));
        }

        [Fact]
        public void BarcodeReadErrorUpsertsAndBadSqlIsSqlException()
        {
            env.Seed();
            const string upsert = "IF EXISTS (SELECT 1 FROM BarcodeErrorLog WHERE SampleID=@SampleID) UPDATE BarcodeErrorLog SET ErrorCount=ErrorCount+1 WHERE SampleID=@SampleID ELSE INSERT INTO BarcodeErrorLog (SampleID,ErrorCount) VALUES (@SampleID,1)";
            var bll = new BarcodeReadErrorBll();
            // Each call affects exactly one row, whether it updates or inserts. After this loop
            // QC0001 has ErrorCount 2 and QC0002 has 1.
            foreach (var id in new[] { S, S, "QC0002" }) Assert.Equal(1, bll.UpdateInsertBarcodeReadError(upsert, new SqlParameter("@SampleID", id)));
            const string query = "SELECT SampleID,ErrorCount FROM BarcodeErrorLog WHERE ErrorCount>=@Count ORDER BY SampleID";
            Assert.Equal("QC0001:2", string.Join(",", bll.GetBarcodeReadErrorList(query, new SqlParameter("@Count", 2)).Select(b => b.SampleID + ":" + b.ErrorCount)));
            // No row reaches 5, so the result is null rather than empty.
            Assert.Null(bll.GetBarcodeReadErrorList(query, new SqlParameter("@Count", 5)));
            var e = Assert.Throws<SqlException>(() => bll.UpdateInsertBarcodeReadError("UPDATE BarcodeErrorLogs SET ErrorCount=0"));
            Assert.Equal(208, e.Number);
        }

        [Fact]
        public void SampleLocatorPendingTubesFromConfiguredQuery()
        {
            // Only row 1 meets every condition of the query below. Row 2 is 10 minutes old, which
            // is not above 40. Row 3's unit 3 is not in (4,5,6), and row 4 has Pending 0.
            env.Seed(@"INSERT INTO SampleLocator (ID,SampleID,CurrentInstrument,CurrentUnit,DestinationInstrument,DestinationUnit,Pending,[When]) VALUES
                (1,'QC0001',7,5,15,2,1,datetime('now','localtime','-60 minutes')),(2,'QC0002',7,4,15,2,1,datetime('now','localtime','-10 minutes')),
                (3,'QC0003',7,3,15,2,1,datetime('now','localtime','-60 minutes')),(4,'QC0004',7,6,15,2,0,datetime('now','localtime','-60 minutes'))");
            // appSettings sqlSampleLocator as App.config ships it
            const string sql = "SELECT ID, SampleID, CurrentInstrument, CurrentUnit, DestinationInstrument, DestinationUnit,[When],DATEDIFF(MINUTE,[When],getdate())  as Pending  FROM SampleLocator where CurrentInstrument = 7 and CurrentUnit in (4,5,6) and DestinationInstrument = 15 and Pending = 1 and DATEDIFF(MINUTE,[When],getdate()) > 40 and [When] > CONVERT(varchar(10),getdate(),120)";
            var list = new SampleLocatorBll().GetSampleLocatorsForHalfHour(sql);
            // Just after midnight, a row stamped 60 minutes ago falls on yesterday and fails the
            // query's same-day condition. The query still runs, but its result is not checked.
            if (DateTime.Now.AddMinutes(-61).Date != DateTime.Today) return; // only today's tubes count
            var l = list.Single();
            Assert.Equal("1|QC0001|7|5|15|2", string.Join("|", l.ID, l.SampleID, l.CurrentInstrument, l.CurrentUnit, l.DestinationInstrument, l.DestinationUnit));
            // Pending is the DATEDIFF alias. It reads 60 or 61 depending on whether a minute
            // boundary passes between seeding and the query.
            Assert.InRange(l.Pending, 60, 61);
        }

        [Fact]
        public void HhSBMInsertsOncePerBarcodeAndOrigin()
        {
            env.Seed();
            var bll = new HhSBMBll();
            Assert.Null(bll.GetHhSBMs(S));
            Assert.Equal(1, bll.InsertHhSBM2(S, new HhSBM { from_lo = "IOM1", to_lo = "AU5800-1", track_to_lo = "T1" }));
            // A second insert with the same barcode and origin IOM1 returns 0 and keeps the first
            // row's destination, even though to_lo differs.
            Assert.Equal(0, bll.InsertHhSBM2(S, new HhSBM { from_lo = "IOM1", to_lo = "AU5800-2", track_to_lo = "T2" }));
            Assert.Equal(1, bll.InsertHhSBM2(S, new HhSBM { from_lo = "IOM2", to_lo = "AU480-3", track_to_lo = "T3" }));
            var rows = bll.GetHhSBMs(S);
            // Rows are sorted here before comparing, so this line does not depend on the order
            // GetHhSBMs returns.
            Assert.Equal("IOM1>AU5800-1>T1,IOM2>AU480-3>T3", string.Join(",", rows.Select(r => r.from_lo + ">" + r.to_lo + ">" + r.track_to_lo).OrderBy(x => x)));
            Assert.All(rows, r => Assert.Equal(S, r.barcode));
            // Expects the newest receive_dt first, stamped within the last minute.
            Assert.True(rows[0].receive_dt >= rows[1].receive_dt && rows[0].receive_dt > DateTime.Now.AddMinutes(-1));
        }
    }
}
