// Stand-in of the Unity engine (see README.md): UnityEngine.Events. An event holds persistent calls
// (serialized: set in a prefab's JSON or by the start, copied by Instantiate with their targets
// remapped) and the listeners added at run time; Invoke calls the persistent calls, then the listeners.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.Host;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// A call wired in the editor: the method by name on the target component (or, when it lacks one,
    /// on another component of its object or the GameObject), with a fixed argument when one is given, else the event's own
    /// arguments (a dynamic call) or none. In prefab JSON:
    /// <c>{"calls": [{"target": "Path:TypeName", "method": "OnButtonClick", "argument": "SoloPlay"}]}</c>.
    /// </summary>
    [Serializable]
    public class PersistentCall
    {
        public Component target;
        public string method = "";
        /// <summary>A fixed string, number, bool or enum name, converted to the method's parameter type.</summary>
        public string argument;
        /// <summary>A fixed object argument (a resource, "@Path" in JSON).</summary>
        public Object objectArgument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> calls = new List<PersistentCall>();
        [NonSerialized] protected List<Delegate> listeners = new List<Delegate>();

        /// <summary>Removes the listeners added at run time; the persistent calls stay.</summary>
        public void RemoveAllListeners() { listeners.Clear(); }

        protected void InvokePersistent(object[] args)
        {
            foreach (PersistentCall c in calls.ToArray())
            {
                if (Object.IsNull(c.target) || string.IsNullOrEmpty(c.method)) continue;
                bool fixedArg = c.argument != null || !Object.IsNull(c.objectArgument);
                object[] a = fixedArg ? new object[1] : args;
                object target = c.target;
                MethodInfo m = Find(c, a.Length, ref target);
                if (m == null && a.Length > 0) { a = new object[0]; m = Find(c, 0, ref target); }
                if (m == null) { Debug.LogError("Method " + c.method + " not found on " + c.target); continue; }
                if (fixedArg && a.Length == 1) a[0] = Argument(c, m.GetParameters()[0].ParameterType);
                try { m.Invoke(target, a); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); }
            }
        }

        /// <summary>On the target, else on another component of its object, else on the GameObject itself.</summary>
        static MethodInfo Find(PersistentCall c, int argc, ref object target)
        {
            foreach (object t in new object[] { c.target }.Concat(c.target.GetComponents<Component>()).Append(c.target.gameObject))
            {
                MethodInfo m = Messages.Find(t.GetType(), c.method, argc);
                if (m != null) { target = t; return m; }
            }
            return null;
        }

        static object Argument(PersistentCall c, Type type)
        {
            if (!Object.IsNull(c.objectArgument)) return c.objectArgument;
            if (type == typeof(string)) return c.argument;
            if (type.IsEnum) return Enum.Parse(type, c.argument, true);
            return Convert.ChangeType(c.argument, type, CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction l in listeners.ToArray()) l();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> l in listeners.ToArray()) l(arg0);
        }
    }
}
