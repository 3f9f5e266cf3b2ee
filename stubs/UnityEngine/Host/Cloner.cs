// Stand-in of the Unity engine (see README.md): Instantiate. The hierarchy is copied with new component
// instances (field initialisers run), the serialized fields copied, and references into the copied
// hierarchy pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Host
{
    public static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Tuple<Vector3, Quaternion> place)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var asset = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, asset, new Dictionary<Object, Object>());
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<Object, Object>();
            Runtime.BeginBatch();
            GameObject copy;
            try
            {
                copy = CloneTree(source, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
                copy.name = source.name + "(Clone)";
                Vector3 worldPos = source.transform.position;
                Quaternion worldRot = source.transform.rotation;
                if (parent != null)
                {
                    Runtime.Reparent(copy.transform, parent);
                    if (place == null && worldSpace) { copy.transform.position = worldPos; copy.transform.rotation = worldRot; }
                }
                if (place != null) { copy.transform.position = place.Item1; copy.transform.rotation = place.Item2; }
            }
            finally { Runtime.EndBatch(false, false); }
            return original is GameObject ? copy : map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name, src.transform is RectTransform, false);
            dst.m_Active = src.m_Active;
            dst.tag = src.tag;
            dst.layer = src.layer;
            map[src] = dst;
            map[src.transform] = dst.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = Runtime.CreateComponent(dst, c.GetType(), false);
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children)
                Runtime.Reparent(CloneTree(child.gameObject, map).transform, dst.transform);
            foreach (Transform child in src.transform.hidden)
                Runtime.Reparent(CloneTree(child.gameObject, map).transform, dst.transform, true);
            return dst;
        }

        public static bool IsEngineType(Type t)
        {
            return t.Assembly.IsDefined(typeof(EngineAssemblyAttribute), false);
        }

        /// <summary>Fields the engine serializes: all of an engine type's own, and a script's public or [SerializeField] ones of a serializable type.</summary>
        static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();

        public static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            if (!serialized.TryGetValue(type, out FieldInfo[] fields)) serialized[type] = fields = FindSerializedFields(type).ToArray();
            return fields;
        }

        static IEnumerable<FieldInfo> FindSerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral || f.IsStatic) continue;
                    if (IsEngineType(t))
                    {
                        if (!typeof(Delegate).IsAssignableFrom(f.FieldType)) yield return f;
                    }
                    else if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType)) yield return f;
                }
        }

        public static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type e = t.GetGenericArguments()[0];
                return !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(e);
            }
            // Interfaces and abstract types that are not engine objects count as not serializable,
            // so a field of such a type is never copied by Instantiate here, even with
            // [SerializeReference]; Unity serializes and copies such a field when it carries
            // [SerializeReference].
            if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || t == typeof(object)) return false;
            if (IsEngineType(t)) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
                f.SetValue(dst, CloneValue(f.GetValue(src), f.FieldType, map, depth, !IsEngineType(f.DeclaringType)));
        }

        static object CloneValue(object v, Type declared, Dictionary<Object, Object> map, int depth, bool unityDefaults)
        {
            if (v == null) return unityDefaults && depth < 7 ? Prefabs.DefaultValue(declared) : null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (t.IsArray)
            {
                var a = (Array)v;
                Type e = t.GetElementType();
                Array copy = Array.CreateInstance(e, a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), e, map, depth + 1, false), i);
                return copy;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type e = t.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CloneValue(item, e, map, depth + 1, false));
                return copy;
            }
            if (depth >= 7 || !IsSerializable(t) || t.IsValueType && IsEngineType(t)) return v;
            object clone = t.IsValueType ? v : Activator.CreateInstance(t, true);
            CopyFieldsInto(v, ref clone, map, depth + 1);
            return clone;
        }

        static void CopyFieldsInto(object src, ref object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
                f.SetValue(dst, CloneValue(f.GetValue(src), f.FieldType, map, depth, !IsEngineType(f.DeclaringType)));
        }
    }
}
