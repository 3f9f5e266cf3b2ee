// Stand-in of the Unity engine (see README.md): GameObject, its components, activity, tag and layer.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Host;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_Active = true;
        // A template loaded from a prefab file: never active, never awakened, in no scene.
        internal bool isAsset;
        internal SceneData sceneData;
        Transform m_Transform;

        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components.Contains(typeof(RectTransform));
            Runtime.AttachNew(this, rect);
            foreach (Type t in components)
                if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }

        internal GameObject(string name, bool rect, bool asset)
        {
            this.name = name;
            isAsset = asset;
            m_Transform = null;
            Runtime.AttachNew(this, rect);
        }

        internal void SetTransform(Transform t) { m_Transform = t; }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag in this stub, while Unity throws when the tag is not
        /// defined in its tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored as the layer in this stub, while Unity rejects a layer outside 0 to 31
        /// with an error.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy
        {
            get
            {
                if (isAsset || destroyed) return false;
                for (Transform t = m_Transform; t != null; t = t.parent)
                    if (!t.gameObject.m_Active || t.gameObject.isAsset) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            bool was = activeInHierarchy;
            m_Active = value;
            bool now = activeInHierarchy;
            if (was != now) Runtime.ActivationChanged(this, now);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            Component c = Runtime.CreateComponent(this, type);
            Runtime.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        public void GetComponentsInChildren<T>(List<T> results) { results.Clear(); Collect(this, false, results); }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null && !(c is Object o && IsNull(o))) return c;
            }
            return default(T);
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy && !go.isAsset) return;
            if (!includeInactive && go.isAsset && !go.m_Active) return;
            list.AddRange(go.components.Where(c => !c.destroyed).OfType<T>());
            foreach (Transform child in go.transform.AllChildren()) Collect(child.gameObject, includeInactive, list);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        /// <summary>
        /// The options argument is ignored here, so nothing is reported when no behaviour has the
        /// method; Unity reports an error in that case for RequireReceiver, the default.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var mb in GetComponentsInChildren<MonoBehaviour>())
                Messages.Send(mb, methodName, parameter == null ? new object[0] : new[] { parameter }, out _);
        }

        // ---- Find: active objects only, by name or by path ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            foreach (GameObject root in Runtime.RootObjects())
            {
                if (!root.activeInHierarchy) continue;
                GameObject found = ObjectPath.Find(root, name, true);
                if (found) return found;
            }
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An undefined tag just gives an empty array in this stub, while Unity throws for a
            // tag not defined in its tag list.
            return Runtime.LiveObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
