/*
 * Checks random events, their notifications and event logs, and timed impacts with their icons and
 * info panel. The tests build on CalmGameTest, which holds every event's chance at zero, so only
 * an event a test arms can fire. A test arms an event by setting its chance state to 1. It then
 * either taps an action, whose day roll runs the events, or calls GameEvent.Do directly. Results
 * are read through the event's "happened" counter, gold or money deltas and the printed screen.
 * Impacts are first run down to zero days with Ended, so each test starts from a known duration.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class EventImpactTests : CalmGameTest
{
    public EventImpactTests(GameFixture game) : base(game)
    {
    }

    /// <summary>
    /// Each firing raises this counter by one, so the tests compare it before and after a tap.
    /// </summary>
    private static float Happened(string id) => GameData.GetEvent(id).GetState("happened").Value;

    /// <summary>
    /// Only raises the day; a later day left by another test is kept.
    /// </summary>
    private static void AtLeastDay(int day)
    {
        if (Player.Instance.Day < day)
            GameFixture.SetValue("day", day);
    }

    /// <summary>The impact with no days left (its own removal, a period at a time).</summary>
    private static Impact Ended(string id)
    {
        Impact impact = GameData.GetImpact(id);
        // An impact already at zero days is returned untouched.
        while (impact.DurationLeft > 0)
            impact.RemoveImpact();
        return impact;
    }

    /// <summary>The icon held down: the info panel shows while the pointer is down on it.</summary>
    private static ImpactIcon Icon(string name) => GameObject.Find(name)?.GetComponent<ImpactIcon>();

    [Fact]
    public void PartyFiresNewFriendEventWithNotificationAndLogRow()
    {
        Ready(("money", 1000), ("energy", 100), ("mood", 50));
        float happened = Happened("event_new_friend");
        // EventLogs can be null before any row exists, hence the default of 0; Skip(logs) later
        // looks only at rows added by this tap.
        int day = Player.Instance.Day, logs = NotificationCenter.Instance.EventLogs?.Count ?? 0;

        m_game.Do("click go_to_party");
        Assert.Equal(happened + 1, Happened("event_new_friend"));
        Assert.Contains("YOU MET A NEW FRIEND AT THE PARTY!", m_game.Look());
        Assert.Contains(NotificationCenter.Instance.EventLogs.Skip(logs), l => l.TextID1 == "event_new_friend" && l.Day == day);

        // Ready closes the notification pop-up before switching to the events screen.
        Ready();
        m_game.Do("click ScreenEvents");
        Assert.Contains("YOU MET A NEW FRIEND AT THE PARTY!\nDAY: " + day, m_game.Look());
    }

    [Fact]
    public void RandomEventRollsOnTheDayAndRunsItsCommands()
    {
        AtLeastDay(4);
        Ready(("money", 1000), ("hunger", 50));
        float money = Value("money");
        Tap("eat");
        // The money change of an eat without the wallet event. The second eat must differ from it
        // by exactly the wallet's 100.
        float plainDay = Value("money") - money;

        // A chance of 1 makes the event fire on the day roll of the next tap.
        GameData.GetEvent("event_found_wallet").GetState("chance").Value = 1f;
        float happened = Happened("event_found_wallet");
        Ready(("hunger", 50));
        money = Value("money");
        Tap("eat");
        Assert.Equal(happened + 1, Happened("event_found_wallet"));
        Assert.Equal(plainDay + 100, Value("money") - money);
        Assert.Contains("YOU FOUND A WALLET WITH $100!", m_game.Look());
    }

    [Fact]
    public void GreatEventShowsGreatNotificationWhoseShareGivesOneGold()
    {
        AtLeastDay(11);
        Ready(("money", 500)); // the savings objective settles here, not with the win
        GameEvent lottery = GameData.GetEvent("event_lottery_win");
        // Resetting happened to 0 keeps the event's max count from blocking this win.
        lottery.GetState("happened").Value = 0f;
        lottery.GetState("chance").Value = 1f;
        float gold = Value("gold");

        lottery.Do(); // the day's roll
        m_game.Wait(0.5f);
        // The win pays 5 gold, and sharing pays one more, so the total reaches gold + 6.
        Assert.Equal(gold + 5, Value("gold"));
        Assert.Contains("YOU WON THE LOTTERY!\n[FacebookShare]", m_game.Look());
        // The great notification pauses the game until GreatClose is clicked.
        Assert.True(GameController.Instance.IsPaused());

        m_game.Do("click FacebookShare");
        Assert.Equal(gold + 6, Value("gold"));
        // The share button is removed after one use, so the extra gold is paid once.
        Assert.Null(GameObject.Find("FacebookShare"));
        m_game.Do("click GreatClose");
        Assert.False(GameController.Instance.IsPaused());
    }

    [Fact]
    public void RandomEventSkipsWhenItsRequirementFailsOrItsMaxCountIsReached()
    {
        AtLeastDay(11);
        // A fresh flu runs 5 days. While it is active, the caught-flu event must not fire or
        // restart it, so DurationLeft stays 5.
        Impact flu = Ended("impact_flu");
        flu.AddImpact();
        Ready();
        GameEvent lottery = GameData.GetEvent("event_lottery_win"), caught = GameData.GetEvent("event_caught_flu");
        // A happened count of 1 is taken as the lottery's max, so it is skipped and pays no gold.
        lottery.GetState("happened").Value = 1f;
        lottery.GetState("chance").Value = 1f;
        caught.GetState("chance").Value = 1f;
        float gold = Value("gold"), fluHappened = caught.GetState("happened").Value;

        lottery.Do();
        caught.Do();
        Assert.Equal(1f, lottery.GetState("happened").Value);
        Assert.Equal(gold, Value("gold"));
        Assert.Equal(fluHappened, caught.GetState("happened").Value);
        Assert.Equal(5, flu.DurationLeft);
        // The flu is ended again so it does not carry into later tests.
        Ended("impact_flu");
    }

    [Fact]
    public void GoodMoodImpactShowsIconInfoAndWorksForItsDuration()
    {
        Impact mood = Ended("impact_good_mood");
        Ready(("money", 1000), ("energy", 100), ("mood", 50), ("hunger", 50));
        m_game.Do("click go_to_party");
        Assert.Equal(2, mood.DurationLeft); // the party's own day already counted

        m_game.Do("hold ImpactPositive(Clone)");
        Assert.Contains("GOOD MOOD\nDAYS LEFT: 2\nMood +5 / Day\nEnergy +2 / Day", m_game.Look());
        m_game.Do("release");
        Assert.DoesNotContain("DAYS LEFT", m_game.Look());

        // The first day still has the impact, and the second runs it down to 0. The third day has
        // no impact, and the difference is the +5 mood per day shown on the info panel.
        float withImpact = MoodOfADay();
        MoodOfADay();
        Assert.Equal(0, mood.DurationLeft);
        Assert.Null(Icon("ImpactPositive(Clone)"));
        Assert.Equal(5f, withImpact - MoodOfADay());
    }

    private float MoodOfADay()
    {
        // Mood and hunger are reset to 50 each call, so the returned gain is one day's change from
        // the same start.
        Ready(("mood", 50), ("hunger", 50));
        Tap("eat");
        return Value("mood") - 50;
    }

    [Fact]
    public void DoctorRemovesFluBeforeItsDurationEndsAndHidesItsInfo()
    {
        Impact flu = Ended("impact_flu");
        Ready(("money", 1000));
        flu.AddImpact();
        // A short wait lets the negative icon appear before it is held.
        m_game.Wait(0.1f);
        m_game.Do("hold ImpactNegative(Clone)");
        Assert.Contains("FLU\nDAYS LEFT: 5", m_game.Look());

        Tap("see_doctor");
        Assert.Equal(0, flu.DurationLeft);
        Assert.Null(Icon("ImpactNegative(Clone)"));
        // The info panel hides when the flu is removed, even though the pointer was never
        // released.
        Assert.False(Impacts.Instance.ImpactInfo.gameObject.activeSelf);
        Assert.DoesNotContain("[see_doctor]", m_game.Look());
    }
}
