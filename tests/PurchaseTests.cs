using System;
using System.IO;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Purchases: the stand-in store takes no payment; paid purchases are the test's own.</summary>
[Collection("Game")]
public class PurchaseTests
{
    private readonly GameFixture m_game;

    public PurchaseTests(GameFixture game)
    {
        m_game = game;
    }

    [Fact]
    public void UnpaidPurchaseIsReportedAndGrantsNothing()
    {
        m_game.Settle();
        try
        {
            float gold = GameFixture.Value("gold");
            m_game.Do("click ScreenBank");
            var logged = GameFixture.Logged(() => m_game.Do("click BuyGold100"));
            Assert.Contains((PurchaseFailureReason.PaymentDeclined.ToString(), LogType.Warning), logged);
            Assert.Equal(gold, GameFixture.Value("gold"));
        }
        finally
        {
            m_game.Settle();
        }
    }

    [Fact]
    public void PaidPurchaseGrantsGoldAndTurnsAdsOff()
    {
        m_game.Settle();
        float gold = GameFixture.Value("gold");
        try
        {
            Pay(Receipt("GPA.1234-5678-9012-34567"));
            Assert.Equal(gold + 100f, GameFixture.Value("gold"));
            Assert.False(AdController.Instance.AllowAD);
        }
        finally
        {
            AdController.Instance.AllowAD = true;
            m_game.Settle();
        }
    }

    /// <summary>
    /// A receipt without a store order id is false: the player is marked (black mark, flag sent with the progress)
    /// and gets nothing. InAppController checks receipts only when Application.platform is Android.
    /// </summary>
    [Fact]
    public void FalseReceiptIsFlagged()
    {
        m_game.Settle();
        float gold = GameFixture.Value("gold");
        try
        {
            Host.Platform = RuntimePlatform.Android;
            Pay(Receipt("no order here"));
            Host.Platform = RuntimePlatform.LinuxPlayer;
            Assert.Equal(1f, Count("item_black_mark"));
            Assert.Equal(1, ObscuredPrefs.GetInt("FalseInAppDetected", 0));
            Assert.Equal(gold, GameFixture.Value("gold"));
        }
        finally
        {
            Host.Platform = RuntimePlatform.LinuxPlayer;
            AdController.Instance.AllowAD = true;
            m_game.Settle();
        }
    }

    private static float Count(string item) => (float)GameData.GetItem(item).GetState("count").Value;

    /// <summary>A store receipt as Unity IAP gives one: its payload holds the order's json and a signature.</summary>
    private static string Receipt(string orderId)
    {
        string json = new JObject { { "orderId", orderId }, { "purchaseState", 0 } }.ToString();
        string payload = new JObject { { "json", json }, { "signature", "c2lnbmF0dXJl" } }.ToString();
        return new JObject { { "Store", "GooglePlay" }, { "TransactionID", orderId }, { "Payload", payload } }.ToString();
    }

    /// <summary>Completes a paid purchase of the 100 gold product on the bank screen's button, carrying the game's real id.</summary>
    private void Pay(string receipt)
    {
        string id = GoldProductId(100);
        m_game.Do("click ScreenBank");
        IAPButton button = GameObject.Find("BuyGold100").GetComponent<IAPButton>();
        string plain = button.productId;
        button.productId = id;
        try
        {
            StandInStore.CompletePurchaseForTest(id, receipt);
            m_game.Wait(0.1f);
        }
        finally
        {
            button.productId = plain;
        }
    }

    /// <summary>The store id InAppController gives the gold for, read from its source.</summary>
    private static string GoldProductId(int gold)
    {
        DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (dir != null && !File.Exists(Path.Combine(dir.FullName, "src", "InAppController.cs")))
            dir = dir.Parent;
        Assert.NotNull(dir);
        string code = File.ReadAllText(Path.Combine(dir.FullName, "src", "InAppController.cs"));
        Match m = Regex.Match(code, "definition\\.id == \"(?<id>[^\"]+)\"\\)\\s*\\{\\s*new PlayerCommand\\(PlayerCommandType\\.Change, \"gold\", \\(GameExpression\\)" + gold + "f\\)");
        Assert.True(m.Success, "no product id for " + gold + " gold");
        return m.Groups["id"].Value;
    }
}
