/*
 * These tests exercise the bank screen through helpers of the CalmGameTest base: Ready, Value,
 * Text, Interactable and the shared m_game. They cover opening the bank panel, which pauses the
 * game, depositing and withdrawing, interest after a full year of day ticks, and exchanging gold
 * for money. Balances are read back from the panel's text.
 */
using System.Globalization;
using Xunit;

[Collection("Game")]
public class BankTests : CalmGameTest
{
    public BankTests(GameFixture game) : base(game)
    {
    }

    /// <summary>The balance the open bank panel shows ("$1,100").</summary>
    private static float Balance() => float.Parse(Text("BankBalance").Replace("$", ""), NumberStyles.Number, CultureInfo.InvariantCulture);

    private float OpenBank()
    {
        // The panel opens from the bank screen. OpenBank returns the balance shown at that moment.
        m_game.Do("click ScreenBank");
        m_game.Do("click BankOpen");
        return Balance();
    }

    [Fact]
    public void DepositAndWithdrawMoveMoneyAndButtonsFollowTheAmount()
    {
        Ready(("money", 1000));
        float bank = OpenBank();
        Assert.True(GameController.Instance.IsPaused());
        Assert.Contains("INTEREST RATE +10% / year", m_game.Look());

        m_game.Do("type BankAmount 150");
        Assert.True(Interactable("BankDeposit"));
        // Withdraw is enabled only when the bank already holds money.
        Assert.Equal(bank > 0, Interactable("BankWithdraw"));
        m_game.Do("click BankDeposit");
        Assert.Equal(850f, Value("money"));
        Assert.Equal(bank + 150, Balance());
        Assert.True(Interactable("BankWithdraw"));

        // $2000 is more than the $850 in hand, so deposit is disabled while withdraw stays
        // enabled.
        m_game.Do("type BankAmount 2000");
        Assert.False(Interactable("BankDeposit"));
        Assert.True(Interactable("BankWithdraw"));
        // An empty amount, and likewise a non-numeric one, disables both buttons.
        m_game.Do("type BankAmount");
        Assert.False(Interactable("BankDeposit") || Interactable("BankWithdraw"));
        m_game.Do("type BankAmount abc");
        Assert.False(Interactable("BankDeposit") || Interactable("BankWithdraw"));

        m_game.Do("type BankAmount 150");
        m_game.Do("click BankWithdraw");
        Assert.Equal(1000f, Value("money"));
        Assert.Equal(bank, Balance());
        m_game.Do("click BankClose");
        Assert.False(GameController.Instance.IsPaused());
    }

    [Fact]
    public void InterestComesAfterAFullPeriodAndAWithdrawalIsCappedToTheBalance()
    {
        Ready(("money", 1000));
        float bank = OpenBank() + 1000;
        m_game.Do("type BankAmount 1000");
        m_game.Do("click BankDeposit");
        m_game.Do("click BankClose");

        // 365 ticks pay no interest yet. The 366th pays 10%: a balance of 1000 becomes 1100.
        for (int day = 0; day < 365; day++)
            GameController.Instance.DayTick();
        Assert.Equal(bank, OpenBank());
        m_game.Do("click BankClose");
        GameController.Instance.DayTick();
        Assert.Equal(bank * 1.1f, OpenBank(), 0);

        // Money goes to 0 so that, after the oversized withdrawal, money equals exactly what the
        // balance held.
        GameFixture.SetValue("money", 0);
        m_game.Do("type BankAmount 99999999");
        m_game.Do("click BankWithdraw");
        Assert.Equal(bank * 1.1f, Value("money"), 0);
        Assert.Equal(0f, Balance());
    }

    [Fact]
    public void ExchangeGoldTurnsOneGoldIntoMoneyOnlyWhenGoldIsThere()
    {
        // The gold count is kept so it can be restored at the end for later tests in the shared
        // game.
        float gold = Value("gold");
        Ready(("money", 1000), ("gold", 1));
        m_game.Do("click ScreenBank");
        Assert.True(Interactable("ExchangeGold"));
        Assert.Equal("+$500", Text("ExchangeGoldMoney"));

        m_game.Do("click ExchangeGold");
        Assert.Equal(0f, Value("gold"));
        Assert.Equal(1500f, Value("money"));
        Assert.False(Interactable("ExchangeGold"));

        // Called directly with 0 gold, the exchange leaves both gold and money unchanged.
        ExchangeGoldToMoney.ExchangeGold();
        Assert.Equal(0f, Value("gold"));
        Assert.Equal(1500f, Value("money"));
        GameFixture.SetValue("gold", gold);
    }
}
