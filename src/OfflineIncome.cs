/*
 * Grants money for time spent away from the game. Each ServerTime message carries the server time,
 * which is converted to local time. OnGetTime compares that time with the one stored in
 * ObscuredPrefs on the previous message, and then the new time is stored. GiveMoney receives the
 * gap in minutes, waits until the game is ready, and pays from the current job's daily money
 * amount at falling rates. It shows a reward panel only when the time machine item count is above
 * 0.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json.Linq;
using System.Collections;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;
using LS3ServerLib;
using LS3Client;

public class OfflineIncome : MonoBehaviour
{
    [SerializeField]
    private GameObject m_content;
    [SerializeField]
    private Text m_text;
    /// <summary>
    /// Set once a bonus is started, so later ServerTime messages in this component's lifetime grant
    /// nothing.
    /// </summary>
    private bool m_bonusReceived;
    private string m_hasSavedTimePrefName = "offlineIncome_hasSevedTime";
    private string m_savedTimePrefName = "offlineIncome_savedTime";

    private void OnEnable()
    {
        Client.OnServerMessage += OnMessage;
    }

    private void OnDisable()
    {
        Client.OnServerMessage -= OnMessage;
    }

    private void OnGetTime(DateTime? t)
    {
        if (t.HasValue && !m_bonusReceived)
        {
            bool hasSavedTime = ObscuredPrefs.GetBool(m_hasSavedTimePrefName, false);
            string savedTime = ObscuredPrefs.GetString(m_savedTimePrefName, string.Empty);
            // Both the flag and a non-empty saved time are needed; the flag is cleared after every
            // check and set again by SaveCurrentTime.
            if (savedTime != string.Empty && hasSavedTime)
            {
                m_bonusReceived = true;
                DateTime dateTime = DateTime.FromBinary(Convert.ToInt64(savedTime));
                TimeSpan timeSpan = t.Value.Subtract(dateTime);
                float minutes = (float)timeSpan.TotalMinutes;
                StartCoroutine(GiveMoney(minutes));
            }
        }
        ObscuredPrefs.SetBool(m_hasSavedTimePrefName, false);
    }

    private IEnumerator GiveMoney(float minutes)
    {
        // Polls once per real-time second until the game is neither paused nor loading.
        while (GameController.Instance.IsPaused() || SaveGameSystem.Instance.IsLoading)
        {
            yield return new WaitForSecondsRealtime(1f);
        }
        float jobIncome = 0f;
        Job j = Player.Instance.CurrentJob;
        if (j != null)
        {
            foreach (var command in j.DailyCommands)
            {
                if (command is PlayerCommand pCommand)
                {
                    if (pCommand.State == "money")
                    {
                        // Only the first money command among the job's daily commands is used.
                        jobIncome = pCommand.Value;
                        break;
                    }
                }
            }
        }
        else
        {
            // Without a job no income is given.
            yield break;
        }
        // Absences under 2 minutes earn nothing.
        if (minutes < 2)
        {
            yield break;
        }
        float money = 0;
        float t; 
        // Clamp(limit, 0, minutes) takes the smaller of the tier length and the minutes left, so
        // tiers fill in order: 10 minutes at 20x, 60 at 10x, 1440 at 2x, 4320 at 1x and 10080 at a
        // third. Time beyond 15910 minutes earns nothing; for example, 100 minutes give 10*20 +
        // 60*10 + 30*2 = 860 times the job income.
        t = Mathf.Clamp(10f, 0f, minutes);
        minutes -= t;
        money += jobIncome * t * 20f;
        t = Mathf.Clamp(60f, 0f, minutes);
        minutes -= t;
        money += jobIncome * t * 10f;
        t = Mathf.Clamp(1440f, 0f, minutes);
        minutes -= t;
        money += jobIncome * t * 2f;
        t = Mathf.Clamp(4320f, 0f, minutes);
        minutes -= t;
        money += jobIncome * t;
        t = Mathf.Clamp(10080f, 0f, minutes);
        minutes -= t;
        money += (jobIncome * t) / 3f;
        if (money > 0f)
        {
            // Money is given only when the item count is above 0; otherwise the computed amount is
            // dropped.
            int itemCount = Convert.ToInt32(GameExpression.CreateExpression("item.time_machine.count").Value);
            if (itemCount > 0)
            {
                GameAnalytics.NewDesignEvent("OfflineIncome:money", money);
                new PlayerCommand(PlayerCommandType.Change, "money", (GameExpression)money, true).Execute();
                GameController.Instance.Save();
                ScreenFader.Instance.FadeIn();
                // The format adds a plus sign, a dollar symbol and thousands separators, for
                // example +$1,234.
                m_text.text = $"{LanguageController.GetStringByID("time_machine_reward", true, true).ToUpper()}\n{money:+$#,0}";
                m_content.gameObject.SetActive(true);
            }
        }
    }

    public void OnApplicationPause(bool p)
    {
    }

    public void OnApplicationQuit()
    {
    }

    private void SaveCurrentTime(DateTime t)
    {
        ObscuredPrefs.SetBool(m_hasSavedTimePrefName, true);
        ObscuredPrefs.SetString(m_savedTimePrefName, t.ToBinary().ToString());
    }

    public void Close()
    {
        ScreenFader.Instance.FadeOut();
        m_content.gameObject.SetActive(false);
    }

    public void OnMessage(Message msg)
    {
        if (msg.Type == MessageType.ServerTime)
        {
            try
            {
                JObject jobject = JObject.Parse(msg.DataAsString);
                string serverTime = (string)jobject["server_time"];
                DateTime gmt = DateTime.Parse(serverTime);
                // The parsed server time is converted to the device's local time before it is
                // compared and stored.
                DateTime time = TimeZone.CurrentTimeZone.ToLocalTime(gmt);
                // OnGetTime must run before SaveCurrentTime so it compares against the previously
                // stored time, not the one just received.
                OnGetTime(time);
                SaveCurrentTime(time);
            }
            catch (Exception ex)
            {
                // Parse failures are logged and the message is otherwise ignored.
                UnityEngine.Debug.Log(ex.ToString());
            }
        }
    }
}
