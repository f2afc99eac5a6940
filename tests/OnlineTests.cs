/*
 * Drives the game's online features end to end. Tests on the shared fixture game drive its scene
 * directly through m_game and GameObject.Find. Separate GameProcess games are driven with "type"
 * and "click" commands and read through Online.LookFresh, which returns their screen as text.
 * RawClient speaks the protocol directly, either to act as a peer player or to read what the
 * server holds. Tests that need a server of their own start a GameServer on port 0, read the
 * chosen port back from server.Port, and stop it in finally. Tests on the fixture game start with
 * Settle and EnsureNamed and close what they opened before settling again.
 */
using System;
using System.Linq;
using GameServerStandIn;
using CodeStage.AntiCheat.ObscuredTypes;
using LS3Client;
using LS3Server;
using LS3ServerLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Nickname, top lists, profile, ban, version check, progress sync; the client's reconnect.</summary>
[Collection("Game")]
public class OnlineTests
{
    /// <summary>
    /// Shared by every class in the "Game" collection, so each test must leave the game and its
    /// server as it found them.
    /// </summary>
    private readonly GameFixture m_game;

    public OnlineTests(GameFixture game)
    {
        m_game = game;
    }

    /// <summary>
    /// The fixture server's port; extra games and raw clients connect here so that the fixture game
    /// sees them.
    /// </summary>
    private int Port => m_game.Server.Port;

    #region Nickname

    [Fact]
    public void NicknameFormRefusesTakenOrEmptyNamesAndSavesAFreeOne()
    {
        m_game.Settle();
        // The fixture game is named first, so Online.AdminName is held on the server and can be
        // offered below as a taken name.
        Online.EnsureNamed(m_game);
        string name = "Reg" + Online.NewId();
        // A new data directory gives a game with no saved nickname, so it opens on the nickname
        // form.
        using var game = new GameProcess(Online.NewDataDir(), Port, "reg-" + name);
        Assert.Contains("[NicknameLater]", Online.LookFresh(game, s => s.Contains("[NicknameLater]")));

        // Taken (another player's name in other letter case), then empty: refused, with the warning.
        foreach (string refused in new[] { Online.AdminName.ToLower(), string.Empty })
        {
            // The lower-cased admin name checks that taken names are compared without regard to
            // letter case.
            game.Send("type NicknameInput " + refused);
            string screen = Online.LookFresh(game, s => s.Contains("This name is taken or empty"));
            Assert.Contains("This name is taken or empty", screen);
            Assert.Contains("[NicknameSave] (disabled)", screen);
        }

        game.Send("type NicknameInput " + name);
        // An enabled button shows in the screen text as its bare "[Name]" on its own line, while a
        // disabled one carries " (disabled)".
        string free = Online.LookFresh(game, s => s.Contains("[NicknameSave]\n"));
        Assert.DoesNotContain("This name is taken or empty", free);
        game.Send("click SexFemale");
        game.Send("click NicknameSave");
        // Waiting for the form to close confirms the save took effect before the server is
        // queried.
        Assert.DoesNotContain("[NicknameLater]", Online.LookFresh(game, s => !s.Contains("[NicknameLater]")));

        using var other = new RawClient(Port);
        // A Count of 1000 keeps the new player in the list even though it has no score; Single
        // fails if the name is missing or listed twice.
        other.Send(MessageType.GET_TOP_PLAYERS, "{\"Count\":1000}");
        string top = other.WaitFor(MessageType.TOP_PLAYERS_JSON).DataAsString;
        PlayerInfo saved = JObject.Parse(top)["Top_players"].Select(t => t["Player"].ToObject<PlayerInfo>()).Single(p => p.Name == name);
        // The sex picked with SexFemale is stored as 2.
        Assert.Equal(2, saved.Sex);
    }

    [Fact]
    public void NicknameLaterClosesTheFormAndGoesOffline()
    {
        var log = new Online.ServerLog();
        // The server's version "1.0" matches the game's, so only the Later button can account for
        // the disconnect.
        var server = new GameServer(0, "1.0", null) { Log = log };
        server.Start();
        try
        {
            using var game = new GameProcess(Online.NewDataDir(), server.Port, "later-" + Online.NewId());
            Assert.Contains("[NicknameLater]", Online.LookFresh(game, s => s.Contains("[NicknameLater]")));
            game.Send("click NicknameLater");
            Assert.DoesNotContain("[NicknameLater]", Online.LookFresh(game, s => !s.Contains("[NicknameLater]")));
            // "#1 disconnected" is the log line for this server's first connection; the whole log
            // becomes the failure message.
            Assert.True(log.WaitFor("#1 disconnected", 5f), log.ToString());
        }
        finally
        {
            // Stopping in finally keeps a failed assert from leaving the port in use.
            server.Stop();
        }
    }

    #endregion

    #region Top lists

    [Fact]
    public void TopListsShowPlayersCountriesAndOwnRow()
    {
        m_game.Settle();
        Online.EnsureNamed(m_game);
        string name = "Top" + Online.NewId();
        using var peer = RawClient.Named(Port, name);
        // The score is close to long's maximum, so the peer ranks high enough to be shown in the
        // list. A money value of 123456 is shown as "$123,456".
        peer.Update(new PlayerInfo { Day = 77, Money = 123456, TotalScore = 4_500_000_000_000_000L });

        OpenTop();
        Assert.True(m_game.WaitUntil(() => Row(name) != null), "the player is not in the top list");
        OnlineScoreRow theirs = Row(name);
        Assert.Equal("77", theirs.Day.text);
        Assert.Equal("$123,456", theirs.Money.text);
        Assert.Equal("LOCAL", theirs.Country.text);

        OnlineScoreRow mine = Row(Online.AdminName);
        Assert.NotNull(mine);
        // The player's own row is picked out by a nickname colour that differs from other rows.
        Assert.NotEqual(theirs.Nickname.color, mine.Nickname.color);

        OnlineScoreCountryRow country = GameObject.Find("TopCountriesRows").GetComponentsInChildren<OnlineScoreCountryRow>().First();
        Assert.Equal("1", country.Number.text);
        Assert.Equal(GameServer.Country, country.Country.text);
        Assert.NotEqual("-", country.TotalScore.text);
        m_game.Do("click TopClose");
        m_game.Settle();
    }

    /// <summary>Ranked beyond the top list, the player gets an extra row with the rank; back inside it, only the list's row.</summary>
    [Fact]
    public void OwnRankRowBeyondTheTopListGoesWhenBackInIt()
    {
        m_game.Settle();
        Online.EnsureNamed(m_game);
        // Ten peers is the list's length, as the checks against rank 10 below assume.
        var peers = Enumerable.Range(0, 10).Select(i => RawClient.Named(Port, "Rank" + Online.NewId())).ToList();
        try
        {
            foreach (RawClient p in peers)
                p.Update(new PlayerInfo { TotalScore = 4_000_000_000_000_000L });
            OpenTop();
            // The list of the last opening stays until the new list comes, which may be after the own rank.
            Assert.True(m_game.WaitUntil(() => OwnRows().Length == 1 && Rank(OwnRows()[0].Number) > 10), "no own rank row");
            // The half-second wait lets a late list arrive; Single then catches a second own row
            // left over from it.
            m_game.Wait(0.5f);
            Assert.Single(OwnRows());
            m_game.Do("click TopClose");

            foreach (RawClient p in peers)
                p.Update(new PlayerInfo { TotalScore = -4_000_000_000_000_000L });
            OpenTop();
            Assert.True(m_game.WaitUntil(() => OwnRows().Any(r => Rank(r.Number) <= 10)), "not back in the list");
            m_game.Wait(0.5f);
            Assert.Single(OwnRows());
        }
        finally
        {
            // Peers are disposed even when an assert fails, so they don't stay in later tests' top
            // lists.
            peers.ForEach(p => p.Dispose());
            m_game.Do("click TopClose");
            m_game.Settle();
        }
    }

    /// <summary>Opens the top lists (the game ignores it while paused).</summary>
    private void OpenTop() => Online.Retry(m_game, () => GameObject.Find("TopClose") != null, "click ScreenOnline", "click TopPlayersOpen");

    /// <summary>
    /// Thousands separators are stripped before parsing, so "1,234" reads as 1234. Text that isn't
    /// a number, such as "-", reads as int.MaxValue: it counts as beyond the list and never as
    /// inside it.
    /// </summary>
    private static int Rank(TextMeshProUGUI number) => int.TryParse(number.text.Replace(",", ""), out int rank) ? rank : int.MaxValue;

    private static OnlineScoreRow Row(string name)
    {
        // Returns null while the list is closed or the name is absent, so WaitUntil can poll it.
        return GameObject.Find("TopPlayersRows")?.GetComponentsInChildren<OnlineScoreRow>().FirstOrDefault(r => r.Nickname.text == name);
    }

    /// <summary>Rows showing the own name (what is on screen, whether or not a row behaviour is still on it).</summary>
    private static (TextMeshProUGUI Number, TextMeshProUGUI Nickname)[] OwnRows()
    {
        // Reads the row objects directly: active children only, matched on their Number and
        // Nickname texts.
        GameObject rows = GameObject.Find("TopPlayersRows");
        if (rows == null)
            return new (TextMeshProUGUI, TextMeshProUGUI)[0];
        return Enumerable.Range(0, rows.transform.childCount).Select(i => rows.transform.GetChild(i))
            .Where(t => t.gameObject.activeSelf)
            .Select(t => (t.Find("Number").GetComponent<TextMeshProUGUI>(), t.Find("Nickname").GetComponent<TextMeshProUGUI>()))
            .Where(r => r.Item2.text == Online.AdminName).ToArray();
    }

    #endregion

    #region Profile

    [Fact]
    public void ProfileFromAChatMessageShowsThePlayerWithAdminExtras()
    {
        m_game.Settle();
        Online.EnsureNamed(m_game);
        string name = "Prof" + Online.NewId();
        using var peer = RawClient.Named(Port, name);
        // PlayedTime 90061 is 86400 + 3600 + 60 + 1 seconds, shown as "1d:01h:01m:01s"; Cheat is
        // expected to show the PlayerCheater mark.
        peer.Update(new PlayerInfo { Day = 12, Money = 5000, Gold = 42, PlayedTime = 90061, Cheat = true });
        Online.OpenChat(m_game);
        ChatMessage said = peer.Say("look at my profile " + name);
        try
        {
            // Each chat bubble is named "ChatMessage" plus the message ID, which is how the test
            // clicks it.
            Assert.True(m_game.WaitUntil(() => GameObject.Find("ChatMessage" + said.ID) != null), "no message");
            m_game.Do("click ChatMessage" + said.ID);
            m_game.Do("click ChatProfile");
            Assert.True(m_game.WaitUntil(() => Text("PlayerName") == name), "no profile");
            Assert.Equal(GameServer.Country, Text("PlayerCountry"));
            Assert.Equal("$5,000", Text("PlayerMoney"));
            Assert.Equal("Gold 42", Text("PlayerGold"));
            Assert.Equal("Played Time: 1d:01h:01m:01s", Text("PlayerPlayedTime"));
            Assert.NotNull(GameObject.Find("PlayerCheater"));
            Assert.NotNull(GameObject.Find("PlayerOnline"));
            m_game.Do("click PlayerInfoClose");
            Assert.Null(GameObject.Find("PlayerInfoPanel"));
        }
        finally
        {
            m_game.Do("click ChatClose");
            m_game.Settle();
        }
    }

    /// <summary>
    /// Returns null when the object or its text component is missing, so a comparison inside
    /// WaitUntil just fails until it appears.
    /// </summary>
    private static string Text(string name) => GameObject.Find(name)?.GetComponent<TextMeshProUGUI>()?.text;

    #endregion

    #region Ban

    /// <summary>
    /// A player game (no privileges: only the public channel) says something; the admin game bans it from the
    /// message's actions: the banned game shows why and goes offline, and its message leaves the admin's chat.
    /// </summary>
    [Fact]
    public void AdminBansAPlayerFromTheChat()
    {
        m_game.Settle();
        Online.EnsureNamed(m_game);
        string id = Online.NewId();
        string name = "Bad" + id;
        using var victim = new GameProcess(Online.NewDataDir(), Port, "ban-" + id);
        // RegisterIn names the separate game, which has no admin rights, unlike the fixture game.
        Online.RegisterIn(victim, name);
        victim.Send("click ScreenOnline");
        victim.Send("click OpenChat");
        // Channel buttons appear as "[ChannelPublic…]" in the screen text; the admin channel must
        // be absent for this player.
        string chat = Online.LookFresh(victim, s => s.Contains("[ChannelPublic"));
        Assert.Contains("[ChannelPublic", chat);
        Assert.DoesNotContain("[ChannelAdmins", chat);
        victim.Send("type ChatInput spam spam " + id);
        victim.Send("click ChatSend");

        Online.OpenChat(m_game);
        try
        {
            // Matching on the id-stamped text finds only this test's message, whatever else the
            // chat holds.
            Assert.True(m_game.WaitUntil(() => Online.Bubble(m => m.Text == "spam spam " + id) != null), "no message from the player");
            ChatMessage said = Online.Bubble(m => m.Text == "spam spam " + id).Message;
            m_game.Do("click ChatMessage" + said.ID);
            m_game.Do("click ChatBan");
            m_game.Do("type BanReason spamming " + id);
            m_game.Do("click BanConfirm");

            // The ban removes the banned player's message from the admin's open chat.
            Assert.True(m_game.WaitUntil(() => Online.Bubble(m => m.ID == said.ID) == null), "the message stays");
            string banned = Online.LookFresh(victim, s => s.Contains("You are banned"));
            Assert.Contains("You are banned", banned);
            Assert.Contains("spamming " + id, banned);
            using var other = new RawClient(Port);
            // A fresh raw client reads the banned player's profile by PlayerID until it reports
            // offline, for up to 5 seconds.
            Assert.True(m_game.WaitUntil(() => !other.Profile(said.PlayerID).Online, 5f), "the banned game stays online");
        }
        finally
        {
            m_game.Do("click ChatClose");
            m_game.Settle();
        }
    }

    #endregion

    #region Version check

    [Fact]
    public void AnotherServerVersionShowsTheUpdateScreenAndGoesOffline()
    {
        var log = new Online.ServerLog();
        // The server announces "9.9" while the game below is started as "1.0", so the versions
        // differ.
        var server = new GameServer(0, "9.9", null) { Log = log };
        server.Start();
        try
        {
            using var game = new GameProcess(Online.NewDataDir(), server.Port, "old-" + Online.NewId(), "1.0");
            Assert.Contains("A new version of the game is out", Online.LookFresh(game, s => s.Contains("A new version of the game is out")));
            Assert.True(log.WaitFor("#1 disconnected", 5f), log.ToString());
        }
        finally
        {
            server.Stop();
        }
    }

    #endregion

    #region Progress sync

    /// <summary>Every 5th day the game sends its progress; the server's record of the player then holds it.</summary>
    [Fact]
    public void EveryFifthDayTheProgressReachesTheServer()
    {
        m_game.Settle();
        Online.EnsureNamed(m_game);
        // Finds the next multiple of 5 above the current day: day 12 gives (12 / 5 + 1) * 5 = 15,
        // and day 15 gives 20.
        int day = ((int)GameFixture.Value("day") / 5 + 1) * 5;
        // Starting one day short means the day passed by earning reaches the multiple of 5; full
        // energy and hunger let the action run.
        GameFixture.SetValue("day", day - 1);
        GameFixture.SetValue("energy", GameFixture.Value("max_energy"));
        GameFixture.SetValue("hunger", GameFixture.Value("max_hunger"));
        GameFixture.SetValue("money", 4321);
        // The click is retried because the game ignores it while paused.
        Online.Retry(m_game, () => (int)GameFixture.Value("day") == day, "click CategoryGeneral", "click earn_some_money");
        // Money is read after the action because earning changes it.
        long money = Convert.ToInt64(GameFixture.Value("money"));

        using var other = new RawClient(Port);
        int me = LoginController.GetPlayerInfo().ID;
        Assert.True(m_game.WaitUntil(() => other.Profile(me).Day == day, 5f), "the day did not reach the server");
        Assert.Equal(money, other.Profile(me).Money);
        // PlayedTime must be positive and no more than the seconds since startup.
        Assert.InRange(other.Profile(me).PlayedTime, 1, (int)Time.realtimeSinceStartup);
        m_game.Settle();
    }

    #endregion

    #region Client reconnect

    /// <summary>The client counts failed attempts in a row, not connects: a link that drops again and again is made anew.</summary>
    [Fact]
    public void ClientReconnectsAfterEveryDrop()
    {
        m_game.Settle();
        Client client = Client.Instance;
        // One attempt short of the maximum: if the client counted connects rather than failures in
        // a row, the second drop would pass the limit and leave it offline.
        client.m_conntectionAttempts = client.m_maxConnectionAttempts - 1;
        for (int drop = 0; drop < 2; drop++)
        {
            // The new login's server time then finds no saved time, so the offline income stays for its own test.
            ObscuredPrefs.SetBool("offlineIncome_hasSevedTime", false);
            var link = client.TcpClient;
            // Shutting the socket down drops the link without the client closing it.
            link.Client.Shutdown(System.Net.Sockets.SocketShutdown.Both);
            // A new login is confirmed by a new TcpClient, a connected client and the time flag
            // set again by the login's server time.
            Assert.True(m_game.WaitUntil(() => client.TcpClient != link && client.Connected && ObscuredPrefs.GetBool("offlineIncome_hasSevedTime", false)), "no new login after drop " + drop);
        }
        m_game.Wait(1f);
        m_game.Settle();
    }

    [Fact]
    public void ClientLogsInAgainWhenTheServerComesBack()
    {
        var log = new Online.ServerLog();
        var server = new GameServer(0, "1.0", null) { Log = log };
        server.Start();
        // The port is kept so that a restarted server listens where the game reconnects.
        int port = server.Port;
        string device = "back-" + Online.NewId();
        using var game = new GameProcess(Online.NewDataDir(), port, device);
        try
        {
            Assert.True(log.WaitFor("Login " + device), log.ToString());
            server.Stop();
            var again = new Online.ServerLog();
            // A new log is used so that only a login after the restart counts.
            server = new GameServer(port, "1.0", null) { Log = again };
            server.Start();
            // 20 seconds leaves the client time for its reconnect attempts.
            Assert.True(again.WaitFor("Login " + device, 20f), again.ToString());
        }
        finally
        {
            // Stops whichever server the variable holds by then, the first or the restarted one.
            server.Stop();
        }
    }

    #endregion
}
