/*
 * Shows one logged event as a row: a text label, a day caption kept in step with Day, and two side
 * lines that share one border color.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Event element.
/// </summary>
public class EventElement : MonoBehaviour
{

    [SerializeField] protected Image m_leftLine;
    [SerializeField] protected Image m_rightLine;
    [SerializeField] protected TextMeshProUGUI m_text;
    [SerializeField] protected TextMeshProUGUI m_dayText;
    private int m_day;
    public int Day
    {
        get
        {
            return m_day;
        }
        set
        {
            m_day = value;
            // The caption is the uppercased localised "day" word, a colon, then the day number.
            m_dayText.text = string.Format("{0}: {1}", LanguageController.GetStringByID("day").ToUpper(), m_day);
        }
    }

    public void SetText(string s)
    {
        // Skips the assignment when the text is already equal.
        if (s != m_text.text)
        {
            m_text.text = s;
        }
    }

    public void SetBorderColor(Color c)
    {
        m_leftLine.color = m_rightLine.color = c;
    }
}
