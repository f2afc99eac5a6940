// The start: the bank screen built in code: Bank, the gold exchange, the reward video and the store's
// purchase buttons.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

internal static partial class Scene
{
    #region Store products
    /// <summary>
    /// The gold packs the store buttons offer, by the gold each gives. The buttons carry plain product ids
    /// ("gold_100", "time_machine"): the stand-in store takes no payment, so each purchase ends in the failure event.
    /// </summary>
    private static readonly int[] s_goldPacks = { 100, 250, 700, 2500, 10000, 80000 };
    private const string TimeMachineProduct = "time_machine";
    #endregion

    /// <summary>
    /// Typed names: BankOpen, then in its panel BankAmount (type a sum), BankDeposit, BankWithdraw, BankClose;
    /// ExchangeGold, WatchVideo; BuyGold100 ... BuyGold80000, BuyTimeMachine.
    /// </summary>
    static partial void BuildBank(Transform bankScreen)
    {
        #region Bank
        // Bank.Start hides the panel and adds the deposit/withdraw listeners itself; Open and Close are wired here.
        GameObject bankObject = Make("Bank", bankScreen);
        Bank bank = Add<Bank>(bankObject);
        TrButton("BankOpen", bankObject.transform, "bank", bank.Open);
        GameObject panel = Make("BankPanel", bankObject.transform);
        bank.Content = panel;
        bank.RateText = MakeTmp("BankRate", panel.transform);
        Label("BankBalanceLabel", panel.transform, "bank_balance");
        bank.BankValue = MakeTmp("BankBalance", panel.transform);
        Label("BankMoneyLabel", panel.transform, "money");
        bank.PlayerValue = MakeTmp("BankMoney", panel.transform);
        bank.InputField = MakeTmpInput("BankAmount", panel.transform);
        bank.DepositButton = TrButton("BankDeposit", panel.transform, "deposit");
        bank.WithdrawalButton = TrButton("BankWithdraw", panel.transform, "withdraw");
        TrButton("BankClose", panel.transform, "close", bank.Close);
        #endregion

        #region Gold exchange and reward video
        // Both add their own click listeners in Awake (the Button must be on the object first).
        Button exchange = TrButton("ExchangeGold", bankScreen, "exchange_gold");
        Set(Add<ExchangeGoldButton>(exchange.gameObject), "m_moneyText", MakeTmp("ExchangeGoldMoney", exchange.transform));

        Button video = TrButton("WatchVideo", bankScreen, "watch_video");
        WatchVideoButton watchVideo = Add<WatchVideoButton>(video.gameObject);
        watchVideo.BonusDurationInSeconds = 300;
        Set(watchVideo, "m_timerText", MakeTmp("WatchVideoTimer", video.transform));
        #endregion

        #region Store
        Transform store = Make("Store", bankScreen).transform;
        Label("StoreTitle", store, "buy_gold");
        foreach (int gold in s_goldPacks)
            PurchaseButton("BuyGold" + gold, store, "gold_" + gold, gold.ToString("#,0"));
        IAPButton timeMachine = PurchaseButton("BuyTimeMachine", store, TimeMachineProduct, "time_machine");
        Tr(timeMachine.transform.Find("Text").GetComponent<Text>(), "time_machine");
        IAPBuyPermanentTimeMachine permanent = Add<IAPBuyPermanentTimeMachine>(timeMachine.gameObject);
        timeMachine.onPurchaseComplete.AddListener(permanent.OnPurchaseComplete);

        // The store's catalog (Purchaser initializes the store with it): the products of the buttons above.
        string products = string.Join(",", s_goldPacks.Select(g => "{\"id\":\"gold_" + g + "\",\"type\":" + (int)ProductType.Consumable + "}"))
            + ",{\"id\":\"" + TimeMachineProduct + "\",\"type\":" + (int)ProductType.NonConsumable + "}";
        Host.RegisterResource("IAPProductCatalog", new TextAsset("{\"products\":[" + products + "]}") { name = "IAPProductCatalog" });
        #endregion
    }

    #region Helpers
    /// <summary>A store button: the UI Button's click starts the purchase; the store's answer goes to InAppController.</summary>
    private static IAPButton PurchaseButton(string name, Transform parent, string productId, string label)
    {
        Button button = MakeButton(name, parent, label);
        IAPButton iap = Add<IAPButton>(button.gameObject);
        iap.productId = productId;
        button.onClick.AddListener(iap.PurchaseProduct);
        iap.onPurchaseComplete.AddListener(InApp.OnPurchaseComplete);
        iap.onPurchaseFailed.AddListener(InApp.OnPurchaseField);
        return iap;
    }

    /// <summary>A TextMesh Pro input field whose child "Text" shows what is typed.</summary>
    private static TMP_InputField MakeTmpInput(string name, Transform parent)
    {
        GameObject go = Make(name, parent);
        Add<Image>(go);
        TMP_InputField field = Add<TMP_InputField>(go);
        field.textComponent = MakeTmp("Text", go.transform);
        return field;
    }

    /// <summary>A button whose child "Text" is a TextMesh Pro label (the behaviours that write their own label).</summary>
    private static Button MakeTmpButton(string name, Transform parent, out TextMeshProUGUI label)
    {
        GameObject go = Make(name, parent);
        Button button = Add<Button>(go);
        button.targetGraphic = Add<Image>(go);
        label = MakeTmp("Text", go.transform);
        return button;
    }
    #endregion
}
