/*
 * Fills and places a popup describing one impact: its localised name, a days-left line kept
 * current through the impact's duration_left state, and one colored line per visible command. It
 * appears near the pointer and hides itself when the days reach zero or Hide is called.
 */
using TMPro;
using UnityEngine;

public class ImpactInfo : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_name;
    [SerializeField] private TextMeshProUGUI m_daysLeft;
    [SerializeField] private TextMeshProUGUI m_description;
    [SerializeField] private Color m_descriptionPositiveColor;
    [SerializeField] private Color m_descriptionNegativeColor;
    private Impact m_impact;
    public void SetInfo(Impact i)
    {
        if (i == null)
        {
            return;
        }
        // The previous impact's subscription is removed, so only the shown impact updates the days.
        if (m_impact != null)
            m_impact.GetState("duration_left").OnStateChanged -= OnDurationLeftChange;
        m_impact = i;
        m_impact.GetState("duration_left").OnStateChanged += OnDurationLeftChange;
        gameObject.SetActive(true);
        m_name.text = LanguageController.GetStringByID(i.ID).ToUpper();
        SetDays(i.DurationLeft);
        string description = string.Empty;
        foreach (Command c in i.Commands)
        {
            // Precedence groups this as (entity command of Set type) or invisible, so both kinds
            // are skipped.
            if ((c is EntityCommand) && ((EntityCommand)c).CommandType == EntityCommandType.Set || !c.IsVisible)
            {
                continue;
            }
            // A newline goes before every line but the first.
            description += description == string.Empty ? string.Empty : "\n";
            description += string.Format("<color=#{0}>{1:0} / {2}</color>", DescriptionHelpers.ColorToHex(DescriptionHelpers.IsCommandPositive(c) ? m_descriptionPositiveColor : m_descriptionNegativeColor), DescriptionHelpers.GetCommandDescription(c), LanguageController.GetStringByID("day"));
        }
        m_description.text = description;

        // The pointer's screen position becomes a world point with z zeroed, lowered by 1.5 units
        // so the popup sits below the pointer.
        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        pos.z = 0;
        pos.y -= 1.5f;
        transform.position = pos;
    }

    private void OnDurationLeftChange(State s)
    {
        // The state value is truncated to whole days, so 2.7 shows as 2.
        SetDays((int)s.Value);
    }

    private void SetDays(int d)
    {
        m_daysLeft.text = string.Format("{0}: {1}", LanguageController.GetStringByID("days_left").ToUpper(), d);
        if (d == 0)
        {
            Hide();
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        if (m_impact != null)
        {
            m_impact.GetState("duration_left").OnStateChanged -= OnDurationLeftChange;
        }
    }
}
