/*
 * Shows in-game notifications and keeps a log of event notifications by day, which is saved and
 * loaded with the game. Plain and event notifications come from pools: an inactive instance is
 * reactivated, or a new one is created under this object, and either way it is moved to the first
 * sibling position. A "great" event uses a single dedicated notification instead. Every event
 * notification is logged with the current day and then triggers a save. The log is handed to the
 * save system on save, replaced on load and cleared on restart.
 */
#pragma warning disable 0649  //Field is never assigned to, and will always have its default value null

using System;
using System.Collections.Generic;
using UnityEngine;

public class NotificationCenter : MonoBehaviourSingleton<NotificationCenter>
{

    /// <summary>
    /// One logged event: up to two text IDs and the player day on which it happened.
    /// </summary>
    [Serializable]
    public class EventNotificationLog
    {
        public string TextID1;
        public string TextID2;
        public int Day;
    }

    /// <summary>
    /// Can stay null until the first event is logged or a load assigns it, so every use here checks
    /// for null.
    /// </summary>
    public List<EventNotificationLog> EventLogs;


    [SerializeField]
    private CommonNotification  m_commonNotificationPrefab;
    [SerializeField]
    private EventNotification   m_notificationPrefab;
    [SerializeField]
    private GreatNotification   m_greatNotification;

    private List<EventNotification> m_eventNotificationsPool = new List<EventNotification>();
    private List<CommonNotification> m_commonNotificationsPool = new List<CommonNotification>();

    #region MonoBehaviour callbacks
    public void Awake()
    {
        SaveGameSystem.OnSave += OnSave;
        SaveGameSystem.OnLoad += OnLoad;

        GameController.OnGameRestart += OnRestart;
    }

    private void OnRestart()
    {
        if (EventLogs != null)
            EventLogs.Clear();
    }
    #endregion

        #region CommonNotification methods
        private CommonNotification CreateCommonNotification()
    {
        // An instance counts as free whenever its GameObject is inactive. The pool grows only when
        // no instance is free.
        var tmp = m_commonNotificationsPool.Find(delegate (CommonNotification a)
        {
            return !a.gameObject.activeSelf;
        });

        if (tmp == null)
        {
            tmp = Instantiate(m_commonNotificationPrefab);
            // Passing false keeps the prefab's local layout instead of preserving its world
            // position.
            tmp.transform.SetParent(transform,false);
            tmp.transform.localScale = Vector3.one;
            m_commonNotificationsPool.Add(tmp);
        }

        // Moving the instance to the first sibling position puts a reused notification in the same
        // slot as a new one.
        tmp.transform.SetAsFirstSibling();

        tmp.gameObject.SetActive(true);

        return tmp;
    }

    public void MakeCommonNotification(string text)
    {
        CommonNotification newCommon = CreateCommonNotification();
        newCommon.SetText(text);
    }
    #endregion

    #region EventNotification methods
    private EventNotification CreateEventNotification()
    {

        var tmp = m_eventNotificationsPool.Find(delegate (EventNotification a)
        {
            return !a.gameObject.activeSelf;
        });

        if (tmp == null)
        {
            tmp = Instantiate(m_notificationPrefab);
            tmp.transform.SetParent(transform,false);
            tmp.transform.localScale = Vector3.one;
            m_eventNotificationsPool.Add(tmp);
        }

        tmp.transform.SetAsFirstSibling();
        tmp.gameObject.SetActive(true);

        return tmp;
    }

    public void MakeEventNotification(string ID, bool great = false)
    {
        // A single-ID event is treated as a two-ID event whose second ID is empty.
        MakeEventNotification(ID, string.Empty, great);
    }

    public void MakeEventNotification(string ID1,string ID2, bool great = false)
    {
        if (great == true)
        {
            m_greatNotification.gameObject.SetActive(true);
            // An empty second ID selects the single-ID SetText. The same test below picks the
            // matching log entry.
            if (ID2 != string.Empty)
            {
                m_greatNotification.SetText(ID1, ID2);
            }
            else
            {
                m_greatNotification.SetText(ID1);
            }
        }
        else
        {
            EventNotification newEvent = CreateEventNotification();
            if (ID2 != string.Empty)
            {
                newEvent.SetText(ID1, ID2);
            }
            else
            {
                newEvent.SetText(ID1);
            }
        }

        // Both great and normal events are logged, so the log records every event notification.
        if (ID2 != string.Empty)
            LogEventNotification(ID1, ID2);
        else
            LogEventNotification(ID1);

        //Auto save after every notification
        GameController.Instance.Save();
    }

    /// <summary>
    /// Single-ID events are stored with an empty second ID.
    /// </summary>
    private void LogEventNotification(string ID1,string ID2 = "")
    {
        if (EventLogs == null)
        {
            EventLogs = new List<EventNotificationLog>();
        }

        var newEvent = new EventNotificationLog();
        newEvent.Day = Player.Instance.Day;
        newEvent.TextID1 = ID1;
        newEvent.TextID2 = ID2;
        EventLogs.Add(newEvent); 
    }

    #endregion

    void OnSave()
    {
        // With no log yet, nothing is handed to the save system.
        if (EventLogs == null)
            return;

        SaveGameSystem.Instance.SetEventLogs(EventLogs);
    }

    void OnLoad()
    {
        // Replaces the whole in-memory log with the loaded one.
        EventLogs = SaveGameSystem.Instance.GetEventLogs();
    }

}
