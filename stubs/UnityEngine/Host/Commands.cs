// Stand-in of the Unity engine (see README.md): the input device and the screen. The start reads typed
// commands and this turns them into input; tests use the same calls.
//   click <path> | click <x> <y>   drag <path> <path>   type <path> <text>   select <path> <index>
//   key <name>   scroll <amount>   wait <seconds>       show                 quit
//   menu <path> <item> (the editor's context menu of that object)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine.Host
{
    /// <summary>A component that has something to show on the screen (a text, a button).</summary>
    public interface IShowable { string Show(); }

    /// <summary>A UI element that takes the pointer's commands (a button, a toggle, a field).</summary>
    public interface IPointerTarget
    {
        bool Click();
    }

    public static class ObjectPath
    {
        public static string Of(GameObject go)
        {
            var names = new List<string>();
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                int index = t.parent == null ? 0 : t.parent.children.TakeWhile(c => c != t).Count(c => c.name == t.name);
                names.Insert(0, index > 0 ? t.name + "[" + index + "]" : t.name);
            }
            return string.Join("/", names);
        }

        /// <summary>A path segment: "Name", or "Name[i]" for the i-th (from 0) of siblings of that name.</summary>
        static (string, int) Segment(string seg)
        {
            int open = seg.LastIndexOf('[');
            if (open > 0 && seg.EndsWith("]") && int.TryParse(seg.Substring(open + 1, seg.Length - open - 2), out int i)) return (seg.Substring(0, open), i);
            return (seg, 0);
        }

        /// <summary>
        /// Finds by path. Relative: the path's segments go down from start's children ("" is start).
        /// Otherwise the first segment names start itself, or a name without '/' is looked for anywhere below start.
        /// </summary>
        public static GameObject Find(GameObject start, string path, bool activeOnly, bool relative = false)
        {
            if (start == null) return null;
            if (relative)
            {
                Transform t = start.transform;
                foreach (string seg in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    (string name, int index) = Segment(seg);
                    t = t.children.Where(c => c.name == name && (!activeOnly || c.gameObject.activeInHierarchy)).Skip(index).FirstOrDefault();
                    if (t == null) return null;
                }
                return t.gameObject;
            }
            if (!path.Contains("/"))
                return Runtime.Hierarchy(start).FirstOrDefault(g => !g.transform.isHidden && g.name == path && (!activeOnly || g.activeInHierarchy));
            string[] segs = path.TrimStart('/').Split(new[] { '/' }, 2);
            if (start.name != segs[0]) return null;
            return segs.Length == 1 ? start : Find(start, segs[1], activeOnly, true);
        }

        /// <summary>An object of the loaded scenes by its path from a root, the active ones first.</summary>
        public static GameObject Resolve(string path)
        {
            foreach (bool active in new[] { true, false })
                foreach (GameObject root in Runtime.RootObjects())
                {
                    GameObject go = path.Contains("/") ? Find(root, path, active) : Find(root, path, active);
                    if (go) return go;
                }
            return null;
        }
    }

    public static class Commands
    {
        static Commands() { EventSystems.PointerInput.Register(); }

        public static KeyCode ParseKey(string name)
        {
            if (Enum.TryParse(name, true, out KeyCode key)) return key;
            if (name.Length == 1 && char.IsLetter(name[0])) return (KeyCode)char.ToLowerInvariant(name[0]);
            return KeyCode.None;
        }

        /// <summary>Runs one command line and returns what it prints (show, errors).</summary>
        public static string Execute(string line)
        {
            string[] words = (line ?? "").Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "";
            switch (words[0])
            {
                case "click":
                    if (words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                        && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
                        return ClickAt(new Vector2(x, y));
                    return words.Length > 1 ? Click(string.Join(" ", words.Skip(1))) : "usage: click <path> | click <x> <y>";
                case "key":
                    if (words.Length < 2) return "usage: key <name>";
                    return Key(ParseKey(words[1]));
                case "scroll":
                    if (words.Length < 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float turn)) return "usage: scroll <amount>";
                    Runtime.input.scroll = turn;
                    Runtime.input.scrollFrame = Runtime.frameCount + 1;
                    Runtime.Frame();
                    return "";
                case "wait":
                    if (words.Length < 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float s)) return "usage: wait <seconds>";
                    Runtime.Wait(s);
                    return "";
                case "show": return Show();
                case "menu": return words.Length < 3 ? "usage: menu <path> <item>" : Menu(words[1], words[2]);
                case "quit": Application.Quit(); return "";
                default:
                    foreach (var handler in Handlers)
                    {
                        string result = handler(words);
                        if (result != null) return result;
                    }
                    return "unknown command: " + words[0];
            }
        }

        /// <summary>Commands of other engine parts (drag, type, select): null when the command is not theirs.</summary>
        public static readonly List<Func<string[], string>> Handlers = new List<Func<string[], string>>();

        static void Press(Vector3 screen, GameObject pointed)
        {
            InputState i = Runtime.input;
            i.mousePosition = screen;
            i.pointed = pointed;
            i.mouseHeld = true;
            i.mouseDownFrame = Runtime.frameCount + 1;
            Runtime.Frame();
            i.mouseHeld = false;
            i.mouseUpFrame = Runtime.frameCount + 1;
            Runtime.Frame();
        }

        /// <summary>A click at screen coordinates, measured as the immediate-mode GUI does (from the top left).</summary>
        public static string ClickAt(Vector2 gui)
        {
            Runtime.input.guiClick = gui;
            Runtime.input.guiClickFrame = Runtime.frameCount + 2;
            Press(new Vector3(gui.x, Screen.height - gui.y, 0), null);
            return "";
        }

        /// <summary>Clicks the object at the path: a UI element takes the press, else its collider is clicked.</summary>
        public static string Click(string path)
        {
            GameObject go = ObjectPath.Resolve(path);
            if (go == null) return "no object " + path;
            if (!go.activeInHierarchy) return path + " is not active";
            bool taken = false;
            Runtime.QueueInput(() =>
            {
                taken = EventSystems.PointerInput.Click(go);
                foreach (IPointerTarget target in go.GetComponents<IPointerTarget>())
                    if (target.Click()) { taken = true; break; }
            });
            Runtime.Frame();
            if (taken) return "";
            if (go.GetComponent<Collider>() == null) return path + " has nothing to click";
            Press(Runtime.input.mousePosition, go);
            return "";
        }

        /// <summary>Runs the method of the object's behaviours whose [ContextMenu] text is the item, as the editor's menu does.</summary>
        public static string Menu(string path, string item)
        {
            GameObject go = ObjectPath.Resolve(path);
            if (go == null) return "no object " + path;
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
                for (Type t = b.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.GetParameters().Length == 0 && m.GetCustomAttributes<ContextMenu>().Any(a => a.menuItem == item))
                        {
                            try { m.Invoke(b, null); }
                            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                            return "";
                        }
            return path + " has no menu item " + item;
        }

        public static string Key(KeyCode key)
        {
            if (key == KeyCode.None) return "unknown key";
            InputState i = Runtime.input;
            i.keyDown.Clear();
            i.keyDown.Add(key);
            i.keyDownFrame = Runtime.frameCount + 1;
            Runtime.Frame();
            i.keyUpFrame = Runtime.frameCount + 1;
            Runtime.Frame();
            i.keyDown.Clear();
            return "";
        }

        /// <summary>The active texts and buttons with their paths, and what the immediate-mode GUI drew last.</summary>
        public static string Show()
        {
            var sb = new StringBuilder();
            foreach (GameObject root in Runtime.RootObjects())
                foreach (GameObject go in Runtime.Hierarchy(root))
                {
                    if (!go.activeInHierarchy || go.transform.isHidden) continue;
                    foreach (IShowable s in go.GetComponents<IShowable>())
                    {
                        if (s is Behaviour b && !b.enabled) continue;
                        string text = s.Show();
                        if (text != null) sb.Append(ObjectPath.Of(go)).Append(": ").AppendLine(text);
                    }
                }
            foreach (string drawn in GUI.Drawn) sb.AppendLine(drawn);
            return sb.ToString();
        }
    }
}
