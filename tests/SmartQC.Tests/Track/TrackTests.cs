/*
 * Runs POWER EXPRESS against a simulated track and a simulated virtual-instrument peer, and checks
 * what the program writes back on each link and into RabbitMQ, order files, the shared QC-sample
 * collection and the SQL tables. TrackFixture configures and starts the application once per class
 * and connects both services, and every status text they report collects in Msgs. Each test seeds
 * rows through SqlEnv, drains the Orbit queue, then drives the track port with framed records that
 * must each get an ACK byte, and reads length-prefixed binary frames on the peer socket. Tests
 * wait with Until and then assert, so a timeout shows up as an assertion failure.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Common;
using MelneRo;
using Newtonsoft.Json.Linq;
using SMARTQC;
using SMARTQC.Services;
using Xunit;

namespace SmartQC.Tests.Track
{
    /// <summary>POWER EXPRESS with the CNX track link and the virtual-instrument link started once, as StartServicesAsync starts them.</summary>
    public sealed class TrackFixture : IDisposable
    {
        /// <summary>
        /// Both services get Enqueue as their report callback. The fixture is shared by the whole
        /// class, so each test's constructor clears this queue.
        /// </summary>
        public readonly ConcurrentQueue<string> Msgs = new ConcurrentQueue<string>();
        /// <summary>
        /// Both ports are chosen before AppEnv's configuration callback reads them into cnx_port
        /// and cnx_vir_instrument_port.
        /// </summary>
        public readonly int Port = FreePort(), VirPort = FreePort();
        internal readonly AppEnv App;

        static int FreePort()
        {
            // Binding to port 0 makes the OS pick an unused loopback port. It is read back, then
            // the listener is stopped so the service can bind it.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        public TrackFixture()
        {
            // The track tests depend on these settings: C201 names the order file in the M101
            // test, 900201/Sort Outlet and the instrument list give the TestDone frames at
            // positions 1 and 2 with VAU1 and VDXI, Recheck with max_circle 1 drives the circle
            // case, and HBA1C is the off-line test.
            App = new AppEnv("POWER EXPRESS", c =>
            {
                c["connect_cnx"] = true; c["cnx_port"] = Port; c["cnx_vir_instrument_port"] = VirPort;
                c["send_cancel_order"] = true; c["auto_retrive_code"] = "C201";
                c["send_donemessage_bytrackmessage"] = true; c["donemessage_and_sample"] = "900201,Sort Outlet";
                c["qc_instrument_list"] = "1,VAU1,1,1;2,VDXI,2,1";
                c["circle_sample"] = true; c["circle_trackmessage"] = "Recheck"; c["max_circle"] = 1;
                c["off_line_test"] = true; c["off_line_test_str"] = "HBA1C";
                c["query_offline_testcode"] = "SELECT TOP 1 SH.SampleNo,SH.SampleID,ET.ProcessDate,ETD.Parameters FROM SampleHistory SH INNER JOIN SampleHistoryEvent ET ON SH.SampleNo=ET.SampleNo INNER JOIN SampleHistoryEventDetails ETD ON ET.HistoryEventID=ETD.HistoryEventID WHERE ETD.SHEventResourceID=511 AND SH.SampleID=@SampleID AND ETD.Parameters LIKE @InsName+'^%' ORDER BY ET.ProcessDate DESC";
            });
            // The first QC sample starts with run_count 3 and retrive_status true, so the M101
            // test can see both reset.
            var qc = App.Api.Server.Collection("qcSamples")[0];
            qc["retrive_status"] = true;
            qc["run_count"] = 3;
            // Each entry is split at '=' into key and value, so "AU_List_Code=" stores an empty
            // value and "2=AU5800" maps position 2 to AU5800.
            foreach (var kv in new[] { "SendTrackMessageToLis=false", "RemapDeleteOutB=false", "ShareQcTube=false", "FridgeUpdateCompleteStatus=true", "AU_List_Code=", "2=AU5800" })
                Utils.SetConfig(kv.Split('=')[0], kv.Split('=')[1]);
            // The services are connected only after Start, and each gets the fixture's report
            // callback.
            App.Start();
            CnxTrackService.Instance.CnxTrackConn(Msgs.Enqueue);
            VirtualRALMETECService.Instance.VirRALMETECConn(Msgs.Enqueue);
        }

        public void Dispose() { App.Dispose(); }
    }

    /// <summary>The test plays the track (framed records on Cnx_Port) and the virtual-instrument peer; IDC/RMS on the SQL Server stand-in.</summary>
    [Collection("Sql")]
    public class TrackTests : IClassFixture<TrackFixture>
    {
        const string Orbit = "lorvivo.smartqc.receive.insert.orbit.queue";
        readonly SqlEnv env;
        readonly TrackFixture f;
        /// <summary>
        /// xUnit builds a new instance for each test, so clearing here limits Msgs to the current
        /// test's reports.
        /// </summary>
        public TrackTests(SqlEnv env, TrackFixture f) { this.env = env; this.f = f; f.Msgs.Clear(); }

        /// <summary>
        /// Polls every 50 ms and returns quietly on timeout; callers assert afterwards.
        /// </summary>
        static void Until(Func<bool> done, int seconds = 20)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end) Thread.Sleep(50);
        }

        // every message now on the queue, once at least n are there
        static List<JObject> Take(string queue, int n)
        {
            // Declaring the queue durable first makes BasicGet work even before the program has
            // published. Gets use auto-ack, so taken messages are consumed. Take(queue, 0) drains
            // the queue once: the first check empties it and 0 >= 0 ends the wait.
            var list = new List<JObject>();
            using (var ch = AppData.Instance.MQConn.CreateModel())
            {
                ch.QueueDeclare(queue, true, false, false, null);
                Until(() =>
                {
                    RabbitMQ.Client.BasicGetResult r;
                    while ((r = ch.BasicGet(queue, true)) != null) list.Add(JObject.Parse(Encoding.UTF8.GetString(r.Body.ToArray())));
                    return list.Count >= n;
                });
            }
            return list;
        }

        /// <summary>
        /// The 10 s receive timeout makes Ack fail instead of hanging when no ACK arrives.
        /// </summary>
        TcpClient Track() { return new TcpClient("127.0.0.1", f.Port) { ReceiveTimeout = 10000 }; }

        // STX, frame number, record, CR, ETX, checksum, CR LF
        static string Frame(string rec)
        {
            // The checksum is the sum of the body's characters mod 256, written as two uppercase
            // hex digits. For an empty record the body is "1\r\x03", 49+13+3 = 65, giving "41".
            string body = "1" + rec + "\r\x03";
            return "\x02" + body + (body.Sum(ch => ch) % 256).ToString("X2") + "\r\n";
        }

        /// <summary>
        /// A 103 record with a fixed time of 20240601120500, rack 15, position 3 and shelf 1. The
        /// Orbit message comes back with these as message_dt 2024-06-01 12:05:00, rack_id, position
        /// and shelf, model_id = model, unit_code = unit and model_name = location.
        /// </summary>
        static string M103(string id, int model, int unit, string location) { return "M|1|103|" + id + "||1|0|20240601120500||" + model + "|" + unit + "|15|3|1|" + location + "|1"; }

        static void Ack(TcpClient c, string data)
        {
            var b = Encoding.ASCII.GetBytes(data);
            c.GetStream().Write(b, 0, b.Length);
            // Every control byte and every frame must be answered with byte 6 (ACK) before the
            // next is sent.
            Assert.Equal(6, c.GetStream().ReadByte());
        }

        // a virtual-instrument peer, once the service has made it VirRALMETECSocket
        TcpClient Vir()
        {
            var p = new TcpClient("127.0.0.1", f.VirPort);
            // Waits until the service's socket points at this client's port, meaning the service
            // has taken this connection. Exceptions while that socket is null or closed count as
            // not yet.
            Until(() => { try { return ((IPEndPoint)p.Client.LocalEndPoint).Port == ((IPEndPoint)AppData.Instance.VirRALMETECSocket.RemoteEndPoint).Port; } catch (Exception) { return false; } });
            return p;
        }

        // the next frame (int32 length first) holding the text
        static byte[] Read(TcpClient p, string text, int seconds = 20)
        {
            p.ReceiveTimeout = seconds * 1000;
            var r = new BinaryReader(p.GetStream());
            while (true)
            {
                byte[] head = r.ReadBytes(4);
                // The leading int32 is the whole frame's length, header included, so length − 4
                // bytes follow. Frames that do not contain the text are skipped.
                byte[] frame = head.Concat(r.ReadBytes(BitConverter.ToInt32(head, 0) - 4)).ToArray();
                if (Encoding.ASCII.GetString(frame).Contains(text)) return frame;
            }
        }

        // little-endian int32s and fixed-width fields
        static byte[] Bin(params object[] parts) { return parts.SelectMany(o => o is int ? BitConverter.GetBytes((int)o) : (byte[])o).ToArray(); }
        /// <summary>
        /// Zero-padded to n bytes. A string longer than n makes CopyTo throw.
        /// </summary>
        static byte[] A(string s, int n) { var b = new byte[n]; Encoding.ASCII.GetBytes(s).CopyTo(b, 0); return b; }

        /// <summary>
        /// Event resource rows used by the seeds: 511 is the ID the off-line query filters on, and
        /// 132 is used for Arrival events.
        /// </summary>
        const string Res = "INSERT INTO SampleHistoryEventResource (SHEventResourceID,LanguageID) VALUES (78,105),(132,105),(184,105),(511,105)";
        const string Arrival = "DXC700AU-1^1^2|401^1|";
        static string Sample(int no, string id) { return "INSERT INTO SampleHistory VALUES (" + no + ",'" + id + "')"; }
        static string Ev(int no, int id, int res, string time, string par)
        {
            // The event and its detail row share the id, and every event falls on 2024-06-01.
            return "INSERT INTO SampleHistoryEvent VALUES (" + id + "," + no + ",'2024-06-01 " + time + "'); INSERT INTO SampleHistoryEventDetails VALUES (" + id + "," + res + ",'" + par + "')";
        }

        [Fact]
        public void FramesAreAcknowledgedOnceOtherRecordsReportedAndHangUpEndsTheLink()
        {
            using (var c = Track())
            {
                Ack(c, "\x05");
                Ack(c, Frame("H|\\^&|||CNX^1"));
                Ack(c, Frame("Q|1|^900201"));
                Ack(c, "\x04");
                Thread.Sleep(300);
                Assert.Equal(0, c.Available);
                Until(() => f.Msgs.Contains("tracking message format error,please contact fse"));
                Assert.Contains("tracking message format error,please contact fse", f.Msgs);
            }
            Until(() => f.Msgs.Contains("Cennexus连接退出"));
            Assert.Contains("Cennexus连接退出", f.Msgs);
        }

        [Fact]
        public void M101OfQcSampleGoesToOrbitQueueAndCancelsItsRetrieve()
        {
            Take(Orbit, 0);
            // With send_cancel_order and auto_retrive_code C201, an M101 for the QC sample yields
            // one Orbit message, a C201 order file with its .ok marker, and the QC sample's
            // counters reset.
            using (var c = Track()) Ack(c, Frame("M|1|101|900201|20240601120000|1"));
            var m = Take(Orbit, 1).Single();
            Assert.Equal("3|900201|101|2024-06-01 12:00:00|Inlet|1", string.Join("|", m["automation_code"], m["sample_no"], m["message_type"], m["message_dt"], m["model_name"], m["model_id"]));
            var qc = (JObject)f.App.Api.Server.Collection("qcSamples")[0];
            // The QC sample is polled under the server's SyncRoot, the same lock the program is
            // expected to update it under.
            Until(() => { lock (f.App.Api.Server.SyncRoot) return (int)qc["run_count"] == 0; });
            Assert.Equal("0|False", qc["run_count"] + "|" + qc["retrive_status"]);
            string order = File.ReadAllText(Directory.GetFiles(f.App.OrderDir, "*201C201.txt").Single());
            Assert.Contains("\r\nO|1|900201||^^^C201|R||", order);
            Assert.Contains("||||C|", order);
            Assert.Single(Directory.GetFiles(f.App.OrderDir, "*201C201.ok"));
        }

        /// <summary>
        /// Lists tube 501's rows as CHIID:ACHARGER in CHIID order, for example "1:1,4:1,5:1".
        /// </summary>
        string Tube() { return env.Col("SELECT CHIID||':'||ACHARGER FROM beckman.ANALYSE WHERE TUBID=501 ORDER BY CHIID"); }

        [Fact]
        public void M103OfQcSampleSendsTestDoneAndCleansRms()
        {
            env.Seed(Res, Sample(1, "900201"), Ev(1, 1, 511, "09:00:00", "DXC700AU-1^1|1|101^1|0|GLU^1"), Ev(1, 2, 132, "10:00:00", Arrival),
                "INSERT INTO beckman.Programmation (ProgID,Tubid,sampleid) VALUES (11,501,'900201')",
                "INSERT INTO beckman.CHIMIE (CHIID,CHICODE,chiType) VALUES (1,'GLU',0),(2,'VAU1',1),(3,'VDXI',1),(4,'CNM3000',1),(5,'VOTH',1)",
                "INSERT INTO beckman.CHIMANA (ANAID,CHIANACODE,CHIID) VALUES (2001,'GLU',1),(2001,'VAU1',2),(2001,'VDXI',3),(2001,'CNM3000',4),(2001,'VOTH',5)",
                "INSERT INTO beckman.ANALYSE (TUBID,CHIID,ACHARGER) VALUES (501,1,1),(501,2,1),(501,3,1),(501,4,1),(501,5,1)",
                "INSERT INTO beckman.TestProg (ProgID,TestProgStatus,Anaid,chiid) VALUES (11,1,2001,1),(11,1,2001,2)");
            Take(Orbit, 0);
            using (var p = Vir())
            using (var c = Track())
            {
                // at the outlet named in Donemessage_And_Sample (visited DXC700AU-1, position 1) and at the instrument at position 2 (model 7)
                Ack(c, Frame(M103("900201", 7, 2, "Sort Outlet")));
                // 88 = five ints (20) + rack field 4 + int 4 + count 4 + ID 32 + int 4 + one
                // 16-byte test name + status 4. The two position ints follow the instrument list:
                // VAU1 at 1, VDXI at 2.
                Assert.Equal(Bin(88, 7713, 1122, 1, 1, A("", 4), 0, 1, A("900201", 32), 0, A("VAU1", 16), 0), Read(p, "900201"));
                Assert.Equal(Bin(88, 7713, 1122, 2, 2, A("", 4), 0, 1, A("900201", 32), 0, A("VDXI", 16), 0), Read(p, "900201"));
                // After the outlet message the VAU1 and VDXI rows (CHIIDs 2 and 3) are gone and
                // TestProg is empty. After the storage message only GLU and CNM3000 remain, with
                // ACHARGER 0.
                Until(() => Tube() == "1:1,4:1,5:1");
                Assert.Equal("1:1,4:1,5:1", Tube());
                Assert.Equal("", env.Col("SELECT ProgID FROM beckman.TestProg"));
                Ack(c, Frame(M103("900201", 5, 9, "Refrigerated Storage")));
                Until(() => Tube() == "1:0,4:0");
                Assert.Equal("1:0,4:0", Tube());
            }
            var m = Take(Orbit, 2);
            Assert.Equal("900201|103|Sort Outlet|7|2|15|3|1|1|2024-06-01 12:05:00,900201|103|Refrigerated Storage|5|9|15|3|1|1|2024-06-01 12:05:00",
                string.Join(",", m.Select(o => string.Join("|", new[] { "sample_no", "message_type", "model_name", "model_id", "unit_code", "rack_id", "position", "shelf", "rack_status", "message_dt" }.Select(k => o[k])))));
        }

        [Fact]
        public void M103OfCircleSampleAndOfflineTest()
        {
            env.Seed(Res, Sample(5, "C0001"), Ev(5, 1, 511, "09:00:00", "DXC700AU-1^1|1|101,102^2|0|GLU,A,VAU1^3"), Ev(5, 2, 132, "10:00:00", Arrival), Ev(5, 3, 132, "11:00:00", Arrival),
                Sample(6, "OFF001"), Ev(6, 4, 511, "09:00:00", "AU5800^1|1|101,201^2|0|GLU,HBA1C^2"), "INSERT INTO ChemCode VALUES ('101','GLU'),('201','HBA1C')",
                Sample(7, "OFF002"), Ev(7, 5, 511, "09:00:00", "DXC700AU-1^1|1|101,102^2|0|GLU,VAU1^2"));
            using (var p = Vir())
            using (var c = Track())
            {
                // arrived twice (> Max_Circle) at Circle_Trackmessage: SampleArrival now, the OUTR order, TestDone 30 s later
                Ack(c, Frame(M103("C0001", 5, 1, "Recheck")));
                // 82 = five ints (20) + "0099" 4 + int 4 + ID 32 + int 4 + 18 zero bytes: a
                // SampleArrival frame for the recheck sample.
                Assert.Equal(Bin(82, 7711, 1122, 6, 1, A("0099", 4), 0, A("C0001", 32), 0, new byte[18]), Read(p, "C0001"));
                Until(() => Directory.GetFiles(f.App.OrderDir, "*QCC0001_*.txt").Any());
                Assert.Contains("\r\nO|1|C0001||^^^OUTR|R||", File.ReadAllText(Directory.GetFiles(f.App.OrderDir, "*QCC0001_*.txt").Single()));
                // an off-line test (HBA1C) at position 2 (appSettings "2" = AU5800): TestDone of the programmed codes' ChemCode acronyms
                Ack(c, Frame(M103("OFF001", 7, 2, "AU5800")));
                // The programmed codes 101 and 201 are resolved through ChemCode to GLU and HBA1C,
                // so two test entries make the length 88 + 20 = 108.
                Assert.Equal(Bin(108, 7713, 1122, 2, 2, A("", 4), 0, 2, A("OFF001", 32), 0, A("GLU", 16), 0, A("HBA1C", 16), 0), Read(p, "OFF001"));
                // one with only the virtual test of the instrument at position 1: TestDone of that test at that position
                Ack(c, Frame(M103("OFF002", 7, 1, "DXC700AU-1")));
                Assert.Equal(Bin(88, 7713, 1122, 1, 1, A("", 4), 0, 1, A("OFF002", 32), 0, A("VAU1", 16), 0), Read(p, "OFF002"));
                // The delayed TestDone is read with a 40 s timeout because it is sent 30 s after
                // the arrival.
                Assert.Equal(Bin(108, 7713, 1122, 6, 1, A("0099", 4), 10, 2, A("C0001", 32), 0, A("GLU", 16), 0, A("VAU1", 16), 0), Read(p, "C0001", 40));
            }
        }

        [Fact]
        public void VirtualPeerReadsTestAvailabilityAndTestDoneFrames()
        {
            var svc = RALMETECProtocolMessageService.Instance;
            using (var p = Vir())
            {
                svc.SendTestAvailabilityUpdate("VAU1,VDXI", 3, 1, 2, f.Msgs.Enqueue);
                // 76 = seven ints (28) + two entries of a 12-byte name and three ints (24 each).
                // The count 2 comes from the comma-separated list, and the fourth and fifth ints
                // carry the call's arguments 2 and 3.
                Assert.Equal(Bin(76, 7703, 1122, 2, 3, 2, 0, A("VAU1", 12), 1, 1, 1, A("VDXI", 12), 1, 1, 1), Read(p, "VAU1"));
                svc.SendTestDoneMessage("900201", 3, new List<TestDoneBody> { new TestDoneBody { ChemID = "GLU" }, new TestDoneBody { ChemID = "VAU1", ResultStatus = 1 } }, 2, f.Msgs.Enqueue, "R12", 4);
                // Traced from the call: the argument 2 gives the fourth int, 3 the fifth, "R12"
                // the 4-byte rack field, 4 the following int, and 2 the entry count. Each test
                // name is followed by its ResultStatus, which defaults to 0 for GLU.
                Assert.Equal(Bin(108, 7713, 1122, 2, 3, A("R12", 4), 4, 2, A("900201", 32), 0, A("GLU", 16), 0, A("VAU1", 16), 1), Read(p, "900201"));
            }
            // the peer hung up: the service closes its end and the sends report instead
            Until(() => !AppData.Instance.VirRALMETECSocket.Connected);
            // Once the peer has hung up, both sends report through the callback instead of
            // throwing.
            svc.SendTestAvailabilityUpdate("VAU1", 3, 1, 2, f.Msgs.Enqueue);
            svc.SendTestDoneMessage("900201", 3, new List<TestDoneBody>(), 2, f.Msgs.Enqueue);
            Assert.Contains("虚拟项目仪器连接为空，虚拟仪器未连接", f.Msgs);
            Assert.Contains("在发送testdone消息时,仪器连接意外断开，无法发送TestDone信息，请重启软件", f.Msgs);
        }
    }
}
