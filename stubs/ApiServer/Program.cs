// Stand-in for the SmartQC cloud API: command-line host. Usage: ApiServer --seed api-seed.json [--port N]
using System;
using System.Threading;

namespace ApiServerStub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string seed = null;
            int port = 0;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--seed") seed = args[++i];
                else if (args[i] == "--port") port = int.Parse(args[++i]);
            }
            if (seed == null)
            {
                Console.Error.WriteLine("usage: ApiServer --seed file.json [--port N]");
                return 2;
            }
            using (var server = new ApiServer(seed, port))
            {
                server.Start();
                Console.WriteLine(server.BaseUrl);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
