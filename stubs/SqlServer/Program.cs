// Stand-in for Microsoft SQL Server (SmartQC's IDC and RMS databases): runs TdsServer on 127.0.0.1
// (--port N, default 14330) and prints its connection string, until killed.
using System;
using System.Threading;

namespace SqlServerStub
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int i = Array.IndexOf(args, "--port");
            var server = new TdsServer();
            server.Start(i >= 0 && i + 1 < args.Length ? int.Parse(args[i + 1]) : 14330);
            Console.WriteLine(server.ConnectionString);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
