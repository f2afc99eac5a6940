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
    }
}
