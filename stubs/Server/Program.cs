// Stand-in for the game server: the console program. Usage: GameServerStandIn [port] (default 8082);
// it listens on 127.0.0.1 until Ctrl+C.
using System;
using System.Threading;

namespace StandInServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            GameServer server = new GameServer(args.Length > 0 ? int.Parse(args[0]) : 8082);
            server.Start();
            Console.WriteLine("[StandInServer] Listening on 127.0.0.1:" + server.Port);
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            server.Stop();
        }
    }
}
