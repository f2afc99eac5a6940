/*
 * Shows the country leaderboard. It starts with placeholder rows and listens for server messages
 * while enabled. On a top-countries message it parses the JSON array, grows or shrinks the row
 * list to the array's length, and fills each row in array order.
 */
using LS3ServerLib;
using LS3Client;
using TMPro;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class TopCountries : MonoBehaviour {
    [System.Serializable]
    public class Row {
        public string country;
        public float total_money;
        public float country_score;
    }

    Row[] m_list;

    [SerializeField]
    OnlineScoreCountryRow m_rowPrefab;
    [SerializeField]
    Transform m_content;

    [SerializeField]
    int m_rowCount = 10;
    [SerializeField]
    Color m_defaultColor = Color.white;

    List<OnlineScoreCountryRow> m_rows = new List<OnlineScoreCountryRow>();

    /// <summary>
    /// Placeholder rows are numbered 1 to m_rowCount and show dashes until data arrives.
    /// </summary>
    void Awake() {
        for (int i = 0; i < m_rowCount; ++i) {
            CreateRow((i + 1).ToString(), "-", "-", "-");
        }
    }

    void OnEnable() {
        Client.OnServerMessage += OnMessage;
    }

    void OnDisable() {
        Client.OnServerMessage -= OnMessage;
    }

    void ProcessJson(string s) {
        if (string.IsNullOrEmpty(s))
            return;

        // The payload is a bare JSON array, so it is wrapped as the Items field of an object
        // before JsonHelper.FromJson reads it.
        s = "{\"Items\":" + s + "}";

        m_list = JsonHelper.FromJson<Row>(s);

        if (m_list == null) {
            return;
        }

        // Rows are added or destroyed at the end until their number equals the list length, so an
        // empty array removes every row.
        while (m_list.Length > m_rows.Count) {
            CreateRow("-", "-", "-", "-");
        }

        while (m_list.Length < m_rows.Count) {
            var last = m_rows[m_rows.Count - 1];
            GameObject.DestroyImmediate(last.gameObject);
            m_rows.RemoveAt(m_rows.Count - 1);
        }

        for (int i = 0; i < m_list.Length; ++i) {
            // Money formats as $1,235 for 1234.5 and as -$50 for -50. Positions are numbered from
            // 1 in list order rather than taken from a rank field.
            string money = string.Format("{0:$#,0;-$#,0}", m_list[i].total_money);
            string totalScore = string.Format("{0:#,0;-#,0}", m_list[i].country_score);
            string number = (i + 1).ToString("#,#");
            SetRowData(m_rows[i], number, m_list[i].country, money, totalScore);
        }
    }

    OnlineScoreCountryRow CreateRow(string id, string country, string money, string totalScore) {
        var r = GameObject.Instantiate(m_rowPrefab);
        m_rows.Add(r);
        r.gameObject.SetActive(true);
        r.transform.SetParent(m_content, false);
        r.transform.SetAsLastSibling();
        SetRowData(r, id, country, money, totalScore);
        return r;
    }

    void SetRowData(OnlineScoreCountryRow r, string id, string country, string money, string totalScore) {
        r.Number.text = id;
        r.Country.text = country;
        r.Money.text = money;
        r.TotalScore.text = totalScore;
    }

    public void OnMessage(Message msg) {
        if (msg.Type == MessageType.TOP_CONTRIES_JSON) {
            ProcessJson(msg.DataAsString);
        }
    }
}
