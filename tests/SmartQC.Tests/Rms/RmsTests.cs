/*
 * Runs the business classes that edit the QC sample tables of the shared Sql fixture. Each test
 * seeds rows with env.Seed, calls one method at a time and reads the tables back through env.Col.
 * Col joins the values of all rows with commas, so a whole table state fits in one string such as
 * 1:1,3:1. Most tests also check that rows of the second sample, QC0002, and of unknown samples
 * are left alone, and that a repeat call returns 0 once nothing matches.
 */
using System.Linq;
using BLL.Beckman;
using RMSBll;
using Xunit;

namespace SmartQC.Tests.Rms
{
    /// <summary>The RMS/Remisol (schema beckman) jobs against the SQL Server stand-in: TestProgBll through FreeSql, the SQL Dals.</summary>
    [Collection("Sql")]
    public class RmsTests
    {
        const string S = "QC0001";
        readonly SqlEnv env;
        public RmsTests(SqlEnv env) { this.env = env; }

        // QC0001: progs 11,12 on tube 501 (GLU, virtual VAU1, CNM3000, VDXA); QC0002: prog 13 on tube 601
        void SeedTube()
        {
            // Prog 11 is an hour old and prog 12 two hours old. chiType 1 marks VAU1, CNM3000 and
            // VDXA. Every channel starts at ACHARGER 1, and prog 11's TestProg row has a NULL
            // status.
            env.Seed("INSERT INTO beckman.Programmation (ProgID,Tubid,AnalyseurID,ProgDateTime,sampleid) VALUES (11,501,34,datetime('now','localtime','-1 hours'),'QC0001'),(12,501,34,datetime('now','localtime','-2 hours'),'QC0001'),(13,601,28,datetime('now','localtime'),'QC0002')",
                "INSERT INTO beckman.CHIMIE (CHIID,CHICODE,CHILIBELLE,chiType) VALUES (1,'GLU','Glucose',0),(2,'VAU1','VAU1',1),(3,'CNM3000','CNM3000',1),(4,'VDXA','VDXA',1)",
                "INSERT INTO beckman.CHIMANA (ANAID,CHIANACODE,CHIID) VALUES (2001,'GLU',1),(2001,'VAU1',2),(2001,'CNM3000',3),(2001,'VDXA',4)",
                "INSERT INTO beckman.ANALYSE (TUBID,CHIID,ACHARGER) VALUES (501,1,1),(501,2,1),(501,3,1),(501,4,1),(601,1,1),(601,2,1),(601,3,1)",
                "INSERT INTO beckman.TestProg (ProgID,TestProgStatus,Anaid,chiid) VALUES (11,NULL,2001,1),(12,1,2001,1),(12,1,2001,2),(13,1,2001,1)");
        }

        /// <summary>
        /// Returns one CHIID:ACHARGER pair per channel of the tube, ordered by CHIID.
        /// </summary>
        string Tube(int tubid) { return env.Col("SELECT CHIID||':'||ACHARGER FROM beckman.ANALYSE WHERE TUBID=" + tubid + " ORDER BY CHIID"); }

        [Fact]
        public void DeleteVirTestRemovesVirtualChannelsOfTheSampleOnly()
        {
            SeedTube();
            var bll = new TestProgBll();
            // Naming a channel removes just that one; an unknown name removes nothing.
            Assert.Equal(1, bll.DeleteVirTest(S, "VAU1"));
            Assert.Equal("1:1,3:1,4:1", Tube(501));
            Assert.Equal(0, bll.DeleteVirTest(S, "NOPE"));
            // Without a name the two remaining virtual channels are removed, and only from
            // QC0001's tube.
            Assert.Equal(2, bll.DeleteVirTest(S));
            Assert.Equal("1:1", Tube(501));
            Assert.Equal("1:1,2:1,3:1", Tube(601));
            Assert.Equal(0, bll.DeleteVirTest("QC9999"));
        }

        [Fact]
        public void DeleteVirTestExceptCNM3000KeepsCnm3000()
        {
            SeedTube();
            var bll = new TestProgBll();
            // Channels 2 and 4 are removed and CNM3000 (channel 3) stays.
            Assert.Equal(2, bll.DeleteVirTestExceptCNM3000(S));
            Assert.Equal("1:1,3:1", Tube(501));
            env.Server.Execute("DELETE FROM beckman.CHIMANA WHERE CHIANACODE='CNM3000'"); // no CNM3000 code: every virtual channel goes
            // QC0002 then loses channels 2 and 3.
            Assert.Equal(2, bll.DeleteVirTestExceptCNM3000("QC0002"));
            Assert.Equal("1:1", Tube(601));
        }

        [Fact]
        public void TestProgStatusIsSetTo3AndDeleted()
        {
            SeedTube();
            var bll = new TestProgBll();
            // All three TestProg rows of progs 11 and 12 change, including the one with a NULL
            // status; prog 13 of QC0002 keeps status 1.
            Assert.Equal(3, bll.ChangeTestProgSatusTo3(S));
            Assert.Equal("11:3,12:3,12:3,13:1", env.Col("SELECT ProgID||':'||TestProgStatus FROM beckman.TestProg ORDER BY ProgID"));
            Assert.Equal(3, bll.DeleteTestProgSatus(S));
            Assert.Equal("13", env.Col("SELECT ProgID FROM beckman.TestProg"));
            Assert.Equal(0, bll.DeleteTestProgSatus("QC9999"));
        }

        [Fact]
        public void UpdateAchargerSatusByStatusAndByCodes()
        {
            SeedTube();
            var bll = new TestProgBll();
            // By codes, only CNM3000 on tube 501 becomes 0.
            Assert.Equal(1, bll.UpdateAchargerSatus(S, 0, new[] { "CNM3000" }));
            Assert.Equal("1:1,2:1,3:0,4:1", Tube(501));
            // By status, the three channels still at 1 become 0; the one already at 0 is not
            // counted.
            Assert.Equal(3, bll.UpdateAchargerSatus(S, 1, 0));
            Assert.Equal("1:0,2:0,3:0,4:0", Tube(501));
            // GLU and VAU1 go back to 1, while QC0002's tube stays untouched throughout.
            Assert.Equal(2, bll.UpdateAchargerSatus(S, 1, new[] { "GLU", "VAU1" }));
            Assert.Equal("1:1,2:1,3:0,4:0", Tube(501));
            Assert.Equal("1:1,2:1,3:1", Tube(601));
            Assert.Equal(0, bll.UpdateAchargerSatus("QC9999", 1, 0));
        }

        // one row per table for QC0001 (tube 501, dossier 7001) and one for QC0002 (601, 7002)
        void SeedPurge()
        {
            env.Seed("INSERT INTO beckman.TUBE VALUES (501,7001,'QC0001'),(601,7002,'QC0002')",
                "INSERT INTO beckman.TRACERULE VALUES (81,7001),(82,7002)", "INSERT INTO beckman.TraceGroupRule VALUES (81,91),(82,92)",
                "INSERT INTO beckman.TraceTriggerRule VALUES (91,7001),(92,7002)", "INSERT INTO beckman.msgrule VALUES (7001),(7002)",
                "INSERT INTO beckman.ruledemande VALUES (7001),(7002)", "INSERT INTO beckman.deferwork VALUES (7001),(7002)",
                "INSERT INTO beckman.demande VALUES (7001),(7002)", "INSERT INTO beckman.scandata VALUES (501),(601)",
                "INSERT INTO beckman.resultat VALUES (31,501),(32,601)", "INSERT INTO beckman.run VALUES (41,501),(42,601)",
                "INSERT INTO beckman.ANALYSE (TUBID,CHIID) VALUES (501,1),(601,1)", "INSERT INTO beckman.tubehisto VALUES (51,501),(52,601)",
                "INSERT INTO beckman.testHisto VALUES (51),(52)", "INSERT INTO beckman.Programmation (ProgID,Tubid,sampleid) VALUES (11,501,'QC0001'),(13,601,'QC0002')",
                "INSERT INTO beckman.TestProg (ProgID) VALUES (11),(13)", "INSERT INTO beckman.TubeOrder VALUES (61,501),(62,601)",
                "INSERT INTO beckman.TestOrder VALUES (61),(62)", "INSERT INTO beckman.aliquot VALUES ('A1',501),('A2',601)",
                "INSERT INTO beckman.RoutePlan VALUES (71,501),(72,601)", "INSERT INTO beckman.RoutePlanDestination VALUES (73,71),(74,72)",
                "INSERT INTO beckman.RoutePlanTest VALUES (73),(74)", "INSERT INTO beckman.RoutePlanException VALUES (71),(72)",
                "INSERT INTO beckman.MiscField VALUES (501,2001,41,31),(601,2001,42,32)");
        }

        /// <summary>
        /// Returns the row counts of the given tables, comma-joined in argument order.
        /// </summary>
        string Counts(params string[] tables) { return string.Join(",", tables.Select(t => env.Col("SELECT count(*) FROM beckman." + t))); }

        [Fact]
        public void DeleteQcSamplePurgesTheTubeV8AndV12()
        {
            SeedPurge();
            var bll = new DeleteQcSampleBll();
            // V8 touches nine tables, each dropping to one row; msgrule, TestProg and RoutePlan
            // keep both rows, and TUBE keeps only tube 601.
            Assert.Equal(9, bll.DeleteQcSampleV8(S));
            Assert.Equal("1,1,1,1,1,1,1,1,1", Counts("TRACERULE", "deferwork", "scandata", "resultat", "run", "ANALYSE", "tubehisto", "demande", "TUBE"));
            Assert.Equal("2,2,2", Counts("msgrule", "TestProg", "RoutePlan"));
            Assert.Equal("601", env.Col("SELECT TUBID FROM beckman.TUBE"));
            Assert.Equal(0, bll.DeleteQcSampleV8(S));

            SeedPurge();
            // V12 removes QC0001's row from all 23 tables listed and zeroes its MiscField row
            // instead of deleting it; the call reports 24.
            Assert.Equal(24, bll.DeleteQcSampleV12(S));
            string[] all = { "TRACERULE", "TraceGroupRule", "TraceTriggerRule", "msgrule", "ruledemande", "deferwork", "scandata", "resultat", "run", "ANALYSE", "TestProg",
                "testHisto", "tubehisto", "Programmation", "TestOrder", "TubeOrder", "aliquot", "RoutePlanTest", "RoutePlanDestination", "RoutePlanException", "RoutePlan", "demande", "TUBE" };
            Assert.Equal(string.Join(",", all.Select(t => "1")), Counts(all));
            Assert.Equal("0|0|0|0,601|2001|42|32", env.Col("SELECT tubid||'|'||anaid||'|'||runid||'|'||resid FROM beckman.MiscField ORDER BY tubid"));
            // Once the tube is gone nothing matches.
            Assert.Equal(0, bll.DeleteQcSampleV12(S));
        }

        [Fact]
        public void UpdateDemoNomAndProgrammationForHalfHour()
        {
            env.Seed("INSERT INTO beckman.DEMO VALUES ('0300000349','Control L1'),('0300000350','Control L2')");
            // Sets the DEMNOM of the matching DEMIPP row to the given name; the other control
            // keeps its name.
            Assert.Equal(1, new UpdateDemoNomBll().UpdateDemnomByDemipp("0300000349", "0300000349"));
            Assert.Equal("0300000349,Control L2", env.Col("SELECT DEMNOM FROM beckman.DEMO ORDER BY DEMIPP"));
            Assert.Equal(0, new UpdateDemoNomBll().UpdateDemnomByDemipp("0399999999", "0399999999"));

            // With no programmation rows the method returns null, not an empty list.
            Assert.Null(new ProgrammationBll().GetProgrammationForHalfHour());
            SeedTube();
            // Prog 14 on analyser 99 and prog 15 dated 2020 must both be left out of the result.
            env.Server.Execute("INSERT INTO beckman.Programmation (ProgID,Tubid,AnalyseurID,ProgDateTime,sampleid) VALUES (14,701,99,datetime('now','localtime'),'X1'),(15,702,35,'2020-01-01 00:00:00','X2')");
            var progs = new ProgrammationBll().GetProgrammationForHalfHour().OrderBy(p => p.ProgID).ToList();
            Assert.Equal("11:501:34:QC0001,12:501:34:QC0001,13:601:28:QC0002", string.Join(",", progs.Select(p => p.ProgID + ":" + p.Tubid + ":" + p.AnalyseurID + ":" + p.sampleid)));
            // Rows carry their ProgDateTime: prog 13, seeded now, is later than prog 11, seeded an
            // hour earlier.
            Assert.True(progs[2].ProgDateTime > progs[0].ProgDateTime);
        }

        [Fact]
        public void DelUpdateRemisolMethodRunsItsSqlOnTheLatestProg()
        {
            SeedTube();
            env.Server.Execute("INSERT INTO beckman.TestItem VALUES (1,2); INSERT INTO beckman.TestRange VALUES (5,1); INSERT INTO beckman.SampleDetails VALUES (5,'QC0001'); INSERT INTO beckman.HOST VALUES (1,'AU5800')");
            var m = new DelUpdateRemisolMethod();
            // The seeded rows give QC0001 the id 2, and an unknown sample gives 0.
            Assert.Equal(2, m.GetChiId(S));
            Assert.Equal(0, m.GetChiId("QC9999"));
            // Looks up by host name and test name; VAU1 yields null.
            var item = m.GetRemisolTestItem("AU5800", "Glucose");
            Assert.Equal("1|Glucose|GLU|GLU", item.ChiId + "|" + item.TestName + "|" + item.TestCode + "|" + item.LisCode);
            Assert.Null(m.GetRemisolTestItem("AU5800", "VAU1"));
            // Here the second argument picks the channel: CHIID 3 of tube 501 is set to 0.
            Assert.True(m.UpdateAchargerSatus(S, 3, 0));
            Assert.Equal("1:1,2:1,3:0,4:1", Tube(501));
            Assert.True(m.DeleteTestProgSatus(S, 2));
            Assert.True(m.DeleteTestProgSatus(S)); // top 1 ProgID by progid desc: 12 only
            Assert.Equal("11,13", env.Col("SELECT ProgID FROM beckman.TestProg ORDER BY ProgID"));
            // Removes the virtual channels; a second call finds none and returns false.
            Assert.True(m.DeleteVirTest(S));
            Assert.Equal("1:1", Tube(501));
            Assert.False(m.DeleteVirTest(S));
        }
    }
}
