using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LS3Client;
using LS3Server;
using LS3ServerLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Helpers of the online tests: the shared game's nickname, the chat, game processes, save folders.</summary>
internal static class Online
{
    /// <summary>The nickname of the in-process game (the admin "test-admin").</summary>
    public const string AdminName = "TestAdmin";

    public static string NewId() => Guid.NewGuid().ToString("N").Substring(0, 8);

    /// <summary>Registers the in-process game's nickname through its own form, once; later calls do nothing.</summary>
    public static void EnsureNamed(GameFixture game)
    {
        Assert.True(game.WaitUntil(() => Client.Instance.Connected), "the game is not connected");
        if (LoginController.GetName() == AdminName)
            return;
        if (!game.WaitUntil(() => GameObject.Find("NicknameInput") != null, 3f))
        {
            // The form was closed without a name: a new login asks for one again.
            UnityEngine.Object.FindObjectOfType<LoginController>().OnConnected();
            Assert.True(game.WaitUntil(() => GameObject.Find("NicknameInput") != null), "no nickname form");
        }
        game.Do("type NicknameInput " + AdminName);
        Assert.True(game.WaitUntil(() => GameObject.Find("NicknameSave").GetComponent<Button>().interactable), "name refused");
        game.Do("click NicknameSave");
        Assert.True(game.WaitUntil(() => LoginController.GetName() == AdminName), "name not saved");
        game.Settle();
    }

    /// <summary>
    /// Typed clicks the game ignores while paused: a pop-up that shows up meanwhile (the daily bonus waits in
    /// the game's own time) is closed and the clicks typed again, until done holds.
    /// </summary>
    public static void Retry(GameFixture game, Func<bool> done, params string[] lines)
    {
        for (int i = 0; i < 3 && !done(); i++)
        {
            game.Settle();
            foreach (string line in lines)
                game.Do(line);
        }
        Assert.True(done(), string.Join(", ", lines) + " did nothing");
    }

    /// <summary>Opens the chat on the online screen, in the public channel.</summary>
    public static void OpenChat(GameFixture game)
    {
        Retry(game, () => GameObject.Find("ChatPanel") != null, "click ScreenOnline", "click OpenChat");
        Assert.True(game.WaitUntil(() => GameObject.Find("ChannelPublic") != null), "no channels");
        game.Do("click ChannelPublic");
        game.Wait(0.1f);
    }

    public static MessageBubble Bubble(Func<ChatMessage, bool> match)
    {
        GameObject content = GameObject.Find("ChatMessages");
        return content == null ? null
            : content.GetComponentsInChildren<MessageBubble>().FirstOrDefault(b => b.Message != null && match(b.Message));
    }

    /// <summary>A save folder for a game process; with the daily bonus already taken today, so no pop-up pauses it.</summary>
    public static string NewDataDir(bool bonusTakenToday = true)
    {
        string dir = Directory.CreateTempSubdirectory("game-online").FullName;
        if (bonusTakenToday)
            EditPrefs(dir, prefs =>
            {
                prefs["Strings"]["daily_last_session"] = DateTime.Now.Date.ToBinary().ToString();
                prefs["Ints"]["daily_day_in_row"] = 1;
            });
        return dir;
    }

    /// <summary>Changes the prefs file the engine stand-in keeps in a save folder.</summary>
    public static void EditPrefs(string dir, Action<JObject> edit)
    {
        string path = Path.Combine(dir, "PlayerPrefs.json");
        JObject prefs = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
        foreach (string part in new[] { "Ints", "Floats", "Strings" })
            if (prefs[part] == null)
                prefs[part] = new JObject();
        edit(prefs);
        File.WriteAllText(path, prefs.ToString());
    }

    /// <summary>Types `look` until the screen printed after it satisfies the condition; returns that screen.</summary>
    public static string LookFresh(GameProcess game, Func<string, bool> ok, float seconds = 15f)
    {
        var clock = Stopwatch.StartNew();
        string screen = string.Empty;
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            int from = game.Output.Length;
            game.Send("look");
            Thread.Sleep(400);
            screen = game.Output.Substring(from);
            if (ok(screen))
                return screen;
        }
        return screen;
    }

    /// <summary>Waits until the game process shows the nickname form, then registers the name.</summary>
    public static void RegisterIn(GameProcess game, string name)
    {
        Assert.Contains("[NicknameLater]", LookFresh(game, s => s.Contains("[NicknameLater]")));
        game.Send("type NicknameInput " + name);
        Assert.Contains("[NicknameSave]\n", LookFresh(game, s => s.Contains("[NicknameSave]\n")).Replace("\r", ""));
        game.Send("click NicknameSave");
        Assert.DoesNotContain("[NicknameLater]", LookFresh(game, s => !s.Contains("[NicknameLater]")));
    }

    /// <summary>A text log a GameServer can write to while tests read it.</summary>
    public sealed class ServerLog : TextWriter
    {
        private readonly System.Text.StringBuilder m_text = new System.Text.StringBuilder();
        public override System.Text.Encoding Encoding => System.Text.Encoding.UTF8;
        public override void Write(char value) { lock (m_text) m_text.Append(value); }
        public override void Write(string value) { lock (m_text) m_text.Append(value); }
        public override string ToString() { lock (m_text) return m_text.ToString(); }

        public bool WaitFor(string text, float seconds = 15f)
        {
            var clock = Stopwatch.StartNew();
            while (!ToString().Contains(text))
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                    return false;
                Thread.Sleep(100);
            }
            return true;
        }
    }
}

/// <summary>Another player: a bare connection speaking the server's frames, as the game's client does.</summary>
internal sealed class RawClient : IDisposable
{
    private readonly TcpClient m_tcp = new TcpClient();
    private readonly NetworkStream m_stream;
    private readonly List<Message> m_received = new List<Message>();

    public RawClient(int port)
    {
        m_tcp.Connect(IPAddress.Loopback, port);
        m_stream = m_tcp.GetStream();
        new Thread(Read) { IsBackground = true }.Start();
    }

    /// <summary>A logged-in player with a nickname.</summary>
    public static RawClient Named(int port, string name, string device = null)
    {
        var client = new RawClient(port);
        client.Send(MessageType.Login, device ?? "raw-" + name);
        client.WaitFor(MessageType.LoginReponse);
        client.Send(MessageType.SetPlayerInfo, new PlayerInfo { Name = name });
        client.Info = JsonConvert.DeserializeObject<PlayerInfo>(
            client.WaitFor(MessageType.LoginReponse, m => m.DataAsString.Contains("\"" + name + "\"")).DataAsString);
        return client;
    }

    public PlayerInfo Info { get; private set; }

    private void Read()
    {
        try
        {
            while (true)
            {
                Message msg = m_stream.ReadRawMessage();
                lock (m_received)
                {
                    m_received.Add(msg);
                    Monitor.PulseAll(m_received);
                }
            }
        }
        catch (Exception)
        {
            // Closed.
        }
    }

    public void Send(MessageType type, object data = null)
    {
        m_stream.SendMessage(new Message(type, data == null ? null : data as string ?? JsonConvert.SerializeObject(data)));
    }

    /// <summary>The first message of the type (matching the condition) received so far or within the time.</summary>
    public Message WaitFor(MessageType type, Func<Message, bool> match = null, int milliseconds = 5000)
    {
        var clock = Stopwatch.StartNew();
        lock (m_received)
        {
            while (true)
            {
                Message found = m_received.FirstOrDefault(m => m.Type == type && (match == null || match(m)));
                if (found != null)
                    return found;
                int left = milliseconds - (int)clock.ElapsedMilliseconds;
                Assert.True(left > 0, "no " + type + " came");
                Monitor.Wait(m_received, left);
            }
        }
    }

    /// <summary>Says something in the public chat; returns the message as the server sent it back.</summary>
    public ChatMessage Say(string text, int channel = 1)
    {
        Send(MessageType.SendMessageInChat, new JObject { { "text", text }, { "channel", channel } }.ToString());
        return JsonConvert.DeserializeObject<ChatMessage>(WaitFor(MessageType.MessageInChat,
            m => JsonConvert.DeserializeObject<ChatMessage>(m.DataAsString).Text == text).DataAsString);
    }

    /// <summary>Sends progress; returns once the server has taken it (it answers one connection in order).</summary>
    public void Update(PlayerInfo progress)
    {
        Send(MessageType.UpdatePlayerInfo, progress);
        Profile(Info.ID);
    }

    /// <summary>The server's record of a player, as a profile asks for it.</summary>
    public PlayerInfo Profile(int playerId)
    {
        int before;
        lock (m_received)
            before = m_received.Count;
        Send(MessageType.GetCompletePlayerInfo, new JObject { { "Player_id", playerId } }.ToString());
        return JsonConvert.DeserializeObject<PlayerInfo>(WaitFor(MessageType.CompletePlayerInfo,
            m => { lock (m_received) return m_received.IndexOf(m) >= before; }).DataAsString);
    }

    public void Dispose()
    {
        m_tcp.Close();
    }
}
