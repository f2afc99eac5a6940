using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class IncomeBonusTests : CalmGameTest
{
    public IncomeBonusTests(GameFixture game) : base(game)
    {
    }

    private const int c_fastTaps = 30;

    /// <summary>Taps earn_some_money every 0.2 s for six seconds (a bonus run measures its tap rate after five).</summary>
    private void TapFast()
    {
        for (int i = 0; i < c_fastTaps; i++)
        {
            GameFixture.SetValue("energy", 100);
            GameFixture.SetValue("hunger", 100);
            Tap("earn_some_money");
            m_game.Wait(0.15f);
        }
    }

    /// <summary>What a day does to money by itself (owned things), the bonus run of an earlier tap over first.</summary>
    private float MoneyOfADay()
    {
        Ready(("energy", 100), ("hunger", 100));
        m_game.Wait(5f);
        float money = Value("money");
        GameController.Instance.DayTick();
        return Value("money") - money;
    }

    [Fact]
    public void FastTappingPaysABonusWhenTheTapsStop()
    {
        float day = MoneyOfADay(), money = Value("money");
        TapFast();
        Assert.Contains("FAST TAP BONUS", m_game.Look());
        m_game.Wait(5f);
        Assert.True(Value("money") - money > c_fastTaps * (20 + day) + 20, "no bonus paid");
    }

    [Fact]
    public void LoneTapAfterAFastRunPaysNoBonus()
    {
        // A new run starts at x1; the rate measured in an ended run must not raise it.
        Ready();
        TapFast();
        float day = MoneyOfADay(), money = Value("money");
        Tap("earn_some_money");
        m_game.Wait(5f);
        Assert.Equal(money + 20 + day, Value("money"));
    }

    [Fact]
    public void LeavingTheMainScreenKeepsOneFastTapHandler()
    {
        // Each handler counts every tap into the bonus sum and the tap rate.
        Ready();
        GameAction earn = GameData.GetAction("earn_some_money");
        int handlers = earn.OnAction.GetInvocationList().Count(d => d.Target is EarnMoneyBonus);
        m_game.Do("click ScreenItems");
        m_game.Do("click ScreenMain");
        Assert.Equal(handlers, earn.OnAction.GetInvocationList().Count(d => d.Target is EarnMoneyBonus));
    }

    [Fact]
    public void CaughtCoinOfTheFallingCoinsGameIsPaidWhenItEnds()
    {
        Ready(("energy", 100), ("hunger", 100));
        FallingCoins.Instance.GameChance = 1f;
        m_game.Do("click earn_some_money");
        Assert.Contains("Catch the coins!", m_game.Look());
        Assert.Equal("3", Text("CoinsLives"));
        Assert.True(GameController.Instance.IsPaused());

        m_game.Wait(1.5f);
        m_game.Do("click Coin(Clone)");
        float caught = float.Parse(Text("CoinsMoney").Replace("$", ""), NumberStyles.Number, CultureInfo.InvariantCulture);
        Assert.True(caught == 20f || caught == 100f, "caught " + caught);
        float money = Value("money");
        FallingCoins.Instance.StopGame();
        Assert.Equal(money + caught, Value("money"));
        Assert.False(GameController.Instance.IsPaused());
        // Settle stops the game at every test, which would pay this catch again: leave a game of nothing caught.
        FallingCoins.Instance.StartGame();
        FallingCoins.Instance.StopGame();
    }

    [Fact]
    public void FallingCoinsGameEndsByItselfAfterThreeCoinsAreLost()
    {
        Ready(("energy", 100), ("hunger", 100));
        FallingCoins.Instance.GameChance = 1f;
        m_game.Do("click earn_some_money");
        FallingCoins.Instance.GameChance = 0f;
        Assert.NotNull(GameObject.Find("CoinsGame"));
        m_game.Wait(25f);
        Assert.Equal("0", FallingCoins.Instance.LivesLeft.text);
        Assert.Null(GameObject.Find("CoinsGame"));
        Assert.False(GameController.Instance.IsPaused());
    }

    [Fact]
    public void RewardVideoDoublesIncomeForItsDuration()
    {
        Ready(("energy", 100), ("hunger", 100));
        GameAction earn = GameData.GetAction("earn_some_money");
        m_game.Do("click ScreenBank");
        m_game.Wait(2.5f);
        Assert.True(Interactable("WatchVideo"));
        GameObject button = GameObject.Find("WatchVideo");
        GameObject gone = UnityEngine.Object.Instantiate(button, button.transform.parent);
        m_game.Wait(0.1f);
        UnityEngine.Object.Destroy(gone); // a destroyed button no longer takes the reward
        m_game.Wait(0.1f);
        AdController.Instance.rewardVideoIOS = "ios-video";
        Host.Platform = RuntimePlatform.IPhonePlayer;
        var logged = GameFixture.Logged(() => m_game.Do("click WatchVideo"));
        Host.Platform = RuntimePlatform.LinuxPlayer;
        Assert.Contains(("Ads: reward video ios-video loaded", LogType.Log), logged);
        Assert.Equal("05:00", Text("WatchVideoTimer"));
        float money = Value("money");
        earn.Do();
        Assert.Equal(money + 40, Value("money"));

        m_game.Wait(3f);
        Assert.False(Interactable("WatchVideo")); // no second video while one runs
        m_game.Wait(300f);
        money = Value("money");
        earn.Do();
        Assert.Equal(money + 20, Value("money"));
        Assert.True(Interactable("WatchVideo"));
    }

    [Fact]
    public void FastTappingRightAfterARestartPaysAFullRunsBonus()
    {
        Ready();
        m_game.Wait(5f); // a restart with no bonus run going
        m_game.Do("click ScreenSettings");
        m_game.Do("click Restart");
        m_game.Do("click ConfirmYes");
        float day = MoneyOfADay(), money = Value("money");
        TapFast();
        m_game.Wait(5f);
        float bonus = Value("money") - money - c_fastTaps * (20 + day);
        Assert.True(bonus > c_fastTaps * 10, "bonus " + bonus);
    }
}
