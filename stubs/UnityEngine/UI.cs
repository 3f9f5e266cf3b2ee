// Stand-in of the Unity UI package (see README.md): UnityEngine.UI and EventSystems. Components hold
// their values and raise their events; nothing is drawn. The input commands reach them: `click` presses
// a button or toggle and calls the object's pointer handlers, `drag`, `type` and `select` are added to
// the commands here, and `show` lists the texts and controls a player would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Host;
using UnityEngine.UI;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public float planeDistance { get; set; } = 100f;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        /// <summary>
        /// Looked up anew on each read as any EventSystem in the scene, whereas Unity returns the
        /// one made current when it was enabled, so with several present the two can differ.
        /// </summary>
        public static EventSystem current => FindObjectOfType<EventSystem>();
    }

    public abstract class AbstractEventData { }
    public class BaseEventData : AbstractEventData
    {
        /// <summary>
        /// The event system argument is dropped, whereas Unity's event data keeps it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public int clickCount { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public BaseRaycaster module;
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    /// <summary>The pointer's commands as the event system delivers them, and the commands drag/type/select.</summary>
    internal static class PointerInput
    {
        internal static void Register()
        {
            Commands.Handlers.Add(w => w[0] == "drag" ? Drag(w) : null);
            Commands.Handlers.Add(w => w[0] == "type" ? Type(w) : null);
            Commands.Handlers.Add(w => w[0] == "select" ? Select(w) : null);
            Runtime.ResetHooks += () => lastClicked = null;
        }

        /// <summary>An exception in a handler is logged and the event goes on, as the event system does.</summary>
        internal static void Safe(Action call)
        {
            try { call(); } catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>
        /// Only handlers on the given object itself get the event, and a handler that is not a
        /// Behaviour always gets it; Unity's input module instead walks up from the pressed object
        /// to the first parent with a handler, so a handler on a parent is reached there but not
        /// here.
        /// </summary>
        static bool Send<T>(GameObject go, Action<T> call)
        {
            bool any = false;
            foreach (T h in go.GetComponents<T>())
                if (!(h is Behaviour b) || b.isActiveAndEnabled) { any = true; Safe(() => call(h)); }
            return any;
        }

        static PointerEventData Data() { return new PointerEventData(EventSystem.current) { position = Runtime.input.mousePosition, clickCount = 1 }; }

        /// <summary>The object clicked last, when, and its count of quick clicks in a row.</summary>
        static GameObject lastClicked;
        static float lastClickTime;
        static int clicks;

        /// <summary>
        /// Pointer down, up and click on the object's handlers; true if it has any. A click on the object clicked
        /// last within the double-click time (0.3 s, as the input module has it) counts one more.
        /// </summary>
        internal static bool Click(GameObject go)
        {
            clicks = go == lastClicked && Time.unscaledTime - lastClickTime < 0.3f ? clicks + 1 : 1;
            lastClicked = go;
            lastClickTime = Time.unscaledTime;
            PointerEventData data = Data();
            data.clickCount = clicks;
            bool down = Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            bool up = Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
            return Send<IPointerClickHandler>(go, h => h.OnPointerClick(data)) | down | up;
        }

        static Vector3 ScreenOf(GameObject go)
        {
            Camera cam = Camera.main ?? Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);
            if (cam == null || go.transform is RectTransform) return Runtime.input.mousePosition;
            Vector3 p = cam.WorldToScreenPoint(go.transform.position);
            return new Vector3(p.x, p.y, 0);
        }

        /// <summary>
        /// Presses on the first object, moves over four frames and releases over the second: the UI handlers
        /// get down, drag, exit and up; the mouse (Input, Physics.Raycast's pointed object) shows the same.
        /// </summary>
        static string Drag(string[] w)
        {
            if (w.Length < 3) return "usage: drag <path> <path>";
            GameObject a = ObjectPath.Resolve(w[1]), b = ObjectPath.Resolve(w[2]);
            if (a == null || b == null) return "no object " + (a == null ? w[1] : w[2]);
            if (!a.activeInHierarchy) return w[1] + " is not active";
            InputState i = Runtime.input;
            Vector3 from = ScreenOf(a), to = ScreenOf(b);
            if ((to - from).magnitude < 60) to = from + new Vector3(0, 60, 0);
            i.mousePosition = from; i.pointed = a; i.mouseHeld = true; i.mouseDownFrame = Runtime.frameCount + 1;
            PointerEventData data = Data();
            Send<IPointerDownHandler>(a, h => h.OnPointerDown(data));
            Runtime.Frame();
            for (int s = 1; s <= 4; s++)
            {
                i.mousePosition = Vector3.Lerp(from, to, s / 4f);
                data.position = i.mousePosition;
                Send<IDragHandler>(a, h => h.OnDrag(data));
                if (s == 3 && b != a) { i.pointed = b; Send<IPointerExitHandler>(a, h => h.OnPointerExit(data)); }
                Runtime.Frame();
            }
            i.mouseHeld = false; i.mouseUpFrame = Runtime.frameCount + 1;
            Send<IPointerUpHandler>(a, h => h.OnPointerUp(data));
            Runtime.Frame();
            return "";
        }

        /// <summary>Types into an input field: its text set (onValueChanged), then onEndEdit as on Return.</summary>
        static string Type(string[] w)
        {
            if (w.Length < 2) return "usage: type <path> <text>";
            GameObject go = ObjectPath.Resolve(w[1]);
            InputField field = go ? go.GetComponent<InputField>() : null;
            if (field == null || !field.Pressable) return w[1] + " is no interactable input field";
            Safe(() => field.text = w.Length > 2 ? w[2] : "");
            field.wasCanceled = false;
            Safe(() => field.onEndEdit.Invoke(field.text));
            Runtime.Frame();
            return "";
        }

        /// <summary>Picks a dropdown's option by index (or sets a slider's value).</summary>
        static string Select(string[] w)
        {
            if (w.Length < 3 || !float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float v)) return "usage: select <path> <index>";
            GameObject go = ObjectPath.Resolve(w[1]);
            if (go == null) return "no object " + w[1];
            Dropdown d = go.GetComponent<Dropdown>();
            Slider s = go.GetComponent<Slider>();
            if (d != null && d.Pressable) Safe(() => d.value = (int)v);
            else if (s != null && s.Pressable) Safe(() => s.value = v);
            else return w[1] + " is no interactable dropdown";
            Runtime.Frame();
            return "";
        }
    }
}

namespace UnityEngine.UI
{
    internal static class Screenful
    {
        /// <summary>Drawn at all: no disabled canvas above it (and, for show, no transparent group).</summary>
        internal static bool Visible(Component c, bool forShow)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
            {
                Canvas canvas = t.GetComponent<Canvas>();
                if (canvas != null && !canvas.enabled) return false;
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (forShow && g != null && g.enabled && g.alpha <= 0) return false;
            }
            return true;
        }

        /// <summary>The text a control shows: its first active text below it.</summary>
        internal static string Label(Component c)
        {
            foreach (Graphic g in c.GetComponentsInChildren<Graphic>())
            {
                string s = g is Text t ? t.text : g is TMPro.TMP_Text tmp ? tmp.text : null;
                if (!string.IsNullOrEmpty(s)) return Line(s);
            }
            return "";
        }

        internal static string Line(string s) { return s.Replace("\n", "\\n"); }
    }

    public abstract class Graphic : UIBehaviour
    {
        public Color m_Color = Color.white;
        public Material m_Material;
        public bool m_RaycastTarget = true;
        [NonSerialized] float fadeFrom = 1, fadeTo = 1, fadeStart, fadeDuration;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>The alpha CrossFadeAlpha gives (the canvas renderer's), reached over simulated time.</summary>
        internal float alpha => fadeDuration <= 0 ? fadeTo : Mathf.Lerp(fadeFrom, fadeTo, (Time.time - fadeStart) / fadeDuration);
        /// <summary>
        /// ignoreTimeScale is ignored, and progress is always measured with Time.time, whereas
        /// Unity with the flag set uses unscaled time.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            fadeFrom = this.alpha; fadeTo = alpha; fadeStart = Time.time; fadeDuration = duration;
        }
        internal bool Shown => Screenful.Visible(this, true) && alpha > 0 && color.a > 0;

        /// <summary>
        /// Empty: no layout, vertex or material rebuild is marked, unlike Unity.
        /// </summary>
        public virtual void SetAllDirty() { }
        /// <summary>
        /// Leaves the mesh empty, whereas Unity's Graphic fills it with one quad covering the rect
        /// in the graphic's color.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite m_Sprite;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class Text : MaskableGraphic, IShowable
    {
        public Font m_Font;
        protected string m_Text = "";
        static Font builtin;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        /// <summary>Unset, the built-in font, as a new Text gets in the editor.</summary>
        public Font font
        {
            get { return m_Font ? m_Font : builtin ? builtin : (builtin = new Font { name = "Arial" }); }
            set { m_Font = value; }
        }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public bool supportRichText { get; set; } = true;
        public TextAnchor alignment { get; set; }
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;

        public static Vector2 GetTextAnchorPivot(TextAnchor anchor)
        {
            int i = (int)anchor;
            return new Vector2(i % 3 * 0.5f, 1 - i / 3 * 0.5f);
        }

        public virtual void CalculateLayoutInputVertical() { }
        /// <summary>Unwrapped lines at the font's line height.</summary>
        public virtual float preferredHeight => string.IsNullOrEmpty(m_Text) ? 0 : m_Text.Split('\n').Length * fontSize * 1.15f * lineSpacing;
        /// <summary>
        /// No glyph quads are generated, unlike Unity, which builds one quad for each visible
        /// character.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper toFill) { toFill.Clear(); }

        string IShowable.Show() { return Shown && m_Text.Length > 0 ? Screenful.Line(m_Text) : null; }
    }

    public class VertexHelper
    {
        readonly List<UIVertex> vertices = new List<UIVertex>();
        public void Clear() { vertices.Clear(); }
        /// <summary>
        /// Only the first four vertices are stored, and no triangle indices are added, whereas
        /// Unity also adds the quad's two triangles.
        /// </summary>
        public void AddUIVertexQuad(UIVertex[] verts) { vertices.AddRange(verts.Take(4)); }
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite, pressedSprite;
    }

    public struct Navigation
    {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        public Mode mode;
    }

    public class Selectable : UIBehaviour
    {
        public Navigation m_Navigation = new Navigation { mode = Navigation.Mode.Automatic };
        public ColorBlock m_Colors = new ColorBlock
        {
            normalColor = Color.white, highlightedColor = new Color32(245, 245, 245, 255),
            pressedColor = new Color32(200, 200, 200, 255), disabledColor = new Color32(200, 200, 200, 128)
        };
        public SpriteState m_SpriteState;
        public Graphic m_TargetGraphic;
        public bool m_Interactable = true;

        public Navigation navigation { get { return m_Navigation; } set { m_Navigation = value; } }
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }
        public SpriteState spriteState { get { return m_SpriteState; } set { m_SpriteState = value; } }
        /// <summary>Unset, the graphic on the same object, as the editor wires a new control.</summary>
        public Graphic targetGraphic { get { return m_TargetGraphic ? m_TargetGraphic : GetComponent<Graphic>(); } set { m_TargetGraphic = value; } }
        public Image image => targetGraphic as Image;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        /// <summary>Interactable, in no group that forbids it, on a drawn canvas.</summary>
        public virtual bool IsInteractable()
        {
            // A disabled Canvas above makes the control non-interactable here, which Unity's check
            // does not consider; every enabled group up to the root counts, since no
            // ignoreParentGroups flag can stop the walk.
            if (!m_Interactable || !Screenful.Visible(this, false)) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.interactable) return false;
            }
            return true;
        }
        /// <summary>
        /// Empty: the event system's selected object is not changed, unlike Unity.
        /// </summary>
        public virtual void Select() { }

        internal bool Pressable => IsActive() && IsInteractable();
        internal string State(string kind, string extra) => "[" + kind + extra + (IsInteractable() ? "" : " disabled") + "]";
    }

    public class Button : Selectable, IPointerTarget, IShowable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        bool IPointerTarget.Click()
        {
            if (!Pressable) return false;
            PointerInput.Safe(m_OnClick.Invoke);
            return true;
        }
        string IShowable.Show() { return Screenful.Visible(this, true) ? State("button", "") + " " + Screenful.Label(this) : null; }
    }

    public class Toggle : Selectable, IPointerTarget, IShowable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent m_OnValueChanged = new ToggleEvent();
        public bool m_IsOn = true;
        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public bool isOn
        {
            get { return m_IsOn; }
            set { if (m_IsOn == value) return; m_IsOn = value; m_OnValueChanged.Invoke(value); }
        }

        bool IPointerTarget.Click()
        {
            if (!Pressable) return false;
            PointerInput.Safe(() => isOn = !isOn);
            return true;
        }
        string IShowable.Show() { return Screenful.Visible(this, true) ? State("toggle", m_IsOn ? " on" : " off") + " " + Screenful.Label(this) : null; }
    }

    public class Slider : Selectable, IShowable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent m_OnValueChanged = new SliderEvent();
        public float m_MinValue, m_MaxValue = 1, m_Value;
        public bool m_WholeNumbers;
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (m_WholeNumbers) v = Mathf.Round(v);
                if (m_Value == v) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }
        string IShowable.Show() { return Screenful.Visible(this, true) ? State("slider ", m_Value.ToString("0.##", CultureInfo.InvariantCulture)) : null; }
    }

    public class InputField : Selectable, IShowable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        public SubmitEvent m_OnEndEdit = new SubmitEvent();
        public OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        public string m_Text = "";
        public int m_CharacterLimit;

        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public bool wasCanceled { get; internal set; }
        public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); } }
        /// <summary>Cut to the character limit; a change raises onValueChanged.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
                if (m_Text == v) return;
                m_Text = v;
                m_OnValueChanged.Invoke(v);
            }
        }
        /// <summary>
        /// Empty: the field does not take focus or start editing as it does in Unity.
        /// </summary>
        public void ActivateInputField() { }
        string IShowable.Show() { return Screenful.Visible(this, true) ? State("input", "") + " " + Screenful.Line(m_Text) : null; }
    }

    public class Dropdown : Selectable, IShowable
    {
        [Serializable] public class OptionData { public string text = ""; }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        public List<OptionData> m_Options = new List<OptionData>();
        public DropdownEvent m_OnValueChanged = new DropdownEvent();
        public int m_Value;

        public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
        /// <summary>Kept within the options; a change raises onValueChanged.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                m_OnValueChanged.Invoke(m_Value);
            }
        }
        public void ClearOptions() { m_Options.Clear(); m_Value = 0; }
        public void AddOptions(List<string> options) { m_Options.AddRange(options.Select(o => new OptionData { text = o })); }
        string IShowable.Show()
        {
            if (!Screenful.Visible(this, true)) return null;
            return State("dropdown ", m_Value.ToString()) + " " + (m_Value < m_Options.Count ? m_Options[m_Value].text : "")
                + " (" + string.Join(", ", m_Options.Select(o => o.text)) + ")";
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public float verticalNormalizedPosition { get; set; } = 1f;
    }

    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }

    public class GraphicRaycaster : BaseRaycaster
    {
        /// <summary>The object under the pointer, when it is a drawn graphic of this canvas that takes rays.</summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            // Only the one object recorded as pointed is tested, not every graphic whose rectangle
            // contains the pointer's position as in Unity, so each raycaster appends at most one
            // result, and none come from overlapping or parent graphics.
            GameObject p = Runtime.input.pointed;
            if (!p || !p.activeInHierarchy || !p.transform.IsChildOf(transform)) return;
            Graphic g = p.GetComponent<Graphic>();
            if (g != null && g.m_RaycastTarget && g.IsActive() && Screenful.Visible(g, false))
                resultAppendList.Add(new RaycastResult { gameObject = p, module = this });
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public float minWidth { get; set; } = -1;
    }

    public abstract class LayoutGroup : UIBehaviour { }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
    }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}
