/*
 * Runs a loopback HTTP server on a free port for tests. A background loop accepts each request and
 * copies its method, raw URL, content type, headers and body into a Request. It then asks the
 * replaceable Reply delegate for a status code and text, queues the Request and writes the answer
 * back. Tests take queued requests in arrival order through Next, which waits up to 20 seconds.
 * Dispose closes the listener, and that ends the loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace SmartQC.Tests
{
    /// <summary>A loopback HTTP peer for tests: records each request and answers with Reply(request).</summary>
    internal sealed class HttpRecorder : IDisposable
    {
        public class Request
        {
            public string Method, Url, ContentType;
            public NameValueHeaders Headers = new NameValueHeaders();
            public byte[] Body;
            /// <summary>
            /// Loop always sets Body, to an empty array when nothing was sent, so Text gives an
            /// empty string for a bodyless GET.
            /// </summary>
            public string Text { get { return Encoding.UTF8.GetString(Body); } }
        }
        public class NameValueHeaders : Dictionary<string, string>
        {
            /// <summary>
            /// Keys compare case-insensitively, so a lookup such as Headers["key_data"] matches
            /// whatever casing the client sent.
            /// </summary>
            public NameValueHeaders() : base(StringComparer.OrdinalIgnoreCase) { }
        }

        private readonly HttpListener listener = new HttpListener();
        public readonly BlockingCollection<Request> Requests = new BlockingCollection<Request>();
        /// <summary>
        /// Replace this before the client sends a request. It is called on the listener's
        /// background task.
        /// </summary>
        public Func<Request, Tuple<int, string>> Reply = r => Tuple.Create(200, "ok");
        public string BaseUrl { get; }

        public HttpRecorder()
        {
            // Port 0 makes the OS pick a free loopback port. The probe is stopped again so that
            // HttpListener can bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port;
            // HttpListener only accepts prefixes that end in '/'.
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            Task.Run(Loop);
        }

        private async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                // Dispose closes the listener, so the pending GetContextAsync throws and this
                // catch ends the loop.
                try { ctx = await listener.GetContextAsync(); } catch { return; }
                var req = new Request { Method = ctx.Request.HttpMethod, Url = ctx.Request.RawUrl, ContentType = ctx.Request.ContentType };
                foreach (string key in ctx.Request.Headers.AllKeys) req.Headers[key] = ctx.Request.Headers[key];
                using (var ms = new MemoryStream()) { ctx.Request.InputStream.CopyTo(ms); req.Body = ms.ToArray(); }
                var answer = Reply(req);
                // Reply runs before the request is queued. If Reply throws, nothing is queued and
                // the loop stops, so later Next calls time out. The response is written only after
                // queuing, so a synchronous client call has already been recorded by the time it
                // returns.
                Requests.Add(req);
                ctx.Response.StatusCode = answer.Item1;
                byte[] bytes = Encoding.UTF8.GetBytes(answer.Item2);
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        public Request Next()
        {
            Request r;
            if (!Requests.TryTake(out r, TimeSpan.FromSeconds(20))) throw new TimeoutException("no request reached the recorder");
            return r;
        }

        public void Dispose() { listener.Close(); }
    }
}
