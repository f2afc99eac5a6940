// The start: reads the options, builds the scene in code and runs it on the engine stand-in.
using System;
using System.IO;
using UnityEngine;

internal static class Program
{
    /// <summary>
    /// Options: --data DIR (save and prefs folder), --port N (game server port), --device ID, --version V.
    /// </summary>
    private static int Main(string[] args)
    {
        string data = "save", device = "device-1", version = "1.0";
        int port = 3333;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--data": data = args[i + 1]; break;
                case "--port": port = int.Parse(args[i + 1]); break;
                case "--device": device = args[i + 1]; break;
                case "--version": version = args[i + 1]; break;
                default: return Usage(args[i]);
            }
        }
        if (args.Length % 2 != 0)
            return Usage(args[args.Length - 1]);

        Directory.CreateDirectory(data);
        Host.PersistentDataPath = Path.GetFullPath(data);
        Host.StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        Host.DeviceId = device;
        Host.Version = version;

        Scene.Build(port);
        Host.Run(Console.In);
        // The player ends with the process, threads still running (the client's reconnect loop) included.
        Environment.Exit(0);
        return 0;
    }

    private static int Usage(string arg)
    {
        Console.Error.WriteLine("unknown option " + arg + "; use: --data DIR --port N --device ID --version V");
        return 2;
    }
}
