// The start: the settings screen built in code: sound, rotation lock, restart, web page, exit, the debug
// tools, the colour-scheme behaviours, and the Escape key.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

internal static partial class Scene
{
    private const string WebsiteUrl = "https://example.com/";

    /// <summary>
    /// Typed names: SoundSwitch, RotationLock, Restart (then ConfirmYes/ConfirmNo), OpenWebsite, Exit; LogToggle,
    /// FpsToggle. `key Escape` goes back (closes the menu, else returns to the main screen).
    /// </summary>
    static partial void BuildSettings(Transform settingsScreen)
    {
        Add<ColorSchemeBackground>(MakeImage("SettingsBackground", settingsScreen).gameObject);

        #region Settings buttons
        GameObject buttons = Make("SettingsButtons", settingsScreen);
        Add<Actions>(buttons);

        Button sound = MakeTmpButton("SoundSwitch", buttons.transform, out TextMeshProUGUI soundText);
        Add<SwitchSound>(sound.gameObject).m_text = soundText;
        SettingsButton(sound);

        // The two texts are shown as they are (SwitchAutorotaton does not translate them).
        Button rotation = MakeTmpButton("RotationLock", buttons.transform, out TextMeshProUGUI rotationText);
        SwitchAutorotaton autorotation = Add<SwitchAutorotaton>(rotation.gameObject);
        autorotation.m_text = rotationText;
        autorotation.lockedButtonTextID = "ROTATION LOCK: ON";
        autorotation.unlockedButtonTextID = "ROTATION LOCK: OFF";
        SettingsButton(rotation);

        // RestartButton asks ActionConfirmation first; it adds its own click listener.
        Button restart = TrButton("Restart", buttons.transform, "restart");
        Add<RestartButton>(restart.gameObject);
        SettingsButton(restart);

        Button website = TrButton("OpenWebsite", buttons.transform, "website");
        Add<OpenURLOnClick>(website.gameObject).URL = WebsiteUrl;
        SettingsButton(website);

        SettingsButton(TrButton("Exit", buttons.transform, "exit", () => GameController.Instance.ExitGame()));
        #endregion

        Add<ColorSchemeImage>(MakeImage("SettingsLine", settingsScreen).gameObject).Color = new ColorSchemeColorPicker { ColorName = "Line" };

        #region Debug tools
        // In a holder of their own: showing the screen re-activates only its direct children, so the log and the
        // FPS counter keep their own shown/hidden state.
        GameObject debug = Make("DebugTools", settingsScreen);
        Label("DebugTitle", debug.transform, "debug_tools");
        GameLogger logger = null;
        TrButton("LogToggle", debug.transform, "log", () => logger.Toggle());
        FPSCounter fps = Make<FPSCounter>("FpsCounter", debug.transform, false);
        TrButton("FpsToggle", debug.transform, "fps", () => fps.gameObject.SetActive(!fps.gameObject.activeSelf));
        Text log = MakeText("GameLog", debug.transform);
        logger = Add<GameLogger>(log.gameObject);
        Add<SetDirty>(log.gameObject).m_graphic = log;
        Add<CheckAndroidSignature>(debug);
        Add<HideIfNotEditor>(Label("EditorOnly", debug.transform, "editor_only").gameObject);
        #endregion

        // Shown once the player owns a time machine (EnableOnRequirement hides it until then).
        GameObject notes = Make("SettingsNotes", settingsScreen);
        Add<EnableOnRequirement>(Label("TimeMachineNote", notes.transform, "time_machine_note").gameObject).Requirement =
            "item.time_machine.count > 0";

        #region On every screen
        GameObject services = Make("Services", Canvas);
        Add<ErrorListener>(services);
        ActionOnPressButton escape = Add<ActionOnPressButton>(services);
        escape.Key = KeyCode.Escape;
        escape.OnKeyDown = new UnityEvent();
        escape.OnKeyDown.AddListener(Back);
        #endregion
    }

    /// <summary>The back key: closes the open menu, else returns to the main screen; nothing while a pop-up pauses the game.</summary>
    private static void Back()
    {
        if (MenuController.Instance.IsMenuOpen)
            MenuController.Close();
        else if (!GameController.Instance.IsPaused() && GameScreens.Instance.CurrentScreen != "main")
            GameScreens.Instance.SetScreen("main");
    }

    /// <summary>A settings button: a click sound, and colours (and a label colour) from the colour scheme.</summary>
    private static void SettingsButton(Button button)
    {
        Need<AudioSource>(button.gameObject);
        Add<PlaySoundOnClick>(button.gameObject).m_sound = new AudioClip { name = "click" };
        ColorSchemeButton colors = Add<ColorSchemeButton>(button.gameObject);
        colors.Normal = new ColorSchemeColorPicker { ColorName = "Header_btn_normal" };
        colors.Highlighted = new ColorSchemeColorPicker { ColorName = "Header_btn_highlighted" };
        colors.Pressed = new ColorSchemeColorPicker { ColorName = "Header_btn_pressed" };
        colors.Disabled = new ColorSchemeColorPicker { ColorName = "Line" };
        Text label = button.transform.Find("Text").GetComponent<Text>();
        if (label != null)
            Add<ColorSchemeText>(label.gameObject).Color = new ColorSchemeColorPicker { ColorName = "DefaultColor" };
    }
}
