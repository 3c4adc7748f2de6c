/*
 * Covers the Common helpers. Utils configuration reads and writes are checked, and Utils HTTP
 * calls are checked against an HttpRecorder peer. FileCacheHelper is checked for expiry, clearing
 * and reloading from its file. HexBlobParser is checked for hex conversion and patient-name
 * extraction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using Common;
using Xunit;

namespace SmartQC.Tests.Infrastructure
{
    public class UtilsTests
    {
        [Fact]
        public void ConfigIsReadWrittenAndDefaulted()
        {
            Assert.Null(Utils.GetConfig("NoSuchKey"));
            // The typed overload returns the given default when the key is missing.
            Assert.Equal(7, Utils.GetConfig("NoSuchKey", 7));

            Utils.SetConfig("clearDataTime", "2024-01-02");
            // The stored text is parsed into the type of the default argument, here DateTime and
            // then bool.
            Assert.Equal(new DateTime(2024, 1, 2), Utils.GetConfig("clearDataTime", DateTime.MinValue));
            Utils.SetConfig("OnlyPrintBarcode", "true");
            Assert.True(Utils.GetConfig("OnlyPrintBarcode", false));
            Assert.Contains("clearDataTime", File.ReadAllText(System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None).FilePath));
            // OnlyPrintBarcode is reset so other tests see false again. clearDataTime is left
            // written.
            Utils.SetConfig("OnlyPrintBarcode", "false");
        }

        [Fact]
        public void HttpCallsSendQueryHeadersAndBodies()
        {
            using (var peer = new HttpRecorder())
            {
                peer.Reply = r => Tuple.Create(200, "{\"code\":200}");
                var headers = new Dictionary<string, string> { { "key_data", "token" }, { "automationcode", "3" } };

                Assert.Equal("{\"code\":200}", Utils.Get(peer.BaseUrl + "/bus/get", new Dictionary<string, string> { { "a", "1 2" }, { "b", null } }, headers));
                var get = peer.Next();
                Assert.Equal("GET", get.Method);
                // Url is the raw path plus query. A space is sent as %20 and a null value as an
                // empty "b=".
                Assert.Equal("/bus/get?a=1%202&b=", get.Url);
                Assert.Equal("token", get.Headers["key_data"]);

                Utils.PostSubmit(peer.BaseUrl + "/create", "{\"x\":1}", headers);
                var post = peer.Next();
                Assert.Equal("{\"x\":1}", post.Text);
                Assert.StartsWith("application/json", post.ContentType);
                Assert.Equal("3", post.Headers["automationcode"]);

                // This overload takes a number in place of headers and still posts the body
                // unchanged.
                Utils.PostSubmit(peer.BaseUrl + "/beat", "{}", 5000);
                Assert.Equal("{}", peer.Next().Text);

                Utils.Post(peer.BaseUrl + "/status", new Dictionary<string, string> { { "result_status", "P" }, { "ID", null } }, headers);
                var form = peer.Next();
                // A null form value is sent as an empty field.
                Assert.Equal("result_status=P&ID=", form.Text);
                Assert.StartsWith("application/x-www-form-urlencoded", form.ContentType);
            }
        }

        [Fact]
        public void HttpErrorStatusThrows()
        {
            using (var peer = new HttpRecorder())
            {
                peer.Reply = r => Tuple.Create(500, "boom");
                // Any non-success status, here 500, is expected to throw HttpRequestException.
                Assert.Throws<HttpRequestException>(() => Utils.Get(peer.BaseUrl + "/x", new Dictionary<string, string>()));
            }
        }
    }

    public class FileCacheTests
    {
        [Fact]
        public void CacheSetsGetsExpiresClearsAndReloads()
        {
            string file = Path.Combine(TestEnv.TempDir(), "cache.json");
            FileCacheHelper.Set("k1", new List<int> { 1, 2 }, TimeSpan.FromMinutes(5), file);
            FileCacheHelper.Set("k2", "short", TimeSpan.FromMilliseconds(1), file);
            // The 20 ms sleep outlasts k2's 1 ms lifetime, so k2 has expired by the reads below.
            System.Threading.Thread.Sleep(20);

            Assert.Equal(new List<int> { 1, 2 }, FileCacheHelper.Get<List<int>>("k1"));
            Assert.Null(FileCacheHelper.Get<string>("k2"));
            Assert.Null(FileCacheHelper.Get<string>("absent"));

            string saved = File.ReadAllText(file);
            // FileCacheHelper is static, so Clear empties the shared cache and deletes the backing
            // file.
            FileCacheHelper.Clear();
            Assert.Null(FileCacheHelper.Get<List<int>>("k1"));
            Assert.False(File.Exists(file));

            File.WriteAllText(file, saved);
            // Restoring the saved file and loading it brings k1 back, which shows Set persisted
            // entries to the file. The final Clear stops this state leaking into other tests.
            FileCacheHelper.LoadFromFile(file);
            Assert.Equal(new List<int> { 1, 2 }, FileCacheHelper.Get<List<int>>("k1"));
            FileCacheHelper.Clear();
        }
    }

    public class HexBlobParserTests
    {
        [Fact]
        public void BlobHexTextGivesPatientLastNameAndHexDump()
        {
            byte[] blob = Encoding.GetEncoding("ISO-8859-1").GetBytes("MÜLLER\u0001Hans\u0002");
            // Dumping with -1 covers the whole blob, since parsing it back reproduces every byte.
            string hex = HexBlobParser.ByteToString(blob, -1);
            // A limit of 9 dumps only the first nine bytes: M, Ü, L, L, E, R, 0x01, H, a.
            Assert.Equal("4DDC4C4C4552014861", HexBlobParser.ByteToString(blob, 9));

            // Whitespace and CRLF are inserted mid-string, and the parse is expected to skip them.
            byte[] parsed = HexBlobParser.FromHexString(hex.Substring(0, 8) + " \r\n" + hex.Substring(8));
            Assert.Equal(blob, parsed);
            Assert.Equal("MÜLLER", HexBlobParser.ExtractFieldValue(parsed, HexBlobParser.FieldName.PatientLastName));
        }
    }
}
