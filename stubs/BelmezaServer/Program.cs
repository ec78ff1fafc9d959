// Stand-in for the DwConnect WCF server and the PC program (see README): serves the SOAP endpoint
// and the Bluetooth frame protocol on loopback from one data set.
using System;
using System.IO;
using System.Threading;

namespace BelmezaServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string http = "127.0.0.1:52424", bt = null, data = Path.Combine(AppContext.BaseDirectory, "belmeza-server", "data.json");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--http": http = args[i + 1]; break;
                    case "--bt": bt = args[i + 1]; break;
                    case "--data": data = args[i + 1]; break;
                    default: Console.Error.WriteLine($"unknown option {args[i]}"); return 2;
                }
            }
            using var server = StandInServer.Start(http, bt, data);
            Console.WriteLine($"DwConnect: {server.ServiceUrl}");
            if (server.BtEndpoint != null)
                Console.WriteLine($"PC program (Bluetooth): {server.BtEndpoint}");
            using var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
            return 0;
        }
    }
}
