/*
 * Reads and writes appSettings and connection strings, reports the program version, and sends
 * synchronous HTTP requests. Get, both PostSubmit overloads and Post each build an
 * HttpRequestMessage and hand it to Send. Send adds the headers, applies a timeout in milliseconds
 * and returns the response body as text. One static HttpClient serves every request.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;

namespace Common
{
    /// <summary>
    /// 配置读写和HTTP请求
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// The client timeout is infinite, so only the per-request CancellationTokenSource in Send
        /// limits a call.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        /// <summary>
        /// 读取appSettings，不存在时返回null
        /// </summary>
        public static string GetConfig(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>
        /// 读取appSettings并转换类型，不存在或无法转换时返回默认值
        /// </summary>
        public static T GetConfig<T>(string key, T defaultValue)
        {
            string value = GetConfig(key);
            if (string.IsNullOrEmpty(value))
                return defaultValue;
            try
            {
                // Converts using the current culture. A value that cannot convert, such as abc for
                // an int, returns defaultValue instead of throwing.
                return (T)Convert.ChangeType(value, typeof(T));
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// 保存appSettings到程序的配置文件并立即生效
        /// </summary>
        public static void SetConfig(string key, string value)
        {
            // Writes the executable's own .config file. RefreshSection below makes the next
            // GetConfig read the new value rather than the cached section.
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (config.AppSettings.Settings[key] == null)
                config.AppSettings.Settings.Add(key, value);
            else
                config.AppSettings.Settings[key].Value = value;
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }

        public static string GetConnectionString(string name)
        {
            // Null when no connection string has that name.
            return ConfigurationManager.ConnectionStrings[name]?.ConnectionString;
        }

        public static string GetAssemblyVersion()
        {
            // The entry assembly can be null when the code is hosted by unmanaged code, so the
            // executing assembly is used instead.
            return (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString();
        }

        /// <summary>
        /// GET请求，参数拼接为查询字符串
        /// </summary>
        public static string Get(string url, Dictionary<string, string> dicParameters, Dictionary<string, string> dicHeaders = null)
        {
            if (dicParameters != null && dicParameters.Count > 0)
                url += (url.Contains("?") ? "&" : "?") + string.Join("&", dicParameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
            // 100000 ms gives the 100-second limit used for GET and for POST unless a timeout is
            // passed.
            return Send(new HttpRequestMessage(HttpMethod.Get, url), 100000, dicHeaders);
        }

        /// <summary>
        /// POST提交JSON
        /// </summary>
        public static string PostSubmit(string url, string json, params Dictionary<string, string>[] dicHeaders)
        {
            return Send(JsonRequest(url, json), 100000, dicHeaders);
        }

        public static string PostSubmit(string url, string json, int timeout)
        {
            // This overload sends no extra headers and uses the caller's timeout in milliseconds.
            return Send(JsonRequest(url, json), timeout);
        }

        /// <summary>
        /// POST提交表单
        /// </summary>
        public static string Post(string url, Dictionary<string, string> dicParameters, params Dictionary<string, string>[] dicHeaders)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url);
            // The parameters are sent form-url-encoded in the request body.
            request.Content = new FormUrlEncodedContent(dicParameters);
            return Send(request, 100000, dicHeaders);
        }

        private static HttpRequestMessage JsonRequest(string url, string json)
        {
            return new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(json ?? "", Encoding.UTF8, "application/json") };
        }

        /// <summary>
        /// 发送请求并返回响应文本，HTTP错误状态抛出HttpRequestException
        /// </summary>
        private static string Send(HttpRequestMessage request, int timeout, params Dictionary<string, string>[] dicHeaders)
        {
            // Null header arrays and null dictionaries are skipped. TryAddWithoutValidation adds
            // the values without checking their format.
            foreach (var headers in dicHeaders ?? new Dictionary<string, string>[0])
                if (headers != null)
                    foreach (var h in headers)
                        request.Headers.TryAddWithoutValidation(h.Key, h.Value);
            using (request)
            using (var cts = new CancellationTokenSource(timeout))
            using (var response = client.Send(request, cts.Token))
            {
                response.EnsureSuccessStatusCode();
                // By default Send buffers the whole body before returning, so this read does not
                // wait on the network.
                return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            }
        }
    }
}
