using System;
using System.IO;
using System.Linq;
using System.Threading;
using CodeStage.AntiCheat.ObscuredTypes;
using LS3Client;
using LS3ServerLib;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The daily bonus and the offline income, both from the server's time.</summary>
[Collection("Game")]
public class DailyBonusTests
{
    private readonly GameFixture m_game;

    public DailyBonusTests(GameFixture game)
    {
        m_game = game;
    }

    #region Daily bonus

    [Fact]
    public void NextDayBonusContinuesTheStreak()
    {
        m_game.Settle();
        GameFixture.SetValue("money", 0f); // $15,000 stays below an objective whose pop-up would pause the game
        AskServerTime(DateTime.Now.Date.AddDays(-1), 1);
        float money = GameFixture.Value("money");
        Assert.True(Shown(), "no daily bonus");
        Assert.Equal("DAY: 2", Text("DailyBonusDay"));
        Assert.Equal("$15,000", Text("DailyBonusText"));
        Assert.Equal(money + 15000f, GameFixture.Value("money"));
        Assert.Equal(2, ObscuredPrefs.GetInt("daily_day_in_row", 0));
        m_game.Do("click DailyBonusClose");
        Assert.False(GameController.Instance.IsPaused());
        m_game.Settle();
    }

    [Fact]
    public void SameDayGivesNoSecondBonus()
    {
        m_game.Settle();
        AskServerTime(DateTime.Now.Date, 3);
        float money = GameFixture.Value("money");
        Assert.False(Shown(2f), "a second bonus the same day");
        Assert.Equal(money, GameFixture.Value("money"));
        m_game.Settle();
    }

    /// <summary>Days 3, 4 and 5 of a streak give gold, a fifth more of each maximum, three elixirs; then day 1 again.</summary>
    [Fact]
    public void StreakRewardsOfDaysThreeToFiveThenBackToOne()
    {
        m_game.Settle();
        float gold = GameFixture.Value("gold");
        Claim(2, 3);
        Assert.Equal(gold + 1f, GameFixture.Value("gold"));

        float energy = GameFixture.Value("max_energy"), mood = GameFixture.Value("max_mood"), hunger = GameFixture.Value("max_hunger");
        Claim(3, 4);
        Assert.Equal(energy * 1.2f, GameFixture.Value("max_energy"), 3);
        Assert.Equal(mood * 1.2f, GameFixture.Value("max_mood"), 3);
        Assert.Equal(hunger * 1.2f, GameFixture.Value("max_hunger"), 3);

        float elixirs = (float)GameData.GetItem("item_elixir_of_youth").GetState("count").Value;
        Claim(4, 5);
        Assert.Equal(elixirs + 3f, (float)GameData.GetItem("item_elixir_of_youth").GetState("count").Value);

        float money = GameFixture.Value("money");
        Claim(5, 1);
        Assert.Equal(money + 1000f, GameFixture.Value("money"));
        m_game.Settle();
    }

    /// <summary>
    /// Two days away still continues the streak; more than two restart it at day 1, also in a game that gave a
    /// streak day before.
    /// </summary>
    [Fact]
    public void LongerGapRestartsTheStreak()
    {
        m_game.Settle();
        Claim(1, 2, 2);
        AskServerTime(DateTime.Now.Date.AddDays(-3), 2);
        float money = GameFixture.Value("money");
        Assert.True(Shown(), "no daily bonus");
        Assert.Equal("DAY: 1", Text("DailyBonusDay"));
        Assert.Equal(money + 1000f, GameFixture.Value("money"));
        m_game.Do("click DailyBonusClose");
        m_game.Settle();
    }

    /// <summary>The bonus `daysAgo` days ago was day `streak`: today's must be day `expected`.</summary>
    private void Claim(int streak, int expected, int daysAgo = 1)
    {
        AskServerTime(DateTime.Now.Date.AddDays(-daysAgo), streak);
        Assert.True(Shown(), "no daily bonus after day " + streak);
        Assert.Equal("DAY: " + expected, Text("DailyBonusDay"));
        m_game.Do("click DailyBonusClose");
        m_game.Settle();
    }

    /// <summary>
    /// The last bonus in the prefs the game reads, then the game's own request of the server's time; returns once
    /// the answer is in, with a pop-up of an earlier answer closed (the new one waits 5 seconds).
    /// </summary>
    private void AskServerTime(DateTime lastBonus, int streak)
    {
        ObscuredPrefs.SetString("daily_last_session", lastBonus.ToBinary().ToString());
        ObscuredPrefs.SetInt("daily_day_in_row", streak);
        using (var time = new WaitServerMessage(MessageType.TIME))
        {
            UnityEngine.Object.FindObjectOfType<DailyBonus>().OnConnected();
            Assert.True(m_game.WaitUntil(() => time.IsDone, 5f), "no server time");
        }
        m_game.Settle();
    }

    private bool Shown(float seconds = 10f) => m_game.WaitUntil(() => GameObject.Find("DailyBonusPanel") != null, seconds);

    private static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

    #endregion

    #region Offline income

    /// <summary>
    /// A job, a time machine and a server time saved 20000 minutes ago (past the last tier): the next server
    /// time pays the job's daily money × (10×20 + 60×10 + 1440×2 + 4320 + 10080/3). The game pays once per run,
    /// so the next time comes from a new login, as after a restart.
    /// </summary>
    [Fact]
    public void OfflineIncomeWithJobAndTimeMachinePaysOnTheNextLogin()
    {
        m_game.Settle();
        Online.EnsureNamed(m_game);
        bool tookJob = Player.Instance.CurrentJob == null;
        if (tookJob)
            Online.Retry(m_game, () => Player.Instance.CurrentJob != null, "click CategoryShop", "click take_job_courier");
        if ((float)GameData.GetItem("time_machine").GetState("count").Value < 1f)
        {
            GameFixture.SetValue("gold", GameFixture.Value("gold") + 20f);
            Online.Retry(m_game, () => (float)GameData.GetItem("time_machine").GetState("count").Value == 1f, "click CategoryInapp", "click buy_time_machine");
        }
        float income = Player.Instance.CurrentJob.DailyCommands.OfType<PlayerCommand>().First(c => c.State == "money").Value;
        try
        {
            ObscuredPrefs.SetBool("offlineIncome_hasSevedTime", true);
            ObscuredPrefs.SetString("offlineIncome_savedTime", DateTime.Now.AddMinutes(-20000).ToBinary().ToString());
            m_game.Settle();
            float money = GameFixture.Value("money");
            UnityEngine.Object.FindObjectOfType<LoginController>().OnConnected();
            Assert.True(m_game.WaitUntil(() => GameObject.Find("OfflineIncomePanel") != null), "no offline income");
            Assert.Equal(money + income * 11360f, GameFixture.Value("money"));
            Assert.EndsWith("+$" + (income * 11360f).ToString("#,0"), Text("OfflineIncomeText"));
            m_game.Do("click OfflineIncomeClose");
        }
        finally
        {
            m_game.Settle();
            if (tookJob)
            {
                m_game.Do("click ScreenJobs");
                m_game.Do("click Quit_job_courier");
                m_game.Settle();
            }
        }
    }

    /// <summary>A game of its own that holds a job but no time machine: its offline time pays nothing.</summary>
    [Fact]
    public void OfflineIncomeWithoutATimeMachinePaysNothing()
    {
        string dir = Online.NewDataDir();
        File.WriteAllText(Path.Combine(dir, "savegame.json"), "{\"States\":{\"job.job_courier.count\":1,\"player.money\":200}}");
        Online.EditPrefs(dir, prefs =>
        {
            prefs["Ints"]["offlineIncome_hasSevedTime"] = 1;
            prefs["Strings"]["offlineIncome_savedTime"] = DateTime.Now.AddMinutes(-20000).ToBinary().ToString();
        });
        using var game = new GameProcess(dir, m_game.Server.Port, "offline-" + Online.NewId());
        Assert.Contains("[NicknameLater]", Online.LookFresh(game, s => s.Contains("[NicknameLater]")));
        game.Send("click NicknameLater");
        Thread.Sleep(3000);
        string screen = Online.LookFresh(game, s => s.Contains("[earn_some_money]"));
        Assert.Contains("P O S T :   J U N I O R   C O U R I E R", screen);
        Assert.DoesNotContain("[OfflineIncomeClose]", screen);
    }

    #endregion
}
