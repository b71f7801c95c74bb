// Stand-in for the Unity engine's player loop: frames, messages by name, coroutines, time, main-thread continuations.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Host entry points: Frame(dt) advances one frame, Build(action) defers messages while the host assembles objects,
    // Reset() starts fresh, quitRequested is set by Application.Quit. instance: the game instance whose code runs now (null: the
    // host's; the PurrNet stand-in sets a joined one, the host for its `as` command); a frame always runs as the host.
    public static class EngineLoop
    {
        public static bool quitRequested;
        public static object instance;
        internal static int defer;
        static readonly List<Behaviour> pending = new(), behaviours = new();
        static readonly List<Coroutine> coroutines = new();
        static readonly List<(Object o, double at)> destroys = new();
        static readonly Dictionary<(Type, string, Type), (MethodInfo m, int n)> methods = new();
        internal static LoopContext context = new();
        internal static int mainThread = -1;

        internal static void Install()
        {
            mainThread = Environment.CurrentManagedThreadId;
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
        }

        public static void Build(Action build)
        {
            Install();
            defer++;
            try { build(); } finally { EndDefer(); }
        }

        internal static void EndDefer()
        {
            if (--defer > 0) return;
            while (pending.Count > 0)
            {
                var p = pending.ToArray();
                pending.Clear();
                foreach (var b in p) b.pending = false;
                foreach (var b in p) Refresh(b);
            }
        }

        public static void Frame(float dt)
        {
            var who = instance;
            instance = null;
            try { RunFrame(dt); } finally { instance = who; }
        }

        static void RunFrame(float dt)
        {
            Install();
            Time.frameCount++;
            Time.dt = dt;
            Time.t += Time.dt;
            SceneManager.ProcessPending();
            foreach (var b in behaviours.ToArray())
                if (b.live && !b.started && !b.destroyed)
                {
                    b.started = true;
                    if (Call(b, "Start") is IEnumerator e && b is MonoBehaviour m) StartCoroutine(m, e);
                }
            // Runs as many fixed steps as the elapsed time covers, with no upper limit. Unity caps
            // this catch-up through Time.maximumDeltaTime.
            while (Time.ft + Time.fixedDeltaTime <= Time.t + 1e-6)
            {
                Time.ft += Time.fixedDeltaTime;
                Time.inFixed = true;
                try { Each("FixedUpdate"); Physics.Simulate(Time.fixedDeltaTime); }
                finally { Time.inFixed = false; }
            }
            Each("Update");
            RunCoroutines(false);
            context.Run();
            Each("LateUpdate");
            RunCoroutines(true);
            for (List<(Object o, double at)> due; (due = destroys.Where(d => d.at <= Time.t).ToList()).Count > 0;)
            {
                destroys.RemoveAll(d => d.at <= Time.t);
                foreach (var d in due) DestroyNow(d.o);
            }
        }

        // A fresh start: continuations still pending from before go to the old context, which never runs again.
        public static void Reset()
        {
            context = new();
            Install();
            foreach (var g in GameObject.allObjects.Where(g => g.transform._parent is null).ToArray()) DestroyNow(g);
            foreach (var g in GameObject.allObjects.ToArray()) GameObject.Forget(g);
            behaviours.Clear(); pending.Clear(); coroutines.Clear(); destroys.Clear();
            defer = 0;
            quitRequested = false;
            instance = null;
            Time.Reset();
            SceneManager.ResetState();
            PlayerPrefs.ResetMemory();
            Random.InitState(Environment.TickCount);
        }

        static void Each(string msg)
        {
            foreach (var b in behaviours.ToArray())
                if (b.live && b.started && !b.destroyed) Call(b, msg);
        }

        internal static void Added(Component c)
        {
            if (c is not Behaviour b) return;
            behaviours.Add(b);
            if (defer > 0) { b.pending = true; pending.Add(b); }
            else Refresh(b);
        }

        internal static void Refresh(Behaviour b)
        {
            if (b.destroyed || b.pending || b.go.isAsset) return;
            if (!b.go.activeInHierarchy && b is MonoBehaviour mb) StopCoroutines(mb);
            if (b.go.activeInHierarchy && !b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
                if (b.destroyed) return;
            }
            bool want = b.awoken && b._enabled && b.go.activeInHierarchy;
            if (want && !b.live) { b.live = true; Call(b, "OnEnable"); }
            else if (!want && b.live) { b.live = false; Call(b, "OnDisable"); }
        }

        internal static void RefreshTree(GameObject g)
        {
            if (g.destroyed) return;
            foreach (var c in g.components.ToArray()) if (c is Behaviour b) Refresh(b);
            foreach (var t in g.transform.children.ToArray()) RefreshTree(t.gameObject);
        }

        internal static void QueueDestroy(Object o, float delay) => destroys.Add((o, Time.t + delay));

        internal static void DestroyNow(Object o)
        {
            if (Object.Dead(o)) return;
            if (o is GameObject g)
            {
                var tree = new List<GameObject>();
                void Collect(GameObject x) { tree.Add(x); foreach (var t in x.transform.children) Collect(t.gameObject); }
                Collect(g);
                var bs = tree.SelectMany(x => x.components).OfType<Behaviour>().ToArray();
                foreach (var b in bs) if (b.live) { b.live = false; Call(b, "OnDisable"); }
                foreach (var b in bs) if (b.awoken) Call(b, "OnDestroy");
                g.transform._parent?.children.Remove(g.transform);
                foreach (var x in tree)
                {
                    foreach (var c in x.components) Kill(c);
                    x.destroyed = true;
                    GameObject.Forget(x);
                }
            }
            else if (o is Component c)
            {
                // Destroying a Transform is dropped silently here. Unity refuses it too, but logs
                // an error.
                if (c is Transform) return;
                if (c is Behaviour b)
                {
                    if (b.live) { b.live = false; Call(b, "OnDisable"); }
                    if (b.awoken) Call(b, "OnDestroy");
                }
                c.go.components.Remove(c);
                Kill(c);
            }
            else o.destroyed = true;
            behaviours.RemoveAll(b => b.destroyed);
        }

        static void Kill(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour m) StopCoroutines(m);
        }

        internal static object Call(Behaviour b, string name, object arg = null)
        {
            b.OnEngineMessage(name, arg);
            var key = (b.GetType(), name, arg?.GetType());
            if (!methods.TryGetValue(key, out var m)) methods[key] = m = Find(key.Item1, name, key.Item3);
            if (m.m == null) return null;
            try { return m.m.Invoke(b, m.n == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException, b); return null; }
        }

        static (MethodInfo, int) Find(Type type, string name, Type argType)
        {
            for (var t = type; t != null && t != typeof(Behaviour); t = t.BaseType)
            {
                MethodInfo zero = null;
                foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 1 && argType != null && ps[0].ParameterType.IsAssignableFrom(argType)) return (m, 1);
                    if (ps.Length == 0) zero = m;
                }
                if (zero != null) return (zero, 0);
            }
            return (null, 0);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            // Unity also starts nothing on an inactive object, but logs an error rather than a
            // warning.
            if (owner.destroyed || !owner.go.activeInHierarchy)
            {
                Debug.LogWarning($"StartCoroutine on '{owner.name}' ignored: its object is inactive or destroyed.");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c, false);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines) if (c.owner == (object)owner) c.stopped = true;
        }

        static void Advance(Coroutine c, bool eof)
        {
            while (!c.stopped && !c.owner.destroyed)
            {
                var e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex, c.owner); break; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) break;
                    continue;
                }
                if (e.Current is IEnumerator inner) { c.stack.Push(inner); continue; }
                c.wait = e.Current;
                c.frame = Time.frameCount;
                c.inEof = eof;
                if (c.wait is WaitForSeconds w) c.until = Time.t + w.seconds;
                return;
            }
            c.stopped = true;
        }

        static void RunCoroutines(bool eof)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.stopped) continue;
                bool ready = c.wait switch
                {
                    WaitForEndOfFrame => eof && (c.frame < Time.frameCount || !c.inEof),
                    _ when eof => false,
                    WaitForSeconds => c.frame < Time.frameCount && Time.t >= c.until,
                    Coroutine other => other.stopped,
                    AsyncOperation op => op.isDone,
                    _ => c.frame < Time.frameCount,
                };
                if (ready) Advance(c, eof);
            }
            coroutines.RemoveAll(c => c.stopped);
        }
    }

    sealed class LoopContext : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback, object)> queue = new();
        public override void Post(SendOrPostCallback d, object state) { lock (queue) queue.Enqueue((d, state)); }
        public override SynchronizationContext CreateCopy() => this;
        internal void Run()
        {
            int n;
            lock (queue) n = queue.Count;
            while (n-- > 0)
            {
                (SendOrPostCallback d, object s) x;
                lock (queue) x = queue.Dequeue();
                try { x.d(x.s); } catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public static class Time
    {
        internal static double t, ft;
        internal static float dt;
        internal static bool inFixed;
        /// <summary>
        /// Never scaled: this stub has no timeScale, which in Unity scales deltaTime and time.
        /// </summary>
        public static float deltaTime => inFixed ? fixedDeltaTime : dt;
        public static float time => (float)(inFixed ? ft : t);
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
        internal static void Reset()
        {
            t = ft = 0; dt = 0; inFixed = false;
            fixedDeltaTime = 0.02f; frameCount = 0;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new();
        internal bool stopped, inEof;
        internal object wait;
        internal int frame;
        internal double until;
    }

    public class Awaitable
    {
        public static Awaitable MainThreadAsync() => new();
        public Awaiter GetAwaiter() => default;
        public struct Awaiter : INotifyCompletion
        {
            public bool IsCompleted => Environment.CurrentManagedThreadId == EngineLoop.mainThread;
            public void OnCompleted(Action continuation) => EngineLoop.context.Post(_ => continuation(), null);
            public void GetResult() { }
        }
    }
}
