using System;
using System.Collections.Generic;
using System.Linq;
using LS3Client;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Base of the objective, event, impact, bank, bonus and settings tests: a settled game on the general tab with the
/// random events' chances at 0 (put back after each test), so a tap's day roll adds nothing unplanned.
/// </summary>
public abstract class CalmGameTest : IDisposable
{
    protected readonly GameFixture m_game;
    private readonly IDisposable m_quiet = PlayKit.Quiet();

    protected CalmGameTest(GameFixture game)
    {
        m_game = game;
    }

    /// <summary>Sets player states, then settles what they set off (an achieved objective's pop-up).</summary>
    protected void Ready(params (string state, float value)[] states)
    {
        foreach (var (state, value) in states)
            GameFixture.SetValue(state, value);
        m_game.Settle();
        m_game.Do("click CategoryGeneral");
    }

    /// <summary>A tap on an action button; an objective pop-up it raises is closed before it pauses the game.</summary>
    protected void Tap(string action)
    {
        m_game.Do("click " + action);
        if (GameObject.Find("GreatClose") != null)
            m_game.Do("click GreatClose");
    }

    protected static float Value(string state) => GameFixture.Value(state);

    protected static bool Interactable(string name) => GameObject.Find(name).GetComponent<Selectable>().interactable;

    protected static string Text(string name) => GameObject.Find(name).GetComponent<TMP_Text>().text;

    public void Dispose()
    {
        m_quiet.Dispose();
        m_game.Settle();
    }
}

[Collection("Game")]
public class ObjectiveTests : CalmGameTest
{
    public ObjectiveTests(GameFixture game) : base(game)
    {
    }

    private static Objective Reset(string id)
    {
        Objective o = GameData.GetObjective(id);
        o.GetState("achieved").Value = 0f;
        o.GetState("open").Value = 0f;
        return o;
    }

    private static int Logged(string textId, string objective) =>
        NotificationCenter.Instance.EventLogs?.Count(l => l.TextID1 == textId && l.TextID2 == objective) ?? 0;

    [Fact]
    public void SavingsObjectiveOpensAchievesRewardsOnItsRowAndShares()
    {
        int opened = Logged("objective_open", "obj_first_savings");
        Objective o = Reset("obj_first_savings");
        Ready(("money", 480), ("energy", 100), ("hunger", 100));
        float gold = Value("gold");

        m_game.Do("click earn_some_money");
        Assert.True(o.Open && o.Achieved);
        Assert.Equal(gold + 2, Value("gold"));
        Assert.Equal(opened + 1, Logged("objective_open", o.ID));
        Assert.Contains("OBJECTIVE ACHIEVED: FIRST SAVINGS", m_game.Look());

        Ready();
        m_game.Do("click ScreenObjectives");
        string rows = m_game.Look();
        Assert.Contains("F I R S T   S A V I N G S\nHave $500.\n\t • Gold +2\nAchieved\n[Share_obj_first_savings]", rows);
        Assert.Contains("[open URL] https://twitter.com/intent/tweet?text=Objective%20Achieved%3A%20First%20savings",
            m_game.Do("click Share_obj_first_savings"));
    }

    [Fact]
    public void ObjectiveRewardIsGivenOnlyOnce()
    {
        Ready(("money", 25000)); // objectives on money settle here
        Objective o = Reset("obj_rich");
        float gold = Value("gold");

        // Opening it (total money) with $20,000 held achieves it at once.
        GameFixture.SetValue("total_money", Value("total_money") + 2000);
        Assert.True(o.Achieved);
        Assert.Equal(gold + 10, Value("gold"));

        GameFixture.SetValue("money", 0);
        GameFixture.SetValue("money", 25000);
        Assert.True(o.Achieve());
        Assert.Equal(gold + 10, Value("gold"));
    }

    [Fact]
    public void HiddenObjectiveRewardsWithoutRowOrNotification()
    {
        Ready();
        Objective o = Reset("obj_secret_tapper");
        GameFixture.SetValue("taps", 199);
        Assert.True(o.Open && !o.Achieved);
        float gold = Value("gold");

        GameFixture.SetValue("taps", 200);
        Assert.True(o.Achieved);
        Assert.Equal(gold + 5, Value("gold"));
        Assert.Null(GameObject.Find(o.ID));
        Assert.DoesNotContain(NotificationCenter.Instance.EventLogs ?? new List<NotificationCenter.EventNotificationLog>(), l => l.TextID2 == o.ID);
        Assert.DoesNotContain("TIRELESS TAPPER", m_game.Look());
    }
}
