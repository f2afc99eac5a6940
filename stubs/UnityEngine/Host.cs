// Stand-in for the Unity engine: the Host (not a Unity type) that runs the frames on its own clock, applies the
// typed input (click, hold, release, type, key, wait, look, pause, resume, quit) and prints the text screen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        private const string c_help =
            "commands: click NAME | hold NAME | release | type NAME TEXT | key KEY | wait SECONDS | look | pause | resume | quit";

        private static readonly Regex s_richText =
            new Regex("</?(b|i|u|s|color|size|sup|sub|mark|alpha)(=[^>]*)?>", RegexOptions.IgnoreCase);

        private static readonly HashSet<KeyCode> s_pendingKeys = new HashSet<KeyCode>();
        private static GameObject s_prefabHolder;
        private static string[] s_lastLabels = new string[0];
        private static bool s_quitPending;
        private static bool s_quitDone;
        private static GameObject s_held;

        #region Settings
        public static string PersistentDataPath;
        public static string StreamingAssetsPath;
        public static string DeviceId;
        public static string Version;
        public static TextWriter Output = Console.Out;
        /// <summary>Application.platform: a desktop player; a test may take another platform's branch.</summary>
        public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;

        /// <summary>The thread that runs the frames (log handlers are raised on it).</summary>
        internal static int MainThread = Environment.CurrentManagedThreadId;

        /// <summary>An inactive root object ("Prefabs"): prefabs built under it never wake.</summary>
        public static Transform PrefabHolder
        {
            // Prefabs here are scene objects under an inactive root, so searches that include
            // inactive objects can reach them, where Unity's prefabs are assets outside any scene.
            get
            {
                if (s_prefabHolder == null)
                {
                    s_prefabHolder = new GameObject("Prefabs");
                    s_prefabHolder.SetActive(false);
                }
                return s_prefabHolder.transform;
            }
        }

        public static void RegisterResource(string path, Object asset)
        {
            Resources.s_assets[path] = asset;
        }

        public static bool QuitRequested => s_quitPending || s_quitDone;

        internal static void RequestQuit()
        {
            s_quitPending = true;
        }
        #endregion

        #region Frames
        /// <summary>One frame, the clock advanced by deltaSeconds: Start, FixedUpdate per fixedDeltaTime, Update,
        /// coroutines and Invokes due, LateUpdate, OnGUI, then this frame's Destroy calls.</summary>
        public static void Step(float deltaSeconds)
        {
            MainThread = Environment.CurrentManagedThreadId;
            Debug.DispatchQueued();
            Time.frameCount++;
            Time.unscaledTime += deltaSeconds;
            // The frame length is used unclamped here; Unity limits deltaTime to
            // Time.maximumDeltaTime, so a long stall there counts as a shorter frame.
            float scaled = deltaSeconds * Time.timeScale;
            Time.time += scaled;
            Time.s_deltaTime = scaled;
            Input.s_keysDown.UnionWith(s_pendingKeys);
            s_pendingKeys.Clear();

            Engine.RunStarts();
            Time.s_fixedAccumulator += scaled;
            Time.s_inFixedUpdate = true;
            try
            {
                // Every fixed step the accumulated time covers runs now, with no cap; in Unity
                // maximumDeltaTime also bounds how many catch-up FixedUpdate calls a long frame
                // gets.
                while (Time.fixedDeltaTime > 0f && Time.s_fixedAccumulator >= Time.fixedDeltaTime)
                {
                    Time.s_fixedAccumulator -= Time.fixedDeltaTime;
                    Engine.Broadcast("FixedUpdate");
                }
            }
            finally
            {
                Time.s_inFixedUpdate = false;
            }
            Engine.RunStarts();
            Engine.Broadcast("Update");
            Scheduler.RunCoroutines();
            Scheduler.RunInvokes();
            Engine.Broadcast("LateUpdate");
            GUI.s_labels.Clear();
            // OnGUI is sent once per frame here; Unity calls it several times a frame, once for
            // each GUI event such as layout and repaint.
            Engine.Broadcast("OnGUI");
            s_lastLabels = GUI.s_labels.ToArray();
            Engine.ProcessDestroyQueue();
            Engine.Sweep();
            Input.s_keysDown.Clear();
        }

        /// <summary>Simulated time: frames of the given length, without sleeping.</summary>
        public static void Advance(float seconds, float frame = 1f / 30f)
        {
            while (seconds > 1e-6f)
            {
                float d = Math.Min(frame, seconds);
                Step(d);
                seconds -= d;
            }
        }

        /// <summary>Real time: frames at the target frame rate (60 by default) with the real elapsed time; typed
        /// lines, read on a background thread, are applied between frames (from half a second on), and "wait S"
        /// holds the following lines back for S seconds while the frames go on. Ends on quit, Application.Quit or
        /// the end of input.</summary>
        public static void Run(TextReader input)
        {
            var lines = new ConcurrentQueue<string>();
            var reader = new Thread(() =>
            {
                try
                {
                    string l;
                    while ((l = input.ReadLine()) != null)
                    {
                        lines.Enqueue(l);
                    }
                }
                catch (IOException)
                {
                }
                lines.Enqueue(null);
            }) { IsBackground = true, Name = "Host input" };
            reader.Start();

            Stopwatch clock = Stopwatch.StartNew();
            // The first half second runs frames only (the scene settles, as no player taps at once).
            double last = 0, holdUntil = 0.5;
            while (!s_quitDone)
            {
                double now = clock.Elapsed.TotalSeconds;
                Step((float)(now - last));
                last = now;
                if (s_quitPending)
                {
                    Quit();
                }
                while (!s_quitDone && clock.Elapsed.TotalSeconds >= holdUntil && lines.TryDequeue(out string line))
                {
                    string[] parts = (line ?? "quit").Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length > 0 && parts[0].ToLowerInvariant() == "wait")
                    {
                        if (TryParseSeconds(parts, out float s))
                        {
                            holdUntil = clock.Elapsed.TotalSeconds + s;
                        }
                        continue;
                    }
                    Execute(line ?? "quit");
                }
                Output.Flush();
                double frame = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
                double sleep = last + frame - clock.Elapsed.TotalSeconds;
                if (sleep > 0 && !s_quitDone)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(sleep));
                }
            }
            Output.Flush();
        }

        /// <summary>Tests: DestroyImmediate every object (no quit messages), and clear the Resources registry, the
        /// clock, input, log handlers and the in-memory PlayerPrefs (read again from the file on next use).</summary>
        public static void Reset()
        {
            MainThread = Environment.CurrentManagedThreadId;
            Engine.Clear();
            s_prefabHolder = null;
            Resources.s_assets.Clear();
            Time.Reset();
            Input.Reset();
            s_held = null;
            Screen.Reset();
            s_pendingKeys.Clear();
            GUI.s_labels.Clear();
            s_lastLabels = new string[0];
            PlayerPrefs.Unload();
            Application.ClearLogHandlers();
            Application.targetFrameRate = -1;
            Debug.ClearQueue();
            s_quitPending = s_quitDone = false;
        }

        private static void Quit()
        {
            if (s_quitDone)
            {
                return;
            }
            s_quitDone = true;
            Engine.SendApplicationMessage("OnApplicationQuit", false);
            Debug.DispatchQueued();
        }
        #endregion

        #region Commands
        /// <summary>Applies one typed command; false once the game has quit.</summary>
        public static bool Execute(string line)
        {
            MainThread = Environment.CurrentManagedThreadId;
            if (s_quitDone)
            {
                return false;
            }
            string[] parts = (line ?? "quit").Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return true;
            }
            string rest = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            switch (parts[0].ToLowerInvariant())
            {
                case "click":
                    Click(rest);
                    break;
                case "hold":
                    Hold(rest);
                    break;
                case "release":
                    if (s_held == null)
                    {
                        Output.WriteLine("release: nothing is held");
                    }
                    Release();
                    break;
                case "type":
                    string[] nameText = rest.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
                    Type(nameText.Length > 0 ? nameText[0] : string.Empty, nameText.Length > 1 ? nameText[1] : string.Empty);
                    break;
                case "key":
                    if (Enum.TryParse(rest, true, out KeyCode key) && rest.Length > 0)
                    {
                        s_pendingKeys.Add(key);
                    }
                    else
                    {
                        Output.WriteLine("key: unknown key '" + rest + "' (e.g. Escape, Space, Return, A)");
                    }
                    break;
                case "wait":
                    if (TryParseSeconds(parts, out float seconds))
                    {
                        Advance(seconds);
                    }
                    break;
                case "look":
                    Output.Write(Look());
                    break;
                case "pause":
                case "resume":
                    Engine.SendApplicationMessage("OnApplicationPause", true, parts[0].ToLowerInvariant() == "pause");
                    break;
                case "quit":
                    Quit();
                    break;
                default:
                    Output.WriteLine(c_help);
                    break;
            }
            if (s_quitPending)
            {
                Quit();
            }
            return !s_quitDone;
        }

        private static bool TryParseSeconds(string[] parts, out float seconds)
        {
            seconds = 0f;
            if (parts.Length > 1 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds >= 0f)
            {
                return true;
            }
            Output.WriteLine("wait: give the seconds, e.g. wait 2.5");
            return false;
        }

        private static bool IsClickable(GameObject go)
        {
            foreach (Component c in go.GetComponents<IEventSystemHandler>())
            {
                if (!(c is Behaviour b) || b.enabled)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>A tap: pointer down with the left button held for one frame (1/60 s), then pointer up and
        /// click (a Button's onClick, a Toggle's switch).</summary>
        private static void Click(string name)
        {
            GameObject target = Press("click", name);
            if (target == null)
            {
                return;
            }
            try
            {
                Step(1f / 60f);
            }
            finally
            {
                Input.s_mouseHeld = false;
            }
            if (target.activeInHierarchy)
            {
                Raise<IPointerUpHandler>(target, h => h.OnPointerUp(new PointerEventData(null)));
                Raise<IPointerClickHandler>(target, h => h.OnPointerClick(new PointerEventData(null)));
            }
        }

        /// <summary>Pointer down on the object, kept held while the next lines run, until release.</summary>
        private static void Hold(string name)
        {
            Release();
            s_held = Press("hold", name);
        }

        /// <summary>Pointer up on the held object, with no click.</summary>
        private static void Release()
        {
            GameObject target = s_held;
            s_held = null;
            Input.s_mouseHeld = false;
            if (target != null && target.activeInHierarchy)
            {
                Raise<IPointerUpHandler>(target, h => h.OnPointerUp(new PointerEventData(null)));
            }
        }

        /// <summary>Finds the active object of that name that takes clicks and presses the left button on it;
        /// null (with the reason printed) when none can be pressed.</summary>
        private static GameObject Press(string command, string name)
        {
            GameObject target = null;
            foreach (GameObject go in Engine.Hierarchy(true))
            {
                if (go.name == name && IsClickable(go))
                {
                    target = go;
                    break;
                }
            }
            if (target == null)
            {
                Output.WriteLine(command + ": nothing active named '" + name + "' takes clicks");
                return null;
            }
            Selectable selectable = target.GetComponent<Selectable>();
            if (selectable != null && !selectable.IsInteractable())
            {
                Output.WriteLine(command + ": '" + name + "' is not interactable");
                return null;
            }
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.blocksRaycasts)
                {
                    Output.WriteLine(command + ": '" + name + "' is under '" + t.name + "', which takes no clicks now");
                    return null;
                }
            }

            Camera cam = Camera.main;
            Input.mousePosition = cam != null ? cam.WorldToScreenPoint(target.transform.position)
                : new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            Input.s_pointerTarget = target;
            Input.s_mouseHeld = true;
            Raise<IPointerDownHandler>(target, h => h.OnPointerDown(new PointerEventData(null)));
            return target;
        }

        /// <summary>
        /// Handlers run only on the target object itself; Unity's event system passes a pointer
        /// event up to the nearest parent that handles it.
        /// </summary>
        private static void Raise<T>(GameObject target, Action<T> call) where T : class
        {
            foreach (Component c in target.GetComponents<Component>())
            {
                if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled))
                {
                    try
                    {
                        call(handler);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }

        /// <summary>Sets the text of an input field (its change event) and ends the edit (its end-edit event).</summary>
        private static void Type(string name, string text)
        {
            foreach (GameObject go in Engine.Hierarchy(true))
            {
                var field = go.name == name ? go.GetComponent<InputFieldBase>() : null;
                if (field == null)
                {
                    continue;
                }
                if (!field.IsInteractable())
                {
                    Output.WriteLine("type: '" + name + "' is not interactable");
                    return;
                }
                try
                {
                    field.m_focused = true;
                    field.text = text;
                    field.onEndEdit.Invoke(field.text);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                finally
                {
                    field.m_focused = false;
                }
                return;
            }
            Output.WriteLine("type: no active input field named '" + name + "'");
        }
        #endregion

        #region Screen
        /// <summary>The text screen: every active, enabled text in hierarchy order (each under the nearest shown
        /// object above it, indented), each button or toggle as [NAME], each input field as [NAME: "text"], then the
        /// labels OnGUI drew in the last frame.</summary>
        public static string Look()
        {
            var sb = new StringBuilder();
            foreach (GameObject root in Engine.Roots)
            {
                Describe(root, 0, sb);
            }
            foreach (string label in s_lastLabels)
            {
                sb.AppendLine("(GUI) " + label);
            }
            return sb.ToString();
        }

        private static void Describe(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeSelf)
            {
                return;
            }
            var parts = new List<string>();
            foreach (Component c in go.GetComponents<Component>())
            {
                string part = Describe(c, go);
                if (!string.IsNullOrEmpty(part))
                {
                    parts.Add(part);
                }
            }
            if (parts.Count == 0 && IsClickable(go))
            {
                parts.Add("[" + go.name + "]");
            }
            int childDepth = depth;
            if (parts.Count > 0)
            {
                string indent = new string(' ', depth * 2);
                foreach (string line in string.Join("  ", parts).Replace("\r\n", "\n").Split('\n'))
                {
                    if (line.Trim().Length > 0)
                    {
                        sb.Append(indent).AppendLine(line.TrimEnd());
                    }
                }
                childDepth++;
            }
            foreach (Transform child in go.transform.Children.ToArray())
            {
                Describe(child.gameObject, childDepth, sb);
            }
        }

        private static string Describe(Component c, GameObject go)
        {
            string disabled = c is Selectable s && !s.IsInteractable() ? " (disabled)" : string.Empty;
            switch (c)
            {
                case Behaviour b when !b.enabled:
                    return null;
                case Toggle t:
                    return "[" + go.name + ": " + (t.isOn ? "on" : "off") + "]" + disabled;
                case Button _:
                    return "[" + go.name + "]" + disabled;
                case InputFieldBase f:
                    return "[" + go.name + ": \"" + f.text + "\"]" + disabled;
                case Text t:
                    return go.transform.parent?.GetComponent<InputFieldBase>()?.shownText == t ? null : s_richText.Replace(t.text, "");
                case TMP_Text t:
                    return go.transform.parent?.GetComponent<InputFieldBase>()?.shownText == t ? null : s_richText.Replace(t.text, "");
                default:
                    return null;
            }
        }
        #endregion
    }
}
