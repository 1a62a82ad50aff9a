// Stand-in for the Unity player (UnityEngine): loads scenes built by the host, runs frames in
// simulated time, sends the messages (Awake, OnEnable, Start, FixedUpdate, Update, OnDisable,
// OnDestroy, OnApplicationFocus) and runs coroutines, as Unity documents them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string name;
        internal IEnumerator body;
        internal bool done, endOfFrame;
        internal double until;
        internal int frame;
    }

    public static class Player
    {
        public const float FrameTime = 1f / 60f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Action> nextFrame = new List<Action>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static bool loading;
        internal static int pendingLevel = -1;
        internal static double time;
        static int frame;

        /// <summary>The host's builder for each level, run by Application.LoadLevel.</summary>
        public static readonly Dictionary<int, Action> Levels = new Dictionary<int, Action>();
        public static int LoadedLevel { get; private set; }
        /// <summary>Debug and service lines not yet read by the host.</summary>
        public static readonly List<string> Log = new List<string>();
        public static bool QuitRequested;

        // Input of the next frame, set by the host; cleared after each frame.
        public static bool MouseDown, MouseUp, EscapeDown;
        public static Vector3 MousePosition;
        public static Touch[] Touches = new Touch[0];

        public static IEnumerable<GameObject> Objects { get { return objects; } }

        /// <summary>Forgets every object, coroutine and level: a fresh start of the player.</summary>
        public static void Reset()
        {
            objects.Clear();
            routines.Clear();
            nextFrame.Clear();
            Levels.Clear();
            Log.Clear();
            time = frame = 0;
            pendingLevel = -1;
            QuitRequested = false;
        }

        /// <summary>Destroys the objects not kept by DontDestroyOnLoad, then builds the level: every
        /// object is created and its fields set before any Awake.</summary>
        public static void LoadLevel(int level)
        {
            foreach (GameObject root in objects.Where(o => !o.kept && o.transform.parent == null).ToList())
                Destroy(root);
            LoadedLevel = level;
            int first = objects.Count;
            loading = true;
            try { Levels[level](); }
            finally { loading = false; }
            foreach (GameObject go in objects.Skip(first).ToList())
                foreach (Component component in go.components.ToList())
                    if (go.activeInHierarchy) Wake(component);
        }

        /// <summary>One frame: Start, FixedUpdate, Update, coroutines, end of frame, level change.</summary>
        public static void Step()
        {
            foreach (Action action in nextFrame.ToList()) { nextFrame.Remove(action); action(); }
            foreach (MonoBehaviour b in Live())
                if (!b.started && IsLive(b)) { b.started = true; Send(b, "Start"); }
            // Unity runs FixedUpdate on its own fixed timestep, so one frame may run it zero or
            // several times; this stub sends it exactly once per frame, and each frame moves time
            // on by exactly FrameTime.
            foreach (MonoBehaviour b in Live()) if (IsLive(b)) Send(b, "FixedUpdate");
            foreach (MonoBehaviour b in Live()) if (IsLive(b)) Send(b, "Update");
            RunCoroutines(false);
            RunCoroutines(true);
            MouseDown = MouseUp = EscapeDown = false;
            Touches = new Touch[0];
            time += FrameTime;
            frame++;
            if (pendingLevel < 0) return;
            int level = pendingLevel;
            pendingLevel = -1;
            LoadLevel(level);
        }

        /// <summary>Sends a message with one argument to every behaviour of the active objects.</summary>
        public static void Broadcast(string message, object value)
        {
            foreach (MonoBehaviour b in Live()) Send(b, message, value);
        }

        static List<MonoBehaviour> Live()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
        }

        static bool IsLive(Behaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        internal static void Wake(Component c)
        {
            if (loading) return;
            if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
            if (c is Behaviour b && b.enabled && !c.enabledCalled && c.gameObject.activeInHierarchy)
            {
                c.enabledCalled = true;
                Send(c, "OnEnable");
            }
        }

        internal static void Sleep(Component c)
        {
            if (!c.enabledCalled) return;
            c.enabledCalled = false;
            Send(c, "OnDisable");
        }

        /// <summary>An object became active or inactive in the hierarchy: wake or put to sleep every
        /// component below it; deactivation also stops their coroutines.</summary>
        internal static void Activate(GameObject go, bool on)
        {
            foreach (Component c in go.components.ToList())
            {
                if (on) Wake(c);
                else
                {
                    Sleep(c);
                    routines.ForEach(r => r.done |= r.owner == c);
                }
            }
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) Activate(child.gameObject, on);
        }

        internal static void Destroy(GameObject go)
        {
            if (go.destroyed) return;
            if (go.activeInHierarchy) Activate(go, false);
            foreach (Transform child in go.transform.children.ToList()) Destroy(child.gameObject);
            foreach (Component c in go.components)
            {
                if (c.awoken) Send(c, "OnDestroy");
                c.destroyed = true;
            }
            go.destroyed = true;
            go.transform.parent = null;
            objects.Remove(go);
        }

        internal static MethodInfo FindMethod(Type type, string name, int arguments = -1)
        {
            string key = type.FullName + "." + name + arguments;
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && (arguments < 0 || m.GetParameters().Length == arguments));
            return methods[key] = found;
        }

        static void Send(Component c, string message, params object[] args)
        {
            if (!(c is MonoBehaviour)) return;
            MethodInfo method = FindMethod(c.GetType(), message, args.Length);
            if (method == null) return;
            try { method.Invoke(c, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
        }

        internal static void LogException(Exception e) { Log.Add("Exception: " + e); }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body, string name)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.gameObject.name + "' is inactive!");
                return null;
            }
            var routine = new Coroutine { owner = owner, body = body, name = name };
            routines.Add(routine);
            Advance(routine);
            return routine;
        }

        static void Advance(Coroutine r)
        {
            bool more;
            try { more = r.body.MoveNext(); }
            catch (Exception e) { LogException(e); more = false; }
            if (!more) { r.done = true; return; }
            r.endOfFrame = r.body.Current is WaitForEndOfFrame;
            // Any yielded value other than WaitForSeconds and WaitForEndOfFrame only waits one
            // frame in this stub; Unity instead waits for a yielded Coroutine to finish and runs a
            // yielded IEnumerator as a nested coroutine.
            r.until = r.body.Current is WaitForSeconds wait ? time + wait.seconds : 0;
            r.frame = frame;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine r in routines.ToList())
                if (!r.done && r.endOfFrame == endOfFrame && (endOfFrame || r.frame < frame) && time >= r.until - 1e-6)
                    Advance(r);
            routines.RemoveAll(r => r.done);
        }

        /// <summary>Instantiate: copies the whole hierarchy, the serialized fields of every component,
        /// and points references inside the copied hierarchy at the copies.</summary>
        internal static GameObject Clone(GameObject original, Tuple<Vector3, Quaternion> place)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, null, map);
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || ("" + t.Namespace).StartsWith("UnityEngine")))
                            f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
            copy.name = original.name + "(Clone)";
            if (place != null)
            {
                copy.transform.position = place.Item1;
                copy.transform.rotation = place.Item2;
            }
            if (copy.activeSelf) Activate(copy, true);
            return copy;
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { layer = source.layer, active = source.active };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.parent = parent;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.rotation = source.transform.rotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
                map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out Object copy)) return copy;
            if (!(value is Object[] array)) return value;
            Array result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
            for (int i = 0; i < array.Length; i++) result.SetValue(Remap(array[i], map), i);
            return result;
        }
    }
}
