// Stand-in for the engine's player loop (UnityEngine): object registry, lifecycle messages, frames, destroy, copying.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class EngineCore
    {
        internal class Invocation { internal MonoBehaviour mb; internal string method; internal double due; internal float rate; internal bool cancelled; }

        internal const float FrameStep = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<(Object obj, double due)> destroyQueue = new List<(Object, double)>();
        static readonly List<(GameObject, bool)> dirty = new List<(GameObject, bool)>();
        internal static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static int defer, frameCount, fixedCount, phase, activeScene = -1, pendingScene = -1;
        internal static double time, fixedTime, unscaledTime, dt = FrameStep;
        internal static float fixedDeltaTime = FrameStep, timeScale = 1;
        internal static bool inFixed, quit;
        const double Eps = 1e-6;

        // ---- activation: Awake / OnEnable / OnDisable as objects and components become (in)active ----
        internal static void Sync(GameObject g, bool deep)
        {
            if (defer > 0) { dirty.Add((g, deep)); return; }
            if (g.destroyed) return;
            foreach (var c in g.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (g.Live)
                {
                    if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
                    bool want = mb.on && g.Live && !mb.destroyed;
                    if (want && !mb.onEnabled) { mb.onEnabled = true; Call(mb, "OnEnable"); }
                    else if (!want && mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
                }
                else
                {
                    if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
                    mb.StopAllCoroutines();
                }
            }
            if (deep) foreach (var t in g.transform.children.ToArray()) Sync(t.gameObject, true);
        }

        internal static void EndDefer()
        {
            if (--defer > 0) return;
            while (dirty.Count > 0)
            {
                var d = dirty.ToArray();
                dirty.Clear();
                foreach (var (g, deep) in d) Sync(g, deep);
            }
        }

        // ---- messages: a method found by name through the class hierarchy, private included ----
        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
        static MethodInfo[] Methods(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var r)) return r;
            var list = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition) list.Add(m);
            return methodCache[(type, name)] = list.ToArray();
        }

        static readonly Dictionary<(Type, string), MethodInfo> noArgCache = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Pick(Type type, string name, bool hasArg, object arg, out object[] args)
        {
            args = null;
            if (!hasArg && noArgCache.TryGetValue((type, name), out var found)) return found;
            var ms = Methods(type, name);
            if (hasArg)
                foreach (var m in ms)
                {
                    var ps = m.GetParameters();
                    if (ps.Length == 1 && Fit(ps[0].ParameterType, arg, out var v)) { args = new[] { v }; return m; }
                }
            foreach (var m in ms) if (m.GetParameters().Length == 0) return hasArg ? m : noArgCache[(type, name)] = m;
            if (!hasArg && ms.Length == 0) noArgCache[(type, name)] = null;
            if (!hasArg && ms.Length > 0) Debug.LogError($"Failed to call function {name} of class {type.Name}: calling function {name} with no parameters but the function requires 1.");
            return null;
        }

        static bool Fit(Type pt, object arg, out object v)
        {
            v = arg;
            if (arg == null) return !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null;
            if (pt.IsInstanceOfType(arg)) return true;
            if (pt.IsPrimitive && pt != typeof(bool) && arg.GetType().IsPrimitive && !(arg is bool))
            {
                try { v = Convert.ChangeType(arg, pt); return true; } catch (Exception) { }
            }
            return false;
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            var m = Pick(mb.GetType(), name, false, null, out _);
            if (m != null) Run(mb, m, null);
        }

        static void Run(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                if (m.Invoke(mb, args) is IEnumerator e && !mb.destroyed) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
        }

        internal static bool Send(GameObject g, string name, bool hasArg, object arg, SendMessageOptions options)
        {
            bool got = false;
            if (!g.destroyed && g.Live)
                foreach (var c in g.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                    var m = Pick(mb.GetType(), name, hasArg, arg, out var args);
                    if (m == null) continue;
                    got = true;
                    Run(mb, m, args);
                }
            if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError($"SendMessage {name} has no receiver!");
            return got;
        }

        // ---- finding ----
        internal static List<Object> FindAll(Type type, bool includeInactive)
        {
            var r = new List<Object>();
            bool wantGo = type.IsAssignableFrom(typeof(GameObject));
            foreach (var g in objects)
            {
                if (g.destroyed || g.IsAsset || (!includeInactive && !g.activeInHierarchy)) continue;
                // A base type such as Object yields only components here, whereas Unity's search
                // for Object also returns the GameObjects themselves.
                if (wantGo && type == typeof(GameObject)) { r.Add(g); continue; }
                foreach (var c in g.components) if (!c.destroyed && type.IsInstanceOfType(c)) r.Add(c);
            }
            return r;
        }

        // ---- destroying ----
        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g) { DestroyTree(g); return; }
            if (o is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
            if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                Forget(c);
                c.go.components.Remove(c);
                return;
            }
            o.destroyed = true;
        }

        static void DestroyTree(GameObject g)
        {
            var all = new List<GameObject>();
            Gather(g, all);
            foreach (var x in all) foreach (var c in x.components.ToArray())
                    if (c is MonoBehaviour mb && mb.onEnabled && !mb.destroyed) { mb.onEnabled = false; Call(mb, "OnDisable"); }
            foreach (var x in all) foreach (var c in x.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
            foreach (var x in all)
            {
                if (x.destroyed) continue;
                foreach (var c in x.components) Forget(c);
                x.destroyed = true;
                objects.Remove(x);
            }
            g.transform._parent?.children.Remove(g.transform);
            g.transform._parent = null;
        }

        static void Gather(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (var t in g.transform.children) Gather(t.gameObject, all);
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (!(c is MonoBehaviour mb)) return;
            mb.StopAllCoroutines();
            foreach (var i in invokes) if (i.mb == (object)mb) i.cancelled = true;
            behaviours.Remove(mb);
        }

        // ---- scenes ----
        internal static void LoadScene(int index)
        {
            if (!scenes.TryGetValue(index, out var build)) { Debug.LogError($"Scene with build index {index} couldn't be loaded because it has not been registered."); return; }
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g.transform._parent == null && !g.asset && !g.keep) DestroyNow(g);
            destroyQueue.RemoveAll(d => d.obj.destroyed);
            activeScene = index;
            defer++;
            try { build(); }
            finally { EndDefer(); }
            SceneManagement.SceneManager.RaiseLoaded(index);
        }

        // ---- the frame ----
        internal static void Frame()
        {
            frameCount++;
            // Every frame lasts a fixed 0.02 seconds before time scaling, whereas Unity's
            // deltaTime follows the real time a frame took.
            dt = FrameStep * timeScale;
            time += dt;
            unscaledTime += FrameStep;
            Input.NextFrame();
            phase = 1;
            RunStarts();
            while (fixedDeltaTime > 0 && fixedTime + fixedDeltaTime <= time + Eps)
            {
                fixedTime += fixedDeltaTime;
                fixedCount++;
                inFixed = true;
                try
                {
                    Message("FixedUpdate");
                    Physics2D.Simulate(fixedDeltaTime);
                    Resume(Coroutine.Fixed);
                }
                finally { inFixed = false; }
                RunStarts();
            }
            phase = 2; RunStarts(); Message("Update");
            phase = 3; Resume(Coroutine.Frame);
            phase = 4; RunInvokes();
            phase = 5; RunStarts(); Message("LateUpdate");
            phase = 6; Resume(Coroutine.EndOfFrame);
            phase = 7; RunDestroys();
            phase = 0;
            coroutines.RemoveAll(c => c.done);
            invokes.RemoveAll(i => i.cancelled);
            if (pendingScene >= 0) { int s = pendingScene; pendingScene = -1; LoadScene(s); }
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (var mb in behaviours.ToArray())
                    if (!mb.started && mb.onEnabled && !mb.destroyed) { mb.started = true; any = true; Call(mb, "Start"); }
                if (!any) return;
            }
        }

        static void Message(string name)
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.started || !mb.onEnabled) continue;
                var m = Pick(mb.GetType(), name, false, null, out _);
                if (m != null) Run(mb, m, null);
            }
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.cancelled || time + Eps < i.due) continue;
                if (i.mb.destroyed) { i.cancelled = true; continue; }
                if (i.rate > 0) i.due += i.rate; else i.cancelled = true;
                var m = Pick(i.mb.GetType(), i.method, false, null, out _);
                if (m == null) Debug.LogError($"Trying to Invoke method: {i.mb.GetType().Name}.{i.method} couldn't be called.");
                else Run(i.mb, m, null);
            }
        }

        static void RunDestroys()
        {
            foreach (var d in destroyQueue.ToArray())
            {
                if (time + Eps < d.due) continue;
                destroyQueue.Remove(d);
                if (!d.obj.destroyed) DestroyNow(d.obj);
            }
        }

        // ---- coroutines ----
        static void Resume(int kind)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.kind != kind) continue;
                if (co.owner.destroyed) { co.Stop(); continue; }
                bool due = kind == Coroutine.Fixed ? fixedCount > co.frame
                    : kind == Coroutine.EndOfFrame ? frameCount >= co.frame
                    : frameCount > co.frame && time + Eps >= co.until;
                if (due) Step(co);
            }
        }

        internal static void Step(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0) { co.Finish(); return; }
                var e = co.stack.Peek();
                bool more;
                co.kind = Coroutine.Running;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); co.Finish(); return; }
                if (co.done) return;
                if (!more) { co.stack.Pop(); continue; }
                object y = e.Current;
                co.frame = frameCount; co.until = 0; co.kind = Coroutine.Frame;
                switch (y)
                {
                    case WaitForSeconds w: co.until = time + w.seconds; return;
                    case WaitForFixedUpdate _: co.kind = Coroutine.Fixed; co.frame = fixedCount; return;
                    case WaitForEndOfFrame _: co.kind = Coroutine.EndOfFrame; co.frame = phase > 0 && phase < 6 ? frameCount : frameCount + 1; return;
                    case Coroutine c:
                        if (c.done) continue;
                        co.kind = Coroutine.Waiting; c.waiters.Add(co); return;
                    case IEnumerator n: co.stack.Push(n); continue;
                    default: return;
                }
            }
        }

        // ---- copying serialized fields (Instantiate) ----
        static readonly Assembly engineAsm = typeof(Object).Assembly;

        internal static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
            if (t.IsValueType && t.Assembly == engineAsm) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t)
                && !(t.Namespace ?? "").StartsWith("System");
        }
        static bool Element(Type t) => !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && Serializable(t);

        // Fields the engine serializes: public or [SerializeField], not static/readonly/[NonSerialized]. Stand-in types
        // (this assembly) keep their state in private fields too, so those are copied as well.
        internal static IEnumerable<FieldInfo> Fields(Type type, bool stubPrivate)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || (stubPrivate && t.Assembly == engineAsm))
                        && Serializable(f.FieldType)) yield return f;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            if (src is Transform) return;
            foreach (var f in Fields(src.GetType(), true)) f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
        }

        static object CopyValue(object v, Type t, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the copy, whereas Unity's serializer gives a new
            // instance, or an empty array or list, for a serializable class or collection field.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && t.Assembly == engineAsm)) return v;
            if (t.IsArray)
            {
                var a = (Array)v;
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), map, depth), i);
                return n;
            }
            if (v is IList l)
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (var x in l) n.Add(CopyValue(x, t.GetGenericArguments()[0], map, depth));
                return n;
            }
            // Plain serializable classes nested this deep come back null, a shallower cutoff than
            // Unity's serializer limit of 10 levels.
            if (depth > 7) return null;
            var c = Activator.CreateInstance(t, true);
            CopyFields(v, c, map, depth + 1);
            return c;
        }

        // ---- a fresh start ----
        internal static void Reset()
        {
            foreach (var g in objects) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); dirty.Clear(); scenes.Clear();
            defer = frameCount = fixedCount = phase = 0;
            activeScene = pendingScene = -1;
            time = fixedTime = unscaledTime = 0; dt = FrameStep;
            fixedDeltaTime = FrameStep; timeScale = 1;
            inFixed = quit = false;
        }
    }
}
