using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using GameServerStandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One game, built by the start as the program builds it, running on the engine stand-in in simulated
/// time, logged in to an in-process game server stand-in. The engine and the game keep static state, so
/// every in-process test shares this one scene (collection "Game").
/// </summary>
public sealed class GameFixture : IDisposable
{
    public const string AdminDevice = "test-admin";
    public readonly GameServer Server;
    public readonly string DataDir = Directory.CreateTempSubdirectory("game-test").FullName;
    public readonly StringWriter Screen = new StringWriter();

    public GameFixture()
    {
        Server = new GameServer(0, "1.0", new[] { AdminDevice }) { Log = TextWriter.Null };
        Server.Start();
        Host.Reset();
        Host.PersistentDataPath = DataDir;
        Host.StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        Host.DeviceId = AdminDevice;
        Host.Version = "1.0";
        Host.Output = Screen;
        Scene.Build(Server.Port);
        Wait(2f);
        // The server's first answers bring pop-ups of their own: the nickname form, then the daily bonus.
        Online.EnsureNamed(this);
        WaitUntil(() => GameObject.Find("DailyBonusClose") != null);
        Settle();
    }

    /// <summary>
    /// Closes what a test may have left open (pop-ups fade the screen in and pause the game) and turns
    /// the falling-coins chance off, so the next test starts from a playable main screen.
    /// </summary>
    public void Settle()
    {
        var coins = MonoBehaviourSingleton<FallingCoins>.Instance;
        coins.GameChance = 0f;
        if (coins.Content.activeSelf)
            coins.StopGame();
        foreach (string close in new[] { "GreatClose", "DailyBonusClose", "OfflineIncomeClose", "UpdateClose", "ConfirmNo", "ChatActionsClose", "PlayerInfoClose", "BanClose", "TopClose", "ChatClose", "BankClose", "MenuClose", "Unpause" })
        {
            if (GameObject.Find(close) != null)
                Host.Execute("click " + close);
        }
        ScreenFader.Instance.FadeOut();
        GameController.Instance.UnPause();
        Host.Execute("click ScreenMain");
        Wait(0.5f);
    }

    public void Wait(float seconds) => Host.Advance(seconds);

    /// <summary>Runs frames until the condition holds (the client's worker thread answers in real time).</summary>
    public bool WaitUntil(Func<bool> condition, float seconds = 10f)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds)
                return false;
            Host.Advance(0.1f);
            Thread.Sleep(20);
        }
        return true;
    }

    /// <summary>A typed command; returns what it printed on the screen.</summary>
    public string Do(string line)
    {
        int from = Screen.GetStringBuilder().Length;
        Host.Execute(line);
        Host.Step(1f / 30f);
        return Screen.GetStringBuilder().ToString(from, Screen.GetStringBuilder().Length - from);
    }

    public string Look() => Host.Look();

    /// <summary>Runs the action and returns what it logged, each message with its type.</summary>
    public static List<(string, LogType)> Logged(Action action)
    {
        var messages = new List<(string, LogType)>();
        Application.LogCallback listen = (text, stack, type) => messages.Add((text, type));
        Application.logMessageReceived += listen;
        try
        {
            action();
        }
        finally
        {
            Application.logMessageReceived -= listen;
        }
        return messages;
    }

    public static float Value(string playerState) => (float)Player.Instance.GetPlayerState(playerState).Value;

    public static void SetValue(string playerState, float value) => Player.Instance.GetPlayerState(playerState).Value = value;

    public void Dispose()
    {
        Server.Stop();
    }
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture>
{
}

/// <summary>The game as its own process, started with the README's options and typed input.</summary>
public sealed class GameProcess : IDisposable
{
    private readonly Process m_process;
    private readonly StringBuilder m_output = new StringBuilder();

    public GameProcess(string dataDir, int port, string device, string version = "1.0")
    {
        var info = new ProcessStartInfo("dotnet", $"Game.dll --data \"{dataDir}\" --port {port} --device {device} --version {version}")
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        m_process = Process.Start(info);
        m_process.OutputDataReceived += (s, e) => { lock (m_output) m_output.AppendLine(e.Data); };
        m_process.ErrorDataReceived += (s, e) => { lock (m_output) m_output.AppendLine(e.Data); };
        m_process.BeginOutputReadLine();
        m_process.BeginErrorReadLine();
    }

    public string Output
    {
        get { lock (m_output) return m_output.ToString(); }
    }

    public void Send(string line) => m_process.StandardInput.WriteLine(line);

    /// <summary>Types `look` until the screen shows the text.</summary>
    public bool LookFor(string text, float seconds = 15f)
    {
        var clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            Send("look");
            Thread.Sleep(500);
            if (Output.Contains(text))
                return true;
        }
        return false;
    }

    /// <summary>Types quit and waits for the process to end.</summary>
    public bool Quit()
    {
        Send("quit");
        m_process.StandardInput.Close();
        return m_process.WaitForExit(15000);
    }

    public void Dispose()
    {
        if (!m_process.HasExited)
            m_process.Kill(true);
        m_process.Dispose();
    }
}
