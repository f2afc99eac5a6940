/*
 * Shows the player leaderboard. Open asks the server for the top m_rowCount players and for this
 * player's rank, and the replies arrive through OnMessage while the component is enabled. Each top
 * entry fills the row at its rank. When this player's rank falls beyond the listed rows, an extra
 * row is appended below them, and it is removed again once the rank is within them. The row whose
 * device ID matches this device is tinted with m_playerColor.
 */
using LS3ServerLib;
using TMPro;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

public class TopPlayers : MonoBehaviour {
    [System.Serializable]
    public class Row {
        public string name;
        public string country;
        public float money;
        public float total_score;
        public int day;
        public string job_id;
        public int job_level;
        public int online;
        public int rank;
        public int sex;
    }

    [SerializeField]
    OnlineScoreRow m_rowPrefab;
    [SerializeField]
    Transform m_content;
    OnlineScoreRow m_playerRank;

    [SerializeField]
    int m_rowCount = 15;
    [SerializeField]
    Color m_defaultColor = Color.white;
    [SerializeField]
    Color m_playerColor = Color.white;

    List<OnlineScoreRow> m_rows = new List<OnlineScoreRow>();

    void OnEnable() {
        LS3Client.Client.OnServerMessage += OnMessage;
    }

    void OnDisable() {
        LS3Client.Client.OnServerMessage -= OnMessage;
    }

    /// <summary>
    /// Hides the children that exist before the placeholder rows are created. Open and Close later
    /// toggle every child of this object together.
    /// </summary>
    void Awake() {
        foreach (Transform child in transform) {
            child.gameObject.SetActive(false);
        }

        for (int i = 0; i < m_rowCount; ++i) {
            CreateRow((i + 1).ToString(), "-", "-", "-", "-", "-", "-", 0);
        }
    }

    /// <summary>
    /// Does nothing while the game is paused. The top-players request sends the row count as Count,
    /// and a separate request asks for this player's rank.
    /// </summary>
    public void Open() {
        if (GameController.Instance.IsPaused())
            return;

        ScreenFader.Instance.FadeIn();

        foreach (Transform child in transform) {
            child.gameObject.SetActive(true);
        }

        JObject jsonObj = new JObject();
        jsonObj.Add("Count", m_rowCount);

        LS3Client.Client.Instance.SendServerMessage(new Message(MessageType.GET_TOP_PLAYERS, jsonObj.ToString()));
        LS3Client.Client.Instance.SendServerMessage(new Message(MessageType.GET_PLAYER_RANK));
    }

    public void Close() {
        ScreenFader.Instance.FadeOut();

        foreach (Transform child in transform) {
            child.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Ranks up to m_rowCount already appear among the top rows, so the extra row is needed only
    /// beyond that. It is created once and reused for later rank replies.
    /// </summary>
    void ProcessPlayerRank(string s) {
        var json = JObject.Parse(s);
        var p = json["Player"].ToObject<LS3Server.PlayerInfo>();
        var rank = json["Rank"].Value<int>();

        if (rank > m_rowCount) {
            if (m_playerRank == null) {
                m_playerRank = CreateRow(rank.ToString("#.#"), "-", "-", "-", "-", "-", "-", 0);
            }
            SetRowData(m_playerRank, rank, p);
        } else {
            m_rows.Remove(m_playerRank);
            GameObject.Destroy(m_playerRank?.gameObject);
            m_playerRank = null;
        }
    }

    void ProcessTopPlayers(string s) {
        if (string.IsNullOrEmpty(s))
            return;

        try {
            var json = JObject.Parse(s);

            if (!json.HasValues)
                return;

            // Each entry writes into the existing row at index rank - 1, so rank 1 fills the first
            // row.
            foreach (var item in json["Top_players"]) {
                LS3Server.PlayerInfo p = item["Player"].ToObject<LS3Server.PlayerInfo>();
                int rank = item["Rank"].Value<int>();

                SetRowData(m_rows[rank - 1], rank, p);
            }
        } catch (Exception ex) {
            Debug.LogWarning(ex.ToString());
            throw;
        }
    }

    OnlineScoreRow CreateRow(string rank, string name, string country, string day, string money, string totalScore, string job, int sex) {
        var r = GameObject.Instantiate(m_rowPrefab);
        m_rows.Add(r);
        r.gameObject.SetActive(true);
        r.transform.SetParent(m_content, false);
        r.transform.SetAsLastSibling();
        r.SetOnline(false);
        SetRowData(r, rank, name, country, day, money, totalScore, job, sex);
        return r;
    }

    /// <summary>
    /// Money and score format like $1,235 and 1,235. The "#,#" format gives an empty string for 0,
    /// so a day of 0 shows blank. A level-0 job shows the text for its job ID, higher levels show
    /// the text for that level's name, and no job shows "-".
    /// </summary>
    void SetRowData(OnlineScoreRow r, int rank, LS3Server.PlayerInfo player) {
        string money = string.Format("{0:$#,0;-$#,0}", player.Money);
        string totalScore = string.Format("{0:#,0;-#,0}", player.TotalScore);
        string day = string.Format("{0:#,#}", player.Day);
        string job = "-";
        if (!string.IsNullOrEmpty(player.JobID)) {
            Job j = GameData.GetJob(player.JobID);
            if (player.JobLevel == 0) {
                job = LanguageController.GetStringByID(player.JobID, true, true);
            } else {
                job = LanguageController.GetStringByID(j.Levels[player.JobLevel].name, true, true);
            }
        }
        SetRowData(r, rank.ToString("#,#"), player.Name, player.Country.ToUpper(), day, money, totalScore, job.ToUpper(), player.Sex);
        r.SetOnline(player.Online);
        // Highlights the row whose device ID equals SystemInfo.deviceUniqueIdentifier on this
        // device.
        r.SetColor(player.Device == SystemInfo.deviceUniqueIdentifier ? m_playerColor : m_defaultColor);
    }

    void SetRowData(OnlineScoreRow r, string rank, string name, string country, string day, string money, string totalScore, string job, int sex) {
        r.Number.text = rank;
        r.Nickname.text = name;
        r.Country.text = country;
        r.Day.text = day;
        r.Money.text = money;
        r.TotalScore.text = totalScore;
        r.JobText.text = job;
        r.SetSex(sex);
    }

    /// <summary>
    /// Routes top-list and rank replies to their handlers and ignores other message types.
    /// </summary>
    public void OnMessage(Message msg) {
        if (msg.Type == MessageType.TOP_PLAYERS_JSON) {
            ProcessTopPlayers(msg.DataAsString);
        } else if (msg.Type == MessageType.PLAYER_RANK_JSON) {
            ProcessPlayerRank(msg.DataAsString);
        }
    }
}
