using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on: requirements in the data's words, command kinds, item counts, level
/// commands, expressions, several levels at once, a blocked level, failing requirements.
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

    private static Dictionary<string, GameAction> s_actions;
    private readonly GameFixture m_game;

    public RuleTests(GameFixture game)
    {
        m_game = game;
        if (s_actions == null)
        {
            GameDataFileLoader.Init(new[] { new TextAsset(c_actions.Replace('\'', '"')) { name = "RuleTestActions" } });
            s_actions = new Dictionary<string, GameAction>();
            foreach (string id in GameData.Actions.Keys.Where(id => id.StartsWith("rules_")).ToList())
            {
                s_actions[id] = GameData.Actions[id];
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

        Set("mood", 51f);
        Set("hunger", 42f);
        Assert.True(both.Check());
        Set("mood", 50f);
        Assert.False(both.Check());
        Set("mood", 60f);
        Set("hunger", 42.5f);
        Assert.False(both.Check());

        Set("energy", 30f);
        Set("hunger", 50f);
        Assert.True(either.Check());
        Set("energy", 29f);
        Assert.False(either.Check());
        Set("hunger", 9f);
        Assert.True(either.Check());
        Assert.False(s_actions["rules_words"].CheckRequirements());
        PlayKit.Needs(50f);
    }

    [Fact]
    public void PlayerCommandKindsChangeByPercentSetAndCapTheNeeds()
    {
        m_game.Settle();
        PlayKit.Needs(80f);
        Set("money", 100f);
        float total = V("total_money");

        s_actions["rules_kinds"].Do();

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
            GameAction.OnActionDelegate count = a => raised++;
            GameAction eat = GameData.GetAction("eat"), doctor = GameData.GetAction("see_doctor");
            eat.OnAction += count;
            doctor.OnAction += count;

            eat.Do();             // -$15 needs $15
            Set("money", 500f);
            doctor.Do();          // only while the flu lasts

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

            GameData.GetAction("buy_apartment").Do();
            GameData.GetAction("buy_apartment").Do();
            Assert.Equal(1, apartment.Count());
            Assert.Equal(4000f, V("money"));
            Assert.Equal(120f, V("max_mood"));
            Player.Instance.RemoveItem("item_apartment");
            Assert.Equal(100f, V("max_mood"));
            Assert.Null(Player.Instance.GetItem("item_apartment"));

            s_actions["rules_add"].Do();
            Assert.Equal(3, elixir.Count());
            s_actions["rules_remove"].Do();
            Assert.Equal(1, elixir.Count());
            GameData.GetAction("drink_elixir").Do();
            Assert.Equal(0, elixir.Count());
            Assert.Equal(100f, V("energy"));
            Set("energy", 50f);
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
            Assert.Equal(110f, V("max_energy"));

            s_actions["rules_levelup"].Do();
            Assert.Equal(2, bike.Level());
            Assert.Equal(120f, V("max_energy"));
            s_actions["rules_levelup"].Do();
            Assert.Equal(2, bike.Level());
            Assert.Equal(120f, V("max_energy"));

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

            s_actions["rules_gym"].Do();

            Assert.Equal(3, gym.Level());
            Assert.Equal(100f, gym.Experience);
            Assert.Equal(130f, V("max_energy"));   // +10 leaving level 1, +20 leaving level 2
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

            courier.Experience = 100f;              // level 2 takes 40 and a bike
            Assert.Equal(1, courier.Level());
            Assert.Equal(40f, courier.Experience);

            Player.Instance.AddItem("item_bike");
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
            GameExpression sum = "player.mood * 2 + item.item_phone.count";
            var requirement = new Requirement((GameExpression)"player.mood > 55");
            int changed = 0, results = 0;
            sum.OnExpressionChanged += e => changed++;
            requirement.OnRequirementResultChanged += r => results++;
            Assert.Equal(100f, Convert.ToSingle(sum.Value));
            Assert.False(requirement.Check());

            Player.Instance.AddItem("item_phone");
            Assert.Equal(1, changed);
            Assert.Equal(101f, Convert.ToSingle(sum.Value));

            Set("mood", 60f);
            Assert.Equal(2, changed);
            Assert.Equal(121f, Convert.ToSingle(sum.Value));
            Assert.Equal(1, results);
            Assert.True(requirement.Check());

            Assert.Equal(3f, Convert.ToSingle(((GameExpression)"item.no_such_item.count + 3").Value));
        }
    }
}
