/*
 * Grants a once-per-day reward on a five-day cycle, using the server's clock rather than the
 * device's. When the client connects, OnConnected asks the server for the time. OnMessage parses
 * the reply and restarts the OnGetServerTime coroutine, which compares that date with the last
 * saved grant to pick the streak day. After a short delay, and once the game is neither paused nor
 * loading, GiveDailyBonus stores the date and streak, applies the reward, saves and shows the
 * panel that Close later hides.
 */
using UnityEngine.UI;
using System;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json.Linq;
using UnityEngine;
using LS3Client;
using LS3ServerLib;

public class DailyBonus : MonoBehaviour
{
    [SerializeField]
    private Text m_bonusText;
    [SerializeField]
    private Text m_dayText;
    [SerializeField]
    private GameObject m_content;

    private DateTime m_currentDate;

    private string m_timePrefName = "daily_last_session";
    private string m_dayInRowPrefName = "daily_day_in_row";
    private int m_dayInRow = 1;

    private void OnEnable()
    {
        Client.OnServerMessage += OnMessage;
        Client.OnConnectedEvent += OnConnected;
    }

    private void OnDisable()
    {
        Client.OnServerMessage -= OnMessage;
        Client.OnConnectedEvent -= OnConnected;
    }

    /// <summary>
    /// A null time does nothing. Both dates are day-only, so the span is a whole number of days.
    /// One or two days continue the streak; zero or a negative span means the bonus was already
    /// given and ends here. Three or more days, or no saved date, start again at day 1.
    /// </summary>
    private IEnumerator OnGetServerTime(DateTime? t)
    {
        if (t.HasValue)
        {
            m_currentDate = t.Value.Date;
            m_dayInRow = 1;
            var lastSession = ObscuredPrefs.GetString(m_timePrefName, string.Empty);
            if (lastSession != string.Empty)
            {
                var oldDate = DateTime.FromBinary(Convert.ToInt64(lastSession));
                var span = m_currentDate.Subtract(oldDate);
                if (span.TotalHours >= 24 && span.TotalHours <= 48)
                {
                    m_dayInRow = ObscuredPrefs.GetInt(m_dayInRowPrefName, 1) + 1;
                    // After day 5 the cycle wraps: a saved streak of 5 becomes 6 here and is reset
                    // to day 1.
                    if (m_dayInRow > 5) m_dayInRow = 1;
                }
                else if (span.TotalHours < 24)
                {
                    yield break;
                }
            }

            // Waits in real time, then polls once a second until the game is neither paused nor
            // loading.
            yield return new WaitForSecondsRealtime(5f);

            while (GameController.Instance.IsPaused() || SaveGameSystem.Instance.IsLoading)
                yield return new WaitForSecondsRealtime(1f);


            GiveDailyBonus();
        }
    }

    private void GiveDailyBonus()
    {
        // The date and streak are written before the reward, so another TIME reply on the same day
        // ends in the under-24-hours branch.
        ObscuredPrefs.SetString(m_timePrefName, m_currentDate.ToBinary().ToString());
        ObscuredPrefs.SetInt(m_dayInRowPrefName, m_dayInRow);

        m_dayText.text = (LanguageController.GetStringByID("day", true, true)).ToUpper() + ": " + m_dayInRow;
        var bonusStringId = "daily_reward_" + m_dayInRow + "_day";
        m_bonusText.text = LanguageController.GetStringByID(bonusStringId, true, true).ToUpper();

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("DailyReward:Rewarded:" + bonusStringId);

        switch (m_dayInRow)
        {
            case 1:
                new PlayerCommand(PlayerCommandType.Change, "money", "1000").Execute();
                break;
            case 2:
                new PlayerCommand(PlayerCommandType.Change, "money", "15000").Execute();
                break;
            case 3:
                new PlayerCommand(PlayerCommandType.Change, "gold", "1").Execute();
                break;
            case 4:
                // Day 4 passes each command an expression of one fifth of the player's current
                // maximum energy, mood and hunger.
                new PlayerCommand(PlayerCommandType.Change, "max_energy", "player.max_energy / 5").Execute();
                new PlayerCommand(PlayerCommandType.Change, "max_mood", "player.max_mood / 5").Execute();
                new PlayerCommand(PlayerCommandType.Change, "max_hunger", "player.max_hunger / 5").Execute();
                break;
            case 5:
                new ItemCommand(EntityCommandType.Add, "item_elixir_of_youth", string.Empty, null).Execute(3);
                break;
        }

        GameController.Instance.Save();

        ScreenFader.Instance.FadeIn();
        m_content.gameObject.SetActive(true);
    }


    public void Close()
    {
        ScreenFader.Instance.FadeOut();
        m_content.gameObject.SetActive(false);
    }

    public void OnConnected()
    {
        Client.Instance.SendServerMessage(new Message(MessageType.GET_TIME));
    }

    public void OnMessage(Message msg)
    {
        if(msg.Type == MessageType.TIME)
        {
            try
            {
                var time = JObject.Parse(msg.DataAsString)["server_time"];
                var timez = System.TimeZone.CurrentTimeZone.ToLocalTime(DateTime.Parse((string)time));
                // Stopping older coroutines keeps two TIME replies from both running a pending
                // grant.
                StopAllCoroutines();
                StartCoroutine(OnGetServerTime(timez));
            }
            catch (Exception ex)
            {
                Debug.LogWarning(ex);
            }
        }
    }
}
