/*
 * These tests cover the day a tap advances, run inside PlayKit.Quiet with needs at 50. They check
 * the daily commands of owned items, activities and the job (scaled by count), an impact's
 * remaining duration, a random event forced to happen, the days_to_die countdown and the save on
 * day 10. Needs are set back to 50 after each Quiet block ends.
 */
using System.IO;
using Xunit;

/// <summary>The day a tap advances: daily commands (scaled by count), impacts, random events, needs, autosave.</summary>
[Collection("Game")]
public class DayTests
{
    private readonly GameFixture m_game;

    public DayTests(GameFixture game)
    {
        m_game = game;
    }

    private static float V(string state) => GameFixture.Value(state);

    private static void Set(string state, float value) => GameFixture.SetValue(state, value);

    [Fact]
    public void ADayRunsTheDailyCommandsOfWhatIsOwnedScaledByCountTicksImpactsAndRollsEvents()
    {
        m_game.Settle();
        using (PlayKit.Quiet())
        {
            PlayKit.Needs(50f);
            // From day 7, the tap advances to day 8.
            Set("day", 7f);
            for (int i = 0; i < 3; i++)
                Player.Instance.AddItem("item_phone");
            Player.Instance.AddActivity("activity_gym");
            Player.Instance.AddJob("job_courier");
            Impact goodMood = GameData.GetImpact("impact_good_mood");
            goodMood.AddImpact();
            State wallet = GameData.GetEvent("event_found_wallet").GetState("happened");
            // A chance of 1 makes the wallet event certain on this day. Quiet's Undo writes back
            // the chance it stored before this change.
            GameData.GetEvent("event_found_wallet").GetState("chance").Value = 1f;
            Entity gym = GameData.GetActivity("activity_gym");
            float found = wallet.Value, gymExperience = gym.Experience;
            Set("money", 100f);

            m_game.Tap("earn_some_money");

            Assert.Equal(8f, V("day"));
            Assert.Equal(100f + 20f - 5f + 30f + 100f, V("money"));  // tap, gym, courier, wallet found
            Assert.Equal(50f + 3 * 1f + 1f - 2f + 5f, V("mood"));   // 3 phones, gym, courier, good mood
            Assert.Equal(50f - 2f + 2f, V("energy"));               // tap, good mood
            Assert.Equal(48f, V("hunger"));
            Assert.Equal(gymExperience + 2f, gym.Experience);
            // One day has been ticked off the good mood impact.
            Assert.Equal(2, goodMood.DurationLeft);
            Assert.Equal(found + 1f, wallet.Value);
        }
        PlayKit.Needs(50f);
    }

    [Fact]
    public void ANeedAtZeroWarnsWithTheDaysLeftAndTheCountResetsOnceAllNeedsAreMet()
    {
        m_game.Settle();
        using (PlayKit.Quiet())
        {
            PlayKit.Needs(50f);
            Set("hunger", 0f);
            m_game.Tap("watch_tv");
            // With hunger at 0, days_to_die drops from 5 to 4 and the starving warning names the 4
            // days.
            Assert.Equal(4f, V("days_to_die"));
            Assert.Contains("You are starving! You will die in 4 days if nothing changes.", m_game.Look());

            Set("days_to_die", 1f);
            m_game.Tap("watch_tv");
            // From 1 the count reaches 0, and no warning with "0 days" is shown.
            Assert.Equal(0f, V("days_to_die"));
            Assert.DoesNotContain("die in 0 days", m_game.Look());

            Set("hunger", 50f);
            m_game.Tap("watch_tv");
            // Once every need is above 0, the count resets to 5.
            Assert.Equal(5f, V("days_to_die"));
        }
        PlayKit.Needs(50f);
    }

    [Fact]
    public void EveryFifthDaySavesTheGame()
    {
        m_game.Settle();
        using (PlayKit.Quiet())
        {
            PlayKit.Needs(50f);
            string save = Path.Combine(m_game.DataDir, "savegame.json");
            // Day 8 becomes 9 with no save. The next tap reaches day 10, a multiple of 5, which
            // saves.
            Set("day", 8f);
            // The save file is deleted first, so its existence later proves a new save happened.
            File.Delete(save);
            m_game.Tap("watch_tv");
            Assert.False(File.Exists(save));
            m_game.Tap("watch_tv");
            // The save stores the day under the key "player.day".
            Assert.Contains("\"player.day\": 10.0", File.ReadAllText(save));
        }
    }
}
