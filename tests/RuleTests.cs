/*
 * Checks the game's rule engine against the real game data, plus a few actions defined here in the
 * data's own XML form. The constructor loads those actions through the game's loader once and
 * keeps them in the static s_actions, out of GameData.Actions. Each test sets the player's states
 * through GameFixture, runs actions, commands or requirements, and asserts the resulting values,
 * with the traced numbers noted beside the asserts. Most tests run inside PlayKit.Quiet, and many
 * reset the needs with PlayKit.Needs(50f) at the end. Tests that change loaded data or owned
 * entities put them back before returning, because the game is shared with the other test classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on: requirements in the data's words and on entities, command kinds, the money
/// multiplier, entity commands, item counts, level commands, expressions and Rand, several levels at once,
/// a blocked level, failing requirements, a repeated id in the data, stacked impacts.
/// </summary>
[Collection("Game")]
public class RuleTests
{
    /// <summary>Actions in the data's own form, read by the game's loader, then taken out of GameData again.</summary>
    private const string c_actions = @"<ActionsData>
  <action id='rules_words'>
    <requirements>
      <requirement exp='player.mood greater 50 and player.hunger equal 42'/>
      <requirement exp='player.energy gequal 30 or player.hunger less 10'/>
    </requirements>
  </action>
  <action id='rules_kinds'>
    <commands>
      <player state='mood' value='-10%'/>
      <player state='hunger' type='set' value='50%'/>
      <player state='energy' value='500'/>
      <player state='max_mood' value='-30'/>
      <player state='money' value='player.hunger / 4'/>
      <player state='max_hunger' type='set' value='30'/>
    </commands>
  </action>
  <action id='rules_add'><commands><item id='item_elixir_of_youth' type='add' value='3'/></commands></action>
  <action id='rules_remove'><commands><item id='item_elixir_of_youth' type='remove' value='2'/></commands></action>
  <action id='rules_levelup'><commands><item id='item_bike' type='levelup'/></commands></action>
  <action id='rules_gym'><commands><activity id='activity_gym' state='experience' value='100'/></commands></action>
</ActionsData>";

    /// <summary>
    /// Static so the test actions are loaded only once per run, although xUnit builds a new
    /// instance for every test.
    /// </summary>
    private static Dictionary<string, GameAction> s_actions;
    private readonly GameFixture m_game;

    public RuleTests(GameFixture game)
    {
        m_game = game;
        if (s_actions == null)
        {
            Load(c_actions);
            s_actions = new Dictionary<string, GameAction>();
            // ToList copies the keys first, because removing from the dictionary while enumerating
            // its Keys would throw.
            foreach (string id in GameData.Actions.Keys.Where(id => id.StartsWith("rules_")).ToList())
            {
                s_actions[id] = GameData.Actions[id];
                // Removing the test actions keeps them out of the game's own action lists; the
                // tests reach them only through s_actions.
                GameData.Actions.Remove(id);
            }
        }
    }

    private static float V(string state) => GameFixture.Value(state);

    private static void Set(string state, float value) => GameFixture.SetValue(state, value);

    [Fact]
    public void DataWordsReadAsComparisonsJoinedByAndOr()
    {
        m_game.Settle();
        PlayKit.Needs(50f);
        Requirement both = s_actions["rules_words"].Requirements[0], either = s_actions["rules_words"].Requirements[1];

        // "greater" is strict: mood 51 passes and mood 50 fails; "equal" is exact, so hunger 42.5
        // fails.
        Set("mood", 51f);
        Set("hunger", 42f);
        Assert.True(both.Check());
        Set("mood", 50f);
        Assert.False(both.Check());
        Set("mood", 60f);
        Set("hunger", 42.5f);
        Assert.False(both.Check());

        // "gequal" includes the bound: energy 30 passes and 29 fails, while hunger 9 is "less 10"
        // and passes through "or".
        Set("energy", 30f);
        Set("hunger", 50f);
        Assert.True(either.Check());
        Set("energy", 29f);
        Assert.False(either.Check());
        Set("hunger", 9f);
        Assert.True(either.Check());
        // The action needs all of its requirements; the first one fails here because hunger is 9,
        // not 42.
        Assert.False(s_actions["rules_words"].CheckRequirements());
        PlayKit.Needs(50f);
    }

    [Fact]
    public void PlayerCommandKindsChangeByPercentSetAndCapTheNeeds()
    {
        m_game.Settle();
        PlayKit.Needs(80f);
        Set("money", 100f);
        // total_money is read first because a money gain also adds to it, here by 10.
        float total = V("total_money");

        s_actions["rules_kinds"].Do();

        // max_mood falls from 100 by 30 before the mood is capped to it, as the 70 for mood shows.
        Assert.Equal(70f, V("max_mood"));
        Assert.Equal(70f, V("mood"));       // 80 less 10% is 72, then pulled down to the new max
        Assert.Equal(100f, V("energy"));    // 80 + 500 capped at max_energy
        Assert.Equal(110f, V("money"));     // hunger, 50% of 80, over 4
        Assert.Equal(total + 10f, V("total_money"));
        Assert.Equal(30f, V("max_hunger"));
        Assert.Equal(30f, V("hunger"));     // 40 pulled down to the max set
        PlayKit.Needs(50f);
    }

    [Fact]
    public void AnActionWhoseRequirementFailsDoesNothing()
    {
        m_game.Settle();
        using (PlayKit.Quiet())
        {
            PlayKit.Needs(50f);
            Set("money", 10f);
            int raised = 0;
            // Counts OnAction events; a refused action must raise none.
            GameAction.OnActionDelegate count = a => raised++;
            GameAction eat = GameData.GetAction("eat"), doctor = GameData.GetAction("see_doctor");
            eat.OnAction += count;
            doctor.OnAction += count;

            eat.Do();             // -$15 needs $15
            Set("money", 500f);
            doctor.Do();          // only while the flu lasts

            // Handlers are removed before the asserts so that a failure doesn't leave them on
            // shared actions.
            eat.OnAction -= count;
            doctor.OnAction -= count;
            Assert.Equal(0, raised);
            Assert.Equal(50f, V("hunger"));
            Assert.Equal(500f, V("money"));
        }
    }

    [Fact]
    public void ItemsAreAddedAndRemovedWithinTheirMaxCount()
    {
        m_game.Settle();
        using (PlayKit.Quiet())
        {
            PlayKit.Needs(50f);
            Set("money", 7000f);
            Item apartment = GameData.GetItem("item_apartment"), elixir = GameData.GetItem("item_elixir_of_youth");

            // The second purchase is refused: the count stays at 1 and money falls by a single
            // 3000, from 7000 to 4000.
            GameData.GetAction("buy_apartment").Do();
            GameData.GetAction("buy_apartment").Do();
            Assert.Equal(1, apartment.Count());
            Assert.Equal(4000f, V("money"));
            // Owning the apartment adds 20 to max_mood, and removing it takes the 20 back.
            Assert.Equal(120f, V("max_mood"));
            Player.Instance.RemoveItem("item_apartment");
            Assert.Equal(100f, V("max_mood"));
            Assert.Null(Player.Instance.GetItem("item_apartment"));

            // Adding 3 and removing 2 leaves 1 elixir; drinking it uses it up and fills energy to
            // 100.
            s_actions["rules_add"].Do();
            Assert.Equal(3, elixir.Count());
            s_actions["rules_remove"].Do();
            Assert.Equal(1, elixir.Count());
            GameData.GetAction("drink_elixir").Do();
            Assert.Equal(0, elixir.Count());
            Assert.Equal(100f, V("energy"));
            Set("energy", 50f);
            // With no elixir left, the drink is refused and energy stays at 50.
            GameData.GetAction("drink_elixir").Do();
            Assert.Equal(50f, V("energy"));
        }
    }

    [Fact]
    public void LevelUpCommandSwapsTheLevelsReceiveEffectsAndStopsAtTheTop()
    {
        m_game.Settle();
        using (PlayKit.Quiet())
        {
            PlayKit.Needs(50f);
            Item bike = GameData.GetItem("item_bike");
            Player.Instance.AddItem("item_bike");
            // The bike at level 1 adds 10 to max_energy, and level 2 adds another 10.
            Assert.Equal(110f, V("max_energy"));

            s_actions["rules_levelup"].Do();
            Assert.Equal(2, bike.Level());
            Assert.Equal(120f, V("max_energy"));
            // Level 2 is the bike's top, so a further level-up changes nothing.
            s_actions["rules_levelup"].Do();
            Assert.Equal(2, bike.Level());
            Assert.Equal(120f, V("max_energy"));

            // Removing the item undoes its effects and resets its level to 1.
            Player.Instance.RemoveItem("item_bike");
            Assert.Equal(100f, V("max_energy"));
            Assert.Equal(1, bike.Level());
        }
    }

    [Fact]
    public void SeveralLevelsAtOnceRunTheLevelUpCommandsOfEveryLevelLeft()
    {
        m_game.Settle();
        using (PlayKit.Quiet())
        {
            PlayKit.Needs(50f);
            Player.Instance.AddActivity("activity_gym");
            Entity gym = GameData.GetActivity("activity_gym");

            // 100 experience is enough for several levels at once; each level left runs its own
            // level-up commands.
            s_actions["rules_gym"].Do();

            Assert.Equal(3, gym.Level());
            Assert.Equal(100f, gym.Experience);
            Assert.Equal(130f, V("max_energy"));   // +10 leaving level 1, +20 leaving level 2
            // Level 3 is the top, so the gym takes no more experience.
            Assert.False(gym.CanGetExperience());
        }
        PlayKit.Needs(50f);
    }

    [Fact]
    public void ALevelBlockedByItsRequirementCapsExperienceUntilTheRequirementHolds()
    {
        m_game.Settle();
        using (PlayKit.Quiet())
        {
            PlayKit.Needs(50f);
            Player.Instance.AddJob("job_courier");
            Job courier = Player.Instance.CurrentJob;

            // Without a bike, level 2 is blocked, so experience is capped at that level's 40 and
            // the rest is lost.
            courier.Experience = 100f;              // level 2 takes 40 and a bike
            Assert.Equal(1, courier.Level());
            Assert.Equal(40f, courier.Experience);

            Player.Instance.AddItem("item_bike");
            // With the bike owned, the next 10 take experience from 40 to 50, which passes the
            // threshold to level 2.
            courier.Experience += 10f;
            Assert.Equal(2, courier.Level());
            Assert.Equal(50f, courier.Experience);
        }
        PlayKit.Needs(50f);
    }

    [Fact]
    public void ExpressionsFollowTheStatesTheyReadAndTellTheirListeners()
    {
        m_game.Settle();
        using (PlayKit.Quiet())
        {
            PlayKit.Needs(50f);
            // mood 50 * 2 + 0 phones = 100; owning a phone makes it 101, and mood 60 makes it 121.
            GameExpression sum = "player.mood * 2 + item.item_phone.count";
            var requirement = new Requirement((GameExpression)"player.mood > 55");
            int changed = 0, results = 0;
            sum.OnExpressionChanged += e => changed++;
            requirement.OnRequirementResultChanged += r => results++;
            Assert.Equal(100f, Convert.ToSingle(sum.Value));
            Assert.False(requirement.Check());

            Player.Instance.AddItem("item_phone");
            // Each change to a state the expression reads raises OnExpressionChanged once.
            Assert.Equal(1, changed);
            Assert.Equal(101f, Convert.ToSingle(sum.Value));

            Set("mood", 60f);
            Assert.Equal(2, changed);
            Assert.Equal(121f, Convert.ToSingle(sum.Value));
            // The requirement's listener fires once, when mood 60 turns "player.mood > 55" from
            // false to true.
            Assert.Equal(1, results);
            Assert.True(requirement.Check());

            // An unknown item's count reads as 0, giving 3; the incomplete "2 +" reads as 0.
            Assert.Equal(3f, Convert.ToSingle(((GameExpression)"item.no_such_item.count + 3").Value));
            Assert.Equal(0, Convert.ToInt32(((GameExpression)"2 +").Value));
        }
    }

    [Fact]
    public void RandIsDrawnAnewOnEveryReadWithinItsBounds()
    {
        // Rand(1, 7) draws from 1 to 6 with the upper bound left out, and Rand(3) draws from 0 to
        // 2.
        GameExpression dice = "Rand(1, 7)", below = "Rand(3)";
        var drawn = new HashSet<int>();
        // With 300 draws, the chance that one face never comes up is about 6 × (5/6)^300, which is
        // negligible.
        for (int i = 0; i < 300; i++)
        {
            drawn.Add(Convert.ToInt32(dice.Value));
            Assert.InRange(Convert.ToInt32(below.Value), 0, 2);
        }
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, drawn.OrderBy(d => d));
    }

    [Fact]
    public void ARepeatedIdEditsTheLoadedEntityAndAStateLoadedLaterIsFound()
    {
        m_game.Settle();
        using (PlayKit.Quiet())
        {
            Item phone = GameData.GetItem("item_phone");
            GameExpression prices = "item.rules_later.sell_price + item.item_phone.sell_price";
            // rules_later isn't loaded yet and adds nothing, so the sum is the phone's price of
            // 100.
            Assert.Equal(100f, Convert.ToSingle(prices.Value));

            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // Loading under German culture, where the decimal mark is a comma, checks that "150.5"
            // and "0.5" are still read with a decimal point.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                LoadItems("<item id='item_phone'><states><state name='sell_price' value='150.5'/></states></item>"
                    + "<item id='rules_later'><states><state name='sell_price' value='7'/></states></item>");
                Load("<EventsData><event id='event_new_friend'><states><state name='chance' value='0.5'/></states></event></EventsData>");
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }

            // A repeated id edits the entity already loaded rather than replacing it; its other
            // data, such as MaxLevel 3, is kept.
            Assert.Same(phone, GameData.GetItem("item_phone"));
            Assert.Equal(150.5f, (float)phone.GetState("sell_price").Value);
            Assert.Equal(3, phone.MaxLevel());
            // The expression built before rules_later existed now finds it: 7 + 150.5 = 157.5.
            Assert.Equal(157.5f, Convert.ToSingle(prices.Value));
            Assert.Equal(0.5f, (float)GameData.GetEvent("event_new_friend").GetState("chance").Value);
            // Undoes the edits: drops the extra item and sets the price and chance back for later
            // tests.
            GameData.Items.Remove("rules_later");
            LoadItems("<item id='item_phone'><states><state name='sell_price' value='100'/></states></item>");
            Load("<EventsData><event id='event_new_friend'><states><state name='chance' value='1'/></states></event></EventsData>");
        }
    }

    /// <summary>
    /// Wraps item elements in the ItemsData root that Load's loader reads.
    /// </summary>
    private static void LoadItems(string items) => Load("<ItemsData>" + items + "</ItemsData>");

    /// <summary>Data in the data files' own form (with ' for "), read by the game's loader.</summary>
    private static void Load(string data) =>
        GameDataFileLoader.Init(new[] { new TextAsset(data.Replace('\'', '"')) { name = "RuleTestData" } });

    [Fact]
    public void EntityRequirementsFollowCountAndLevelAndNoJobFollowsTheJob()
    {
        m_game.Settle();
        using (PlayKit.Quiet())
        {
            var canAdd = new ItemRequirement("item_apartment", "add");
            var owned = new ItemRequirement("item_apartment", "exist");
            var notOwned = new ItemRequirement("item_apartment", "unexist");
            var belowTop = new ItemRequirement("item_phone", "not_maxlevel");
            var removeTwo = new ItemRequirement("item_elixir_of_youth", "remove");
            var noJob = new JobRequirement("job_courier", "no_job");
            // Before anything is owned, "add" and "unexist" hold, the phone is below its top level
            // and no job is taken.
            Assert.True(canAdd.Check() && notOwned.Check() && belowTop.Check() && noJob.Check());
            Assert.False(owned.Check() || removeTwo.Check(2));
            // An id that isn't in the data fails "exist".
            Assert.False(new ItemRequirement("no_such_item", "exist").Check());

            Player.Instance.AddItem("item_apartment");
            Player.Instance.AddItem("item_elixir_of_youth");
            Player.Instance.AddItem("item_elixir_of_youth");
            Player.Instance.AddItem("item_phone");
            // 50 experience lifts the phone to its top level, so "not_maxlevel" then fails.
            GameData.GetItem("item_phone").Experience = 50f;
            Player.Instance.AddJob("job_office");
            Assert.False(canAdd.Check() || notOwned.Check() || belowTop.Check() || noJob.Check());
            // Owning two elixirs lets "remove" pass for a count of 2.
            Assert.True(owned.Check() && removeTwo.Check(2));

            Player.Instance.RemoveJob();
            Assert.True(noJob.Check());
            Player.Instance.RemoveJob("job_office");
        }
    }

    [Fact]
    public void OnlyMoneyGainsAreMultipliedAndASpendNeedsTheMoneyFirst()
    {
        m_game.Settle();
        using (PlayKit.Quiet())
        {
            PlayKit.Needs(50f);
            Set("money", 100f);
            float total = V("total_money");
            PlayerCommand.MoneyMultiplier = 2f;
            var spend = new PlayerCommand(PlayerCommandType.Change, "money", "-200");

            // With MoneyMultiplier 2, the first command gains 60; the one built with false gains a
            // plain 30; mood isn't money and gains 10. That gives 100 + 60 + 30 = 190.
            new PlayerCommand(PlayerCommandType.Change, "money", "30").Execute();
            new PlayerCommand(PlayerCommandType.Change, "money", "30", false).Execute();
            new PlayerCommand(PlayerCommandType.Change, "mood", "10").Execute();
            Assert.Equal(190f, V("money"));
            Assert.Equal(60f, V("mood"));
            // A spend needs the full amount in hand: 190 is short of 200, while 250 is enough and
            // leaves 50.
            Assert.False(spend.CheckRequirement());

            Set("money", 250f);
            Assert.True(spend.CheckRequirement());
            spend.Execute();
            Assert.Equal(50f, V("money"));
            // total_money counts gains only, 60 + 30 = 90; the spend doesn't lower it.
            Assert.Equal(total + 90f, V("total_money"));
            PlayKit.Needs(50f);
        }
    }

    [Fact]
    public void EntityCommandsScaleByCountUndoOnlyWhenAllowedSetALevelAndSellingTheLastResets()
    {
        m_game.Settle();
        using (PlayKit.Quiet())
        {
            PlayKit.Needs(50f);
            Player.Instance.AddItem("item_phone");
            Item phone = GameData.GetItem("item_phone");
            State price = phone.GetState("sell_price");
            var change = new ItemCommand(EntityCommandType.Change, "item_phone", "sell_price", "5") { AllowUndo = true };
            var percent = new ItemCommand(EntityCommandType.ChangePercent, "item_phone", "sell_price", "10");
            var set = new ItemCommand(EntityCommandType.Set, "item_phone", "sell_price", "40") { AllowUndo = true };

            // The count scales the command: 3 × 5 takes 100 to 115, and undoing 3 brings it back
            // to 100.
            change.Execute(3);
            Assert.Equal(115f, (float)price.Value);
            change.UnExecute(3);
            Assert.Equal(100f, (float)price.Value);
            percent.Execute(2);
            // Without AllowUndo, the percent change, 10% of 100 twice, stays after UnExecute,
            // leaving 120.
            percent.UnExecute(2);
            Assert.Equal(120f, (float)price.Value);
            new ActivityCommand(EntityCommandType.Change, "activity_gym", "experience", "5") { AllowUndo = true }.UnExecute();
            set.Execute();
            // A Set stays at 40 after UnExecute, even with AllowUndo.
            set.UnExecute();
            Assert.Equal(40f, (float)price.Value);

            var levelTwo = new ItemCommand(EntityCommandType.SetLevel, "item_phone", "", "2");
            // Level 4 is refused because the phone's top level is 3.
            Assert.False(new ItemCommand(EntityCommandType.SetLevel, "item_phone", "", "4").CheckRequirement());
            Assert.True(levelTwo.CheckRequirement());
            levelTwo.Execute();
            Assert.Equal(2, phone.Level());
            // Setting level 2 puts experience at 20.
            Assert.Equal(20f, phone.Experience);

            // Removing the last phone resets its level, experience and price.
            Player.Instance.RemoveItem("item_phone");
            Assert.Equal(1, phone.Level());
            Assert.Equal(0f, phone.Experience);
            Assert.Equal(100f, (float)price.Value);
        }
    }

    [Fact]
    public void AnImpactStacksItsPeriodsAndARemovalTakesOnePeriodOff()
    {
        m_game.Settle();
        using (PlayKit.Quiet())
        {
            Impact flu = GameData.GetImpact("impact_flu");
            int ended = 0;
            Impact.ImpactEvent end = i => ended++;
            flu.OnImpactEnd += end;

            // Two additions stack two periods to 10 days left; OnDay takes 1, leaving 9.
            flu.AddImpact();
            flu.AddImpact();
            Assert.Equal(10, flu.DurationLeft);
            flu.OnDay();
            // A removal takes off one whole period of 5, leaving 4, without ending the impact; the
            // second removal ends it and raises OnImpactEnd once.
            flu.RemoveImpact();
            Assert.Equal(4, flu.DurationLeft);
            Assert.Equal(0, ended);
            flu.RemoveImpact();
            Assert.Equal(0, flu.DurationLeft);
            Assert.Equal(1, ended);

            flu.OnImpactEnd -= end;
            PlayKit.Needs(50f);
        }
    }
}
