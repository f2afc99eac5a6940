/*
 * Collects every Unity log message into a text panel, counting repeats of the same message and
 * stack trace. The panel starts hidden and Toggle shows or hides it. The log handler stays
 * subscribed while the panel is hidden and is removed only on destroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Game logger.
/// </summary>
[RequireComponent(typeof(Text))]
public class GameLogger : MonoBehaviour
{
    private Text m_debugText;
    private int m_count;
    private Dictionary<string, int> m_messages = new Dictionary<string, int>();
    /// <summary>
    /// Holding the handler lets OnDestroy unsubscribe the exact same delegate.
    /// </summary>
    private Application.LogCallback m_onLog;
    private void Awake()
    {
        m_debugText = GetComponent<Text>();
        Application.logMessageReceived += m_onLog = (string logString, string stackTrace, LogType t) =>
        {
            if (!m_messages.ContainsKey(logString + stackTrace))
            {
                m_messages.Add(logString + stackTrace, 0);
            }
            m_messages[logString + stackTrace]++;
            string s = string.Empty;
            foreach (KeyValuePair<string, int> item in m_messages)
            {
                // The whole text is rebuilt on every log, with one line per distinct key and its
                // count in parentheses.
                s += "=>\t " + item.Key + "  (" + item.Value + ")\n";
            }
            m_debugText.text = s;
        };
        gameObject.SetActive(false);
    }
    public void Toggle()
    {
        gameObject.SetActive(!gameObject.activeSelf);
    }
    private void Start()
    {
    }
    private void OnDestroy()
    {
        Application.logMessageReceived -= m_onLog;
    }
}
