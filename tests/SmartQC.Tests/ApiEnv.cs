using System;
using System.Collections.Generic;
using System.IO;
using ApiServerStub;
using Common;

namespace SmartQC.Tests
{
    /// <summary>Starts the API stand-in on the seed file and points ApiBaseUrl at it; the client's file cache starts empty.</summary>
    internal sealed class ApiEnv : IDisposable
    {
        public readonly ApiServer Server;
        public static readonly Dictionary<string, string> Headers = new Dictionary<string, string> { { "key_data", "token" }, { "automationcode", "3" } };

        public ApiEnv()
        {
            Server = new ApiServer(Path.Combine(AppContext.BaseDirectory, "Data", "api-seed.json"));
            Server.Start();
            Utils.SetConfig("ApiBaseUrl", Server.BaseUrl);
            FileCacheHelper.Clear();
        }

        public void Dispose()
        {
            FileCacheHelper.Clear();
            Server.Dispose();
        }
    }
}
