/*
 * Builds the event log screen from the notification center's event logs each time the list is
 * enabled. Each log maps to one EventElement, matched by a name built from its two text IDs plus
 * its day; when no element matches, one is instantiated and placed first. Border colors alternate
 * across all logs, and a placeholder object is shown only while no element exists.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Event list.
/// </summary>
public class EventList : MonoBehaviour
{
    [SerializeField] private EventElement m_elementPrefab;
    [SerializeField] private Color m_color1;
    [SerializeField] private Color m_color2;
    /// <summary>
    /// The last border color handed out persists between updates, so the alternation continues from
    /// where the previous refresh ended.
    /// </summary>
    private Color m_lastColor;
    [SerializeField] private RectTransform m_itemsParent;
    [SerializeField] private GameObject m_noItemsText;
    private readonly List<EventElement> m_allElements = new List<EventElement>();
    private void Awake()
    {
        m_lastColor = m_color1;
    }
    private void OnEnable()
    {
        UpdateItems();
    }
    private void UpdateItems()
    {
        List<NotificationCenter.EventNotificationLog> logs = MonoBehaviourSingleton<NotificationCenter>.Instance.EventLogs;
        // With fewer logs than elements, every element is destroyed and the list is rebuilt from
        // the logs below.
        if (logs.Count < m_allElements.Count)
        {
            foreach (EventElement item in m_allElements)
            {
                DestroyImmediate(item.gameObject);
            }
            m_allElements.Clear();
        }
        foreach (NotificationCenter.EventNotificationLog log in logs)
        {
            EventElement e = m_allElements.Find(element => element.gameObject.name == log.TextID1 + "_" + log.TextID2 && element.Day == log.Day);
            if (e == null)
            {
                e = CreateElement();
                e.gameObject.name = log.TextID1 + "_" + log.TextID2;
                e.Day = log.Day;
                e.SetText(LanguageController.GetStringByID(log.TextID1).ToUpper() + LanguageController.GetStringByID(log.TextID2).ToUpper());
                // Moving each new element to the first sibling puts elements created later in this
                // loop above earlier ones.
                e.transform.SetAsFirstSibling();
            }
            m_lastColor = m_lastColor == m_color1 ? m_color2 : m_color1;
            e.SetBorderColor(m_lastColor);
        }
        if (m_allElements.Count == 0 && !m_noItemsText.activeSelf)
        {
            m_noItemsText.SetActive(true);
        }
        else if (m_allElements.Count > 0 && m_noItemsText.activeSelf)
        {
            m_noItemsText.SetActive(false);
        }
    }
    private EventElement CreateElement()
    {
        EventElement e = Object.Instantiate(m_elementPrefab);
        e.transform.SetParent(m_itemsParent);
        e.transform.localScale = Vector3.one;
        e.transform.localPosition = Vector3.zero;
        m_allElements.Add(e);
        return e;
    }
}
