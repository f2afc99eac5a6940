/*
 * Keeps a label in step with the player's gold. It subscribes to the gold state in Awake, writes
 * the starting value in Start, and rewrites the label only when the value differs from the last
 * one shown.
 */
using TMPro;
using UnityEngine;

public class GoldCounter : MonoBehaviour
{
    private float m_currentMoneyValue;
    private float m_previousValue;
    private TextMeshProUGUI m_text;
    private State m_goldState;
    private void Awake()
    {
        m_text = GetComponent<TextMeshProUGUI>();
        m_goldState = Player.Instance.GetPlayerState("gold");
        m_goldState.OnStateChanged += OnStateChange;
    }
    private void Start()
    {
        m_previousValue = m_goldState.Value;
        SetText(m_goldState.Value);
    }
    private void OnDestroy()
    {
        m_goldState.OnStateChanged -= OnStateChange;
    }
    private void SetText(float v)
    {
        // The format adds group separators, so 1234567 shows as 1,234,567 under a comma-grouping
        // culture and -1500 shows as -1,500.
        m_text.text = string.Format("{0}: {1:#,0;-#,0}", LanguageController.GetStringByID("gold").ToUpper(), v);
    }
    private void OnStateChange(State s)
    {
        if (s.Name == "gold")
        {
            if (m_previousValue == m_goldState.Value)
            {
                return;
            }
            SetText(m_goldState.Value);
            m_previousValue = m_goldState.Value;
        }
    }
}
