// Stand-in for the Unity engine: Application, Time, Screen, Input, SystemInfo, PlayerPrefs, Resources, JsonUtility,
// Debug, GUI, WWW and the Android bridge (which throws, as off Android).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer,
        WindowsPlayer,
        IPhonePlayer,
        Android,
        LinuxPlayer
    }

    public enum SystemLanguage
    {
        Belarusian,
        Dutch,
        English,
        French,
        German,
        Portuguese,
        Russian,
        Swedish,
        Turkish,
        Ukrainian,
        Unknown
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Raised on the main thread; messages logged on other threads arrive at the next frame.</summary>
        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform => Host.Platform;
        public static bool isEditor => false;
        /// <summary>
        /// Always English, whatever the machine's language; Unity reports the device's language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static string installerName => null;
        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath =>
            Host.PersistentDataPath ?? Path.Combine(AppContext.BaseDirectory, "PersistentData");

        public static string streamingAssetsPath =>
            Host.StreamingAssetsPath ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static string version => Host.Version ?? "1.0";

        public static void Quit()
        {
            Host.RequestQuit();
        }

        public static void OpenURL(string url)
        {
            // Nothing is opened: the URL is only written to the host output, where Unity would
            // hand it to the system to open.
            Host.Output.WriteLine("[open URL] " + url);
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        internal static void ClearLogHandlers()
        {
            logMessageReceived = null;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime => s_inFixedUpdate ? fixedDeltaTime : s_deltaTime;
        public static float unscaledTime { get; internal set; }
        /// <summary>
        /// Frozen between frames like unscaledTime; Unity's realtimeSinceStartup reads the real
        /// clock and moves within a frame.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }

        internal static float s_deltaTime;
        internal static bool s_inFixedUpdate;
        internal static float s_fixedAccumulator;

        internal static void Reset()
        {
            time = unscaledTime = s_deltaTime = s_fixedAccumulator = 0f;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }

    public enum ScreenOrientation
    {
        Unknown,
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        AutoRotation
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait size: setting orientation changes neither value, whereas Unity reports
        /// the real screen and swaps width and height on rotation.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;

        internal static void Reset()
        {
            orientation = ScreenOrientation.Portrait;
            autorotateToPortrait = autorotateToPortraitUpsideDown = autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
        }
    }

    public enum KeyCode
    {
        None,
        Backspace,
        Tab,
        Return,
        Escape,
        Space,
        Delete,
        UpArrow,
        DownArrow,
        RightArrow,
        LeftArrow,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    /// <summary>The typed pointer and keys: the host's click holds the left button over an object for a frame, and
    /// key makes a key down for one frame.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        internal static bool s_mouseHeld;
        internal static GameObject s_pointerTarget;

        public static Vector3 mousePosition { get; internal set; } = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);

        /// <summary>
        /// Only the left button (0) can be held; buttons 1 and 2 always give false, unlike Unity,
        /// which tracks the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && s_mouseHeld;

        public static bool GetKeyDown(KeyCode key) => s_keysDown.Contains(key);

        internal static void Reset()
        {
            s_keysDown.Clear();
            s_mouseHeld = false;
            s_pointerTarget = null;
            mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Host.DeviceId ?? "device-" + Environment.MachineName;
    }

    /// <summary>Kept in memory and in PlayerPrefs.json under Application.persistentDataPath, which every change
    /// writes.</summary>
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> Ints = new Dictionary<string, int>();
            public Dictionary<string, float> Floats = new Dictionary<string, float>();
            public Dictionary<string, string> Strings = new Dictionary<string, string>();
        }

        private static readonly object s_lock = new object();
        private static Store s_store;
        private static string s_path;

        private static Store Prefs
        {
            get
            {
                if (s_store == null)
                {
                    s_path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                    s_store = File.Exists(s_path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(s_path)) : null;
                    s_store = s_store ?? new Store();
                }
                return s_store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (s_lock) return Prefs.Ints.TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            lock (s_lock) return Prefs.Floats.TryGetValue(key, out float v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            lock (s_lock) return Prefs.Strings.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value) => Change(key, p => p.Ints[key] = value);

        public static void SetFloat(string key, float value) => Change(key, p => p.Floats[key] = value);

        public static void SetString(string key, string value) => Change(key, p => p.Strings[key] = value ?? string.Empty);

        public static void DeleteKey(string key) => Change(key, p => { });

        public static bool HasKey(string key)
        {
            lock (s_lock) return Prefs.Ints.ContainsKey(key) || Prefs.Floats.ContainsKey(key) || Prefs.Strings.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            lock (s_lock)
            {
                Prefs.Ints.Clear();
                Prefs.Floats.Clear();
                Prefs.Strings.Clear();
                Save();
            }
        }

        public static void Save()
        {
            lock (s_lock)
            {
                if (s_store != null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(s_path));
                    File.WriteAllText(s_path, JsonConvert.SerializeObject(s_store, Formatting.Indented));
                }
            }
        }

        /// <summary>A key holds one type: setting it drops the others.</summary>
        private static void Change(string key, Action<Store> set)
        {
            lock (s_lock)
            {
                Prefs.Ints.Remove(key);
                Prefs.Floats.Remove(key);
                Prefs.Strings.Remove(key);
                set(Prefs);
                Save();
            }
        }

        /// <summary>Forgets the memory copy: the file is read again on next use.</summary>
        internal static void Unload()
        {
            lock (s_lock)
            {
                s_store = null;
            }
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Only objects placed in s_assets are found, by exact path; nothing is read from Resources
        /// folders as in Unity.
        /// </summary>
        internal static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return s_assets.TryGetValue(path, out Object o) ? o : null;
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Json.NET rules apply, not Unity's: public properties are read and written too, and
        /// top-level arrays or primitives parse, which Unity's JsonUtility skips or rejects.
        /// </summary>
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
    }

    /// <summary>Log lines go to the console (warnings and errors to standard error) and to
    /// Application.logMessageReceived.</summary>
    public static class Debug
    {
        private static readonly Queue<string[]> s_queue = new Queue<string[]>();
        [ThreadStatic] private static bool t_inHandler;

        public static bool isDebugBuild => false;

        public static void Log(object message) => Write(LogType.Log, message, null);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args), null);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.ToString());

        private static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : Convert.ToString(message, CultureInfo.CurrentCulture);
            if (type == LogType.Log)
            {
                Console.Out.WriteLine(text);
            }
            else
            {
                Console.Error.WriteLine(type + ": " + (stackTrace ?? text));
            }
            lock (s_queue)
            {
                s_queue.Enqueue(new[] { text, stackTrace ?? string.Empty, ((int)type).ToString() });
            }
            if (Environment.CurrentManagedThreadId == Host.MainThread)
            {
                DispatchQueued();
            }
        }

        /// <summary>Raises logMessageReceived for the queued lines, on the main thread.</summary>
        internal static void DispatchQueued()
        {
            if (t_inHandler)
            {
                return;
            }
            t_inHandler = true;
            try
            {
                while (true)
                {
                    string[] m;
                    lock (s_queue)
                    {
                        if (s_queue.Count == 0)
                        {
                            return;
                        }
                        m = s_queue.Dequeue();
                    }
                    try
                    {
                        Application.RaiseLog(m[0], m[1], (LogType)int.Parse(m[2]));
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("Exception in a log handler: " + e);
                    }
                }
            }
            finally
            {
                t_inHandler = false;
            }
        }

        internal static void ClearQueue()
        {
            lock (s_queue)
            {
                s_queue.Clear();
            }
        }
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    /// <summary>Labels drawn in OnGUI are kept for the frame and shown by the host's look.</summary>
    public static class GUI
    {
        internal static readonly List<string> s_labels = new List<string>();

        /// <summary>
        /// Nothing is drawn and the position is ignored; the text is only collected.
        /// </summary>
        public static void Label(Rect position, string text)
        {
            s_labels.Add(text);
        }

        /// <summary>
        /// The style is ignored as well, so alignment, size and colour never reach the host.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style)
        {
            s_labels.Add(text);
        }
    }

    /// <summary>Reads a local file (the player reaches streaming assets this way only on Android).</summary>
    public class WWW
    {
        public WWW(string url)
        {
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            bytes = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
        }

        public bool isDone => true;
        public byte[] bytes { get; }
    }

    /// <summary>The Java bridge: there is no Android here, so every constructor throws.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new Exception("AndroidJavaObject " + className + ": Java classes exist only on Android.");
        }

        public T Get<T>(string fieldName) => throw new InvalidOperationException();
        public T GetStatic<T>(string fieldName) => throw new InvalidOperationException();
        public T Call<T>(string methodName, params object[] args) => throw new InvalidOperationException();
        public void Call(string methodName, params object[] args) => throw new InvalidOperationException();

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
