using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Keeps the game's progress in one JSON file under Application.persistentDataPath. SaveGame raises
/// OnSave, in which every owner hands its states over with AddState (and NotificationCenter its
/// event log with SetEventLogs), and writes them. LoadGame reads the file back and raises OnLoad,
/// in which the owners take their values with GetLoadedStates.
/// </summary>
public class SaveGameSystem
{
    private const string c_fileName = "savegame.json";

    private static SaveGameSystem m_instance;

    /// <summary>
    /// Created on first use; it needs nothing from the scene.
    /// </summary>
    public static SaveGameSystem Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new SaveGameSystem();
            }
            return m_instance;
        }
    }

    public static event Action OnSave;
    public static event Action OnLoad;

    /// <summary>
    /// The saved values by key, e.g. "player.money" or "item.car.count": filled from the file by
    /// LoadGame and gathered anew by every SaveGame.
    /// </summary>
    private Dictionary<string, float> m_states = new Dictionary<string, float>();

    /// <summary>
    /// Kept between saves, so a save in which nobody hands over a log writes the last one again.
    /// </summary>
    private List<NotificationCenter.EventNotificationLog> m_eventLogs = new List<NotificationCenter.EventNotificationLog>();

    /// <summary>
    /// True while the OnLoad handlers run, so that the values they restore trigger no game logic.
    /// </summary>
    public bool IsLoading { get; private set; }

    private static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, c_fileName); }
    }

    #region Save

    public void SaveGame()
    {
        m_states = new Dictionary<string, float>();
        OnSave?.Invoke();

        var data = new SaveData { States = m_states, EventLogs = m_eventLogs };
        try
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            // Written beside the save first and then moved over it, so a failed write never leaves
            // half a save.
            string tmp = FilePath + ".tmp";
            File.WriteAllText(tmp, JsonConvert.SerializeObject(data, Formatting.Indented));
            File.Move(tmp, FilePath, true);
        }
        catch (Exception e)
        {
            Debug.LogError("Game was not saved: " + e.Message);
        }
    }

    /// <summary>
    /// Called from the OnSave handlers. A key given twice keeps the last value.
    /// </summary>
    public void AddState(string key, State state)
    {
        m_states[key] = state.Value;
    }

    public void SetEventLogs(List<NotificationCenter.EventNotificationLog> logs)
    {
        m_eventLogs = logs ?? new List<NotificationCenter.EventNotificationLog>();
    }

    #endregion

    #region Load

    /// <summary>
    /// Without a save file (a new game) or with one that cannot be read, nothing is found: every
    /// GetLoadedStates answers false and the event log is empty. OnLoad is raised in every case,
    /// so the owners still take their start values (NotificationCenter its empty log, Player its
    /// total_score, the objectives their check).
    /// </summary>
    public void LoadGame()
    {
        m_states = new Dictionary<string, float>();
        m_eventLogs = new List<NotificationCenter.EventNotificationLog>();
        try
        {
            if (File.Exists(FilePath))
            {
                var data = JsonConvert.DeserializeObject<SaveData>(File.ReadAllText(FilePath));
                if (data != null)
                {
                    if (data.States != null)
                        m_states = data.States;
                    if (data.EventLogs != null)
                        m_eventLogs = data.EventLogs;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Saved game could not be read, a new game starts: " + e.Message);
        }

        IsLoading = true;
        try
        {
            OnLoad?.Invoke();
        }
        finally
        {
            IsLoading = false;
        }
    }

    public bool GetLoadedStates(string key, out float value)
    {
        return m_states.TryGetValue(key, out value);
    }

    /// <summary>
    /// The saved event log, or an empty list where none was saved; never null.
    /// </summary>
    public List<NotificationCenter.EventNotificationLog> GetEventLogs()
    {
        return m_eventLogs;
    }

    #endregion

    private class SaveData
    {
        public Dictionary<string, float> States;
        public List<NotificationCenter.EventNotificationLog> EventLogs;
    }
}
