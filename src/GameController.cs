/*
 * Singleton that boots the game and drives its day cycle. On Awake it applies the stored color
 * scheme, loads data from the JSON assets, restores the saved game, hooks event notifications and
 * starts the Facebook SDK. DayTick advances impacts, random events and listeners, saving every
 * fifth day, while Save adds up play time and pushes progress to the server and SaveGameSystem.
 * m_pause gates DayTick only.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Debug = UnityEngine.Debug;
using Facebook.Unity;
using LS3ServerLib;
using System;
using System.Globalization;
using System.Linq;
using GameAnalyticsSDK;
using LS3Client;
using Random = UnityEngine.Random;
using SystemLanguage = UnityEngine.SystemLanguage;


public class GameController : MonoBehaviourSingleton<GameController>
{
    #region Events
    public static event Action OnNextDay;
    public static Action OnGameUpdate;
    public static Action OnGameRestart;
    public static Action<ColorScheme> ColorSchemeChanged;
    #endregion

    #region Fields

    [SerializeField]
    private TextAsset[] m_dataFilesAssets;

    [SerializeField] private bool m_loadSavedGame = true;

    private bool m_pause;

    public bool ForceLightScheme;
    public ColorScheme Light;
    public ColorScheme Dark;
    public ColorScheme CurrentColorScheme;

    #endregion

    #region Privates

    private void Awake()
    {
        // Defaults to Dark when nothing is stored; any other stored value leaves
        // CurrentColorScheme unchanged and raises no ColorSchemeChanged.
        var cs = PlayerPrefs.GetString("ColorScheme", "Dark");
        if (ForceLightScheme)
        {
            SetColorScheme(Light);
        }
        else
        {
            switch (cs)
            {
                case "Light":
                    SetColorScheme(Light);
                    break;
                case "Dark":
                    SetColorScheme(Dark);
                    break;
            }
        }

        Application.targetFrameRate = 60;
        // Data is built before LoadGame so the entities and states exist when saved values are
        // applied.
        InitData();
        SaveGameSystem.Instance.LoadGame();

        foreach (var gameEvent in GameData.Events)
        {
            // Only visible events that have happened produce a notification.
            gameEvent.Value.OnEvent += (ev) =>
            {
                if (ev.IsVisible && ev.IsHappened)
                    MonoBehaviourSingleton<NotificationCenter>.Instance.
                        MakeEventNotification(ev.ID, ev.Great);
            };
        }

        if (!FB.IsInitialized)
            FB.Init(InitCallback);
        else
            FB.ActivateApp();
    }
    #endregion

    #region ColorScheme
    public void SetColorScheme(ColorScheme c)
    {
        CurrentColorScheme = c;
        ColorSchemeChanged?.Invoke(CurrentColorScheme);
    }

    #endregion

    private float m_timeFromLastSave;
    #region Facebook
    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            Debug.LogWarning("Failed to Initialize the Facebook SDK");
        }
    }

    #endregion

    #region Cheat
    public void InjectionDetected()
    {
    }

    public void CheatDetected()
    {
    }

    #endregion

    #region Basic Actions
    
    /// <summary>
    /// Save player progress
    /// </summary>
    public void Save()
    {
        // Play time is added in whole seconds and the fraction is dropped when the timer resets,
        // e.g. 12.7 seconds adds 12.
        ObscuredPrefs.SetInt("played_time", ObscuredPrefs.GetInt("played_time", 0) + (int)m_timeFromLastSave);
        m_timeFromLastSave = 0f;
        Client.Instance.SendServerMessage(new Message(MessageType.PlayerPropertyRequest));
        SaveGameSystem.Instance.SaveGame();
    }

    /// <summary>
    /// Pauses, resets the player, rebuilds data, notifies restart listeners, refreshes, then saves;
    /// m_pause stays set afterwards, so DayTick does nothing until UnPause is called.
    /// </summary>
    public void RestartGame()
    {
        Pause();
        Player.Instance.OnRestart();
        InitData();

        if (OnGameRestart != null)
            OnGameRestart();

        UpdateGame();
        Save();
    }

    public void InitData()
    {
        //init all jsons
        GameDataFileLoader.Init(m_dataFilesAssets);
        foreach (var state in GameData.PlayerStates)
            Player.Instance.AddPlayerState(state, true);

        // With permanent_time_machine set, the time_machine item is added on every data
        // initialization, restarts included.
        if (ObscuredPrefs.GetBool("permanent_time_machine", false))
            new ItemCommand(EntityCommandType.Add, "time_machine").Execute();
    }

    #endregion

    #region Pause

    /// <summary>
    /// The flag lives on the singleton instance, so every call reads and writes the same value.
    /// </summary>
    public void Pause()
    {
        Instance.m_pause = true;
    }

    public void UnPause()
    {
        Instance.m_pause = false;
    }

    public bool IsPaused()
    {
        return Instance.m_pause;
    }

    #endregion
    #region Update

    public void UpdateGame()
    {
        OnGameUpdate?.Invoke();
    }

    #endregion


    private static CultureInfo GetCultureDefualt()
    {
        SystemLanguage l = Application.systemLanguage;
        return CultureInfo.GetCultures(CultureTypes.AllCultures)
            .FirstOrDefault(x => x.EnglishName == Enum.GetName(l.GetType(), l));
    }
    #region Time
    /// <summary>
    /// Steps run in a fixed order: impacts with days left, OnNextDay listeners, random events, then
    /// a game update. Day 0 counts as divisible, and e.g. day 10 updates the server and saves,
    /// while day 1000 does both and also shows an interstitial.
    /// </summary>
    public void DayTick()
    {
        if (IsPaused())
            return;


        //impact processing
        foreach (var impact in GameData.Impacts)
        {
            if (impact.Value.DurationLeft > 0)
                impact.Value.OnDay();
        }

        //next day event
        OnNextDay?.Invoke();

        //random events:
        foreach (var gameEvent in GameData.Events)
            if (gameEvent.Value.IsRandom)
                gameEvent.Value.Do();

        //update game
        UpdateGame();
        if (Player.Instance.Day % 5 == 0)
        {
            LoginController.UpdateAllPlayerInfoOnServer();
            Save();
        }
        if (Player.Instance.Day % 1000 == 0)
        {
            MonoBehaviourSingleton<AdController>.Instance.ShowInterstitial();
        }
    }

    #endregion
    public void ExitGame()
    {
        Save();
        Debug.Log("Application quit");
        Application.Quit();
    }

    /// <summary>
    /// Saves when the app goes to the background; resuming does nothing.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (pause == true)
        {
            Save();
        }
    }

    /// <summary>
    /// Counts seconds since the last Save regardless of m_pause.
    /// </summary>
    private void Update()
    {
        m_timeFromLastSave += Time.deltaTime;
    }
}
