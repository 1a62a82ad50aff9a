// The start: a console host that does what Unity's player and the scene files would do.
// Options: --server URL (the promo server, default http://127.0.0.1:8765/), --data DIR (the data
// folder, default ./data), --preloader (level 0 is the Preloader instead of the cross-promo screen).
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string server = "http://127.0.0.1:8765/", data = "data";
        bool preloader = false;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--server" && i + 1 < args.Length) server = args[++i];
            else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else if (args[i] == "--preloader") preloader = true;
            else
            {
                Console.Error.WriteLine("usage: Host [--server URL] [--data DIR] [--preloader]");
                return 2;
            }
        }
        var game = new Game(server.EndsWith("/") ? server : server + "/", data, preloader);
        Console.WriteLine(game.Run("look"));
        string line;
        while (!Player.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
            Console.WriteLine("> " + line + "\n" + game.Run(line));
        // Leaving the app takes its focus away, as on the device.
        Player.Broadcast("OnApplicationFocus", false);
        return 0;
    }
}
