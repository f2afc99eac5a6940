using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

/// <summary>
/// Quit and start again restores the game, and restart, each through the game as its
/// own process. The games play offline (a loopback port nobody listens on), so no server pop-up
/// comes between the taps; earn_some_money is left out, as it may start the coins game.
/// </summary>
public class SaveTests
{
    private static readonly string[] s_screens = { "ScreenMain", "ScreenItems", "ScreenActivities", "ScreenJobs", "ScreenObjectives", "ScreenEvents" };

    private static readonly Regex s_money = new Regex(@"^\$[\d,]+$");

    private static readonly Regex s_impactIcon = new Regex(@"\[Impact(Positive|Negative)\(Clone\)\]\n  [+-]\n");

    private readonly string m_data = Directory.CreateTempSubdirectory("save-test").FullName;

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private GameProcess Start() => new GameProcess(m_data, FreePort(), "save-test-device");

    /// <summary>Taps each name, closing the objective notification a tap may bring (it pauses the game).</summary>
    private static void Play(GameProcess game, params string[] names)
    {
        foreach (string name in names)
        {
            game.Send("click " + name);
            game.Send("click GreatClose");
        }
    }

    /// <summary>
    /// After settle seconds (for the progress pop-ups of the last taps to fade), what the given screens (by
    /// default every screen showing the game's state) show below the header's money: the money counter,
    /// which eases, is returned apart, the money-per-day line is dropped, and so are the notifications
    /// above the money (event notifications never leave, see the report on CanvasGroup.alpha).
    /// </summary>
    private static string Survey(GameProcess game, string tag, float settle, out int money, params string[] screens)
    {
        screens = screens.Length > 0 ? screens : s_screens;
        game.Send("wait " + settle.ToString(CultureInfo.InvariantCulture));
        foreach (string screen in screens)
        {
            // The objectives list shows its empty text from its own Update, a frame after it is shown.
            game.Send("click " + tag + "|");
            game.Send("click " + screen);
            game.Send("wait 0.1");
            game.Send("look");
        }
        game.Send("click " + tag + "|");
        game.Send("click ScreenMain");
        string marker = "click: nothing active named '" + tag + "|' takes clicks";
        var clock = Stopwatch.StartNew();
        while (Regex.Matches(game.Output, Regex.Escape(marker)).Count <= screens.Length && clock.Elapsed.TotalSeconds < 30)
            Thread.Sleep(100);
        string[] pages = game.Output.Split(marker);
        Assert.True(pages.Length == screens.Length + 2, "no survey " + tag + " in:\n" + game.Output);
        money = -1;
        var shown = new StringBuilder();
        for (int i = 1; i <= screens.Length; i++)
        {
            string[] lines = pages[i].Split('\n').Select(l => l.TrimEnd())
                .Where(l => !l.StartsWith("click:") && !l.StartsWith("Warning:") && !l.StartsWith("   at ") && !l.EndsWith("/ Day"))
                .SkipWhile(l => !s_money.IsMatch(l)).ToArray();
            Assert.True(lines.Length > 0, "no header on " + screens[i - 1] + ":\n" + pages[i]);
            money = money < 0 ? int.Parse(lines[0].Substring(1).Replace(",", "")) : money;
            // Open objectives are listed first at the start, but a row opened in play stays where it was.
            IEnumerable<string> rows = screens[i - 1] == "ScreenObjectives" ? lines.Skip(1).OrderBy(l => l, StringComparer.Ordinal) : lines.Skip(1);
            // The header's impact icons stand in the order their impacts started, which a load does not keep
            // (a random flu may start before or after the party's good mood): they are compared in sorted order.
            string page = string.Join("\n", rows) + "\n";
            var icons = s_impactIcon.Matches(page).Select(m => m.Value).OrderBy(v => v, StringComparer.Ordinal);
            shown.Append(s_impactIcon.Replace(page, "")).AppendLine(string.Concat(icons));
        }
        return shown.ToString();
    }

    private static void WaitForExit(GameProcess game)
    {
        var clock = Stopwatch.StartNew();
        while (!game.Output.Contains("Application quit") && clock.Elapsed.TotalSeconds < 15)
            Thread.Sleep(100);
        Thread.Sleep(500);
    }

    /// <summary>A new start of the game in the same folder shows what was surveyed, with the money.</summary>
    private void StartsAgainAs(string shown, int money)
    {
        using (GameProcess game = Start())
        {
            string again = Survey(game, "again", 0.5f, out int againMoney);
            Assert.Equal(shown, again);
            Assert.InRange(againMoney, money - 2, money + 2);
            game.Quit();
        }
    }

    [Fact]
    public void QuitAndStartAgainRestoresTheGame()
    {
        string played, saved;
        int playedMoney, savedMoney;
        using (GameProcess game = Start())
        {
            Play(game, "CategoryShop", "take_job_courier", "buy_uniform", "learn_guitar", "CategoryGeneral", "practice_guitar",
                "deliver_parcels", "CategoryShop", "buy_phone", "CategoryGeneral", "play_games", "go_to_party", "watch_tv");
            played = Survey(game, "played", 3.5f, out playedMoney);
            game.Send("click ScreenSettings");
            game.Send("click Exit");
            WaitForExit(game);
        }
        Assert.Contains("DAY: 10", played);
        Assert.Contains("P H O N E :   O L D   P H O N E", played);
        Assert.Contains("G U I T A R :   A M A T E U R", played);
        Assert.Contains("P O S T :   J U N I O R   C O U R I E R", played);
        Assert.Contains("[Sell_item_uniform]", played);
        Assert.Contains("[ImpactPositive(Clone)]", played);

        using (GameProcess game = Start())
        {
            string restored = Survey(game, "restored", 0.5f, out int restoredMoney);
            Assert.Equal(played, restored);
            Assert.InRange(restoredMoney, playedMoney - 2, playedMoney + 2);

            // The job held is restored too: quitting it takes it away.
            Play(game, "play_games", "practice_guitar", "ScreenJobs", "Quit_job_courier", "ScreenMain");
            saved = Survey(game, "saved", 3.5f, out savedMoney);
            game.Send("pause");
            game.Quit();
        }
        Assert.Contains("DAY: 12", saved);
        Assert.DoesNotContain("J U N I O R   C O U R I E R", saved);

        StartsAgainAs(saved, savedMoney);
    }

    [Fact]
    public void RestartAsksFirstThenStartsANewGameThatStaysNew()
    {
        string fresh;
        int freshMoney;
        using (GameProcess game = Start())
        {
            fresh = Survey(game, "fresh", 0.5f, out freshMoney);
            Play(game, "CategoryShop", "take_job_courier", "buy_uniform", "learn_guitar", "CategoryGeneral", "practice_guitar");
            game.Send("click ScreenSettings");
            game.Send("click Restart");
            Assert.True(game.LookFor("Start a new game? All progress will be lost."));
            game.Send("click ConfirmNo");
            string kept = Survey(game, "kept", 0f, out _, "ScreenMain");
            Assert.Contains("DAY: 5", kept);
            Assert.Contains("P O S T :   J U N I O R   C O U R I E R", kept);

            game.Send("click ScreenSettings");
            game.Send("click Restart");
            int restartAt = game.Output.Length;
            game.Send("click ConfirmYes");
            string restarted = Survey(game, "restarted", 3f, out int restartedMoney);
            Assert.DoesNotContain("/ Day", game.Output.Substring(restartAt)); // the new game has no money change yet
            Assert.Equal(fresh, restarted);
            Assert.InRange(restartedMoney, freshMoney - 2, freshMoney + 2);
            // The new game holds no job of the old one, so it can take one.
            Play(game, "ScreenMain", "CategoryShop", "take_job_courier");
            Assert.Contains("P O S T :   J U N I O R   C O U R I E R", Survey(game, "hired", 0.5f, out _, "ScreenMain"));
            Play(game, "ScreenSettings", "Restart", "ConfirmYes");
            game.Quit();
        }

        StartsAgainAs(fresh, freshMoney);
    }

    [Fact]
    public void RestartEndsTheImpactsOfTheOldGame()
    {
        using (GameProcess game = Start())
        {
            Play(game, "go_to_party");
            Assert.Contains("[ImpactPositive(Clone)]", Survey(game, "party", 0.5f, out _, "ScreenMain"));
            game.Send("click ScreenSettings");
            game.Send("click Restart");
            game.Send("click ConfirmYes");
            // The new game has no impact running, so its header shows no impact icon.
            Assert.DoesNotContain("[ImpactPositive(Clone)]", Survey(game, "restarted", 0.5f, out _, "ScreenMain"));
            game.Quit();
        }
    }
}
