/*
 * These tests drive the running game through GameFixture. They settle it, set states by name, tap
 * named buttons through PlayKit.Tap, and read results from state values and the screen text that
 * Look returns. Most tests wrap their steps in PlayKit.Quiet, which zeroes the chances of random
 * events, sets the money multiplier to 1 and clears owned items, activities, the job and impacts.
 * When disposed, it puts the saved chances and multiplier back. PlayKit.Tap closes the known
 * pop-ups and unpauses before and after each click, so a notification raised by one tap cannot
 * leave the game paused for the next step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A tap on an action button, its cooldown, buttons by requirement, category tabs.</summary>
[Collection("Game")]
public class ActionTests
{
    /// <summary>
    /// Shared by every test in the "Game" collection, so game state carries over between tests, and
    /// each test begins with Settle.
    /// </summary>
    private readonly GameFixture m_game;

    public ActionTests(GameFixture game)
    {
        m_game = game;
    }

    /// <summary>
    /// Reads a game state by name as a float.
    /// </summary>
    private static float V(string state) => GameFixture.Value(state);

    [Fact]
    public void TapRunsItsCommandsCountsTheTapShowsItsMoneyAndAdvancesTheDay()
    {
        m_game.Settle();
        using (PlayKit.Quiet())
        {
            // Needs(50) puts each need at 50 of a maximum of 100, so a tap's cost shows as a drop
            // from 50: energy and hunger at 48 mean a cost of 2 each.
            PlayKit.Needs(50f);
            // With the multiplier at 1, the tap's $20 arrives unscaled: 100 + 20 = 120.
            GameFixture.SetValue("money", 100f);
            float day = V("day"), taps = V("taps");
            // A Func, so that the up arrows under MoneyArrows can be counted once before the taps
            // and again after them.
            Func<int> arrowsUp = () => GameObject.Find("MoneyArrows").GetComponentsInChildren<ChangeValueArrow>().Count(a => a.Type == ChangeValueArrow.ArrowType.UP);
            int shown = arrowsUp();

            m_game.Tap("earn_some_money");

            Assert.Equal(120f, V("money"));
            Assert.Equal(48f, V("energy"));
            Assert.Equal(48f, V("hunger"));
            Assert.Equal(taps + 1, V("taps"));
            Assert.Equal(day + 1, V("day"));
            // Look renders a button as its name in brackets, then the spaced title, the
            // description and the money it pays, each on its own indented line.
            Assert.Contains("DAY: " + (int)(day + 1), m_game.Look());
            Assert.Contains("[earn_some_money]\n  E A R N   S O M E   M O N E Y\n  Tap fast for a bonus. Costs energy and makes you hungry.\n  +$20", m_game.Look());
            // Each gain shows an up arrow in the header, a new arrow as well as one taken from the pool.
            m_game.Tap("earn_some_money");
            // The short wait lets the arrow from the second tap appear before counting, so both
            // taps are counted: shown + 2.
            m_game.Wait(0.1f);
            Assert.Equal(shown + 2, arrowsUp());
        }
    }

    [Fact]
    public void CooldownDisablesTheButtonUntilItsDelayHasPassedAndFreezesWhilePaused()
    {
        m_game.Settle();
        using (PlayKit.Quiet())
        {
            // At 40, sleep's +50 brings energy to 90. The second sleep, after the cooldown, ends
            // at the maximum of 100 rather than 140.
            PlayKit.Needs(40f);
            m_game.Tap("sleep");
            Assert.Equal(90f, V("energy"));
            Assert.Contains("[sleep] (disabled)", m_game.Look());
            // A tap on a disabled button answers "not interactable" and leaves energy at 90.
            Assert.Contains("not interactable", m_game.Tap("sleep"));
            Assert.Equal(90f, V("energy"));

            // The 6 seconds spent paused leave the button disabled. Only the 5.5 seconds that pass
            // after UnPause clear it.
            GameController.Instance.Pause();
            m_game.Wait(6f);
            GameController.Instance.UnPause();
            Assert.Contains("[sleep] (disabled)", m_game.Look());

            m_game.Wait(5.5f);
            Assert.DoesNotContain("[sleep] (disabled)", m_game.Look());
            m_game.Tap("sleep");
            Assert.Equal(100f, V("energy"));
        }
    }

    [Fact]
    public void ButtonsShowHideAndDisableByRequirements()
    {
        m_game.Settle();
        using (PlayKit.Quiet())
        {
            PlayKit.Needs(50f);
            // At $10, eat is listed but disabled. play_games is not listed at all until a phone is
            // bought.
            GameFixture.SetValue("money", 10f);
            // UpdateGame re-evaluates the buttons after the direct state change, so Look reflects
            // the new money.
            GameController.Instance.UpdateGame();
            Assert.DoesNotContain("[play_games]", m_game.Look());
            Assert.Contains("[eat] (disabled)", m_game.Look());
            Assert.Contains("not interactable", m_game.Tap("eat"));
            Assert.Equal(50f, V("hunger"));

            GameFixture.SetValue("money", 300f);
            GameController.Instance.UpdateGame();
            Assert.Contains("[eat]\n", m_game.Look());
            // buy_phone sits on the shop tab, so the test switches there and back to general
            // before looking for play_games.
            m_game.Tap("CategoryShop");
            m_game.Tap("buy_phone");
            m_game.Tap("CategoryGeneral");
            Assert.Contains("[play_games]\n  P L A Y   G A M E S", m_game.Look());
            m_game.Tap("play_games");
            // The experience from play_games goes to the phone item: 5 from one play.
            Assert.Equal(5f, GameData.GetItem("item_phone").Experience);
        }
    }

    [Fact]
    public void CategoryTabsSwitchWhichActionsTakeTaps()
    {
        // Only tab switching happens here, so there is no Quiet and no needs setup.
        m_game.Settle();
        m_game.Tap("CategoryGeneral");
        m_game.Tap("CategoryInapp");
        string screen = m_game.Look();
        Assert.Contains("[premium_rest]", screen);
        Assert.Contains("GOLD -1", screen);
        Assert.DoesNotContain("[earn_some_money]", screen);
        // Actions on the hidden general tab are inactive, so a tap on one reports that nothing
        // active has that name.
        Assert.Contains("nothing active named 'earn_some_money'", m_game.Tap("earn_some_money"));

        m_game.Tap("CategoryGeneral");
        Assert.Contains("[earn_some_money]", m_game.Look());
        Assert.DoesNotContain("[premium_rest]", m_game.Look());
    }

    [Fact]
    public void ExperienceGainShowsTheEntitysProgress()
    {
        m_game.Settle();
        using (PlayKit.Quiet())
        {
            PlayKit.Needs(50f);
            GameFixture.SetValue("money", 200f);
            m_game.Tap("CategoryShop");
            // join_gym is a shop action. Once it is done, train_at_gym appears on the general tab.
            m_game.Tap("join_gym");
            m_game.Tap("CategoryGeneral");
            m_game.Tap("train_at_gym");
            // 2 from the day after joining, 10 from the training: 12 of the 30 to level 2.
            Assert.Contains("GYM: BEGINNER\n40%", m_game.Look());
        }
    }
}

/// <summary>
/// What the rule, day, list and level tests set up: a quiet day (no random events, money multiplier 1,
/// nothing owned, no impacts), needs, and taps that close what a tap may pop up (objective and event
/// notifications pause the game).
/// </summary>
internal static class PlayKit
{
    /// <summary>
    /// Close buttons of the pop-ups a tap may raise. Unblock clicks whichever of them exists.
    /// </summary>
    private static readonly string[] s_popups = { "GreatClose", "DailyBonusClose", "OfflineIncomeClose", "UpdateClose" };

    /// <summary>
    /// Extension method on the fixture. It returns the text the click command answered, which tests
    /// search for messages such as "not interactable".
    /// </summary>
    public static string Tap(this GameFixture game, string name)
    {
        // Unblocking before the click closes a pop-up left from earlier. Unblocking after it
        // closes whatever this tap raised.
        Unblock();
        string said = game.Do("click " + name);
        Unblock();
        return said;
    }

    private static void Unblock()
    {
        foreach (string close in s_popups)
        {
            if (GameObject.Find(close) != null)
                Host.Execute("click " + close);
        }
        // Unpauses even when no pop-up was found.
        GameController.Instance.UnPause();
    }

    /// <summary>
    /// Each maximum is set to 100 before its need is set to the value. days_to_die goes back to 5,
    /// the count DayTests expects after all needs are met.
    /// </summary>
    public static void Needs(float value)
    {
        foreach (string need in new[] { "energy", "mood", "hunger" })
        {
            GameFixture.SetValue("max_" + need, 100f);
            GameFixture.SetValue(need, value);
        }
        GameFixture.SetValue("days_to_die", 5f);
    }

    /// <summary>
    /// Random events and the money multiplier off until disposed; nothing owned and no impact, and the
    /// general tab shown, now and then.
    /// </summary>
    public static IDisposable Quiet()
    {
        Host.Execute("click CategoryGeneral");
        // Keys are the chance State objects and values their current chances, so Undo can write
        // each one back to the same State.
        var chances = GameData.Events.Values.Where(e => e.IsRandom).ToDictionary(e => e.GetState("chance"), e => e.GetState("chance").Value);
        float multiplier = PlayerCommand.MoneyMultiplier;
        foreach (State chance in chances.Keys)
            chance.Value = 0f;
        PlayerCommand.MoneyMultiplier = 1f;
        // Called both here and in Undo, so purchases a test makes, such as a phone or the gym, do
        // not carry into later tests.
        ClearOwned();
        return new Undo(() =>
        {
            ClearOwned();
            foreach (KeyValuePair<State, float> c in chances)
                c.Key.Value = c.Value;
            PlayerCommand.MoneyMultiplier = multiplier;
            Unblock();
            Host.Execute("click CategoryGeneral");
        });
    }

    public static void ClearOwned()
    {
        Player player = Player.Instance;
        // ToList copies the keys first, because RemoveItem changes Items while the loop runs.
        foreach (string id in player.Items.Keys.ToList())
        {
            // Removes until GetItem returns null, since one id can be owned several times
            // (DayTests adds three phones).
            while (player.GetItem(id) != null)
                player.RemoveItem(id);
        }
        foreach (string id in player.Activities.Keys.ToList())
        {
            while (player.GetActivity(id) != null)
                player.RemoveActivity(id);
        }
        if (player.CurrentJob != null)
            player.RemoveJob();
        foreach (Impact impact in GameData.Impacts.Values)
        {
            // Calls RemoveImpact until DurationLeft reaches 0, so impacts with several days left
            // are fully ended.
            while (impact.DurationLeft > 0)
                impact.RemoveImpact();
        }
        // UpdateGame so the screen reflects the cleared state.
        GameController.Instance.UpdateGame();
    }

    /// <summary>
    /// Wraps an action as an IDisposable so Quiet can be used in a using block. Dispose runs the
    /// action each time it is called.
    /// </summary>
    private sealed class Undo : IDisposable
    {
        private readonly Action m_undo;

        public Undo(Action undo) => m_undo = undo;

        public void Dispose() => m_undo();
    }
}
