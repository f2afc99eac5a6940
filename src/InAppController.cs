/*
 * Grants rewards for completed store purchases and reports them. OnPurchaseComplete first runs
 * Validate on the receipt. A failed check goes to FalseInAppDetected, which flags the player
 * locally, sends the receipt to the server and stops there. A passing purchase is matched by
 * product id to a gold amount or the time machine item. InAppEvent then reports it to
 * GameAnalytics and, when connected, to the server, after which a purchase counter is bumped and
 * ads are turned off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Newtonsoft.Json;
using CodeStage.AntiCheat.ObscuredTypes;
using GameAnalyticsSDK;
using LS3Client;
using LS3ServerLib;
using Newtonsoft.Json.Linq;

public class InAppController : MonoBehaviour
{
    public InAppController()
    {
    }

    public void OnPurchaseComplete(Product p)
    {
        // Rejected receipts grant nothing and skip the analytics report, the counter and the ad
        // change.
        if (!Validate(p)) {
            FalseInAppDetected(p);
            return;
        }
        // Each gold product id maps to a fixed gold change run through PlayerCommand; an id
        // matching no branch grants nothing but still reaches the reporting steps below.
        if (p.definition.id == "com.belsara.life3.gold_100")
        {
            new PlayerCommand(PlayerCommandType.Change, "gold", (GameExpression)100f).Execute();
        }
        else if (p.definition.id == "com.belsara.life3.gold_250")
        {
            new PlayerCommand(PlayerCommandType.Change, "gold", (GameExpression)250f).Execute();
        }
        else if (p.definition.id == "com.belsara.life3.gold_700")
        {
            new PlayerCommand(PlayerCommandType.Change, "gold", (GameExpression)700f).Execute();
        }
        else if (p.definition.id == "com.belsara.life3.gold_2500")
        {
            new PlayerCommand(PlayerCommandType.Change, "gold", (GameExpression)2500f).Execute();
        }
        else if (p.definition.id == "com.belsara.life3.gold_10000")
        {
            new PlayerCommand(PlayerCommandType.Change, "gold", (GameExpression)10000f).Execute();
        }
        else if (p.definition.id == "com.belsara.life3.gold_80000")
        {
            new PlayerCommand(PlayerCommandType.Change, "gold", (GameExpression)80000f).Execute();
        }
        else if (p.definition.id == "com.belsara.life3.time_machine")
        {
            new ItemCommand(EntityCommandType.Add, "time_machine").Execute();
			// Besides adding the item, a persistent flag records the time machine as bought.
			ObscuredPrefs.SetBool("permanent_time_machine", true);
        }
        InAppEvent(p);
        // Counts accepted purchases across sessions; a missing key starts from 0, so the first
        // purchase stores 1.
        ObscuredPrefs.SetInt("inapp_count", ObscuredPrefs.GetInt("inapp_count", 0)+1);
        AdController.Instance.DisallowAd();
    }

    public void FalseInAppDetected(Product p){
        GameAnalytics.NewDesignEvent("cheating:FalseInAppDetected");
        ObscuredPrefs.SetInt("FalseInAppDetected", 1);
        new ItemCommand(EntityCommandType.Add, "item_black_mark").Execute();
        Client.Instance.SendServerMessage(new Message(MessageType.InAppPhising, p.receipt));
    }

    bool Validate(Product p)
    {
        // Only Android receipts are checked, and every other platform passes; on Android the
        // receipt must parse as a JSON object whose Payload text contains both "orderId" and
        // "GPA.".
        if (Application.platform == RuntimePlatform.Android)
        {
            var deserialized = JsonConvert.DeserializeObject<Dictionary<string, object>>(p.receipt);
            if (deserialized == null) {
                return false;
            }
            var payload = (string)deserialized["Payload"];
            if (!payload.Contains("orderId") || !payload.Contains("GPA.")) {
                return false;
            }

        }
        return true;
    }

    void InAppEvent(Product p){
        var deserialized = JsonConvert.DeserializeObject<Dictionary<string, object>>(p.receipt);
        if (deserialized == null) {
            return;
        }
        var Store = (string)deserialized["Store"];
        var payload = (string)deserialized["Payload"];

        // The Google Play detail is optional: if Payload does not decode to an object with json
        // and signature strings, the exception is logged and the server report below still runs.
        try {
            var payloadDecode = JsonConvert.DeserializeObject<Dictionary<string, object>>(payload);
            var json = (string)payloadDecode["json"];
            var signature = (string)payloadDecode["signature"];
            // Price is sent in hundredths of the local currency, so 0.99 becomes 99.
            GameAnalytics.NewBusinessEventGooglePlay(p.metadata.isoCurrencyCode, (int)(p.metadata.localizedPrice * 100), "inapp", p.definition.id, "actions", json, signature);

        }
        catch (System.Exception e) {
            Debug.LogWarning("Unexpected exception " + e);
        }
        if(Client.Instance.Connected){

            JObject msg = new JObject();
            msg.Add("Device", SystemInfo.deviceUniqueIdentifier);
            msg.Add("Product", p.definition.id);
            msg.Add("Transaction", p.transactionID);
            msg.Add("Currency", p.metadata.isoCurrencyCode);
            msg.Add("Price", (int)(p.metadata.localizedPrice * 100));
            msg.Add("Payload", payload);
            msg.Add("Store", Store);

            Client.Instance.SendServerMessage(new Message(MessageType.InAppValidate, msg.ToString(Newtonsoft.Json.Formatting.None)));
        }
    }

    /// <summary>
    /// A failed purchase only logs its reason; nothing is granted or reported.
    /// </summary>
    public void OnPurchaseField(Product p, PurchaseFailureReason r)
    {
        Debug.LogWarning(r.ToString());
    }
}
