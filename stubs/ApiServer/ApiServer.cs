// Stand-in for the SmartQC cloud API (smartqcApi): serves the endpoints the client calls from its own store, seeded from a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiServerStub
{
    /// <summary>One request as received (Endpoint is the matched endpoint path, e.g. "bus/qc/sample/get").</summary>
    public class ApiRequest
    {
        public string Method, RawUrl, Endpoint, Body;
        public Dictionary<string, string> Query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }

    public class ApiServer : IDisposable
    {
        class Route
        {
            public string Coll; public bool Single; public Dictionary<string, string> Map = new Dictionary<string, string>();
            public Route(string coll, bool single, params string[] map)
            {
                Coll = coll; Single = single;
                foreach (var m in map) Map[m.Split('=')[0]] = m.Split('=')[1];
            }
        }

        // GET endpoint -> collection, single object or list, query parameter=field it filters on
        static readonly Dictionary<string, Route> Gets = new Dictionary<string, Route>
        {
            { "customer/get", new Route("customers", true, "customer_code=customer_code") },
            { "busAutomation/get", new Route("automations", false, "customer_id=customer_id") },
            { "autoType/get", new Route("automationTypes", true, "automation_type_id=id") },
            { "automationConfiguration/get", new Route("configurations", true, "automation_code=automation_code") },
            { "bus/instrument/get", new Route("instruments", false, "automation_id=automation_code") },
            { "instrument-model/get", new Route("instrumentModels", true, "instrument_model_id=id") },
            { "bus/qc/testProgram/get", new Route("testPrograms", false, "instrument_id=instrument_id", "type=type") },
            { "bus/qc/sample/get", new Route("qcSamples", false, "instrument_id=instrument_code") },
            { "bus/qc/levelTestItem/get", new Route("levelTestItems", false, "qc_level_test_item_id=id") },
            { "bus/qc/rule/get", new Route("rules", false, "test_program_id=test_program_id", "enable=enable") },
            { "bus/qc/result/get", new Route("results", false, "instrument_id=instrument_code", "sample_id=sample_no", "test_name_id=test_name_code", "completetime=complete_date_time") },
        };
        const string RunTask = "bus/runTask/create", RunCount = "bus/qc/sample/updateRunCount",
            ProgStatus = "bus/qc/testProgram/updateTestProgramStatus", Heartbeat = "api/instrument/@SubmitHeartbeat";
        static readonly string[] Endpoints = Gets.Keys.Concat(new[] { RunTask, RunCount, ProgStatus, Heartbeat }).ToArray();

        readonly JObject store;
        readonly List<ApiRequest> requests = new List<ApiRequest>();
        HttpListener listener;

        public int Port { get; private set; }
        /// <summary>http://127.0.0.1:PORT/smartqcApi/ (any prefix before the endpoint path is accepted).</summary>
        public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/smartqcApi/"; } }
        /// <summary>Lock this while changing the store from another thread.</summary>
        public object SyncRoot { get { return store; } }
        /// <summary>Copy of the requests received so far.</summary>
        public List<ApiRequest> Requests { get { lock (requests) return requests.ToList(); } }

        public ApiServer(string seedFile, int port = 0)
        {
            using (var reader = new JsonTextReader(new StreamReader(seedFile)) { DateParseHandling = DateParseHandling.None })
                store = JObject.Load(reader);
            Port = port;
        }

        /// <summary>The live collection (created empty if absent): customers, automations, automationTypes, configurations,
        /// instruments, instrumentModels, testPrograms, qcSamples, levelTestItems, rules, results, runTasks, heartbeats.</summary>
        public JArray Collection(string name)
        {
            lock (store)
            {
                if (!(store[name] is JArray)) store[name] = new JArray();
                return (JArray)store[name];
            }
        }

        public void Start()
        {
            if (Port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); } catch (Exception) { return; }
                    ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            if (listener != null) listener.Close();
            listener = null;
        }

        void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            var r = new ApiRequest { Method = req.HttpMethod, RawUrl = req.RawUrl };
            using (var sr = new StreamReader(req.InputStream, Encoding.UTF8)) r.Body = sr.ReadToEnd();
            int q = r.RawUrl.IndexOf('?');
            string path = "/" + Regex.Replace(WebUtility.UrlDecode(q < 0 ? r.RawUrl : r.RawUrl.Substring(0, q)), "/+", "/").Trim('/');
            r.Endpoint = Endpoints.FirstOrDefault(e => path.EndsWith("/" + e, StringComparison.OrdinalIgnoreCase));
            if (q >= 0) r.Query = Pairs(r.RawUrl.Substring(q + 1));
            foreach (string k in req.Headers.AllKeys) r.Headers[k] = req.Headers[k];
            lock (requests) requests.Add(r);
            int status;
            string reply;
            try { lock (store) reply = Dispatch(r, req.ContentType, out status); }
            catch (Exception ex) { status = 500; reply = Reply(ex.Message, null, 500); }
            var bytes = Encoding.UTF8.GetBytes(reply);
            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }

        string Dispatch(ApiRequest r, string contentType, out int status)
        {
            status = 200;
            Route route;
            if (r.Method == "GET" && r.Endpoint != null && Gets.TryGetValue(r.Endpoint, out route))
            {
                var items = Collection(route.Coll).Children<JObject>().Where(o => Matches(o, route, r.Query));
                if (route.Coll == "results") // newest first: the Westgard checks read [0] as the previous result
                    items = items.OrderByDescending(o => { DateTime d; return Date(o["complete_date_time"], out d) ? d : DateTime.MinValue; });
                var list = items.ToList();
                if (route.Single) return Reply(list.Count > 0 ? "success" : "no data", list.FirstOrDefault(), 200);
                return Reply("success", new JArray(list), 200);
            }
            if (r.Method != "POST" || r.Endpoint == null || Gets.ContainsKey(r.Endpoint))
            {
                status = 404;
                return Reply("no such endpoint: " + r.Method + " " + r.RawUrl, null, 404);
            }
            var body = Form(r.Body, contentType);
            var now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            if (r.Endpoint == RunTask || r.Endpoint == Heartbeat)
            {
                var coll = Collection(r.Endpoint == RunTask ? "runTasks" : "heartbeats");
                body["id"] = coll.Children<JObject>().Select(o => (int?)o["id"] ?? 0).DefaultIfEmpty(0).Max() + 1;
                body["create_time"] = now;
                coll.Add(body);
                return Reply("success", body, 200);
            }
            List<JObject> hits;
            if (r.Endpoint == RunCount)
            {
                hits = Collection("qcSamples").Children<JObject>().Where(o => Eq(o["qc_sample_code"], Get(body, "qc_sample_code"))
                    && Eq(o["instrument_code"], Get(body, "instrument_id"))).ToList();
                foreach (var o in hits)
                {
                    o["run_count"] = int.Parse(Get(body, "run_count") ?? "0");
                    o["retrive_status"] = IsTrue(Get(body, "retrive_status"));
                    o["update_time"] = now;
                }
            }
            else // ProgStatus: by test_program_code and/or sample_code (an empty one is not a condition)
            {
                string code = Get(body, "test_program_code"), sample = Get(body, "sample_code");
                hits = Collection("testPrograms").Children<JObject>().Where(o => (code != null || sample != null)
                    && (code == null || Eq(o["test_program_code"], code)) && (sample == null || Eq(o["sample_id"], sample))).ToList();
                foreach (var o in hits)
                {
                    o["result_status"] = Get(body, "result_status");
                    o["auto_rerun"] = IsTrue(Get(body, "auto_rerun"));
                    o["update_time"] = now;
                }
            }
            if (hits.Count == 0) return Reply("not found", null, 404);
            return Reply("success", hits.Count, 200);
        }

        static bool Matches(JObject o, Route route, Dictionary<string, string> query)
        {
            foreach (var p in query)
            {
                string field;
                if (string.IsNullOrEmpty(p.Value) || !route.Map.TryGetValue(p.Key, out field)) continue; // paging etc. ignored
                var v = o.GetValue(field, StringComparison.OrdinalIgnoreCase);
                DateTime limit, d;
                if (p.Key == "completetime") // history: results completed before this one
                {
                    if (DateTime.TryParse(p.Value, out limit) && (!Date(v, out d) || d >= limit)) return false;
                }
                else if (!Eq(v, p.Value)) return false;
            }
            return true;
        }

        static bool Eq(JToken v, string s) { return v != null && s != null && string.Equals(v.ToString(), s, StringComparison.OrdinalIgnoreCase); }
        static bool Date(JToken v, out DateTime d) { d = DateTime.MinValue; return v != null && DateTime.TryParse(v.ToString(), out d); }
        static bool IsTrue(string s) { return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase); }
        static string Get(JObject o, string k)
        {
            var v = o.GetValue(k, StringComparison.OrdinalIgnoreCase);
            string s = v == null || v.Type == JTokenType.Null ? null : v.Type == JTokenType.Boolean ? v.ToString().ToLowerInvariant() : v.ToString();
            return s == "" ? null : s;
        }

        static string Reply(string msg, object data, int code)
        {
            var o = new JObject { { "Msg", msg }, { "Data", data == null ? JValue.CreateNull() : JToken.FromObject(data) }, { "code", code } };
            return o.ToString(Formatting.None);
        }

        static Dictionary<string, string> Pairs(string s)
        {
            var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var kv in s.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int i = kv.IndexOf('=');
                d[WebUtility.UrlDecode(i < 0 ? kv : kv.Substring(0, i))] = i < 0 ? "" : WebUtility.UrlDecode(kv.Substring(i + 1));
            }
            return d;
        }

        // POST body: JSON object, multipart/form-data or application/x-www-form-urlencoded
        static JObject Form(string body, string contentType)
        {
            if (body.TrimStart().StartsWith("{"))
                using (var reader = new JsonTextReader(new StringReader(body)) { DateParseHandling = DateParseHandling.None })
                    return JObject.Load(reader);
            int b = contentType == null ? -1 : contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (b < 0) return JObject.FromObject(Pairs(body));
            var parts = new JObject();
            foreach (var part in body.Split(new[] { "--" + contentType.Substring(b + 9).Trim('"') }, StringSplitOptions.None))
            {
                var m = Regex.Match(part, "name=\"?([^\";\r\n]+)\"?[^\r\n]*\r\n(?:[^\r\n]+\r\n)*\r\n(.*)\r\n$", RegexOptions.Singleline);
                if (m.Success) parts[m.Groups[1].Value] = m.Groups[2].Value;
            }
            return parts;
        }
    }
}
