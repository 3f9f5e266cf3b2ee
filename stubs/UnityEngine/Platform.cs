// Stand-in of the Unity engine (see README.md): the player's platform. Resources from the JSON prefabs,
// PlayerPrefs in a file under Application.persistentDataPath, a plain desktop's SystemInfo, movies and
// quality only logged or held, Social with no signed-in user, Analytics flags held.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine.Host;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object { return Prefabs.Load(path, typeof(T)) as T; }
        /// <summary>Assets are blank placeholders: there is no memory to give back.</summary>
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets()
        {
            // Unlike Unity, where the unload runs over later frames, the operation is already
            // complete when it is returned, and nothing is freed.
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    /// <summary>Kept in PlayerPrefs.json under Application.persistentDataPath: read on first use, written on each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;

        static PlayerPrefs() { Runtime.ResetHooks += () => prefs = null; }

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (JProperty p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                        prefs[p.Name] = p.Value.Type == JTokenType.Integer ? (int)p.Value : p.Value.Type == JTokenType.Float ? (float)p.Value : (object)(string)p.Value;
                return prefs;
            }
        }
        static void Set(string key, object value) { Prefs[key] = value; Save(); }
        static T Get<T>(string key, T defaultValue) { return Prefs.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static void Save()
        {
            var o = new JObject();
            foreach (var p in Prefs) o[p.Key] = JToken.FromObject(p.Value);
            File.WriteAllText(FilePath, o.ToString());
        }
    }

    public static class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";
        /// <summary>
        /// These are fixed sizes in megabytes whatever the machine has, whereas Unity reports the
        /// device's real memory.
        /// </summary>
        public static int systemMemorySize => 8192;
        public static int graphicsMemorySize => 2048;
        /// <summary>Stable for this machine.</summary>
        public static string deviceUniqueIdentifier => Crc32.Of(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName)).ToString("x8");
    }

    public sealed class QualitySettings
    {
        static int level;
        /// <summary>
        /// The index is only held: unlike Unity, no quality settings are applied and the index is
        /// not checked against the defined levels.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
    }

    public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }
    public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }

    public sealed class Handheld
    {
        /// <summary>Shows nothing: the movie is only logged.</summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("PlayFullScreenMovie " + path);
            return true;
        }
    }

    /// <summary>No games service: the local user is not signed in and cannot sign in.</summary>
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public string id => "0";
            public bool authenticated => false;
        }
        static readonly ILocalUser user = new LocalUser();

        public static ILocalUser localUser => user;
        public static void ShowAchievementsUI() { Debug.Log("ShowAchievementsUI"); }
        public static void LoadAchievements(Action<IAchievement[]> callback) { callback(new IAchievement[0]); }
        public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) { callback(new IAchievementDescription[0]); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback(false); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
    }
    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
    }
    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
    }
    public interface IAchievementDescription
    {
        string id { get; }
        string title { get; }
        string achievedDescription { get; }
        string unachievedDescription { get; }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static bool enabled { get; set; } = true;
        public static bool deviceStatsEnabled { get; set; } = true;
        public static bool limitUserTracking { get; set; }
    }

    public static class PerformanceReporting
    {
        public static bool enabled { get; set; } = true;
    }
}
