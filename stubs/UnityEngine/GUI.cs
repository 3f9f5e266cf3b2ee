// Stand-in of the Unity engine (see README.md): the immediate-mode GUI. Controls draw nothing; what a
// frame's OnGUI drew is kept for `show`, a button is pressed (a slider set) by a click inside its rectangle, and the
// tooltip of the control under the pointer is GUI.tooltip. GUILayout stacks its controls as 300x30 rows
// from the top of the screen, in call order.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Host;

namespace UnityEngine
{
    /// <summary>
    /// Before each OnGUI call, BeginCall resets the tooltip, the skin and the layout row.
    /// BeginFrame moves the lines recorded in the last frame into Drawn. Controls record a text
    /// line and count a click only on the frame of a GUI click.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
    }

    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle label = new GUIStyle(), button = new GUIStyle(),
            horizontalSlider = new GUIStyle(), horizontalSliderThumb = new GUIStyle(),
            verticalScrollbar = new GUIStyle(), verticalScrollbarThumb = new GUIStyle();
    }

    [Serializable]
    public class GUIStyle
    {
        public int fontSize;
        public float fixedWidth, fixedHeight;
        public RectOffset padding = new RectOffset();
        public GUIStyle() { }
    }

    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }

    public class GUIContent
    {
        public string text = "", tooltip = "";
        public GUIContent(string text, string tooltip) { this.text = text ?? ""; this.tooltip = tooltip ?? ""; }
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUI
    {
        static GUISkin defaultSkin;
        static GUISkin current;
        /// <summary>What the last frame's OnGUI calls drew, for `show`.</summary>
        public static readonly List<string> Drawn = new List<string>();
        static readonly List<string> drawing = new List<string>();

        static GUI() { Runtime.ResetHooks += () => { Drawn.Clear(); drawing.Clear(); current = null; tooltip = ""; }; }

        public static GUISkin skin
        {
            get { return current ? current : defaultSkin ?? (defaultSkin = ScriptableObject.CreateInstance<GUISkin>()); }
            set { current = value; }
        }
        public static string tooltip { get; set; } = "";
        public static bool enabled { get; set; } = true;

        internal static void BeginFrame() { Drawn.Clear(); Drawn.AddRange(drawing); drawing.Clear(); }
        internal static void BeginCall() { tooltip = ""; current = null; GUILayout.top = 0; }

        /// <summary>The pointer in GUI coordinates (from the top left).</summary>
        internal static Vector2 Pointer => new Vector2(Runtime.input.mousePosition.x, Screen.height - Runtime.input.mousePosition.y);
        internal static bool Clicked(Rect r)
        {
            InputState i = Runtime.input;
            return enabled && i.guiClick.HasValue && i.guiClickFrame == Runtime.frameCount && r.Contains(i.guiClick.Value);
        }
        static string Describe(Rect r) => string.Format(CultureInfo.InvariantCulture, "({0:0},{1:0} {2:0}x{3:0})", r.x, r.y, r.width, r.height);
        internal static void Record(string kind, Rect r, string text) { drawing.Add("GUI " + kind + " " + Describe(r) + ": " + text); }

        public static void Label(Rect position, string text) { Record("label", position, text ?? ""); }
        public static bool Button(Rect position, GUIContent content)
        {
            if (position.Contains(Pointer) && !string.IsNullOrEmpty(content.tooltip)) tooltip = content.tooltip;
            Record("button", position, content.text + (string.IsNullOrEmpty(content.tooltip) ? "" : " [" + content.tooltip + "]"));
            return Clicked(position);
        }
    }

    public sealed class GUILayoutOption { }

    public class GUILayout
    {
        internal static float top;
        static Rect Row() { var r = new Rect(0, top, 300, 30); top += 30; return r; }

        public static void Label(string text, params GUILayoutOption[] options) { GUI.Record("label", Row(), text ?? ""); }
        public static bool Button(string text, params GUILayoutOption[] options)
        {
            Rect r = Row();
            GUI.Record("button", r, text ?? "");
            return GUI.Clicked(r);
        }
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            Rect r = Row();
            if (GUI.Clicked(r)) value = Mathf.Lerp(leftValue, rightValue, (Runtime.input.guiClick.Value.x - r.x) / r.width);
            GUI.Record("slider", r, value.ToString(CultureInfo.InvariantCulture));
            return value;
        }
        public static void Space(float pixels) { top += pixels; }
        public static void FlexibleSpace() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        /// <summary>
        /// These do nothing, so controls in a horizontal group still stack as rows, where Unity
        /// places them side by side.
        /// </summary>
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        /// <summary>
        /// Neither clips nor scrolls: the position comes back unchanged, and rows carry on past the
        /// screen.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        /// <summary>
        /// These options are empty objects that no control reads, so every row stays 300 by 30.
        /// </summary>
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }
        public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(); }
        public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(); }
    }
}
