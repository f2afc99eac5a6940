/*
 * Tests of the settings screen and the game's navigation, run against the shared game of the
 * "Game" collection. Each test taps controls by name with m_game.Do, reads the screen text with
 * Look, and checks both what is shown and the game's own objects, such as GameController,
 * MenuController, PlayerPrefs and Screen autorotation. Every test but the exit test calls Ready
 * first to bring the shared game to a known state. The exit test instead starts its own game
 * process in a temporary folder, so quitting it leaves the shared game running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;
using Debug = UnityEngine.Debug;

[Collection("Game")]
public class SettingsTests : CalmGameTest
{
    public SettingsTests(GameFixture game) : base(game)
    {
    }

    [Fact]
    public void SoundAndRotationSwitchesFlipAndAreKeptInPrefs()
    {
        Ready();
        m_game.Do("click ScreenSettings");
        // The starting states are read first so the checks hold whichever way earlier runs left
        // the prefs; locked is true when portrait autorotation is off.
        bool sound = SwitchSound.AllowSounds, locked = !Screen.autorotateToPortrait;
        m_game.Do("click SoundSwitch");
        Assert.Equal(!sound, SwitchSound.AllowSounds);
        // The "sounds" pref is read with a default of -1, so a missing key fails rather than
        // passing as 0 or 1; starting with sound on, the first tap stores 0.
        Assert.Equal(sound ? 0 : 1, PlayerPrefs.GetInt("sounds", -1));
        Assert.Contains(sound ? "SOUNDS OFF" : "SOUNDS ON", m_game.Look());
        m_game.Do("click SoundSwitch");
        Assert.Equal(sound, SwitchSound.AllowSounds);
        Assert.Equal(sound ? 1 : 0, PlayerPrefs.GetInt("sounds", -1));

        m_game.Do("click RotationLock");
        // Starting unlocked (locked false), the tap turns both portrait and landscape-left
        // autorotation off, stores 1 and shows "ROTATION LOCK: ON".
        Assert.Equal(locked, Screen.autorotateToPortrait && Screen.autorotateToLandscapeLeft);
        Assert.Equal(locked ? 0 : 1, PlayerPrefs.GetInt("lock_autorotation", -1));
        Assert.Contains(locked ? "ROTATION LOCK: OFF" : "ROTATION LOCK: ON", m_game.Look());
        m_game.Do("click RotationLock");
        // The second tap puts portrait autorotation back to how the test found it.
        Assert.Equal(locked, !Screen.autorotateToPortrait);
    }

    [Fact]
    public void WebsiteButtonOpensTheSiteAndEscapeGoesBack()
    {
        Ready();
        m_game.Do("click ScreenSettings");
        // Do returns the tap's output, in which the opened address is logged.
        Assert.Contains("[open URL] https://example.com/", m_game.Do("click OpenWebsite"));

        // Escape first backs out of settings to the main screen, then closes the footer menu when
        // it is open.
        m_game.Do("key Escape");
        Assert.Equal("main", GameScreens.Instance.CurrentScreen);
        m_game.Do("click MenuOpen");
        Assert.True(MenuController.Instance.IsMenuOpen);
        m_game.Do("key Escape");
        Assert.False(MenuController.Instance.IsMenuOpen);
    }

    [Fact]
    public void PauseStopsTapsUntilUnpaused()
    {
        Ready(("energy", 100), ("hunger", 100));
        float taps = Value("taps");
        m_game.Do("click Pause");
        Assert.True(GameController.Instance.IsPaused());
        m_game.Do("click earn_some_money");
        // While paused the tap reaches no action, so the "taps" value stays the same.
        Assert.Equal(taps, Value("taps"));
        m_game.Do("click Unpause");
        Assert.False(GameController.Instance.IsPaused());
        Tap("earn_some_money");
        Assert.Equal(taps + 1, Value("taps"));

        // The app sent to the background pauses and saves.
        string save = Path.Combine(m_game.DataDir, "savegame.json");
        // DateTime.MinValue stands for a missing file, so any later write counts as newer; the 20
        // ms sleep keeps the next write time from equalling this one on a coarse file clock.
        DateTime saved = File.Exists(save) ? File.GetLastWriteTimeUtc(save) : DateTime.MinValue;
        Thread.Sleep(20);
        // "pause" sends the app to the background: the game pauses, shows its Unpause button and
        // rewrites savegame.json.
        m_game.Do("pause");
        Assert.True(GameController.Instance.IsPaused());
        Assert.Contains("[Unpause]", m_game.Look());
        Assert.True(File.Exists(save) && File.GetLastWriteTimeUtc(save) > saved);
        m_game.Do("click Unpause");
        Assert.False(GameController.Instance.IsPaused());
    }

    [Fact]
    public void ExitButtonSavesAndEndsTheGame()
    {
        // The process still uses the fixture's server port but keeps its save in its own folder.
        string dir = Directory.CreateTempSubdirectory("game-exit").FullName, save = Path.Combine(dir, "savegame.json");
        using var game = new GameProcess(dir, m_game.Server.Port, "exit-device");
        game.Send("click ScreenSettings");
        Assert.True(game.LookFor("[Exit]"));
        DateTime saved = File.Exists(save) ? File.GetLastWriteTimeUtc(save) : DateTime.MinValue;
        game.Send("click Exit");

        // The loop waits up to 15 seconds for the quit line; the assertion after it reports the
        // failure if the line never comes.
        var clock = Stopwatch.StartNew();
        while (!game.Output.Contains("Application quit") && clock.Elapsed.TotalSeconds < 15)
            Thread.Sleep(100);
        Assert.Contains("Application quit", game.Output);
        Assert.True(File.Exists(save) && File.GetLastWriteTimeUtc(save) > saved);
        int length = game.Output.Length;
        // After the quit, the process may have closed its input, so Send can throw IOException;
        // either way, no screen listing with [Exit] may appear in the next 1.5 seconds.
        try
        {
            game.Send("look");
        }
        catch (IOException)
        {
        }
        Thread.Sleep(1500);
        Assert.DoesNotContain("[Exit]", game.Output.Substring(length));
    }

    [Fact]
    public void FooterMenuStackAndFaderNavigate()
    {
        Ready();
        m_game.Do("click ScreenItems");
        Assert.Equal("items", GameScreens.Instance.CurrentScreen);
        Assert.DoesNotContain("[earn_some_money]", m_game.Look());

        // Logged collects what the game logs during the call, and opening the menu must log
        // nothing.
        Assert.Empty(GameFixture.Logged(() => m_game.Do("click MenuOpen")));
        MenuController.Instance.Open("GameMenu"); // the menu on top again: not stacked twice
        string menu = m_game.Look();
        Assert.Contains("[MenuClose]", menu);
        Assert.DoesNotContain("[ScreenMain]", menu);
        m_game.Do("click MenuClose");
        Assert.False(MenuController.Instance.IsMenuOpen);
        Assert.Contains("[ScreenMain]", m_game.Look());
        m_game.Do("click MenuOpen");
        m_game.Do("click MenuEvents");
        Assert.False(MenuController.Instance.IsMenuOpen);
        Assert.Equal("events", GameScreens.Instance.CurrentScreen);

        // Opening the bank fades the fader fully in, makes it block raycasts and pauses the game
        // within a second; closing it undoes all three.
        CanvasGroup fader = ScreenFader.Instance.GetComponent<CanvasGroup>();
        m_game.Do("click ScreenBank");
        m_game.Do("click BankOpen");
        m_game.Wait(1f);
        Assert.True(fader.alpha == 1f && fader.blocksRaycasts && GameController.Instance.IsPaused());
        m_game.Do("click BankClose");
        m_game.Wait(1f);
        Assert.False(fader.alpha > 0f || fader.blocksRaycasts || GameController.Instance.IsPaused());
    }

    [Fact]
    public void LogViewerAndFpsCounterToggle()
    {
        Ready();
        m_game.Do("click ScreenSettings");
        // Two identical log lines are shown as one entry with the count "(2)" once the viewer is
        // on.
        Debug.Log("probe of the log viewer");
        Debug.Log("probe of the log viewer");
        Assert.DoesNotContain("probe of the log viewer", m_game.Look());
        m_game.Do("click LogToggle");
        Assert.Contains("probe of the log viewer  (2)", m_game.Look());
        m_game.Do("click LogToggle");
        Assert.DoesNotContain("probe of the log viewer", m_game.Look());

        m_game.Do("click FpsToggle");
        Assert.Matches(@"\(GUI\) \d+\.\d ms \(\d+ fps\)", m_game.Look());
        m_game.Do("click FpsToggle");
        m_game.Wait(0.1f);
        Assert.DoesNotContain("(GUI)", m_game.Look());
    }

    [Fact]
    public void EditorOnlyIsGoneSignatureIsZeroAndTheNoteFollowsItsRequirement()
    {
        Ready();
        m_game.Do("click ScreenSettings");
        Assert.DoesNotContain("Editor only", m_game.Look());
        Assert.Equal(0, CheckAndroidSignature.GetSignatureHash());

        const string note = "You own a time machine";
        // Whether the time machine was owned is remembered so it can be given back at the end.
        bool owned = Player.Instance.GetItem("time_machine") != null;
        if (owned)
            Player.Instance.RemoveItem("time_machine");
        Assert.DoesNotContain(note, m_game.Look());
        Player.Instance.AddItem("time_machine");
        Assert.Contains(note, m_game.Look());
        // An object whose requirement already holds at its start still follows the requirement.
        var shown = new GameObject("ShownWhileOwned").AddComponent<EnableOnRequirement>();
        // The requirement is set after the component is added, while the item is already owned.
        shown.Requirement = "item.time_machine.count > 0";
        m_game.Wait(0.1f);
        Assert.True(shown.gameObject.activeSelf);
        Player.Instance.RemoveItem("time_machine");
        Assert.DoesNotContain(note, m_game.Look());
        Assert.False(shown.gameObject.activeSelf);
        // The probe object is destroyed so it does not stay in the shared game for later tests.
        UnityEngine.Object.Destroy(shown.gameObject);
        if (owned)
            Player.Instance.AddItem("time_machine");
    }
}
