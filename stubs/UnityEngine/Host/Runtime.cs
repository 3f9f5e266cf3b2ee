// Stand-in of the Unity engine (see README.md): the player loop. Objects, scenes, the frame order
// (loads, Start, FixedUpdate, mouse, Update, coroutines, OnGUI, destroys) and simulated time.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

[assembly: UnityEngine.Host.EngineAssembly]

namespace UnityEngine.Host
{
    /// <summary>Marks an assembly whose types are engine types: all their fields are copied on Instantiate.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class EngineAssemblyAttribute : Attribute { }

    public sealed class SceneData
    {
        static int nextHandle;
        public readonly int handle = ++nextHandle;
        public string name;
        public int buildIndex = -1;
        public bool isLoaded = true;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public sealed class InputState
    {
        public Vector3 mousePosition;
        public bool mouseHeld;
        public int mouseDownFrame = -1, mouseUpFrame = -1;
        public readonly HashSet<KeyCode> keyDown = new HashSet<KeyCode>();
        public int keyDownFrame = -1, keyUpFrame = -1;
        /// <summary>The mouse wheel's turn in the frame it was scrolled (the axis "Mouse ScrollWheel").</summary>
        public float scroll;
        public int scrollFrame = -1;
        /// <summary>The object under the pointer: what Physics.Raycast reports as hit.</summary>
        public GameObject pointed;
        /// <summary>A click at GUI coordinates, delivered to OnGUI in this frame.</summary>
        public Vector2? guiClick;
        public int guiClickFrame = -1;
    }

    public static class Runtime
    {
        /// <summary>
        /// Each frame advances simulated time by exactly this step, so time always equals
        /// frameCount times 0.02 seconds; Unity's frame time instead follows the real time elapsed
        /// between frames.
        /// </summary>
        public const float FrameStep = 0.02f;
        public const float FixedStep = 0.02f;

        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        internal static bool inFixedUpdate;
        public static InputState input = new InputState();

        static readonly List<GameObject> all = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<Action> pendingLoads = new List<Action>();
        static readonly Stack<List<GameObject>> batches = new Stack<List<GameObject>>();
        static readonly List<Action> tickers = new List<Action>();
        static readonly List<Action> inputEvents = new List<Action>();

        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static SceneData activeScene, loadingScene, ddolScene;

        /// <summary>The start's scenes: builders by name, and the build order for LoadScene(int).</summary>
        public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();
        public static readonly List<string> BuildScenes = new List<string>();

        public static readonly List<string> LogLines = new List<string>();
        public static Action<string> LogSink;
        public static bool QuitRequested { get; private set; }

        /// <summary>Everything gone: no objects, no scenes, time and input at zero, logs cleared.</summary>
        public static void Reset()
        {
            foreach (GameObject go in all.ToArray()) if (!go.destroyed && go.transform.m_Parent == null) DestroyNow(go);
            all.Clear(); behaviours.Clear(); destroyQueue.Clear(); pendingLoads.Clear(); batches.Clear(); tickers.Clear(); inputEvents.Clear();
            Coroutines.Clear();
            scenes.Clear(); activeScene = loadingScene = ddolScene = null;
            SceneBuilders.Clear(); BuildScenes.Clear();
            LogLines.Clear(); QuitRequested = false;
            time = 0; frameCount = 0; input = new InputState();
            ResetHooks?.Invoke();
        }
        /// <summary>Engine parts that keep static state (prefs, resources, GUI) clear it here.</summary>
        public static event Action ResetHooks;

        // ---------------------------------------------------------------- logging
        internal static void Write(LogType type, object message)
        {
            string text = message is Exception e ? e.ToString() : message == null ? "Null" : message.ToString();
            string line = type == LogType.Log ? text : type.ToString().ToUpperInvariant() + ": " + text;
            LogLines.Add(line);
            LogSink?.Invoke(line);
        }

        internal static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            Broadcast("OnApplicationQuit", false);
        }

        // ---------------------------------------------------------------- objects
        internal static void AttachNew(GameObject go, bool rect)
        {
            Transform t = rect ? new RectTransform() : new Transform();
            t.m_GameObject = go;
            go.components.Add(t);
            go.SetTransform(t);
            if (go.isAsset) return;
            all.Add(go);
            if (batches.Count > 0) batches.Peek().Add(go);
            SceneData scene = loadingScene ?? activeScene ?? DefaultScene();
            go.sceneData = scene;
            scene.roots.Add(go);
        }

        static SceneData DefaultScene()
        {
            activeScene = new SceneData { name = "Untitled" };
            scenes.Add(activeScene);
            return activeScene;
        }

        internal static Component CreateComponent(GameObject go, Type type, bool addRequired = true)
        {
            // Only the first type named by RequireComponent is added here; Unity adds each of the
            // up to three types that the attribute names.
            if (addRequired)
                foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                    if (req.m_Type0 != null && go.GetComponent(req.m_Type0) == null && !req.m_Type0.IsAbstract) go.AddComponent(req.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb && !go.isAsset) behaviours.Add(mb);
            return c;
        }

        internal static void ComponentAdded(Component c)
        {
            GameObject go = c.gameObject;
            if (go.isAsset) return;
            if (batches.Count > 0) { if (!batches.Peek().Contains(go)) batches.Peek().Add(go); return; }
            if (c is Behaviour b && go.activeInHierarchy) AwakeAndEnable(b);
        }

        /// <summary>Objects created between BeginBatch and EndBatch awake together once all are built.</summary>
        public static void BeginBatch() { batches.Push(new List<GameObject>()); }
        public static List<GameObject> EndBatch(bool defaults, bool placeholders)
        {
            List<GameObject> batch = batches.Peek();
            if (defaults)
                for (int i = 0; i < batch.Count; i++)
                    foreach (Component c in batch[i].components.ToArray())
                        Prefabs.ApplyDefaults(c, placeholders);
            batches.Pop();
            foreach (GameObject go in batch.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                    if (c is Behaviour b && !b.destroyed && go.activeInHierarchy) AwakeAndEnable(b);
            }
            return batch;
        }

        internal static void AwakeAndEnable(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Messages.Send(b, "Awake");
            }
            if (!b.destroyed && b.m_Enabled && !b.enabledCalled && b.gameObject.activeInHierarchy)
            {
                b.enabledCalled = true;
                Messages.Send(b, "OnEnable");
            }
        }

        static void Disable(Behaviour b)
        {
            if (!b.enabledCalled) return;
            b.enabledCalled = false;
            Messages.Send(b, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b, bool value)
        {
            if (value) AwakeAndEnable(b); else Disable(b);
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject go)
        {
            yield return go;
            foreach (Transform c in go.transform.AllChildren())
                foreach (GameObject d in Hierarchy(c.gameObject)) yield return d;
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (go.isAsset) return;
            foreach (GameObject g in Hierarchy(go).ToArray())
            {
                if (g.destroyed || g.activeInHierarchy != active) continue;
                foreach (Component c in g.components.ToArray())
                {
                    if (!(c is Behaviour b) || b.destroyed) continue;
                    if (active) AwakeAndEnable(b);
                    else { Disable(b); if (b is MonoBehaviour mb) Coroutines.Stop(mb, _ => true); }
                }
            }
        }

        internal static void Reparent(Transform t, Transform p, bool hidden = false)
        {
            if (t.m_Parent != null) { t.m_Parent.children.Remove(t); t.m_Parent.hidden.Remove(t); }
            else
            {
                t.gameObject.sceneData?.roots.Remove(t.gameObject);
            }
            t.m_Parent = p;
            t.isHidden = hidden;
            if (p != null) { (hidden ? p.hidden : p.children).Add(t); t.gameObject.sceneData = null; }
            else if (!t.gameObject.isAsset)
            {
                SceneData scene = t.gameObject.sceneData ?? loadingScene ?? activeScene ?? DefaultScene();
                t.gameObject.sceneData = scene;
                scene.roots.Add(t.gameObject);
            }
        }

        internal static void DontDestroyOnLoad(GameObject root)
        {
            if (root.isAsset) return;
            if (ddolScene == null) { ddolScene = new SceneData { name = "DontDestroyOnLoad" }; scenes.Add(ddolScene); }
            root.sceneData?.roots.Remove(root);
            root.sceneData = ddolScene;
            if (!ddolScene.roots.Contains(root)) ddolScene.roots.Add(root);
        }

        internal static IEnumerable<GameObject> LiveObjects() { return all.Where(g => !g.destroyed).ToArray(); }
        internal static IEnumerable<GameObject> RootObjects()
        {
            return scenes.Where(s => s.isLoaded).SelectMany(s => s.roots).Where(g => !g.destroyed).ToArray();
        }

        // ---------------------------------------------------------------- destroy
        internal static void ScheduleDestroy(Object obj, float at)
        {
            if (obj is GameObject go && go.isAsset || obj is Component c && c.gameObject != null && c.gameObject.isAsset)
            { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, at));
        }

        static void ProcessDestroys()
        {
            var due = destroyQueue.Where(p => p.Value <= time + 1e-4f).ToList();
            destroyQueue.RemoveAll(p => due.Contains(p));
            foreach (var p in due) if (!p.Key.destroyed) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                GameObject[] tree = Hierarchy(go).ToArray();
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray())
                        if (c is Behaviour b && g.activeInHierarchy) Disable(b);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb) Coroutines.Stop(mb, _ => true);
                        if (c is Behaviour b && b.awoken && !b.destroyed) Messages.Send(b, "OnDestroy");
                    }
                if (go.transform.m_Parent != null) { go.transform.m_Parent.children.Remove(go.transform); go.transform.m_Parent.hidden.Remove(go.transform); }
                go.sceneData?.roots.Remove(go);
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) { c.destroyed = true; if (c is MonoBehaviour mb) behaviours.Remove(mb); }
                    all.Remove(g);
                }
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
                if (c is Behaviour b && c.gameObject.activeInHierarchy) Disable(b);
                if (c is MonoBehaviour mb) { Coroutines.Stop(mb, _ => true); behaviours.Remove(mb); }
                if (c is Behaviour bb && bb.awoken) Messages.Send(bb, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        // ---------------------------------------------------------------- scenes
        internal static void QueueLoad(string name, LoadSceneMode mode, AsyncOperation op)
        {
            pendingLoads.Add(() => LoadNow(name, mode, op));
        }

        static void LoadNow(string name, LoadSceneMode mode, AsyncOperation op)
        {
            if (!SceneBuilders.TryGetValue(name, out Action builder))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                if (op != null) op.Complete();
                return;
            }
            if (mode == LoadSceneMode.Single)
                foreach (SceneData s in scenes.Where(s => s != ddolScene).ToArray()) UnloadNow(s);
            var scene = new SceneData { name = name, buildIndex = BuildScenes.IndexOf(name) };
            scenes.Add(scene);
            if (mode == LoadSceneMode.Single || activeScene == null) activeScene = scene;
            SceneData previous = loadingScene;
            loadingScene = scene;
            BeginBatch();
            try { builder(); }
            finally { loadingScene = previous; }
            EndBatch(true, true);
            op?.Complete();
            SceneManager.RaiseSceneLoaded(new Scene(scene), mode);
        }

        internal static void UnloadNow(SceneData scene)
        {
            foreach (GameObject root in scene.roots.ToArray()) DestroyNow(root);
            scene.isLoaded = false;
            scenes.Remove(scene);
            if (activeScene == scene) activeScene = scenes.FirstOrDefault(s => s != ddolScene);
        }

        internal static SceneData CreateScene(string name)
        {
            var scene = new SceneData { name = name };
            scenes.Add(scene);
            return scene;
        }

        internal static void SetActive(SceneData scene) { if (scene != null && scene.isLoaded) activeScene = scene; }

        // ---------------------------------------------------------------- the frame
        /// <summary>An engine part run once a frame after the coroutines (legacy animation, UI fades).</summary>
        public static void AddTicker(Action tick) { tickers.Add(tick); }

        /// <summary>An input event for the next frame, delivered before Update as the event system does.</summary>
        public static void QueueInput(Action e) { inputEvents.Add(e); }

        /// <summary>Loads the first scene of the build list, as the player does on start.</summary>
        public static void Start(string firstScene)
        {
            QueueLoad(firstScene, LoadSceneMode.Single, null);
            Frame();
        }

        public static void Frame()
        {
            frameCount++;
            time = frameCount * FrameStep;
            while (pendingLoads.Count > 0)
            {
                Action load = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                load();
            }
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.startCalled || mb.destroyed || !mb.awoken || !mb.isActiveAndEnabled) continue;
                mb.startCalled = true;
                if (Messages.Call(mb, "Start", new object[0]) is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
            }
            inFixedUpdate = true;
            // FixedUpdate runs exactly once in each frame here, because FrameStep equals
            // FixedStep; Unity runs it zero, one or several times a frame to keep pace with the
            // fixed timestep.
            Broadcast("FixedUpdate", true);
            inFixedUpdate = false;
            // The clicked object is taken from input.pointed, not from a ray cast from the camera
            // as in Unity, and any non-null value returned by OnMouseDown is written to the log,
            // which Unity does not do.
            if (input.mouseDownFrame == frameCount && input.pointed && input.pointed.activeInHierarchy)
                foreach (MonoBehaviour mb in input.pointed.GetComponents<MonoBehaviour>())
                    if (mb.isActiveAndEnabled && Messages.Send(mb, "OnMouseDown", new object[0], out object result) && result != null)
                        Debug.Log(ObjectPath.Of(mb.gameObject) + " OnMouseDown -> " + result);
            foreach (Action e in inputEvents.ToArray()) { inputEvents.Remove(e); e(); }
            Broadcast("Update", true);
            Coroutines.Tick();
            foreach (Action tick in tickers.ToArray()) tick();
            Broadcast("LateUpdate", true);
            GUI.BeginFrame();
            Broadcast("OnGUI", false);
            ProcessDestroys();
        }

        internal static void Broadcast(string message, bool afterStart)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.awoken || Messages.Find(mb.GetType(), message, 0) == null) continue;
                if (!mb.isActiveAndEnabled || afterStart && !mb.startCalled) continue;
                if (message == "OnGUI") GUI.BeginCall();
                Messages.Send(mb, message);
            }
        }

        /// <summary>Sends a message by name to every active MonoBehaviour (as Photon and the engine do).</summary>
        public static void SendToAll(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.awoken && mb.isActiveAndEnabled) Messages.Send(mb, message, args, out _);
        }

        public static void RunFrames(int n) { for (int i = 0; i < n && !QuitRequested; i++) Frame(); }
        public static void Wait(float seconds) { RunFrames(Math.Max(1, (int)Math.Ceiling(seconds / FrameStep - 1e-4))); }
    }
}
