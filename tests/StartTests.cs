/*
 * Checks the shared game's first screen: the English header and action labels, the dark color
 * scheme, and then that money, gold, energy and mood set through the fixture show in the header.
 */
using Xunit;

[Collection("Game")]
public class StartTests
{
    private readonly GameFixture m_game;

    public StartTests(GameFixture game)
    {
        m_game = game;
    }

    [Fact]
    public void StartShowsHeaderAndActionsInEnglish()
    {
        string screen = m_game.Look();
        foreach (string shown in new[] { "GOLD", "DAY", "ENERGY", "MOOD", "HUNGER", "General", "[earn_some_money]", "E A R N   S O M E   M O N E Y" })
            Assert.Contains(shown, screen);
        Assert.Same(GameController.Instance.Dark, GameController.Instance.CurrentColorScheme);

        m_game.Settle();
        PlayKit.Needs(50f);
        GameFixture.SetValue("money", 1234f);
        GameFixture.SetValue("gold", 7f);
        GameFixture.SetValue("energy", 42f);
        // The three seconds let the money counter, which eases, reach the value that was set.
        m_game.Wait(3f);
        screen = m_game.Look();
        // Money shows with a thousands separator, and MOOD shows the 50 set by Needs.
        foreach (string shown in new[] { "$1,234\n", "GOLD: 7\n", "DAY: " + Player.Instance.Day + "\n", "ENERGY\n42\n100\n", "MOOD\n50\n100\n" })
            Assert.Contains(shown, screen);
        PlayKit.Needs(50f);
        m_game.Settle();
    }
}
