/*
 * Shows another player's profile in a popup, using data fetched from the game server. Show opens
 * the container with placeholder dashes, subscribes to server messages and requests the complete
 * info for one player ID. OnMessage turns the JSON reply into a PlayerInfo and fills the fields.
 * Close, or a held mouse press outside the container, unsubscribes and hides the popup. Gold,
 * played time and the cheat flag are shown only to users whose privilege level is above zero.
 */
#pragma warning disable 0649  //Field is never assigned to, and will always have its default value null

using LS3Client;
using LS3Server;
using LS3ServerLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using TMPro;
using UnityEngine;

public class PlayerInfoScreen : MonoBehaviourSingleton<PlayerInfoScreen>
{
    [SerializeField]
    private GameObject                  m_container;
    [SerializeField]
    private TextMeshProUGUI             m_playerName;
    [SerializeField]
    private TextMeshProUGUI             m_country;
    [SerializeField]
    private GameObject                  m_online;
    [SerializeField]
    private TextMeshProUGUI             m_gold;
    [SerializeField]
    private TextMeshProUGUI             m_money;
    [SerializeField]
    private TextMeshProUGUI             m_day;
    [SerializeField]
    private TextMeshProUGUI             m_totalScore;
    [SerializeField]
    private TextMeshProUGUI             m_jobName;
    [SerializeField]
    private TextMeshProUGUI             m_lastLogin;
    [SerializeField]
    private TextMeshProUGUI             m_playedTime;
    [SerializeField]
    private TextMeshProUGUI             m_cheater;


    /// <summary>
    /// Holds the last filled result. Close and each new Show reset it to null.
    /// </summary>
    private PlayerInfo playerInfo;

    public void Show(int ID)
    {
        // An earlier subscription is removed first, so showing twice without Close delivers each
        // reply once.
        Client.OnServerMessage -= OnMessage;
        Client.OnServerMessage += OnMessage;
        m_container.SetActive(true);
        // Fills every field with "-" so the previously viewed player's values are not shown while
        // the reply is pending.
        SetPlayerInfo(null);

        JObject jObject = new JObject();
        jObject.Add("Player_id", ID);

        // The request body is compact JSON, for example {"Player_id":42} for ID 42.
        Client.Instance.SendServerMessage(new Message(MessageType.GetCompletePlayerInfo, jObject.ToString(Formatting.None)));
    }

    public void Close()
    {
        Client.OnServerMessage -= OnMessage;
        playerInfo = null;
        m_container.SetActive(false);

    }

    public void OnMessage(Message msg)
    {
        // Other message types are ignored, and a null or empty payload leaves the placeholders in
        // place.
        if (msg.Type == MessageType.CompletePlayerInfo)
        {
            if (msg.DataAsString != null && msg.DataAsString != string.Empty)
            {
                PlayerInfo result = JsonConvert.DeserializeObject<PlayerInfo>(msg.DataAsString);
                SetPlayerInfo(result);
            }
        }
    }

    private void SetPlayerInfo(PlayerInfo pInfo)
    {
        playerInfo = pInfo;

        if (playerInfo != null)
        {
            m_playerName.text = pInfo.Name;
            m_online.SetActive(pInfo.Online);
            m_money.text = string.Format("{0:$#,0;-$#,0}", pInfo.Money);
            m_day.text = string.Format("{0} {1:#,0}", LanguageController.GetStringByID("day", true).ToUpper(), pInfo.Day);

            string job = "-";

            if (!string.IsNullOrEmpty(pInfo.JobID)) 
            {
                var jobEntity = GameData.GetJob(pInfo.JobID);
                // Level 0 uses the text for the job ID itself. Higher levels index the job's
                // Levels by the level number and use that level's name.
                if (pInfo.JobLevel == 0)
                {
                    job =  LanguageController.GetStringByID(pInfo.JobID);
                }
                else
                {
                    job = LanguageController.GetStringByID(jobEntity.Levels[pInfo.JobLevel].name);
                }
            }

            // The second format section keeps the minus sign for negative totals, so -1200 shows
            // as "-1,200" in a culture that groups digits with commas.
            m_totalScore.text = string.Format("{0} {1:#,0;-#,0}", LanguageController.GetStringByID("total_score", true).ToUpper(), pInfo.TotalScore);
            m_jobName.text = job.ToUpper();
            m_country.text = pInfo.Country.ToUpper();

            // Online players show no last-login line. Offline players get the login time converted
            // to local time, written as month.day.year with a 24-hour clock.
            if (pInfo.Online)
            {
                m_lastLogin.text = string.Empty;
            }
            else
            {
                DateTime dt = pInfo.LastLoginTime.ToLocalTime();
                m_lastLogin.text = string.Format("{0} {1:MM.dd.yyyy H:mm:ss}", LanguageController.GetStringByID("profile_last_login_date", true).ToUpper(), dt);
            }

            if (LoginController.GetPrivilegies() > 0)
            {
                m_gold.gameObject.SetActive(true);
                m_gold.text = string.Format("Gold {0:#,0}", pInfo.Gold);

                m_playedTime.gameObject.SetActive(true);
                // Seconds are split into days and clock parts, so 90061 seconds shows as
                // "1d:01h:01m:01s".
                var t = TimeSpan.FromSeconds(pInfo.PlayedTime);
                m_playedTime.text = string.Format("Played Time: {0:D}d:{1:D2}h:{2:D2}m:{3:D2}s",
                            t.Days,
                            t.Hours,
                            t.Minutes,
                            t.Seconds);

                m_cheater.gameObject.SetActive(pInfo.Cheat);
            }
            else
            {
                m_gold.gameObject.SetActive(false);
                m_playedTime.gameObject.SetActive(false);
                m_cheater.gameObject.SetActive(false);
            }
        }
        else
        {
            m_playerName.text = "-";
            m_online.gameObject.SetActive(false);
            m_money.text = "-";
            m_day.text = "-";
            m_totalScore.text = "-";
            m_jobName.text = "-";
            m_country.text = "-";
            m_lastLogin.text = "-";
            m_gold.text = "-";
            m_playedTime.text = "-";
            // In the placeholder state, gold and played time keep their previous visibility and
            // only their text is reset.
            m_cheater.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        HideIfClickedOutside();
    }

    private void HideIfClickedOutside()
    {
        // Checked on every frame while the left button is held, so any held press with the pointer
        // outside the container's rectangle, measured through Camera.main, closes the popup.
        if (Input.GetMouseButton(0) && m_container.activeSelf == true && !RectTransformUtility.RectangleContainsScreenPoint(m_container.GetComponent<RectTransform>(), Input.mousePosition, Camera.main))
        {
            Close();
        }
    }
}
