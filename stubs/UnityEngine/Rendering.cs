// Stand-in of the Unity engine (see README.md): renderers, materials, textures and colliders hold the
// values set and draw nothing; the legacy Animation plays its clips for their length in simulated time.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        internal static readonly Dictionary<int, float> globals = new Dictionary<int, float>();
        /// <summary>
        /// Any name gives a new shader: unlike Unity, where Find returns null for a shader it
        /// cannot find, this never fails, and two calls with the same name give different objects.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static int PropertyToID(string name)
        {
            // Ids are 1, 2, 3 and so on in the order names are first asked for, and they are never
            // reset; Material.SetColor and GetColor turn an id back into its name through NameOf.
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }
        internal static string NameOf(int id) { return ids.FirstOrDefault(p => p.Value == id).Key; }
        /// <summary>
        /// The value is only held: no material reads it, unlike Unity, where shaders use global
        /// properties.
        /// </summary>
        public static void SetGlobalFloat(int id, float value) { globals[id] = value; }
    }

    public class Texture : Object
    {
        public int width { get; set; } = 4;
        public int height { get; set; } = 4;
        public FilterMode filterMode { get; set; }
        public int anisoLevel { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror }
    public enum TextureFormat { Alpha8 = 1, ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }

    public class Material : Object
    {
        Shader m_Shader;
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        Material() { }
        public Material(Shader shader) { m_Shader = shader; name = shader ? shader.name : ""; }
        public Material(Material source)
        {
            name = source.name;
            m_Shader = source.m_Shader;
            foreach (var p in source.offsets) offsets[p.Key] = p.Value;
            foreach (var p in source.scales) scales[p.Key] = p.Value;
            foreach (var p in source.colors) colors[p.Key] = p.Value;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
            foreach (var p in source.textures) textures[p.Key] = p.Value;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
        public Vector2 GetTextureOffset(string name) { return offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero; }
        public void SetTextureScale(string name, Vector2 value) { scales[name] = value; }
        public Vector2 GetTextureScale(string name) { return scales.TryGetValue(name, out Vector2 v) ? v : Vector2.one; }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public void SetColor(int id, Color value) { SetColor(Shader.NameOf(id) ?? id.ToString(), value); }
        public Color GetColor(string name) { return colors.TryGetValue(name, out Color v) ? v : Color.white; }
        public Color GetColor(int id) { return GetColor(Shader.NameOf(id) ?? id.ToString()); }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture v) ? v : null; }
    }

    public class Renderer : Component
    {
        public Material m_Material;
        [NonSerialized] bool instanced;
        public bool enabled { get; set; } = true;

        /// <summary>The renderer's own material: copied from the shared one on first use, as the engine does.</summary>
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    m_Material = m_Material ? new Material(m_Material) : new Material(Shader.Find("Standard"));
                    instanced = true;
                }
                return m_Material;
            }
            set { m_Material = value; instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }
    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    [Serializable]
    public class Keyframe
    {
        public float time, value;
        public Keyframe() { }
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        { return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd)); }
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time)
                {
                    float span = keys[i].time - keys[i - 1].time;
                    // Keys are joined by straight lines, ignoring the tangents Unity uses, so a
                    // curve with keys (0, 0) and (1, 10) gives 5 at t = 0.5 here whatever its
                    // shape in Unity.
                    return Mathf.LerpUnclamped(keys[i - 1].value, keys[i].value, span > 0 ? (t - keys[i - 1].time) / span : 1);
                }
            return keys[keys.Length - 1].value;
        }
    }

    public class Motion : Object { }

    public class AnimationClip : Motion
    {
        [Serializable]
        public class Curve { public string path = "", property = ""; public string type = ""; public AnimationCurve curve; }
        public float m_Length = 1f;
        public List<Curve> curves = new List<Curve>();
        public bool legacy { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length => m_Length;

        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            curves.Add(new Curve { path = relativePath ?? "", type = type.FullName, property = propertyName, curve = curve });
            m_Length = curves.Max(c => c.curve.keys.Length > 0 ? c.curve.keys[c.curve.keys.Length - 1].time : 0);
        }
    }

    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float time, speed = 1;
        public bool enabled;
        public WrapMode wrapMode;
        public float length => clip ? clip.length : 0;
    }

    /// <summary>The legacy animation component: plays named clips for their length, queues, stops.</summary>
    public sealed class Animation : Behaviour, IEnumerable<AnimationState>
    {
        public AnimationClip m_Clip;
        public List<AnimationClip> m_Clips = new List<AnimationClip>();
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        [NonSerialized] AnimationState playing;
        [NonSerialized] readonly List<string> queue = new List<string>();
        [NonSerialized] bool ticking;

        public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool isPlaying => playing != null;
        /// <summary>The clip playing now, for tests and `show`.</summary>
        public string Current => playing?.name;

        public AnimationState this[string name]
        {
            get
            {
                AnimationClip c = GetClip(name);
                if (!c) return null;
                // A clip that is not playing gets a new state on each access, so speed or time set
                // on it is lost, unlike Unity, where each clip keeps one state.
                return playing != null && playing.name == name ? playing : new AnimationState { name = name, clip = c, wrapMode = c.wrapMode };
            }
        }

        public AnimationClip GetClip(string name) { return m_Clips.FirstOrDefault(c => c && c.name == name); }
        public void AddClip(AnimationClip clip, string newName)
        {
            if (!clip) return;
            if (clip.name != newName) { clip = Object.Instantiate(clip); clip.name = newName; }
            m_Clips.RemoveAll(c => c && c.name == newName);
            m_Clips.Add(clip);
        }

        void Awake()
        {
            if (m_Clip && !m_Clips.Contains(m_Clip)) m_Clips.Add(m_Clip);
        }
        void OnEnable()
        {
            if (playAutomatically && m_Clip) Play();
        }
        void OnDisable() { Stop(); }

        public bool Play() { return m_Clip ? Play(m_Clip.name) : false; }
        public bool Play(string animation)
        {
            AnimationClip c = GetClip(animation) ?? (m_Clip && m_Clip.name == animation ? m_Clip : null);
            if (!c)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            queue.Clear();
            playing = new AnimationState { name = animation, clip = c, wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode, enabled = true };
            Apply();
            if (!ticking) { ticking = true; Runtime.AddTicker(Tick); }
            return true;
        }
        public AnimationState PlayQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers); }
        /// <summary>
        /// The play mode is ignored, as there are no layers here.
        /// </summary>
        public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode = PlayMode.StopSameLayer)
        {
            if (queue == QueueMode.PlayNow || playing == null) { Play(animation); return playing; }
            this.queue.Add(animation);
            return this[animation];
        }
        public void Stop() { playing = null; queue.Clear(); }
        public void Rewind() { if (playing != null) { playing.time = 0; Apply(); } }

        void Tick()
        {
            if (destroyed || playing == null || !isActiveAndEnabled) return;
            playing.time += Time.deltaTime * playing.speed;
            // Here PingPong only loops forward, where Unity plays back and forth, and ClampForever
            // ends like Once instead of holding the last frame while still playing.
            bool loop = playing.wrapMode == WrapMode.Loop || playing.wrapMode == WrapMode.PingPong;
            if (loop && playing.length > 0) playing.time %= playing.length;
            Apply();
            if (!loop && playing.time >= playing.length - 1e-4f)
            {
                playing = null;
                if (queue.Count > 0) { string next = queue[0]; queue.RemoveAt(0); var rest = queue.ToList(); Play(next); queue.AddRange(rest); }
            }
        }

        /// <summary>Sets the values the clip's curves animate (a component's field or property, "m_" names mapped).</summary>
        void Apply()
        {
            if (playing == null) return;
            foreach (AnimationClip.Curve c in playing.clip.curves)
            {
                Transform t = c.path == "" ? transform : transform.Find(c.path);
                if (t == null) continue;
                Component target = t.gameObject.components.FirstOrDefault(x => x.GetType().FullName == c.type);
                if (target == null) continue;
                string prop = c.property.StartsWith("m_") ? char.ToLowerInvariant(c.property[2]) + c.property.Substring(3) : c.property;
                var p = target.GetType().GetProperty(prop);
                // Only a writable float property is set; a field, another type, or a name with no
                // matching property is skipped.
                if (p != null && p.CanWrite && p.PropertyType == typeof(float)) p.SetValue(target, c.curve.Evaluate(playing.time));
            }
        }

        public IEnumerator<AnimationState> GetEnumerator() { return m_Clips.Select(c => this[c.name]).GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Card", "Ability" };
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }
}
