// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): every event is written to the log, nothing is sent.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void NewDesignEvent(string eventName)
        {
            Debug.Log("GameAnalytics: design event " + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Debug.Log("GameAnalytics: design event " + eventName + " = " + eventValue);
        }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId,
            string cartType, string receipt, string signature)
        {
            Debug.Log(string.Format("GameAnalytics: business event {0} {1} {2}:{3} ({4})",
                amount, currency, itemType, itemId, cartType));
        }
    }
}
