// Stand-in for the Unity engine: Debug, Time, Application, PlayerPrefs, SystemInfo, Screen, Input and the other static services.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void Log(object message, Object context) => Console.WriteLine(message);

        public static void LogFormat(string format, params object[] args) => Console.WriteLine(Format(format, args));

        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogWarningFormat(string format, params object[] args) => LogWarning(Format(format, args));

        public static void LogError(object message) => Console.WriteLine("Error: " + message);

        public static void LogError(object message, Object context) => LogError(message);

        public static void LogErrorFormat(string format, params object[] args) => LogError(Format(format, args));

        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);

        private static string Format(string format, object[] args) => args == null || args.Length == 0 ? format : string.Format(format, args);
    }

    public static class Time
    {
        private static readonly Stopwatch s_clock = Stopwatch.StartNew();

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => (float)s_clock.Elapsed.TotalSeconds;

        internal static void Advance(float delta)
        {
            frameCount++;
            unscaledDeltaTime = delta;
            unscaledTime += delta;
            deltaTime = delta * timeScale;
            time += deltaTime;
        }

        internal static void ResetAll()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public static class Application
    {
        public static bool isPlaying => true;

        public static RuntimePlatform platform
            => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(EngineHost.PersistentDataPath); return EngineHost.PersistentDataPath; }
        }

        public static string streamingAssetsPath => EngineHost.AssetFolder;

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Only logs here; Unity opens the address.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        /// <summary>
        /// Only logs here, so the program keeps running; in a Unity player Quit ends the
        /// application.
        /// </summary>
        public static void Quit() => Debug.Log("Application.Quit");
    }

    // Kept as a JSON file PlayerPrefs.json in Application.persistentDataPath, written on every change.
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> s_values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_values == null)
                    s_values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, object>()
                        : new Dictionary<string, object>();
                return s_values;
            }
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));

        public static void SetInt(string key, int value) => Set(key, value);

        public static void SetFloat(string key, float value) => Set(key, value);

        public static void SetString(string key, string value) => Set(key, value);

        public static int GetInt(string key, int defaultValue = 0)
            => Values.TryGetValue(key, out object v) && (v is long || v is int) ? Convert.ToInt32(v) : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f)
            => Values.TryGetValue(key, out object v) && (v is double || v is float) ? Convert.ToSingle(v) : defaultValue;

        public static string GetString(string key, string defaultValue = "")
            => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }

    public static class SystemInfo
    {
        // A hash of the machine and user names: the same on every run on one machine.
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;

        public static int height { get; set; } = 1080;

        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Mouse0 = 323, Mouse1, Mouse2
    }

    // No keyboard or mouse here: nothing is ever pressed.
    public static class Input
    {
        public static Vector3 mousePosition => Vector3.zero;

        public static bool GetKey(KeyCode key) => false;

        public static bool GetKeyDown(KeyCode key) => false;
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Json.NET also writes public properties and dictionaries; Unity's JsonUtility writes only
        /// serializable fields, so output can differ.
        /// </summary>
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);

        public static string ToJson(object obj, bool prettyPrint) => JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None);

        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    public static class Resources
    {
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.SetDone();
            return op;
        }
    }

    public static class Caching
    {
        public static bool ClearCache() => true;
    }

    public struct LayerMask
    {
        private static readonly List<string> s_layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public int value { get; set; }

        // Built-in layers keep Unity's numbers; any other name gets the next free number on first use.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (s_layers)
            {
                int i = s_layers.IndexOf(layerName);
                if (i >= 0) return i;
                // Unity gives -1 for any layer not set up in the project; here -1 comes only for
                // an empty name or once all 32 layers are taken.
                if (s_layers.Count >= 32) return -1;
                s_layers.Add(layerName);
                return s_layers.Count - 1;
            }
        }

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }
}
