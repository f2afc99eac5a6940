/*
 * Drives the shared game through shop taps and screen reads to check the rows of owned items,
 * activities and the current job, and how entity levels change. Each test settles the scene, then
 * sets needs and money directly through player states, so every purchase it needs goes through.
 * Inside a PlayKit.Quiet scope, it compares money, gold or levels read just before and after a
 * tap. It also searches the printed screen, where row titles are letter-spaced and buttons appear
 * in brackets.
 */
using Xunit;

/// <summary>Rows of owned items, activities and the job (sell one, sell all, leave, quit); levels.</summary>
[Collection("Game")]
public class EntityTests
{
    /// <summary>
    /// Shared by every class in the "Game" collection, so state left by one test carries into the
    /// next; this is why each test calls Settle first.
    /// </summary>
    private readonly GameFixture m_game;

    public EntityTests(GameFixture game)
    {
        m_game = game;
    }

    private static float V(string state) => GameFixture.Value(state);

    private static void Set(string state, float value) => GameFixture.SetValue(state, value);

    [Fact]
    public void ItemRowsShowCountLevelAndPriceAndSellOneOrAll()
    {
        // Settle closes leftover pop-ups and returns to the main screen, so the category and
        // screen taps below land.
        m_game.Settle();
        using (PlayKit.Quiet())
        {
            PlayKit.Needs(50f);
            // Enough money is set for the three phone purchases to go through.
            Set("money", 800f);
            m_game.Tap("CategoryShop");
            for (int i = 0; i < 3; i++)
                m_game.Tap("buy_phone");
            m_game.Tap("ScreenItems");
            string rows = m_game.Look();
            Assert.Contains("P H O N E   X 3 :   O L D   P H O N E", rows);
            Assert.Contains("SELL $100", rows);
            Assert.DoesNotContain("You have no items", rows);

            float money = V("money");
            m_game.Tap("Sell_item_phone");
            // Selling one pays exactly the $100 printed on the row's SELL button.
            Assert.Equal(money + 100f, V("money"));
            Assert.Contains("P H O N E   X 2 :", m_game.Look());

            m_game.Tap("SellAll_item_phone");
            // After one sale two phones remain, so SellAll pays 2 × 100; measured from the money
            // read before the first sale, that is 100 + 200 = 300.
            Assert.Equal(money + 300f, V("money"));
            // At a count of zero the item is removed from the player, not kept at zero, so its row
            // and Sell button vanish and the empty message shows.
            Assert.Null(Player.Instance.GetItem("item_phone"));
            rows = m_game.Look();
            Assert.DoesNotContain("[Sell_item_phone]", rows);
            Assert.Contains("You have no items", rows);
        }
    }

    [Fact]
    public void ActivityRowLeavesAndJobRowQuitsUndoingTheJobsReceiveEffect()
    {
        m_game.Settle();
        using (PlayKit.Quiet())
        {
            PlayKit.Needs(50f);
            Set("money", 1000f);
            m_game.Tap("CategoryShop");
            m_game.Tap("join_gym");
            m_game.Tap("get_diploma");
            m_game.Tap("take_job_office");
            // Taking the office job applies its receive effect, which leaves max_mood at 90;
            // quitting must bring it back to 100.
            Assert.Equal(90f, V("max_mood"));

            m_game.Tap("ScreenActivities");
            Assert.Contains("G Y M :   B E G I N N E R", m_game.Look());
            Assert.Contains("LEAVE", m_game.Look());
            m_game.Tap("Leave_activity_gym");
            Assert.Null(Player.Instance.GetActivity("activity_gym"));
            Assert.Contains("You have no activities", m_game.Look());

            m_game.Tap("ScreenJobs");
            string rows = m_game.Look();
            Assert.Contains("O F F I C E", rows);
            Assert.Contains("P O S T :   C L E R K", rows);
            // The diploma bought before the job also appears on the jobs screen with its own sell
            // button.
            Assert.Contains("[Sell_item_diploma]", rows);
            m_game.Tap("Quit_job_office");
            Assert.Null(Player.Instance.CurrentJob);
            Assert.Equal(100f, V("max_mood"));
            Assert.DoesNotContain("[Quit_job_office]", m_game.Look());
        }
    }

    [Fact]
    public void AMasterclassRaisesSeveralLevelsAtOnce()
    {
        m_game.Settle();
        using (PlayKit.Quiet())
        {
            PlayKit.Needs(50f);
            Set("money", 600f);
            m_game.Tap("CategoryShop");
            m_game.Tap("learn_guitar");
            m_game.Tap("attend_masterclass");
            // One masterclass right after learning leaves the guitar at level 4, and the row title
            // follows that level.
            Assert.Equal(4, GameData.GetActivity("activity_guitar").Level());
            m_game.Tap("ScreenActivities");
            Assert.Contains("G U I T A R :   R O C K   S T A R", m_game.Look());
        }
    }

    [Fact]
    public void APromotionWaitsForItsLevelUpRequirementThenRunsItsLevelUpCommands()
    {
        m_game.Settle();
        using (PlayKit.Quiet())
        {
            PlayKit.Needs(50f);
            Set("money", 700f);
            m_game.Tap("CategoryShop");
            m_game.Tap("take_job_courier");
            m_game.Tap("CategoryGeneral");
            // The courier job taken without a bike fails its level-up requirement, so the
            // promotion button is listed but disabled.
            Assert.Contains("[ask_for_promotion] (disabled)", m_game.Look());

            // The job is quit and retaken after buying the bike so the requirement is checked
            // again; the button line then ends without "(disabled)".
            m_game.Tap("Quit_job_courier");
            m_game.Tap("CategoryShop");
            m_game.Tap("buy_bike");
            m_game.Tap("take_job_courier");
            m_game.Tap("CategoryGeneral");
            Assert.Contains("[ask_for_promotion]\n", m_game.Look());
            // Read right before the promotion so the deltas count only what its level-up commands
            // pay.
            float gold = V("gold"), money = V("money");
            // The career objective pays its own reward (5 gold) on the first promotion only.
            float career = (float)GameData.GetObjective("obj_career").GetState("achieved").Value == 1f ? 0f : 5f;
            m_game.Tap("ask_for_promotion");

            Assert.Equal(2, Player.Instance.CurrentJob.Level());
            Assert.Equal(gold + 2f + career, V("gold"));
            // Only a lower bound is checked on money: the promotion must pay at least 300.
            Assert.True(V("money") >= money + 300f);
            string screen = m_game.Look();
            Assert.Contains("P O S T :   S E N I O R   C O U R I E R", screen);
            // At level 2 the promotion button is no longer listed.
            Assert.DoesNotContain("[ask_for_promotion]", screen);
        }
        PlayKit.Needs(50f);
    }

}
