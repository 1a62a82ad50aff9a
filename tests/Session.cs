using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game as the host starts it, over its own data folder; a new Session over the same
/// folder stands for a restart.
/// </summary>
public sealed class Session : IDisposable
{
    public const string Server = "http://127.0.0.1:8765/";
    public const string NoServer = "http://127.0.0.1:9/";
    public readonly string Data;
    public readonly Game Game;
    public readonly string Started;
    bool keepData;

    public Session(bool preloader = true, string server = Server, string data = null)
    {
        PromoServer.Start();
        Data = data ?? Directory.CreateTempSubdirectory("slots").FullName;
        // A restart of the program: no object or singleton of the last run is left.
        ForgetPreferences();
        foreach (Type type in new[] { typeof(MySingleton<AndroidAdMobController>), typeof(MySingleton<playgames.GameManager>), typeof(MySingleton<UnityAdsExample>) })
        {
            type.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            type.GetField("applicationIsQuitting", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        }
        foreach (string e in new[] { "OnWin", "OnCancel" })
            typeof(minigame.MiniGameObjects).GetField(e, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        Game = new Game(server, Data, preloader);
        Started = Run(preloader ? "wait 0.1" : "look");
    }

    /// <summary>Drops SlotsPreferences' instance, so the next use reads the data folder anew.</summary>
    public static void ForgetPreferences()
    {
        typeof(SlotsPreferences).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    /// <summary>Leaves the data folder for the next run, which then owns it.</summary>
    public string Keep()
    {
        keepData = true;
        return Data;
    }

    /// <summary>Runs the commands; returns what the host prints. No exception may reach the log.</summary>
    public string Run(params string[] commands)
    {
        string output = string.Join("\n", commands.Select(Game.Run));
        Assert.DoesNotContain("Exception:", output);
        return output;
    }

    public static string Text(string name) { return Game.Find(name).GetComponent<TextMesh>().text; }
    public static float Credits { get { return SlotsPreferences.Instance.Credits; } }
    public static bool Shown(string name) { return Game.Find(name) != null; }

    /// <summary>Seeds the engine's Random so that the next spin stops where the test wants: rows 2 and 3
    /// of reel r show strip[r][stop] and strip[r][stop + 1].</summary>
    public static void SeedSpin(Func<int[][], bool> wanted)
    {
        for (int seed = 0; ; seed++)
        {
            UnityEngine.Random.InitState(seed);
            int[] stops = Enumerable.Range(0, 5).Select(r => UnityEngine.Random.Range(0, 32)).ToArray();
            if (!wanted(stops.Select((s, r) => new[] { GeneralData.reelChance[r][s], GeneralData.reelChance[r][(s + 1) % 32] }).ToArray())) continue;
            UnityEngine.Random.InitState(seed);
            return;
        }
    }

    /// <summary>What lines 1 and 2 pay at bet 1 when rows 2 and 3 show these symbols.</summary>
    public static float PredictedWin(int[][] rows, int lines)
    {
        string[][] grid = rows.Select(r => new[] { "", "", "sprites_" + r[0], "sprites_" + r[1], "sprites_4" }).ToArray();
        return ResultChecker.Instance.processResult(lines, grid, 0, out ArrayList won, out ArrayList scatters);
    }

    public void Dispose()
    {
        if (!keepData) Directory.Delete(Data, true);
    }
}

/// <summary>The promo server as the README starts it, when nothing listens on its port yet.</summary>
static class PromoServer
{
    static Process server;

    public static void Start()
    {
        if (server != null || Listening()) return;
        string root = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(root, "stubs", "server"))) root = Path.GetDirectoryName(root);
        server = Process.Start(new ProcessStartInfo("python3", "-m http.server 8765 --bind 127.0.0.1 --directory " + Path.Combine(root, "stubs", "server")) { RedirectStandardError = true, RedirectStandardOutput = true });
        server.BeginErrorReadLine();
        server.BeginOutputReadLine();
        AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Kill();
        for (int i = 0; i < 100 && !Listening(); i++) System.Threading.Thread.Sleep(100);
    }

    static bool Listening()
    {
        try { using (new TcpClient("127.0.0.1", 8765)) return true; }
        catch (SocketException) { return false; }
    }
}
