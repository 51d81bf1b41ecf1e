// Stand-in for the Unity engine: Application, Screen, SystemInfo, PlayerPrefs (a JSON file) and Debug (the console).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Only Portrait and AutoRotation are defined, with the same numbers Unity gives them; Unity's
    /// other orientations are absent from this stub.
    /// </summary>
    public enum ScreenOrientation { Portrait = 1, AutoRotation = 5 }
    /// <summary>
    /// Unity's LogType also has Assert (1), which this stub does not define.
    /// </summary>
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static string s_PersistentDataPath;

        /// <summary>Fired for each Debug message, as the engine does.</summary>
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var h = logMessageReceived;
            if (h != null) h(condition, stackTrace, type);
        }

        /// <summary>The player's data folder; ./playerdata under the working folder unless the player set one.</summary>
        public static string persistentDataPath
        {
            get
            {
                string p = s_PersistentDataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "playerdata");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        /// <summary>Stand-in only: sets the folder that persistentDataPath (and PlayerPrefs) use.</summary>
        public static void SetPersistentDataPath(string path) { s_PersistentDataPath = Path.GetFullPath(path); }
        /// <summary>Stand-in only: set by Quit().</summary>
        public static bool QuitRequested { get; set; }
        /// <summary>Stand-in only: the last URL given to OpenURL (nothing is opened).</summary>
        public static string LastOpenedURL { get; set; }

        /// <summary>
        /// Always true here, unlike Unity, where it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Settable here; in Unity it is read-only and taken from the player settings.
        /// </summary>
        public static string version { get; set; } = "1.0.0";

        public static void Quit() { QuitRequested = true; }
        public static void OpenURL(string url) { LastOpenedURL = url; Debug.Log("Application.OpenURL: " + url); }
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height can be set here and start at 640 by 1136; in Unity they are read-only
        /// and follow the real screen.
        /// </summary>
        public static int width { get; set; } = 640;
        public static int height { get; set; } = 1136;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    /// <summary>Preferences saved as JSON in persistentDataPath/playerprefs.json, written on each change.</summary>
    public static class PlayerPrefs
    {
        const string FileName = "playerprefs.json";
        static Dictionary<string, JsonElement> s_Values;
        static string s_LoadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                string path = FilePath;
                if (s_Values == null || s_LoadedFrom != path)
                {
                    s_LoadedFrom = path;
                    s_Values = new Dictionary<string, JsonElement>();
                    if (File.Exists(path))
                    {
                        try { s_Values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) ?? s_Values; }
                        catch (Exception ex) { Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + ex.Message); }
                    }
                }
                return s_Values;
            }
        }

        internal static void Unload() { s_Values = null; s_LoadedFrom = null; }

        /// <summary>
        /// Every Set writes the whole file at once, while Unity keeps changes in memory until Save
        /// or quit.
        /// </summary>
        static void Put(string key, JsonElement value) { Values[key] = value; Save(); }
        static JsonElement El<T>(T value) { return JsonSerializer.SerializeToElement(value); }

        public static void SetInt(string key, int value) { Put(key, El(new Dictionary<string, int> { { "i", value } })); }
        public static void SetString(string key, string value) { Put(key, El(new Dictionary<string, string> { { "s", value ?? "" } })); }

        static bool TryGet(string key, string kind, out JsonElement v)
        {
            v = default(JsonElement);
            JsonElement e;
            return key != null && Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Object && e.TryGetProperty(kind, out v);
        }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { JsonElement v; return TryGet(key, "i", out v) ? v.GetInt32() : defaultValue; }
        public static string GetString(string key, string defaultValue) { JsonElement v; return TryGet(key, "s", out v) ? v.GetString() : defaultValue; }
        public static bool HasKey(string key) { return key != null && Values.ContainsKey(key); }
        public static void Save()
        {
            try { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true })); }
            catch (Exception ex) { Debug.LogWarning("PlayerPrefs: could not write: " + ex.Message); }
        }
    }

    public static class Debug
    {
        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
            Console.Out.WriteLine(prefix + text);
            // The stack trace passed to logMessageReceived is always empty here, unlike Unity.
            Application.RaiseLog(text, "", type);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, Describe(exception)); }
        /// <summary>The exception without the reflection frames the stand-in's calls add.</summary>
        static string Describe(Exception exception)
        {
            if (exception == null) return "Null";
            var lines = new List<string>();
            foreach (var line in exception.ToString().Split('\n'))
                if (!line.Contains(" System.Reflection.") && !line.Contains(" System.RuntimeMethodHandle.")) lines.Add(line.TrimEnd('\r'));
            return string.Join("\n", lines);
        }
    }
}
