// Stand-in of the Unity engine (see README.md): Resources, read from plain JSON prefabs under
// Resources/ in the build output, and the engine's deserialisation defaults with blank placeholders.
//
// A prefab file: { "name", "active", "tag", "layer", "rect", "position", "rotation", "scale",
//                  "components": [ "TypeName" | { "type", "enabled", "fields": { name: value } } ],
//                  "children": [ prefab objects ] }
// A field value is a number, string, bool, enum name, array or object (a [Serializable] class or a
// struct by its fields). For an engine object field a string is "@Path" (another resource) or a path
// inside this prefab ("." the root, "A/B" a child; "A/B:Type" a component of that type).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Host
{
    public static class Prefabs
    {
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly ConditionalWeakTable<object, HashSet<string>> explicitNull = new ConditionalWeakTable<object, HashSet<string>>();
        static Dictionary<string, Type> types;

        static Prefabs() { Runtime.ResetHooks += () => cache.Clear(); }

        /// <summary>A prefab made by the start in code: never active, never awakened, instantiated like a loaded one.</summary>
        public static GameObject NewAsset(string name) { return new GameObject(name, false, true); }

        // ------------------------------------------------------------ Resources
        public static bool Exists(string path) { return File.Exists(FileOf(path)); }
        static string FileOf(string path) { return Path.Combine(Root, path.Replace('\\', '/') + ".json"); }

        public static Object Load(string path, Type type)
        {
            if (path == null) return null;
            bool sceneType = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsInterface;
            if (sceneType)
            {
                if (!cache.TryGetValue(path, out Object template))
                {
                    if (!Exists(path)) return null;
                    template = Build(JObject.Parse(File.ReadAllText(FileOf(path))), path);
                    cache[path] = template;
                }
                var go = (GameObject)template;
                if (type == typeof(Object) || type == typeof(GameObject)) return go;
                if (type == typeof(Transform)) return go.transform;
                return go.GetComponent(type) as Object;
            }
            if (!typeof(Object).IsAssignableFrom(type)) return null;
            // Art and sound are not shipped: every asset path gives a blank placeholder of the asked type.
            string key = path + "|" + type.FullName;
            // Unity gives null when nothing is at the path, but here a placeholder is made even
            // then, and the same one is returned for every later load of that path and type.
            if (!cache.TryGetValue(key, out Object asset))
            {
                asset = (Object)Activator.CreateInstance(type, true);
                asset.name = Path.GetFileName(path);
                cache[key] = asset;
            }
            return asset;
        }

        public static Object[] LoadAll(string folder, Type type)
        {
            string dir = Path.Combine(Root, folder ?? "");
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Path.GetRelativePath(Root, f).Replace('\\', '/'))
                .Select(f => Load(f.Substring(0, f.Length - 5), type)).Where(o => !Object.IsNull(o)).ToArray();
        }

        static GameObject Build(JObject json, string path)
        {
            var fixups = new List<Action<GameObject>>();
            GameObject root = BuildObject(json, null, fixups);
            foreach (Action<GameObject> fix in fixups) fix(root);
            foreach (GameObject go in Runtime.Hierarchy(root).ToArray())
                foreach (Component c in go.components.ToArray()) ApplyDefaults(c, true);
            return root;
        }

        static GameObject BuildObject(JObject json, Transform parent, List<Action<GameObject>> fixups)
        {
            var components = json["components"] as JArray ?? new JArray();
            bool rect = (bool?)json["rect"] ?? components.Any(c => TypeName(c) == "RectTransform");
            var go = new GameObject((string)json["name"] ?? "GameObject", rect, true);
            if (parent != null) Runtime.Reparent(go.transform, parent);
            go.m_Active = (bool?)json["active"] ?? true;
            if (json["tag"] != null) go.tag = (string)json["tag"];
            if (json["layer"] != null) go.layer = json["layer"].Type == JTokenType.String ? LayerMask.NameToLayer((string)json["layer"]) : (int)json["layer"];
            if (json["position"] != null) go.transform.localPosition = (Vector3)Value(json["position"], typeof(Vector3), null, null);
            if (json["rotation"] != null) go.transform.localRotation = Quaternion.Euler((Vector3)Value(json["rotation"], typeof(Vector3), null, null));
            if (json["scale"] != null) go.transform.localScale = (Vector3)Value(json["scale"], typeof(Vector3), null, null);
            foreach (JToken spec in components)
            {
                string name = TypeName(spec);
                if (name == "RectTransform" || name == "Transform") { Members(spec, go.transform, fixups); continue; }
                Type type = FindType(name) ?? throw new InvalidDataException("Unknown component type " + name + " in prefab " + go.name);
                Component c = go.GetComponent(type) != null && type.GetCustomAttributes(typeof(DisallowMultipleComponent), true).Any()
                    ? go.GetComponent(type) : Runtime.CreateComponent(go, type);
                if (spec is JObject o && o["enabled"] != null && c is Behaviour b) b.m_Enabled = (bool)o["enabled"];
                Members(spec, c, fixups);
            }
            foreach (JObject child in (json["children"] as JArray ?? new JArray()).OfType<JObject>())
                BuildObject(child, go.transform, fixups);
            return go;
        }

        static string TypeName(JToken spec) { return spec.Type == JTokenType.String ? (string)spec : (string)spec["type"]; }

        static void Members(JToken spec, object target, List<Action<GameObject>> fixups)
        {
            if (!(spec is JObject o) || !(o["fields"] is JObject fields)) return;
            foreach (JProperty p in fields.Properties())
            {
                (Type type, Action<object> set) = Member(target, p.Name);
                if (p.Value.Type == JTokenType.Null) { explicitNull.GetOrCreateValue(target).Add(p.Name); continue; }
                JToken value = p.Value;
                if (NeedsRoot(type)) fixups.Add(root => set(Value(value, type, root, null)));
                else set(Value(value, type, null, null));
            }
        }

        static bool NeedsRoot(Type t)
        {
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return NeedsRoot(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return NeedsRoot(t.GetGenericArguments()[0]);
            return !t.IsPrimitive && !t.IsEnum && t != typeof(string);
        }

        static (Type, Action<object>) Member(object target, string name)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, all | BindingFlags.DeclaredOnly);
                if (f != null) return (f.FieldType, v => f.SetValue(target, v));
                PropertyInfo p = t.GetProperty(name, all | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite) return (p.PropertyType, v => p.SetValue(target, v));
            }
            throw new InvalidDataException("No field " + name + " on " + target.GetType().Name);
        }

        /// <summary>Reads a JSON value as the given type; root is the prefab root for paths inside it.</summary>
        public static object Value(JToken v, Type type, GameObject root, object unused)
        {
            if (v == null || v.Type == JTokenType.Null) return null;
            if (typeof(Object).IsAssignableFrom(type)) return Reference((string)v, type, root);
            if (type.IsEnum) return v.Type == JTokenType.String ? Enum.Parse(type, (string)v) : Enum.ToObject(type, (long)v);
            if (type == typeof(string)) return (string)v;
            if (type.IsPrimitive) return v.ToObject(type);
            if (type.IsArray)
            {
                Type e = type.GetElementType();
                var items = ((JArray)v).Select(x => Value(x, e, root, null)).ToArray();
                Array a = Array.CreateInstance(e, items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JToken x in (JArray)v) list.Add(Value(x, type.GetGenericArguments()[0], root, null));
                return list;
            }
            object result = Activator.CreateInstance(type, true);
            if (v is JArray arr)
            {
                // A struct by its fields in order: [x, y, z], [r, g, b, a], [x, y, width, height].
                FieldInfo[] fs = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
                for (int i = 0; i < arr.Count && i < fs.Length; i++) fs[i].SetValue(result, arr[i].ToObject(fs[i].FieldType));
                return result;
            }
            foreach (JProperty p in ((JObject)v).Properties())
            {
                (Type t, Action<object> set) = Member(result, p.Name);
                set(Value(p.Value, t, root, null));
            }
            return result;
        }

        static Object Reference(string s, Type type, GameObject root)
        {
            if (s.StartsWith("@")) return Load(s.Substring(1), type);
            bool sceneType = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (!sceneType) return Load(s, type);
            string[] parts = s.Split(':');
            GameObject go = parts[0] == "." || parts[0] == "" ? root : ObjectPath.Find(root, parts[0], false, true);
            if (go == null) throw new InvalidDataException("No object " + s + " in prefab " + root.name);
            Type want = parts.Length > 1 ? FindType(parts[1]) : type;
            if (want == typeof(GameObject)) return go;
            if (want == typeof(Transform)) return go.transform;
            return go.GetComponent(want) as Object ?? throw new InvalidDataException("No " + want.Name + " on " + s + " in prefab " + root.name);
        }

        /// <summary>A type by its full or simple name, from any loaded assembly.</summary>
        public static Type FindType(string name)
        {
            if (types == null)
            {
                types = new Dictionary<string, Type>();
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
                {
                    Type[] ts;
                    try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(t => t != null).ToArray(); }
                    foreach (Type t in ts)
                    {
                        if (!typeof(Component).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)) continue;
                        types[t.FullName.Replace('+', '.')] = t;
                        if (!types.ContainsKey(t.Name) || Cloner.IsEngineType(types[t.Name])) types[t.Name] = t;
                    }
                }
            }
            return types.TryGetValue(name, out Type found) ? found : null;
        }

        // ------------------------------------------------------------ deserialisation defaults
        /// <summary>What the engine's deserialiser gives an unset field: empty arrays and lists, empty strings, new [Serializable] objects.</summary>
        public static object DefaultValue(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (!t.IsValueType && !typeof(Object).IsAssignableFrom(t) && Cloner.IsSerializable(t) && t.GetConstructor(Type.EmptyTypes) != null)
            {
                object o = Activator.CreateInstance(t);
                Fill(o, null, false, 1);
                return o;
            }
            return null;
        }

        /// <summary>Gives a script's unset fields the engine's defaults and, for a scene or prefab file, each unset public engine-object field a blank placeholder.</summary>
        public static void ApplyDefaults(Component c, bool placeholders)
        {
            if (Cloner.IsEngineType(c.GetType())) return;
            Fill(c, placeholders ? c.gameObject : null, placeholders, 0);
        }

        static void Fill(object target, GameObject owner, bool placeholders, int depth)
        {
            if (depth > 6) return;
            explicitNull.TryGetValue(target, out HashSet<string> keepNull);
            foreach (FieldInfo f in Cloner.SerializedFields(target.GetType()))
            {
                if (Cloner.IsEngineType(f.DeclaringType)) continue;
                object v = f.GetValue(target);
                if (v == null)
                {
                    if (keepNull != null && keepNull.Contains(f.Name)) continue;
                    v = DefaultValue(f.FieldType);
                    // Unity leaves an unassigned object reference null, but here a public field of
                    // an engine type gets a placeholder: a hidden child of the owner (with the
                    // component added when the field is a component type) or a blank asset, named
                    // after the field.
                    if (v == null && placeholders && f.IsPublic && Cloner.IsEngineType(f.FieldType)) v = Placeholder(owner, f.FieldType, f.Name);
                    if (v != null) f.SetValue(target, v);
                }
                else if (v is IList list && !(v is Array a && a.GetType().GetElementType().IsValueType))
                {
                    foreach (object item in list) if (item != null && !(item is Object) && !(item is string) && !item.GetType().IsValueType) Fill(item, owner, placeholders, depth + 1);
                }
                else if (!(v is Object) && !(v is string) && !v.GetType().IsValueType && !v.GetType().IsArray)
                    Fill(v, owner, placeholders, depth + 1);
            }
        }

        static Object Placeholder(GameObject owner, Type t, string name)
        {
            if (t.IsAbstract || t.IsInterface) return null;
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                bool rect = t == typeof(RectTransform) || owner.transform is RectTransform;
                var go = new GameObject(name, rect, owner.isAsset);
                Runtime.Reparent(go.transform, owner.transform, true);
                if (t == typeof(GameObject)) return go;
                if (typeof(Transform).IsAssignableFrom(t)) return go.transform;
                return go.AddComponent(t);
            }
            var asset = (Object)Activator.CreateInstance(t, true);
            asset.name = name;
            return asset;
        }
    }
}
