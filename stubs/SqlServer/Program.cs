// This is a stand-in for Microsoft SQL Server, not the real server: a small TDS server over SQLite for the
// library's tests and example. Each database is one SQLite file in the data folder.
// Usage: dotnet run --project stubs/SqlServer -- --port 14330 --data <folder>

using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace SqlServerStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int port = 14330;
            string data = "data";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length)
                {
                    port = int.Parse(args[++i], CultureInfo.InvariantCulture);
                }
                else if (args[i] == "--data" && i + 1 < args.Length)
                {
                    data = args[++i];
                }
                else
                {
                    Console.Error.WriteLine("usage: SqlServerStandIn --port <port> --data <folder>");
                    return 2;
                }
            }

            data = Path.GetFullPath(data);
            Directory.CreateDirectory(data);
            using (TdsServer server = new TdsServer(data))
            {
                server.Start(port);
                Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + server.Port);
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                stop.WaitOne();
            }

            return 0;
        }
    }
}
