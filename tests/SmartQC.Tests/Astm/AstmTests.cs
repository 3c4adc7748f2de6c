/*
 * Checks the ASTM order writers, result-line parsers and socket link code of the AstmBeckman5000
 * and AstmBeckmanPE libraries. The writers get a QC sample and run tasks, and their CRLF-separated
 * records are split back into fields. The parsers get a '|'-split R or M record and are checked
 * field by field, including a line that is too short and a culture that writes decimals with a
 * comma. The socket tests join both ends over loopback with Link. The library works on the
 * accepted Socket, while the test plays the instrument on the NetworkStream, writing ENQ, frames,
 * ACK, NAK and EOT bytes and reading back what the library answers or sends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace SmartQC.Tests.Astm
{
    public class AstmTests
    {
        /// <summary>
        /// qc_sample_no and qc_sample_name are both QC001, so the records below cannot tell them
        /// apart; priority and sample_type land in the O record.
        /// </summary>
        private static Model.APIModel.QCSample Sample()
        {
            return new Model.APIModel.QCSample { qc_sample_no = "QC001", qc_sample_name = "QC001", priority = "R", sample_type = "Serum" };
        }

        private static List<Model.RunTask> Tasks(params string[] lisCodes)
        {
            var list = new List<Model.RunTask>();
            // Each LIS code gets a trailing space, yet the O record holds ^^^GLU without it, so
            // the writer trims the codes.
            foreach (var code in lisCodes) list.Add(new Model.RunTask { Lis_Code = code + " " });
            return list;
        }

        [Fact]
        public void OrderTextForQcSampleWithTwoTests()
        {
            string text = new AstmBeckman5000.AstmModelToFile().APITestRequest(Sample(), Tasks("GLU", "ALT"), "A");
            // Records are joined by CRLF with no trailing separator, so the split gives exactly
            // four parts: H, P, O and L.
            string[] lines = text.Split(new[] { "\r\n" }, StringSplitOptions.None);

            Assert.Equal(4, lines.Length);
            // Only the header's start is fixed; the fields after the processing id are not
            // compared.
            Assert.StartsWith(@"H|\^&|||SMARTQC||||||||1|", lines[0]);
            Assert.Equal("P|1||QC001|QC001|QC001||20190611|M||||||||||||||||||||||", lines[1]);
            // O record fields by index: 2 the sample number, 4 the tests joined by '\' each
            // written as ^^^code, 5 the priority, 11 the action code "A" passed in, and 15 the
            // sample type.
            string[] order = lines[2].Split('|');
            Assert.Equal("O", order[0]);
            Assert.Equal("QC001", order[2]);
            Assert.Equal(@"^^^GLU\^^^ALT", order[4]);
            Assert.Equal("R", order[5]);
            Assert.Equal("A", order[11]);
            Assert.Equal("Serum", order[15]);
            Assert.Equal("L|1", lines[3]);

            // With the extra true argument the writer appends one more test, ^^^CNM3000, after
            // those of the run tasks.
            string vir = new AstmBeckman5000.AstmModelToFile().APITestRequest(Sample(), Tasks("GLU", "ALT"), "A", true);
            Assert.Equal(@"^^^GLU\^^^ALT\^^^CNM3000", vir.Split(new[] { "\r\n" }, StringSplitOptions.None)[2].Split('|')[4]);

            // the SolraVel writer with its default (empty) action code keeps the O record's fields in place
            string[] solra = new AstmBeckmanPE.SolraVel.AstmModelToStr().APITestRequest(Sample(), Tasks("GLU")).Split(new[] { "\r\n" }, StringSplitOptions.None)[2].Split('|');
            // These are the same positions as in the DxA 5000 record above: 33 '|'-separated
            // fields, with "A" at 11 and the sample type at 15.
            Assert.Equal(33, solra.Length);
            Assert.Equal("A", solra[11]);
            Assert.Equal("Serum", solra[15]);
        }

        [Fact]
        public void BeckmanResultLineParsesIntoPeAndDxA5000Models()
        {
            // Field 2 split on '^' gives three empty parts, then GLU, 1, LOT01 and SER01; field 3,
            // "5.6(H)", loses its bracketed flag to give 5.6; field 12 is year to second; and
            // field 13, " AU5800-1 ", is trimmed.
            string[] r = "R|1|^^^GLU^1^LOT01^SER01|5.6(H)|mmol/L|3.9-6.1|N||F||OP||20240101120000| AU5800-1 ".Split('|');

            AstmBeckmanPE.ResultModel pe = new AstmBeckmanPE.AstmFileToModel().ResultFileToModel(r, false);
            Assert.Equal("GLU", pe.LocalCode);
            Assert.Equal("LOT01", pe.ReagentLot);
            Assert.Equal("SER01", pe.ReagentSerial);
            Assert.Equal("5.6", pe.ResultValue);
            Assert.Equal(new DateTime(2024, 1, 1, 12, 0, 0), pe.DateTimeTestCompleted);
            Assert.Equal("AU5800-1", pe.InstrumentIdentification);

            // The DxA 5000 parser reads the same line into its own model with the same code, value
            // and instrument.
            AstmBeckman5000.ResultModel dxa = new AstmBeckman5000.AstmFileToModel().ResultFileToModel(r, false);
            Assert.Equal("GLU", dxa.LocalCode);
            Assert.Equal("5.6", dxa.ResultValue);
            Assert.Equal("AU5800-1", dxa.InstrumentIdentification);
        }

        [Fact]
        public void SiemensResultLineParses()
        {
            // In this line the value 12.5 in field 3 becomes a double, field 12 is the same
            // fourteen-digit date, and field 13, "SN1-SN2", is split at '-' into the system and
            // module serial numbers.
            string[] r = "R|1|^^^TT^CORE|12.5|s|10-14|N||F||||20240101120000|SN1-SN2".Split('|');
            AstmBeckmanPE.SimensASTMModel.Result result = new AstmBeckmanPE.AstmFileToModel().ResultFileToModelSimens(r, false);
            Assert.Equal(12.5, result.DataValue);
            Assert.Equal(new DateTime(2024, 1, 1, 12, 0, 0), result.DateTest);
            Assert.Equal("SN1", result.SystemSerialNumber);
            Assert.Equal("SN2", result.ModuleSerialNumber);
            Assert.Equal(12.5, new AstmBeckman5000.AstmFileToModel().ResultFileToModelSimens(r, false).DataValue);

            // on a machine whose culture writes decimals with a comma the instrument's "12.5" is still 12.5
            TestEnv.InCommaCulture(() =>
            {
                Assert.Equal(12.5, new AstmBeckmanPE.AstmFileToModel().ResultFileToModelSimens(r, false).DataValue);
                Assert.Equal(12.5, new AstmBeckman5000.AstmFileToModel().ResultFileToModelSimens(r, false).DataValue);
            });
        }

        [Fact]
        public void ResultLineWithTooFewFieldsIsRejected()
        {
            // With five fields only, both Beckman parsers and the Siemens parser return null
            // instead of throwing, so callers must skip null records.
            string[] shortLine = "R|1|^^^GLU^1^LOT01^SER01|5.6|mmol/L".Split('|');
            Assert.Null(new AstmBeckmanPE.AstmFileToModel().ResultFileToModel(shortLine, false));
            Assert.Null(new AstmBeckman5000.AstmFileToModel().ResultFileToModel(shortLine, false));
            Assert.Null(new AstmBeckmanPE.AstmFileToModel().ResultFileToModelSimens(shortLine, false));
        }

        // the link's two ends on loopback: the program's socket and the instrument's stream
        static void Link(Action<Socket, NetworkStream> run)
        {
            // Port 0 lets the OS pick a free port, which is read back from LocalEndpoint for the
            // instrument's connection.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (var instrument = new TcpClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port))
            using (var socket = listener.AcceptSocket())
            {
                // Only one connection is needed, so the listener stops once it is accepted; both
                // ends stay open until run returns and the using blocks close them.
                listener.Stop();
                // A read that waits more than 5 s throws IOException, so a library that never
                // answers fails the test instead of hanging it.
                instrument.GetStream().ReadTimeout = 5000;
                run(socket, instrument.GetStream());
            }
        }

        static string Read(NetworkStream s, int n)
        {
            var b = new byte[n];
            // Stream.Read may return fewer bytes than asked for, so the loop continues until n
            // bytes have arrived.
            for (int got = 0; got < n;) got += s.Read(b, got, n - got);
            return Encoding.ASCII.GetString(b);
        }

        /// <summary>
        /// Writes the text as ASCII and returns the one byte the library answers with (6 for ACK),
        /// or -1 once the program's side has closed.
        /// </summary>
        static int Send(NetworkStream s, string text)
        {
            var b = Encoding.ASCII.GetBytes(text);
            s.Write(b, 0, b.Length);
            return s.ReadByte();
        }

        [Fact]
        public void SocketReceiveAcksEachFrameAndEndsAtEotOrHangUp()
        {
            Link((socket, s) =>
            {
                // ReceiveSocket blocks until the exchange ends, so it runs on another task while
                // this thread plays the instrument.
                var frames = Task.Run(() => AstmBeckman5000.SocketASTM.ReceiveSocket(socket));
                // The ENQ that opens the transfer must be answered with ACK before any frame is
                // sent.
                Assert.Equal(6, Send(s, "\u0005"));
                Assert.Equal(6, Send(s, "\u00021H|\\^&|||LIS\r\u0003A1\r\n"));
                Assert.Equal(6, Send(s, "\u00022L|1\r\u0003B2\r\n")); // shorter than the frame before it
                // EOT (4) ends the transfer, and no answer is read for it.
                s.WriteByte(4);
                Assert.True(frames.Wait(5000));
                // Each frame comes back as its bytes in uppercase hex, each followed by a space,
                // from STX to CR LF: 02 31 48 are STX, '1' and 'H'. The second entry holds only
                // its own 11 bytes, with none left over from the longer first frame.
                Assert.Equal(new[] { "02 31 48 7C 5C 5E 26 7C 7C 7C 4C 49 53 0D 03 41 31 0D 0A ", "02 32 4C 7C 31 0D 03 42 32 0D 0A " }, frames.Result.ToArray());
            });
            Link((socket, s) =>
            {
                var frames = Task.Run(() => AstmBeckman5000.SocketASTM.ReceiveSocket(socket));
                Assert.Equal(6, Send(s, "\u0005"));
                s.Socket.Shutdown(SocketShutdown.Send); // the instrument hangs up without EOT
                // ReceiveSocket returns once the peer closes its side; the frames it collected are
                // not checked here.
                Assert.True(frames.Wait(5000));
            });
        }

        [Fact]
        public void SocketSendResendsWhatIsRejectedAndStopsWhenThePeerHangsUp()
        {
            string[] msg = { "\u00021H|\\^&\r\u0003A1\r\n", "\u00022L|1\r\u0003B2\r\n" };
            Link((socket, s) =>
            {
                // SocketSendMsg runs on another task, because it waits for each answer; a NAK to
                // the ENQ makes it send ENQ again, and a NAK to a frame makes it resend that
                // frame.
                var sending = Task.Run(() => AstmBeckman5000.SocketASTM.SocketSendMsg(socket, msg));
                Assert.Equal("\u0005", Read(s, 1));
                s.WriteByte(0x15); // busy: asked again
                Assert.Equal("\u0005", Read(s, 1));
                s.WriteByte(6);
                Assert.Equal(msg[0], Read(s, msg[0].Length));
                s.WriteByte(0x15); // rejected: the same frame again
                Assert.Equal(msg[0], Read(s, msg[0].Length));
                s.WriteByte(6);
                Assert.Equal(msg[1], Read(s, msg[1].Length));
                s.WriteByte(6);
                // Once the last frame is acknowledged, the library ends the exchange with EOT and
                // returns.
                Assert.Equal("\u0004", Read(s, 1));
                Assert.True(sending.Wait(5000));
            });
            Link((socket, s) =>
            {
                var sending = Task.Run(() => AstmBeckman5000.SocketASTM.SocketSendMsg(socket, msg));
                Assert.Equal("\u0005", Read(s, 1));
                s.Socket.Shutdown(SocketShutdown.Send); // the instrument hangs up
                Assert.True(sending.Wait(5000));
                // Closing the program's socket lets the instrument side read end-of-stream, so
                // ReadByte returns -1 rather than waiting for the timeout.
                socket.Close();
                Assert.Equal(-1, s.ReadByte()); // nothing was sent after the ENQ
            });
        }

        [Fact]
        public void M103TrackRecordParses()
        {
            // Fields: 2 is the subidentifier, 3 the sample information, 5 the date, 6 and 7 the
            // frame and subsystem, 9 to 12 the analyzer name, drawer, rack and position, and 14
            // the tracking trigger.
            var m = AstmBeckman5000.M103TrackMessageModel.Parse(
                "M|1|103|QC001^5^1^0^3^P||202401011200|F^1|S^2||AnalyzerA|DxI|Rack01|3|1|^AU5800-1^".Split('|'));
            Assert.Equal("103", m.RecordSubidentifier);
            Assert.Equal("QC001", m.SampleInformation.SpecimenId);
            // Field 3 split on '^': SpecimenId is the first component and ParentSpecimenId the
            // sixth.
            Assert.Equal("P", m.SampleInformation.ParentSpecimenId);
            // Field 5 has twelve digits, year to minute, and reads as 12:00 with zero seconds.
            Assert.Equal(new DateTime(2024, 1, 1, 12, 0, 0), m.DateAndTime);
            Assert.Equal("F", m.FrameIdentifier.FrameType);
            // Fields 6 and 7 are split on '^'; the frame type is the first component of field 6
            // and SubsystemIndex the second of field 7.
            Assert.Equal("2", m.SubsystemIdentifier.SubsystemIndex);
            Assert.Equal("AnalyzerA", m.NameRegionOrAnalyzerName);
            Assert.Equal("DxI", m.DrawerId);
            Assert.Equal("Rack01", m.RackIdentifier);
            Assert.Equal("3", m.PositionInRack);
            // SampleTrackingTrigger is the component between the two '^' of field 14,
            // "^AU5800-1^".
            Assert.Equal("AU5800-1", m.SampleTrackingTrigger);
        }
    }
}
