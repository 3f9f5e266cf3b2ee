// Stand-in of the Unity engine (see README.md): Debug, Time, Screen, Application, Input and the attributes.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Host;

namespace UnityEngine
{
    /// <summary>
    /// Logging goes to Runtime.Write under its log type, and any context object is dropped. Time,
    /// Input and part of Application read the host Runtime's simulated clock, frame count and input
    /// state. Screen, the platform and reachability give fixed values, and the attributes are bare
    /// markers.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) { Runtime.Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Runtime.Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Runtime.Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception) { Runtime.Write(LogType.Exception, exception); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    /// <summary>Simulated time: every frame advances one fixed step, so runs are the same every time.</summary>
    public static class Time
    {
        public static float time => Runtime.time;
        public static float deltaTime => Runtime.inFixedUpdate ? Runtime.FixedStep : Runtime.FrameStep;
        /// <summary>
        /// The setter ignores its value, so fixedDeltaTime always reads Runtime.FixedStep; in
        /// Unity, setting it changes the physics step.
        /// </summary>
        public static float fixedDeltaTime { get { return Runtime.FixedStep; } set { } }
        public static float unscaledTime => Runtime.time;
        /// <summary>
        /// Both give the simulated Runtime.time, unlike Unity, where this is wall-clock time that
        /// keeps running while the game is paused.
        /// </summary>
        public static float realtimeSinceStartup => Runtime.time;
        public static int frameCount => Runtime.frameCount;
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here, while Unity's Screen.width and height are read-only.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Application
    {
        static string dataPath;
        /// <summary>The folder of the save file and the prefs: a setting (UNITY_PERSISTENT_DATA_PATH); tests point it at a temporary one.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                    dataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
                        ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            // Unity has no setter. Here a set path replaces the cached one, and the next get
            // creates its folder.
            set { dataPath = value; }
        }
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isPlaying => true;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Only logs the URL, where Unity opens it in a browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
        public static void Quit() { Runtime.Quit(); }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5,
        RightShift = 303, LeftShift, RightControl, LeftControl, Mouse0 = 323, Mouse1, Mouse2
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public int tapCount { get; set; }
    }

    /// <summary>Input from the start's typed commands (see UnityEngine.Host.Commands): one mouse, the keyboard, no touches.</summary>
    public static class Input
    {
        public static Vector3 mousePosition => Runtime.input.mousePosition;
        /// <summary>
        /// Only button 0 is ever held, pressed or released here, while Unity also reports buttons 1
        /// and 2.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && Runtime.input.mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && Runtime.input.mouseDownFrame == Runtime.frameCount;
        public static bool GetMouseButtonUp(int button) => button == 0 && Runtime.input.mouseUpFrame == Runtime.frameCount;
        public static bool GetKeyDown(KeyCode key) => Runtime.input.keyDown.Contains(key) && Runtime.input.keyDownFrame == Runtime.frameCount;
        public static bool GetKeyUp(KeyCode key) => Runtime.input.keyDown.Contains(key) && Runtime.input.keyUpFrame == Runtime.frameCount;
        public static float GetAxis(string axis) => axis == "Mouse ScrollWheel" && Runtime.input.scrollFrame == Runtime.frameCount ? Runtime.input.scroll : 0f;
        public static Touch[] touches => new Touch[0];
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute { public readonly string menuItem; public ContextMenu(string itemName) { menuItem = itemName; } }
    public sealed class SelectionBaseAttribute : Attribute { }
    public sealed class DisallowMultipleComponent : Attribute { }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
