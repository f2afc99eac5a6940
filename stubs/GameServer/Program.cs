// Stand-in for the game server: the command line (options, then run until Ctrl+C).
using System;
using System.Collections.Generic;
using System.Threading;

namespace GameServerStandIn
{
    public static class Program
    {
        private const string Usage = "usage: GameServer [--port N (default 3333)] [--version V (default 1.0)] [--admin DEVICEID]...";

        public static int Main (string[] args)
        {
            int port = 3333;
            string version = "1.0";
            var admins = new List<string> ();
            for (int i = 0; i < args.Length; ++i) {
                string option = args [i];
                string value = i + 1 < args.Length ? args [++i] : null;
                if (option == "--port" && int.TryParse (value, out int p) && p > 0 && p < 65536) {
                    port = p;
                } else if (option == "--version" && value != null) {
                    version = value;
                } else if (option == "--admin" && value != null) {
                    admins.Add (value);
                } else {
                    Console.Error.WriteLine (Usage);
                    return option == "--help" ? 0 : 2;
                }
            }

            var server = new GameServer (port, version, admins);
            server.Start ();
            var stop = new ManualResetEventSlim ();
            Console.CancelKeyPress += (s, e) => {
                e.Cancel = true;
                stop.Set ();
            };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set ();
            stop.Wait ();
            server.Stop ();
            return 0;
        }
    }
}
