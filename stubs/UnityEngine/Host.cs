// Stand-in for the Unity engine: the player loop, lifecycle messages, Instantiate and the host-side controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Host
    {
        internal class Pending { public MonoBehaviour owner; public string method; public float due; }
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Pending> invokes = new List<Pending>();
        internal static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static bool loaded;
        static int frame, pending;
        const float Eps = 1e-4f;
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static Action<string> Print = Console.WriteLine;
        public static IReadOnlyList<GameObject> Roots => roots;
        public static Vector3 GyroRate { get; set; }
        public static bool QuitRequested { get; set; }
        public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "player-data");
        public static string DeviceId { get; set; } = "stand-in-device-0001";
        public static HashSet<string> GrantedPermissions { get; set; } = new HashSet<string>();
        public static HashSet<string> InstalledPackages { get; set; } = new HashSet<string>();
        public static int PendingRequests => pending;
        internal static void RequestStarted() => Interlocked.Increment(ref pending);
        internal static void RequestEnded() => Interlocked.Decrement(ref pending);

        public static void AddResource(string path, Object asset) => resources[path] = asset;
        public static void KeyDown(KeyCode key) => keys.Add(key);

        public static void Prefab(GameObject go)
        {
            go.asset = true;
            go.transform.Attach(null);
        }

        public static void LoadScene()
        {
            loaded = true;
            foreach (var r in roots.ToArray()) Activate(r);
        }

        public static void Reset()
        {
            foreach (var r in roots.ToArray()) DestroyNow(r);
            roots.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
            keys.Clear(); resources.Clear(); DG.Tweening.Tween.all.Clear();
            GrantedPermissions.Clear(); InstalledPackages.Clear(); GyroRate = Vector3.zero;
            loaded = false; frame = 0; QuitRequested = false;
            Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0;
            Application.ClearLog();
        }

        // ---- the frame ----
        public static void Step(float dt)
        {
            frame++;
            Time.deltaTime = dt; Time.time += dt; Time.realtimeSinceStartup += dt;
            var snap = behaviours.ToArray();
            foreach (var m in snap) if (!m.started && Live(m)) { m.started = true; Send(m, "Start"); }
            foreach (var m in snap) if (m.started && Live(m)) Send(m, "Update");
            foreach (var c in coroutines.ToArray()) if (!c.done && !c.endOfFrame && Ready(c)) Advance(c);
            foreach (var p in invokes.ToArray())
                if (p.due <= Time.time + Eps && invokes.Remove(p))
                {
                    if (Method(p.owner.GetType(), p.method, 0) == null) Debug.LogError("Trying to Invoke method: " + p.owner.GetType().Name + "." + p.method + " couldn't be called.");
                    else Send(p.owner, p.method);
                }
            DG.Tweening.Tween.StepAll(dt);
            foreach (var c in coroutines.ToArray()) if (!c.done && c.endOfFrame) { c.endOfFrame = false; Advance(c); }
            foreach (var d in destroys.ToArray())
                if (d.due <= Time.time + Eps) { destroys.Remove(d); DestroyNow(d.obj); }
            coroutines.RemoveAll(c => c.done);
            keys.Clear();
        }

        static bool Live(MonoBehaviour m) => !m.destroyed && m.onEnabled && m.go.activeInHierarchy;

        // ---- lifecycle ----
        internal static void ActiveChanged(GameObject g, bool was)
        {
            if (!loaded) return;
            bool now = g.activeInHierarchy;
            if (!was && now) Activate(g);
            else if (was && !now) Deactivate(g);
        }

        internal static void Activate(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour m && !m.destroyed) Wake(m);
            foreach (var t in g.transform.children.ToArray()) Activate(t.gameObject);
        }

        internal static void Wake(MonoBehaviour m)
        {
            if (!m.go.activeInHierarchy) return;
            if (!m.awoken) { m.awoken = true; Send(m, "Awake"); }
            if (m._enabled && !m.onEnabled && !m.destroyed && m.go.activeInHierarchy) { m.onEnabled = true; Send(m, "OnEnable"); }
        }

        internal static void Disable(MonoBehaviour m)
        {
            if (!m.onEnabled) return;
            m.onEnabled = false;
            Send(m, "OnDisable");
        }

        static void Deactivate(GameObject g)
        {
            foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour m) { StopRoutines(m); Disable(m); }
            foreach (var t in g.transform.children.ToArray()) Deactivate(t.gameObject);
        }

        static IEnumerable<GameObject> Tree(GameObject g) => new[] { g }.Concat(g.transform.children.ToArray().SelectMany(t => Tree(t.gameObject)));

        internal static void DestroyLater(Object o, float t) => destroys.Add((o, Time.time + t));

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                var all = Tree(g).ToList();
                var ms = all.SelectMany(x => x.comps.OfType<MonoBehaviour>()).ToList();
                foreach (var m in ms) { StopRoutines(m); Disable(m); }
                foreach (var m in ms) if (m.awoken) Send(m, "OnDestroy");
                g.destroyed = true;
                g.transform.Attach(null);
                foreach (var x in all) { x.destroyed = true; foreach (var c in x.comps) Gone(c); }
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour m) { StopRoutines(m); Disable(m); if (m.awoken) Send(m, "OnDestroy"); }
                c.go.comps.Remove(c);
                Gone(c);
            }
            else if (!(o is Transform)) o.destroyed = true;
        }

        static void Gone(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour m) { behaviours.Remove(m); StopRoutines(m); invokes.RemoveAll(p => p.owner == m); }
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        static MethodInfo Method(Type t, string name, int argc)
        {
            if (methods.TryGetValue((t, name, argc), out var mi)) return mi;
            for (var x = t; x != null && x != typeof(MonoBehaviour) && mi == null; x = x.BaseType)
                mi = x.GetMethods(All).FirstOrDefault(q => q.Name == name && q.GetParameters().Length == argc);
            return methods[(t, name, argc)] = mi;
        }

        internal static void Send(MonoBehaviour m, string name, params object[] args)
        {
            var mi = Method(m.GetType(), name, args.Length);
            if (mi == null) return;
            try
            {
                // Unity logs an exception thrown from a message with LogType.Exception. The stub
                // logs the inner exception through Debug.LogError, so log listeners see
                // LogType.Error.
                if (mi.Invoke(m, args) is IEnumerator e) m.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        // ---- coroutines ----
        internal static Coroutine StartRoutine(MonoBehaviour m, IEnumerator e)
        {
            var c = new Coroutine { owner = m, routine = e };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopRoutines(MonoBehaviour m) { foreach (var c in coroutines) if (c.owner == m) c.done = true; }

        static bool Ready(Coroutine c) => c.frame < frame && c.wait switch
        {
            WaitForSeconds _ => Time.time + Eps >= c.until,
            WaitForSecondsRealtime _ => Time.realtimeSinceStartup + Eps >= c.until,
            AsyncOperation op => op.isDone,
            Coroutine inner => inner.done,
            _ => true
        };

        static void Advance(Coroutine c)
        {
            bool more;
            // A throwing coroutine is ended and logged as LogType.Error, not with Unity's
            // LogType.Exception.
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { c.done = true; Debug.LogError(e); return; }
            if (!more) { c.done = true; return; }
            c.frame = frame;
            c.wait = c.routine.Current;
            c.endOfFrame = c.wait is WaitForEndOfFrame;
            if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
            if (c.wait is WaitForSecondsRealtime r) c.until = Time.realtimeSinceStartup + r.seconds;
        }

        // ---- input and application events ----
        public static void PointerDown(GameObject go) => Deliver<IPointerDownHandler>(go, (h, d) => h.OnPointerDown(d));
        public static void PointerUp(GameObject go) => Deliver<IPointerUpHandler>(go, (h, d) => h.OnPointerUp(d));
        public static void Click(GameObject go)
        {
            PointerDown(go);
            PointerUp(go);
            Deliver<IPointerClickHandler>(go, (h, d) => h.OnPointerClick(d));
        }

        static void Deliver<T>(GameObject go, Action<T, PointerEventData> act)
        {
            if (go == null || !go.activeInHierarchy) return;
            // The position is the target's transform position, where Unity fills in the pointer's
            // screen position.
            var data = new PointerEventData(null) { position = go.transform.position };
            for (var t = go.transform; t != null; t = t.parent)
            {
                var hs = t.gameObject.comps.Where(c => c is T && (!(c is Behaviour b) || b.enabled)).ToArray();
                if (hs.Length == 0) continue;
                foreach (var h in hs)
                    try { act((T)(object)h, data); } catch (Exception e) { Debug.LogError(e); }
                return;
            }
        }

        public static void Pause(bool paused) => Broadcast("OnApplicationPause", paused);
        public static void Quit() => Broadcast("OnApplicationQuit");
        static void Broadcast(string message, params object[] args)
        {
            foreach (var m in behaviours.ToArray()) if (!m.destroyed && m.go.activeInHierarchy) Send(m, message, args);
        }

        // ---- Instantiate ----
        internal static GameObject Clone(GameObject original, Transform parent, Dictionary<Object, Object> map = null)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            map ??= new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copy = CopyTree(original, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map) if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            copy.transform.Attach(parent);
            if (loaded && copy.activeInHierarchy) Activate(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject g, Dictionary<Object, Object> map)
        {
            var c = new GameObject(g.name, false) { activeSelf_ = g.activeSelf_ };
            map[g] = c;
            map[g.transform] = c.transform;
            var s = (RectTransform)g.transform;
            var t = (RectTransform)c.transform;
            // Only local position, local scale and offsetMin are copied; Unity's Instantiate
            // copies the whole transform, while the rest keeps its defaults here.
            t.localPosition = s.localPosition; t.localScale = s.localScale; t.offsetMin = s.offsetMin;
            foreach (var comp in g.comps.ToArray())
                if (!(comp is Transform)) { var n = (Component)Activator.CreateInstance(comp.GetType(), true); c.Attach(n); map[comp] = n; }
            foreach (var ch in g.transform.children) CopyTree(ch.gameObject, map).transform.Attach(t);
            return c;
        }

        static object Remap(Object o, Dictionary<Object, Object> map) => o != null && map.TryGetValue(o, out var n) ? n : o;

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour b) ((Behaviour)dst)._enabled = b._enabled;
            for (var t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(All))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.IsStatic) continue;
                    if (t.Assembly == typeof(Host).Assembly)
                    {
                        var v = f.GetValue(src);
                        // Fields of stub-assembly types are copied as they are, except that a
                        // UnityEvent gets a fresh empty instance. So the clone loses even the
                        // inspector-set listeners that Unity would serialise and copy.
                        f.SetValue(dst, v is UnityEventBase ? Activator.CreateInstance(f.FieldType) : v is Object o ? Remap(o, map) : v);
                    }
                    else if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        && Serial(f.FieldType, f.GetValue(src), map, 0, out var val)) f.SetValue(dst, val);
                }
        }

        // Copies a value the way the engine's serialisation does; false for types it does not serialise.
        static bool Serial(Type t, object v, Dictionary<Object, Object> map, int depth, out object r)
        {
            r = v;
            // Fields nested more than seven levels below the copied field are dropped here, while
            // Unity's serializer goes down to ten levels.
            if (depth > 7 || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t == typeof(string)) { r = v ?? ""; return true; }
            if (t.IsPrimitive || t.IsEnum || t.IsValueType && t.Namespace == "UnityEngine") return true;
            if (typeof(Object).IsAssignableFrom(t)) { r = v is Object o ? Remap(o, map) : null; return true; }
            var elem = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            if (elem != null)
            {
                if (!Serial(elem, null, map, depth + 1, out _)) return false;
                var from = (IList)v;
                int n = from?.Count ?? 0;
                var to = t.IsArray ? Array.CreateInstance(elem, n) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < n; i++)
                {
                    Serial(elem, from[i], map, depth + 1, out var e);
                    if (t.IsArray) to[i] = e; else to.Add(e);
                }
                r = to;
                return true;
            }
            if (!t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(object).Assembly || t.IsAbstract || t.IsGenericType) return false;
            r = Activator.CreateInstance(t, true);
            if (v != null)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        && Serial(f.FieldType, f.GetValue(v), map, depth + 1, out var fv)) f.SetValue(r, fv);
            return true;
        }
    }
}
