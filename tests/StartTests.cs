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
        Assert.Contains("GOLD", screen);
        Assert.Contains("DAY", screen);
        Assert.Contains("[earn_some_money]", screen);
    }
}
