// The game server's stand-in: console start. `dotnet run --project stubs/Server -- --port N` (127.0.0.1 only).
using System;
using System.Threading;

namespace StandInServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8080;
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--port" && !int.TryParse(args[i + 1], out port))
                {
                    Console.Error.WriteLine("usage: Server --port N");
                    return 2;
                }
            }
            var server = new GameServer();
            server.Log = Console.WriteLine;
            server.Start(port);
            Console.WriteLine("Game server stand-in listening on " + server.Url + " (Ctrl+C stops it)");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
            server.Stop();
            return 0;
        }
    }
}
