// Stand-in for the game's HTTP server: console entry that serves it on 127.0.0.1 until stopped.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port;
            if (!int.TryParse(Environment.GetEnvironmentVariable("FARM_SERVER_PORT"), out port))
            {
                port = 5080;
            }
            Server server = new Server(port);
            server.Log = Console.Out;
            server.Start();
            Console.WriteLine("Game server stand-in listening on " + server.Url + " (Ctrl+C to stop)");
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.WaitOne();
            server.Stop();
        }
    }
}
