// Stands in for the Unity engine: Application, Time, Debug, PlayerPrefs and the device/quality settings the game reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    // The stand-in's settings, read from environment variables (see PlayerLoop for the driver).
    //   UNITY_PERSISTENT_DATA_PATH  Application.persistentDataPath (default: ./persistent); PlayerPrefs live there.
    //   UNITY_DATA_PATH             Application.dataPath (default: ./Data); streamingAssetsPath is <dataPath>/StreamingAssets.
    //   UNITY_RESOURCES             folders searched by Resources.Load for text assets, split by Path.PathSeparator (default: ./Resources).
    //   UNITY_HOST_MAP              host map for WWW, "name=127.0.0.1:8000;other=127.0.0.1" (only loopback is ever contacted).
    //   UNITY_PLATFORM              Application.platform (a RuntimePlatform name; default WindowsPlayer).
    internal static class Settings
    {
        internal static string Get(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        internal static string Folder(string name, string fallback)
        {
            return Path.GetFullPath(Get(name, Path.Combine(Directory.GetCurrentDirectory(), fallback)));
        }
    }

    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        WindowsWebPlayer = 5,
        IPhonePlayer = 8,
        Android = 11
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = Settings.Folder("UNITY_PERSISTENT_DATA_PATH", "persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string temporaryCachePath
        {
            get
            {
                string path = Path.Combine(persistentDataPath, "Cache");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        internal static string dataPath
        {
            get { return Settings.Folder("UNITY_DATA_PATH", "Data"); }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(dataPath, "StreamingAssets"); }
        }

        public static RuntimePlatform platform
        {
            get
            {
                RuntimePlatform p;
                return Enum.TryParse(Settings.Get("UNITY_PLATFORM", "WindowsPlayer"), out p) ? p : RuntimePlatform.WindowsPlayer;
            }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        // The web player (the QQ web platform's build): UNITY_PLATFORM=WindowsWebPlayer or OSXWebPlayer.
        public static bool isWebPlayer
        {
            get { return platform == RuntimePlatform.WindowsWebPlayer || platform == RuntimePlatform.OSXWebPlayer; }
        }

        public static int targetFrameRate { get; set; }

        public static string loadedLevelName
        {
            get { return Scene.LevelName; }
        }

        public static void LoadLevel(string name)
        {
            Scene.RequestLevel(name);
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            return Scene.RequestLevel(levelName);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            PlayerPrefs.Save();
            PlayerLoop.QuitRequested = true;
        }
    }

    public static class Time
    {
        static float time_;
        static float deltaTime_;
        static float unscaledDeltaTime_;
        static int frameCount_;
        static float timeScale_ = 1f;
        internal static float unscaledTime_;

        public static float time
        {
            get { return time_; }
        }

        public static float deltaTime
        {
            get { return deltaTime_; }
        }

        public static float timeScale
        {
            get { return timeScale_; }
            set { timeScale_ = Math.Max(0f, value); }
        }

        public static int frameCount
        {
            get { return frameCount_; }
        }

        public static float realtimeSinceStartup
        {
            get { return unscaledTime_; }
        }

        internal static void BeginFrame(float dt)
        {
            unscaledDeltaTime_ = dt;
            deltaTime_ = dt * timeScale_;
        }

        internal static void EndFrame()
        {
            unscaledTime_ += unscaledDeltaTime_;
            time_ += deltaTime_;
            frameCount_++;
        }

        internal static void Reset()
        {
            time_ = 0f;
            deltaTime_ = 0f;
            unscaledDeltaTime_ = 0f;
            frameCount_ = 0;
            timeScale_ = 1f;
            unscaledTime_ = 0f;
        }
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception);
        }

        // The player log: the process's standard error, whatever the game does with System.Console.
        static readonly System.IO.TextWriter Log_ = new System.IO.StreamWriter(Console.OpenStandardError()) { AutoFlush = true };

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            switch (type)
            {
                case LogType.Log:
                    Log_.WriteLine(text);
                    break;
                case LogType.Warning:
                    Log_.WriteLine("Warning: " + text);
                    break;
                default:
                    Log_.WriteLine((type == LogType.Exception ? "Exception: " : "Error: ") + text);
                    break;
            }
            PlayerLoop.Log(type, text);
        }
    }

    // Kept in <persistentDataPath>/PlayerPrefs.txt, one "type key value" line each (escaped), written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> Values_;
        static string LoadedFrom_;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (Values_ == null || LoadedFrom_ != path)
                {
                    Values_ = Read(path);
                    LoadedFrom_ = path;
                }
                return Values_;
            }
        }

        static Dictionary<string, object> Read(string path)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            if (!File.Exists(path))
            {
                return values;
            }
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                string[] parts = line.Split(new[] { '\t' }, 3);
                if (parts.Length != 3)
                {
                    continue;
                }
                string key = Unescape(parts[1]);
                string raw = Unescape(parts[2]);
                switch (parts[0])
                {
                    case "i":
                        values[key] = int.Parse(raw, CultureInfo.InvariantCulture);
                        break;
                    case "f":
                        values[key] = float.Parse(raw, CultureInfo.InvariantCulture);
                        break;
                    default:
                        values[key] = raw;
                        break;
                }
            }
            return values;
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }

        // Read the file again on next use (tests that change UNITY_PERSISTENT_DATA_PATH or the file).
        internal static void Forget()
        {
            Values_ = null;
        }

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> p in Values)
            {
                string type = p.Value is int ? "i" : p.Value is float ? "f" : "s";
                string raw = p.Value is float ? ((float)p.Value).ToString("R", CultureInfo.InvariantCulture)
                    : Convert.ToString(p.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(p.Key)).Append('\t').Append(Escape(raw)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? "");
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; }
    }

    public static class SystemInfo
    {
        // A stable id for this machine's stand-in device, kept with the persistent data.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "device-id.txt");
                if (!File.Exists(path))
                {
                    File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                }
                return File.ReadAllText(path).Trim();
            }
        }
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }

        public static int vSyncCount { get; set; }

        public static int GetQualityLevel()
        {
            return 0;
        }
    }

    public static class Security
    {
        // Only the web player needed a socket policy; the stand-in has nothing to fetch.
        public static bool PrefetchSocketPolicy(string ip, int atPort)
        {
            return true;
        }
    }
}
