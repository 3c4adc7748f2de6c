using System;
using System.Collections.Generic;
using Xunit;

namespace SmartQC.Tests.Astm
{
    public class AstmTests
    {
        private static Model.APIModel.QCSample Sample()
        {
            return new Model.APIModel.QCSample { qc_sample_no = "QC001", qc_sample_name = "QC001", priority = "R", sample_type = "Serum" };
        }

        private static List<Model.RunTask> Tasks(params string[] lisCodes)
        {
            var list = new List<Model.RunTask>();
            foreach (var code in lisCodes) list.Add(new Model.RunTask { Lis_Code = code + " " });
            return list;
        }

        [Fact]
        public void OrderTextForQcSampleWithTwoTests()
        {
            string text = new AstmBeckman5000.AstmModelToFile().APITestRequest(Sample(), Tasks("GLU", "ALT"), "A");
            string[] lines = text.Split(new[] { "\r\n" }, StringSplitOptions.None);

            Assert.Equal(4, lines.Length);
            Assert.StartsWith(@"H|\^&|||SMARTQC||||||||1|", lines[0]);
            Assert.Equal("P|1||QC001|QC001|QC001||20190611|M||||||||||||||||||||||", lines[1]);
            string[] order = lines[2].Split('|');
            Assert.Equal("O", order[0]);
            Assert.Equal("QC001", order[2]);
            Assert.Equal(@"^^^GLU\^^^ALT", order[4]);
            Assert.Equal("R", order[5]);
            Assert.Equal("A", order[11]);
            Assert.Equal("Serum", order[15]);
            Assert.Equal("L|1", lines[3]);

            string vir = new AstmBeckman5000.AstmModelToFile().APITestRequest(Sample(), Tasks("GLU", "ALT"), "A", true);
            Assert.Equal(@"^^^GLU\^^^ALT\^^^CNM3000", vir.Split(new[] { "\r\n" }, StringSplitOptions.None)[2].Split('|')[4]);
        }

        [Fact]
        public void BeckmanResultLineParsesIntoPeAndDxA5000Models()
        {
            string[] r = "R|1|^^^GLU^1^LOT01^SER01|5.6(H)|mmol/L|3.9-6.1|N||F||OP||20240101120000| AU5800-1 ".Split('|');

            AstmBeckmanPE.ResultModel pe = new AstmBeckmanPE.AstmFileToModel().ResultFileToModel(r, false);
            Assert.Equal("GLU", pe.LocalCode);
            Assert.Equal("LOT01", pe.ReagentLot);
            Assert.Equal("SER01", pe.ReagentSerial);
            Assert.Equal("5.6", pe.ResultValue);
            Assert.Equal(new DateTime(2024, 1, 1, 12, 0, 0), pe.DateTimeTestCompleted);
            Assert.Equal("AU5800-1", pe.InstrumentIdentification);

            AstmBeckman5000.ResultModel dxa = new AstmBeckman5000.AstmFileToModel().ResultFileToModel(r, false);
            Assert.Equal("GLU", dxa.LocalCode);
            Assert.Equal("5.6", dxa.ResultValue);
            Assert.Equal("AU5800-1", dxa.InstrumentIdentification);
        }

        [Fact]
        public void SiemensResultLineParses()
        {
            string[] r = "R|1|^^^TT^CORE|12.5|s|10-14|N||F||||20240101120000|SN1-SN2".Split('|');
            AstmBeckmanPE.SimensASTMModel.Result result = new AstmBeckmanPE.AstmFileToModel().ResultFileToModelSimens(r, false);
            Assert.Equal(12.5, result.DataValue);
            Assert.Equal(new DateTime(2024, 1, 1, 12, 0, 0), result.DateTest);
            Assert.Equal("SN1", result.SystemSerialNumber);
            Assert.Equal("SN2", result.ModuleSerialNumber);
            Assert.Equal(12.5, new AstmBeckman5000.AstmFileToModel().ResultFileToModelSimens(r, false).DataValue);
        }

        [Fact]
        public void ResultLineWithTooFewFieldsIsRejected()
        {
            string[] shortLine = "R|1|^^^GLU^1^LOT01^SER01|5.6|mmol/L".Split('|');
            Assert.Null(new AstmBeckmanPE.AstmFileToModel().ResultFileToModel(shortLine, false));
            Assert.Null(new AstmBeckman5000.AstmFileToModel().ResultFileToModel(shortLine, false));
            Assert.Null(new AstmBeckmanPE.AstmFileToModel().ResultFileToModelSimens(shortLine, false));
        }

        [Fact]
        public void M103TrackRecordParses()
        {
            var m = AstmBeckman5000.M103TrackMessageModel.Parse(
                "M|1|103|QC001^5^1^0^3^P||202401011200|F^1|S^2||AnalyzerA|DxI|Rack01|3|1|^AU5800-1^".Split('|'));
            Assert.Equal("103", m.RecordSubidentifier);
            Assert.Equal("QC001", m.SampleInformation.SpecimenId);
            Assert.Equal("P", m.SampleInformation.ParentSpecimenId);
            Assert.Equal(new DateTime(2024, 1, 1, 12, 0, 0), m.DateAndTime);
            Assert.Equal("F", m.FrameIdentifier.FrameType);
            Assert.Equal("2", m.SubsystemIdentifier.SubsystemIndex);
            Assert.Equal("AnalyzerA", m.NameRegionOrAnalyzerName);
            Assert.Equal("DxI", m.DrawerId);
            Assert.Equal("Rack01", m.RackIdentifier);
            Assert.Equal("3", m.PositionInRack);
            Assert.Equal("AU5800-1", m.SampleTrackingTrigger);
        }
    }
}
