// Stand-in for UnityEngine.Application, Debug, PlayerPrefs, Screen, SystemInfo, QualitySettings, Cursor, ScreenCapture and Social.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>
    /// Settings are kept in plain static fields and properties, and Debug's log calls write to the
    /// console and pass each message on to Application's log handlers. PlayerPrefs keeps typed
    /// values in memory behind a JSON file, and Application.Reset puts the platform, handlers,
    /// screen, quality level and cursor back to their starting values.
    /// </summary>
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
        LinuxEditor = 16, WebGLPlayer = 17, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32,
    }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        static LogCallback registered;
        [Obsolete] public static void RegisterLogCallback(LogCallback handler) => registered = handler;
        static bool inLog;
        internal static void Log(string condition, string stackTrace, LogType type)
        {
            if (inLog) return;
            inLog = true;
            try { logMessageReceived?.Invoke(condition, stackTrace, type); registered?.Invoke(condition, stackTrace, type); }
            catch (Exception e) { Console.WriteLine("[Exception] " + e.GetType().Name + ": " + e.Message); }
            finally { inLog = false; }
        }

        /// <summary>
        /// Settable here and LinuxPlayer by default; Unity's platform is read-only and reports the
        /// platform the game runs on.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool isConsolePlatform => platform == RuntimePlatform.Switch || platform == RuntimePlatform.PS4 || platform == RuntimePlatform.XboxOne;
        public static bool isPlaying => true;
        /// <summary>
        /// These are fixed values here, while Unity reads the product name, company name and
        /// version from the Player Settings.
        /// </summary>
        public static string productName => "Game";
        public static string companyName => "";
        public static string version => "1.0";
        public static string unityVersion => "2017.4.0f1";
        public static string absoluteURL => "";
        /// <summary>
        /// The folder of the running program here; in a Unity player it is the game's data folder.
        /// </summary>
        public static string dataPath => AppContext.BaseDirectory;
        static string dataDir;
        /// <summary>
        /// Settable here and built from the local application data folder and the product name;
        /// Unity's is read-only and also includes the company name.
        /// </summary>
        public static string persistentDataPath
        {
            get => Directory.CreateDirectory(dataDir ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), productName)).FullName;
            set => dataDir = value;
        }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        /// <summary>
        /// Always NotReachable here; Unity reports the device's actual connection.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.NotReachable;
        public static void Quit() => Host.Quit();
        /// <summary>
        /// Prints the URL instead of opening it in a browser as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[OpenURL] " + url);
        [Obsolete] public static int loadedLevel => Host.activeScene.buildIndex;
        [Obsolete] public static string loadedLevelName => Host.activeScene.name;
        [Obsolete] public static void LoadLevel(int index) => Host.RequestLoad(index);
        [Obsolete] public static void LoadLevel(string name) => Host.RequestLoad(name);
        public static bool CanStreamedLevelBeLoaded(int levelIndex) => Host.scenes.ContainsKey(levelIndex);
        public static bool CanStreamedLevelBeLoaded(string levelName) => Host.scenes.Values.Any(s => s.name == levelName);
        public static float GetStreamProgressForLevel(int levelIndex) => CanStreamedLevelBeLoaded(levelIndex) ? 1 : 0;
        public static float GetStreamProgressForLevel(string levelName) => CanStreamedLevelBeLoaded(levelName) ? 1 : 0;
        internal static void Reset()
        {
            platform = RuntimePlatform.LinuxPlayer;
            logMessageReceived = null; registered = null;
            Screen.Reset(); QualitySettings.SetQualityLevel(3); Cursor.visible = true;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Always false here; in Unity it is true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => false;
        static void Write(LogType type, string tag, object message)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine("[" + tag + "] " + text.Replace("\r", "").Replace('\n', ' '));
            Application.Log(text, type == LogType.Log ? "" : Environment.StackTrace, type);
        }
        public static void Log(object message) => Write(LogType.Log, "Log", message);
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, "Warning", message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, "Error", message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception)
        {
            string text = exception.GetType().Name + ": " + exception.Message;
            Console.WriteLine("[Exception] " + text.Replace("\r", "").Replace('\n', ' '));
            Application.Log(text, exception.StackTrace ?? "", LogType.Exception);
        }
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Error", "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, "Error", message); }
        /// <summary>
        /// No line is drawn; Unity draws these in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0, bool depthTest = true) { }
    }

    /// <summary>Values in memory, written as JSON to FilePath on Save() and at quit, read back on first use.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string file;
        public static string FilePath { get => file ?? Path.Combine(Application.persistentDataPath, "playerprefs.json"); set { file = value; data = null; } }
        static Dictionary<string, object> D => data ??= Read();
        internal static void Reload() => data = null;
        static Dictionary<string, object> Read()
        {
            var d = new Dictionary<string, object>();
            try
            {
                if (!File.Exists(FilePath)) return d;
                using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
                foreach (var p in doc.RootElement.EnumerateObject())
                {
                    string kind = p.Value[0].GetString(), v = p.Value[1].GetString();
                    d[p.Name] = kind == "int" ? int.Parse(v, CultureInfo.InvariantCulture) : kind == "float" ? float.Parse(v, CultureInfo.InvariantCulture) : v;
                }
            }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message); }
            return d;
        }
        public static void Save()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
                using var s = File.Create(FilePath);
                using var w = new Utf8JsonWriter(s, new JsonWriterOptions { Indented = true });
                w.WriteStartObject();
                foreach (var kv in D)
                {
                    w.WriteStartArray(kv.Key);
                    w.WriteStringValue(kv.Value is int ? "int" : kv.Value is float ? "float" : "string");
                    w.WriteStringValue(kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture));
                    w.WriteEndArray();
                }
                w.WriteEndObject();
            }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not write " + FilePath + ": " + e.Message); }
        }
        public static bool HasKey(string key) => D.ContainsKey(key);
        public static void DeleteKey(string key) => D.Remove(key);
        public static void DeleteAll() => D.Clear();
        public static void SetInt(string key, int value) => D[key] = value;
        public static void SetFloat(string key, float value) => D[key] = value;
        public static void SetString(string key, string value) => D[key] = value ?? "";
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => D.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => D.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => D.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public sealed class Screen
    {
        static int w, h;
        public static int width => w;
        public static int height => h;
        public static bool fullScreen { get; set; }
        public static float dpi => 96;
        public static Rect safeArea => new Rect(0, 0, w, h);
        public static Resolution currentResolution => new Resolution { width = w, height = h, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { (1024, 768), (1280, 720), (1600, 900), (1920, 1080) }
            .Select(r => new Resolution { width = r.Item1, height = r.Item2, refreshRate = 60 }).ToArray();
        /// <summary>
        /// Applies at once here; Unity applies a resolution change when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { w = width; h = height; fullScreen = fullscreen; }
        internal static void Reset() => SetResolution(1280, 720, false);
        static Screen() => Reset();
    }

    public sealed class QualitySettings
    {
        static int level = 3;
        public static string[] names => new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = Mathf.Clamp(index, 0, 5);
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => SetQualityLevel(index);
    }

    public sealed class SystemInfo
    {
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => "PC";
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
        public static string deviceUniqueIdentifier =>
            Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static int graphicsMemorySize => 0;
        public static int processorCount => Environment.ProcessorCount;
    }

    public class Cursor { public static bool visible { get; set; } = true; }

    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename) => CaptureScreenshot(filename, 1);
        /// <summary>
        /// Only prints the name, so no file is written, whereas Unity saves a PNG screenshot.
        /// </summary>
        public static void CaptureScreenshot(string filename, int superSize) => Console.WriteLine("[Screenshot] " + filename);
    }

    public static class Social
    {
        sealed class NobodySignedIn : ILocalUser
        {
            public string userName => "";
            public string id => "0";
            public bool authenticated => false;
            public bool underage => false;
            public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
            public void Authenticate(Action<bool, string> callback) => callback?.Invoke(false, "No social platform is available.");
        }
        static readonly ILocalUser user = new NobodySignedIn();
        public static ILocalUser localUser => user;
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string userName { get; }
        string id { get; }
        bool authenticated { get; }
        bool underage { get; }
        void Authenticate(System.Action<bool> callback);
        void Authenticate(System.Action<bool, string> callback);
    }
}
