// Stand-in for the game server: accepts the games on loopback and answers their messages, keeping everything in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using LS3Server;
using LS3ServerLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    /// <summary>
    /// Listens on 127.0.0.1 only, one thread per connection. Players are known by device id; a
    /// player is online while a connection is logged in as them. Usable in-process:
    /// <c>var s = new GameServer(0, "1.0", admins); s.Start(); ... s.Stop();</c> (port 0 picks a free
    /// port, read back from <see cref="Port"/>).
    /// </summary>
    public class GameServer
    {
        /// <summary>The country every player gets: a loopback address has none.</summary>
        public const string Country = "LOCAL";
        public const int PublicChannel = 1;
        public const int AdminChannel = 2;

        private class Player
        {
            public PlayerInfo Info;
            public Connection Connection;
            public bool Banned;
            public string BanReason = string.Empty;
        }

        private class Connection
        {
            public int Id;
            public TcpClient Tcp;
            public NetworkStream Stream;
            public Player Player;
            public Thread Thread;
        }

        private readonly object m_lock = new object ();
        private readonly object m_logLock = new object ();
        private readonly int m_requestedPort;
        private readonly HashSet<string> m_admins;
        private readonly List<Connection> m_connections = new List<Connection> ();
        private readonly List<Player> m_players = new List<Player> ();
        private readonly List<ChatMessage> m_chatLog = new List<ChatMessage> ();
        private readonly List<ChatChannelInfo> m_channels = new List<ChatChannelInfo> {
            new ChatChannelInfo { ID = PublicChannel, Name = "Public", IsPublic = true },
            new ChatChannelInfo { ID = AdminChannel, Name = "Admins", IsPublic = false }
        };
        private static readonly string[] s_nameColors = { "4FC3F7", "81C784", "FFB74D", "BA68C8", "F06292", "AED581" };
        private const string AdminColor = "FF5252";
        private const string AdminPrefix = "[ADMIN]";

        private TcpListener m_listener;
        private Thread m_acceptThread;
        private volatile bool m_running;
        private int m_nextConnectionId = 1;
        private int m_nextPlayerId = 1;
        private int m_nextMessageId = 1;

        public GameServer (int port, string version, IEnumerable<string> adminDevices)
        {
            m_requestedPort = port;
            Version = version;
            m_admins = new HashSet<string> (adminDevices ?? Enumerable.Empty<string> ());
        }

        /// <summary>The port listened on (the one picked by the system when 0 was asked for).</summary>
        public int Port { get; private set; }
        /// <summary>The game version the server announces in GameVersion.</summary>
        public string Version { get; private set; }
        /// <summary>Where the one-line request log goes.</summary>
        public TextWriter Log { get; set; } = Console.Out;

        #region Start and stop

        public void Start ()
        {
            m_listener = new TcpListener (IPAddress.Loopback, m_requestedPort);
            m_listener.Start ();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            m_running = true;
            m_acceptThread = new Thread (AcceptLoop) { IsBackground = true, Name = "GameServer accept" };
            m_acceptThread.Start ();
            Write ("listening on 127.0.0.1:" + Port + ", version " + Version + ", admins: " + string.Join (", ", m_admins));
        }

        /// <summary>Closes the listener and every connection, and waits for their threads.</summary>
        public void Stop ()
        {
            if (!m_running) {
                return;
            }
            m_running = false;
            m_listener.Stop ();
            List<Connection> connections;
            lock (m_lock) {
                connections = m_connections.ToList ();
            }
            foreach (Connection c in connections) {
                c.Tcp.Close ();
            }
            m_acceptThread.Join (2000);
            foreach (Connection c in connections) {
                c.Thread.Join (2000);
            }
            Write ("stopped");
        }

        private void AcceptLoop ()
        {
            while (m_running) {
                TcpClient tcp;
                try {
                    tcp = m_listener.AcceptTcpClient ();
                } catch (SocketException) {
                    break;
                } catch (ObjectDisposedException) {
                    break;
                }
                Connection c = new Connection { Tcp = tcp, Stream = tcp.GetStream () };
                lock (m_lock) {
                    if (!m_running) {
                        tcp.Close ();
                        break;
                    }
                    c.Id = m_nextConnectionId++;
                    m_connections.Add (c);
                }
                Write ("#" + c.Id + " connected from " + tcp.Client.RemoteEndPoint);
                c.Thread = new Thread (() => Serve (c)) { IsBackground = true, Name = "GameServer #" + c.Id };
                c.Thread.Start ();
            }
        }

        private void Serve (Connection c)
        {
            try {
                while (m_running) {
                    Message msg = c.Stream.ReadRawMessage ();
                    Handle (c, msg);
                }
            } catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException || e is InvalidDataException) {
                // The game went away, sent garbage, or Stop closed the connection.
            } finally {
                lock (m_lock) {
                    m_connections.Remove (c);
                    if (c.Player != null && c.Player.Connection == c) {
                        c.Player.Connection = null;
                    }
                }
                c.Tcp.Close ();
                Write ("#" + c.Id + " disconnected");
            }
        }

        #endregion

        #region Requests

        private void Handle (Connection c, Message msg)
        {
            var outbox = new List<KeyValuePair<Connection, Message>> ();
            try {
                lock (m_lock) {
                    Write ("#" + c.Id + " " + (c.Player == null ? "-" : Who (c.Player)) + " " + msg.Type + " " + ForLog (msg.DataAsString));
                    Answer (c, msg, outbox);
                }
            } catch (Exception e) {
                // A malformed request is logged and skipped; the connection goes on.
                Write ("#" + c.Id + " bad " + msg.Type + ": " + e.Message);
            }
            foreach (var pair in outbox) {
                try {
                    pair.Key.Stream.SendMessage (pair.Value);
                } catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) {
                    // That game is gone; its own thread cleans up.
                }
            }
        }

        /// <summary>Runs under m_lock; puts the answers in outbox, to be sent after the lock is left.</summary>
        private void Answer (Connection c, Message msg, List<KeyValuePair<Connection, Message>> outbox)
        {
            Action<Connection, MessageType, object> send = (to, type, data) => outbox.Add (new KeyValuePair<Connection, Message> (to,
                new Message (type, data == null ? null : data as string ?? JsonConvert.SerializeObject (data))));
            Player me = c.Player;

            switch (msg.Type) {
            case MessageType.Login: {
                    string device = msg.DataAsString;
                    if (string.IsNullOrEmpty (device)) {
                        return;
                    }
                    Player p = m_players.FirstOrDefault (x => x.Info.Device == device);
                    if (p == null) {
                        p = new Player { Info = new PlayerInfo { ID = m_nextPlayerId++, Device = device, Country = Country } };
                        m_players.Add (p);
                    }
                    p.Info.Privileges = m_admins.Contains (device) ? 1 : 0;
                    if (p.Banned) {
                        send (c, MessageType.Ban, new JObject { { "Reason", p.BanReason } });
                        return;
                    }
                    if (c.Player != null && c.Player.Connection == c) {
                        c.Player.Connection = null;
                    }
                    c.Player = p;
                    p.Connection = c;
                    p.Info.LastLoginTime = DateTime.UtcNow;
                    send (c, MessageType.LoginReponse, Snapshot (p));
                    if (string.IsNullOrEmpty (p.Info.Name)) {
                        send (c, MessageType.Register, null);
                    }
                    send (c, MessageType.GameVersion, new JObject { { "version", Version } });
                    send (c, MessageType.ServerTime, new JObject { { "server_time", ServerTime () } });
                    return;
                }
            case MessageType.CheckNickname: {
                    string name = (string)JObject.Parse (msg.DataAsString) ["name"] ?? string.Empty;
                    send (c, MessageType.CheckNicknameResult, new JObject { { "result", IsNameFree (name, me) }, { "name", name } });
                    return;
                }
            case MessageType.SetPlayerInfo: {
                    if (me == null || me.Banned) {
                        return;
                    }
                    PlayerInfo sent = JsonConvert.DeserializeObject<PlayerInfo> (msg.DataAsString);
                    if (IsNameFree (sent.Name, me)) {
                        me.Info.Name = sent.Name;
                    }
                    me.Info.Sex = sent.Sex;
                    CopyProgress (sent, me.Info);
                    send (c, MessageType.LoginReponse, Snapshot (me));
                    if (string.IsNullOrEmpty (me.Info.Name)) {
                        send (c, MessageType.Register, null);
                    }
                    return;
                }
            case MessageType.UpdatePlayerInfo:
                if (me != null && !me.Banned) {
                    CopyProgress (JsonConvert.DeserializeObject<PlayerInfo> (msg.DataAsString), me.Info);
                }
                return;
            case MessageType.PlayerPropertyRequest:
            case MessageType.InAppValidate:
            case MessageType.InAppPhising:
                // Only logged.
                return;
            case MessageType.GET_TIME:
                send (c, MessageType.TIME, new JObject { { "server_time", ServerTime () } });
                return;
            case MessageType.ChatChannelInfo:
                send (c, MessageType.ChatChannelsList, m_channels);
                return;
            case MessageType.SendMessageInChat: {
                    if (me == null || me.Banned || string.IsNullOrEmpty (me.Info.Name)) {
                        return;
                    }
                    JObject args = JObject.Parse (msg.DataAsString);
                    string text = (string)args ["text"];
                    int channelId = args ["channel"] != null ? (int)args ["channel"] : PublicChannel;
                    ChatChannelInfo channel = m_channels.FirstOrDefault (x => x.ID == channelId);
                    if (string.IsNullOrEmpty (text) || channel == null || (!channel.IsPublic && me.Info.Privileges < 1)) {
                        return;
                    }
                    bool admin = me.Info.Privileges > 0;
                    ChatMessage chat = new ChatMessage {
                        ID = m_nextMessageId++,
                        PlayerID = me.Info.ID,
                        PlayerName = me.Info.Name,
                        Prefix = admin ? AdminPrefix : string.Empty,
                        ColorHEX = admin ? AdminColor : s_nameColors [me.Info.ID % s_nameColors.Length],
                        Text = text,
                        Time = DateTime.UtcNow,
                        Channel = channel.ID
                    };
                    m_chatLog.Add (chat);
                    foreach (Connection to in LoggedIn ()) {
                        if (channel.IsPublic || to.Player.Info.Privileges > 0) {
                            send (to, MessageType.MessageInChat, chat);
                        }
                    }
                    return;
                }
            case MessageType.GET_TOP_PLAYERS: {
                    JToken countToken = msg.HasData ? JObject.Parse (msg.DataAsString) ["Count"] : null;
                    int count = countToken != null ? (int)countToken : 10;
                    List<Player> ranked = Ranked ();
                    JArray top = new JArray (ranked.Take (Math.Max (0, count)).Select ((p, i) => RankEntry (p, i + 1)));
                    send (c, MessageType.TOP_PLAYERS_JSON, new JObject { { "Top_players", top } });
                    JArray countries = new JArray (ranked.GroupBy (p => p.Info.Country)
                        .Select (g => new JObject {
                            { "country", g.Key },
                            { "total_money", g.Sum (p => p.Info.Money) },
                            { "country_score", g.Sum (p => p.Info.TotalScore) }
                        })
                        .OrderByDescending (o => (long)o ["country_score"]));
                    send (c, MessageType.TOP_CONTRIES_JSON, countries);
                    return;
                }
            case MessageType.GET_PLAYER_RANK:
                if (me != null) {
                    int rank = 1 + Ranked ().Count (p => p != me && Before (p, me));
                    send (c, MessageType.PLAYER_RANK_JSON, RankEntry (me, rank));
                }
                return;
            case MessageType.GetCompletePlayerInfo: {
                    int id = (int)JObject.Parse (msg.DataAsString) ["Player_id"];
                    Player p = m_players.FirstOrDefault (x => x.Info.ID == id);
                    send (c, MessageType.CompletePlayerInfo, p == null ? null : Snapshot (p));
                    return;
                }
            case MessageType.AdminBanPlayer: {
                    if (me == null || me.Info.Privileges < 1) {
                        Write ("#" + c.Id + " ban refused: no privileges");
                        return;
                    }
                    JObject args = JObject.Parse (msg.DataAsString);
                    string name = (string)args ["Player_name"];
                    Player target = m_players.FirstOrDefault (x => !string.IsNullOrEmpty (x.Info.Name)
                        && string.Equals (x.Info.Name, name, StringComparison.OrdinalIgnoreCase));
                    if (target == null) {
                        Write ("#" + c.Id + " ban: no player named " + name);
                        return;
                    }
                    target.Banned = true;
                    target.BanReason = (string)args ["Reason"] ?? string.Empty;
                    if (target.Connection != null) {
                        send (target.Connection, MessageType.Ban, new JObject { { "Reason", target.BanReason } });
                    }
                    List<ChatMessage> theirs = m_chatLog.Where (m => m.PlayerID == target.Info.ID).ToList ();
                    m_chatLog.RemoveAll (m => m.PlayerID == target.Info.ID);
                    foreach (ChatMessage m in theirs) {
                        foreach (Connection to in LoggedIn ()) {
                            send (to, MessageType.DeleteChatMessage, new JObject { { "ID", m.ID } });
                        }
                    }
                    Write ("#" + c.Id + " banned " + Who (target) + ", " + theirs.Count + " chat message(s) deleted");
                    return;
                }
            default:
                Write ("#" + c.Id + " not a request: " + msg.Type);
                return;
            }
        }

        #endregion

        #region Helpers (under m_lock)

        private IEnumerable<Connection> LoggedIn ()
        {
            return m_connections.Where (x => x.Player != null && x.Player.Connection == x);
        }

        /// <summary>Free: not blank, and no other player has it (case ignored).</summary>
        private bool IsNameFree (string name, Player asking)
        {
            return !string.IsNullOrWhiteSpace (name)
                && !m_players.Any (p => p != asking && string.Equals (p.Info.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private static void CopyProgress (PlayerInfo from, PlayerInfo to)
        {
            to.Day = from.Day;
            to.Money = from.Money;
            to.Gold = from.Gold;
            to.TotalScore = from.TotalScore;
            to.JobID = from.JobID ?? string.Empty;
            to.JobLevel = from.JobLevel;
            to.Cheat = from.Cheat;
            to.PlayedTime = from.PlayedTime;
        }

        /// <summary>The player's record with Online brought up to date.</summary>
        private static PlayerInfo Snapshot (Player p)
        {
            p.Info.Online = p.Connection != null;
            return p.Info;
        }

        /// <summary>Named players that are not banned, best total score first (earlier player first on a tie).</summary>
        private List<Player> Ranked ()
        {
            return m_players.Where (p => !p.Banned && !string.IsNullOrEmpty (p.Info.Name))
                .OrderByDescending (p => p.Info.TotalScore).ThenBy (p => p.Info.ID).ToList ();
        }

        private static bool Before (Player a, Player b)
        {
            return a.Info.TotalScore > b.Info.TotalScore || (a.Info.TotalScore == b.Info.TotalScore && a.Info.ID < b.Info.ID);
        }

        private static JObject RankEntry (Player p, int rank)
        {
            return new JObject { { "Player", JObject.FromObject (Snapshot (p)) }, { "Rank", rank } };
        }

        /// <summary>UTC, in a form the game's DateTime.Parse reads in any culture.</summary>
        private static string ServerTime ()
        {
            return DateTime.UtcNow.ToString ("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        private static string Who (Player p)
        {
            return string.IsNullOrEmpty (p.Info.Name) ? p.Info.Device : p.Info.Name;
        }

        private static string ForLog (string data)
        {
            if (data == null) {
                return string.Empty;
            }
            data = Regex.Replace (data, @"\s*[\r\n]+\s*", " ");
            return data.Length > 300 ? data.Substring (0, 300) + "..." : data;
        }

        #endregion

        private void Write (string line)
        {
            lock (m_logLock) {
                Log.WriteLine (DateTime.Now.ToString ("HH:mm:ss") + " " + line);
            }
        }
    }
}
