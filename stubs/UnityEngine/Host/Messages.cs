// Stand-in of the Unity engine (see README.md): messages found by name on the object's class (the most
// derived declaration, private ones included), and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Host
{
    public static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static MethodInfo Find(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (cache.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
            {
                m = t.GetMethods(Flags).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc && !x.IsGenericMethodDefinition);
                if (m != null) break;
            }
            return cache[key] = m;
        }

        public static bool Send(Component target, string name) { return Send(target, name, new object[0], out _); }

        /// <summary>Calls the message if the class has it; an exception is logged, as the engine does.</summary>
        public static bool Send(Component target, string name, object[] args, out object result)
        {
            result = null;
            MethodInfo m = Find(target.GetType(), name, args.Length);
            if (m == null) return false;
            try { result = m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        public static object Call(Component target, string name, object[] args)
        {
            Send(target, name, args, out object result);
            return result;
        }
    }

    public static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static void Clear() { running.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner ? owner.name : "null") + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in running.ToArray())
                if (c.owner == (object)owner && which(c)) { c.done = true; running.Remove(c); }
        }

        static void Step(Coroutine c)
        {
            c.waitCoroutine = null; c.waitOp = null; c.waitCustom = null; c.resumeAt = 0;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more || c.done) { c.done = true; running.Remove(c); return; }
            object y = c.routine.Current;
            c.resumeFrame = Runtime.frameCount + 1;
            switch (y)
            {
                case WaitForSeconds w: c.resumeAt = Runtime.time + w.seconds; break;
                // WaitForSecondsRealtime is counted on Runtime.time, the same clock as
                // WaitForSeconds, while Unity counts it in unscaled real time, unaffected by
                // Time.timeScale.
                case WaitForSecondsRealtime w: c.resumeAt = Runtime.time + w.waitTime; break;
                case Coroutine other: c.waitCoroutine = other; break;
                case AsyncOperation op: c.waitOp = op; break;
                case CustomYieldInstruction custom: c.waitCustom = custom; break;
                case IEnumerator nested: c.waitCoroutine = c.owner.StartCoroutine(nested); break;
            }
        }

        static bool Ready(Coroutine c)
        {
            return c.resumeFrame <= Runtime.frameCount && Runtime.time + 1e-4f >= c.resumeAt
                && (c.waitCoroutine == null || c.waitCoroutine.done)
                && (c.waitOp == null || c.waitOp.isDone)
                && (c.waitCustom == null || !c.waitCustom.keepWaiting);
        }

        internal static void Tick()
        {
            foreach (Coroutine c in running.ToArray())
                if (!c.done && Ready(c)) Step(c);
        }
    }
}

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal int resumeFrame;
        internal float resumeAt;
        internal Coroutine waitCoroutine;
        internal AsyncOperation waitOp;
        internal CustomYieldInstruction waitCustom;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        /// <summary>
        /// Always false in this stub, so polling keepWaiting or MoveNext directly never waits;
        /// Unity's stays true until the real-time delay has passed.
        /// </summary>
        public override bool keepWaiting => false;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        /// <summary>
        /// A handler added after Complete has run is never called in this stub, while Unity calls
        /// it at once when the operation is already done.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }
}
