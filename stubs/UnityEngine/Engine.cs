// Stand-in for the Unity engine: the frame loop (lifecycle messages, coroutines, invokes, destroys) and EngineHost, the host's entry.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    // How a host drives the engine: register scenes, load the first one, run frames, reset.
    public static class EngineHost
    {
        // Folder of the Addressables asset files (see Addressables for how a key maps to a file).
        public static string AssetFolder { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets");

        // Folder behind Application.persistentDataPath (PlayerPrefs live there).
        public static string PersistentDataPath { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "PersistentData");

        // A scene is code that creates its root objects; the build index is what SceneManager.LoadScene(int) uses.
        public static void RegisterScene(string name, int buildIndex, Action createRootObjects)
            => SceneManagement.SceneManager.s_registered[name] = (buildIndex, createRootObjects);

        // A prefab is code that fills a fresh object with its components and children; labels group prefabs
        // for Addressables.LoadResourceLocationsAsync. Unregistered prefab keys give an empty placeholder object.
        public static void RegisterPrefab(string key, Action<GameObject> build, params string[] labels)
            => AddressableAssets.Addressables.s_prefabs[key] = (build, labels);

        // Loads the scene with the lowest build index now.
        public static void LoadFirstScene()
        {
            var first = SceneManagement.SceneManager.s_registered.OrderBy(p => p.Value.Item1).First();
            Engine.Run(() => SceneManagement.SceneManager.LoadNow(first.Key, SceneManagement.LoadSceneMode.Single));
        }

        // One frame: scene loads, finished async work, Start, 2D triggers, Update, invokes, coroutines, LateUpdate, end-of-frame, destroys.
        public static void RunFrame(float deltaTime = 1f / 60f) => Engine.Run(() => Engine.Frame(deltaTime));

        // Runs frames until the condition holds (true) or the wall-clock limit passes (false).
        public static bool RunUntil(Func<bool> condition, float timeLimitSeconds, float deltaTime = 1f / 60f)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > timeLimitSeconds) return false;
                RunFrame(deltaTime);
                Thread.Sleep(1);
            }
            return true;
        }

        // Destroys every object (OnDisable and OnDestroy run), forgets every scene, prefab, coroutine and pending
        // piece of work, and sets the clocks back to zero.
        public static void Reset()
        {
            foreach (GameObject go in Engine.s_objects.Where(g => g.transform.parent == null).ToArray())
                Engine.Run(() => Engine.DestroyNow(go));
            Engine.s_objects.Clear();
            Engine.s_coroutines.Clear();
            Engine.s_invokes.Clear();
            Engine.s_destroyQueue.Clear();
            Engine.s_overlaps.Clear();
            Engine.s_building = 0;
            while (Engine.s_posted.TryDequeue(out _)) { }
            SceneManagement.SceneManager.ResetAll();
            AddressableAssets.Addressables.s_prefabs.Clear();
            Time.ResetAll();
            PlayerPrefs.s_values = null;
        }
    }

    internal static class Engine
    {
        internal const int DontDestroyScene = -1;
        internal static int CurrentScene;
        internal static int s_building;
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> s_invokes = new List<Invocation>();
        internal static readonly List<Object> s_destroyQueue = new List<Object>();
        internal static readonly ConcurrentQueue<Action> s_posted = new ConcurrentQueue<Action>();
        private static readonly Dictionary<(Type, string, Type), MethodInfo> s_messages = new Dictionary<(Type, string, Type), MethodInfo>();
        internal static readonly HashSet<(Collider2D, Collider2D)> s_overlaps = new HashSet<(Collider2D, Collider2D)>();
        private static readonly SynchronizationContext s_context = new MainThreadContext();

        internal class Invocation
        {
            public MonoBehaviour Owner;
            public MethodInfo Method;
            public float Next, Rate;
        }

        // Work finished on another thread (HTTP, async continuations) runs at the start of the next frame.
        private sealed class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => s_posted.Enqueue(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Post(d, state);
        }

        internal static void Post(Action action) => s_posted.Enqueue(action);

        internal static void Run(Action action)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(s_context);
            try { action(); }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
        }

        internal static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            SceneManagement.SceneManager.RunPendingLoads();
            while (s_posted.TryDequeue(out Action a)) Guard(a);

            List<MonoBehaviour> behaviours = LiveBehaviours();
            foreach (MonoBehaviour b in behaviours)
                if (!b.m_started && b.m_enabledState && !b.m_destroyed) { b.m_started = true; Send(b, "Start"); }
            Triggers();
            foreach (MonoBehaviour b in behaviours)
                if (b.m_started && b.m_enabledState && !b.m_destroyed) Send(b, "Update");

            foreach (Invocation i in s_invokes.ToArray())
            {
                if (!s_invokes.Contains(i) || Time.time < i.Next) continue;
                if (i.Owner.m_destroyed) { s_invokes.Remove(i); continue; }
                if (i.Rate > 0) i.Next += i.Rate; else s_invokes.Remove(i);
                Guard(() => i.Method.Invoke(i.Owner, null));
            }

            foreach (Coroutine co in s_coroutines.ToArray())
                if (!co.m_done && !(co.m_wait is WaitForEndOfFrame) && Ready(co)) Step(co);

            foreach (MonoBehaviour b in LiveBehaviours())
                if (b.m_started && b.m_enabledState && !b.m_destroyed) Send(b, "LateUpdate");

            foreach (Coroutine co in s_coroutines.ToArray())
                if (!co.m_done && co.m_wait is WaitForEndOfFrame) Step(co);

            DestroyPending();
        }

        // 2D physics: when two active 2D colliders, one a trigger, begin (end) to overlap, every script on each one's
        // object is sent OnTriggerEnter2D (OnTriggerExit2D) with the other collider.
        private static void Triggers()
        {
            List<Collider2D> colliders = s_objects.Where(go => !go.m_destroyed).SelectMany(go => go.m_components.OfType<Collider2D>())
                .Where(c => c.m_enabledState && !c.m_destroyed).ToList();
            s_overlaps.RemoveWhere(p => !colliders.Contains(p.Item1) || !colliders.Contains(p.Item2));
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    bool overlap = (a.isTrigger || b.isTrigger) && a.Overlaps(b);
                    // Objects keep their order in s_objects, so a pair is always met as (a, b).
                    if (overlap ? !s_overlaps.Add((a, b)) : !s_overlaps.Remove((a, b))) continue;
                    string message = overlap ? "OnTriggerEnter2D" : "OnTriggerExit2D";
                    foreach (var (self, other) in new[] { (a, b), (b, a) })
                        foreach (MonoBehaviour mb in self.gameObject.m_components.OfType<MonoBehaviour>().ToArray())
                            if (!mb.m_destroyed) Send(mb, message, other);
                }
        }

        private static List<MonoBehaviour> LiveBehaviours()
            => s_objects.Where(go => !go.m_destroyed).SelectMany(go => go.m_components.OfType<MonoBehaviour>()).ToList();

        private static bool Ready(Coroutine co)
        {
            switch (co.m_wait)
            {
                case WaitForSeconds _: return Time.time >= co.m_until;
                case Coroutine other: return other.m_done;
                case AsyncOperation op: return op.isDone;
                default: return Time.frameCount > co.m_frame;
            }
        }

        // Runs a coroutine until it yields something to wait for; a yielded iterator runs nested on top of it.
        internal static void Step(Coroutine co)
        {
            while (!co.m_done)
            {
                if (co.m_stack.Count == 0) { co.Stop(); return; }
                IEnumerator top = co.m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.Stop(); return; }
                if (co.m_done) return;
                if (!more) { co.m_stack.Pop(); continue; }
                object y = top.Current;
                co.m_wait = y;
                co.m_frame = Time.frameCount;
                if (y is WaitForSeconds w) co.m_until = Time.time + w.m_Seconds;
                if (y is IEnumerator nested && !(y is Coroutine)) { co.m_stack.Push(nested); continue; }
                return;
            }
        }

        // Brings every component under the object in line with its activity: Awake once, then OnEnable/OnDisable.
        internal static void Refresh(GameObject go)
        {
            if (go.m_destroyed || s_building > 0) return;
            foreach (Component c in go.m_components.ToArray())
            {
                if (c.m_destroyed) continue;
                if (!c.m_awoken && go.activeInHierarchy) { c.m_awoken = true; Send(c, "Awake"); }
                bool enable = go.activeInHierarchy && !c.m_destroyed && (!(c is Behaviour b) || b.enabled);
                if (enable == c.m_enabledState) continue;
                c.m_enabledState = enable;
                if (!enable && c is MonoBehaviour mb && !go.activeInHierarchy) mb.StopAllCoroutines();
                Send(c, enable ? "OnEnable" : "OnDisable");
            }
            foreach (Transform child in go.transform.m_children.ToArray()) Refresh(child.gameObject);
        }

        // Objects made by scene, prefab or copying code wake only once that code has run, so the fields it sets are there in Awake.
        internal static void Build(Action build)
        {
            s_building++;
            try { Guard(build); }
            finally { s_building--; }
            if (s_building > 0) return;
            foreach (GameObject go in s_objects.Where(g => g.transform.parent == null).ToList()) Refresh(go);
        }

        internal static MethodInfo FindMessage(Type type, string name, Type argument = null)
        {
            lock (s_messages)
            {
                if (s_messages.TryGetValue((type, name, argument), out MethodInfo found)) return found;
                Type[] parameters = argument == null ? Type.EmptyTypes : new[] { argument };
                for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
                return s_messages[(type, name, argument)] = found;
            }
        }

        // A trigger message, given the other collider.
        private static void Send(MonoBehaviour mb, string message, Collider2D other)
        {
            MethodInfo m = FindMessage(mb.GetType(), message, typeof(Collider2D));
            if (m != null) Guard(() => m.Invoke(mb, new object[] { other }));
        }

        // Calls a message method found by name (private ones too); an IEnumerator Start runs as a coroutine.
        internal static void Send(Component c, string message)
        {
            if (!(c is MonoBehaviour mb)) return;
            MethodInfo m = FindMessage(c.GetType(), message);
            if (m == null) return;
            object result = null;
            Guard(() => result = m.Invoke(c, null));
            if (result is IEnumerator routine && !mb.m_destroyed && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !obj.m_destroyed && !s_destroyQueue.Contains(obj)) s_destroyQueue.Add(obj);
        }

        internal static void DestroyPending()
        {
            while (s_destroyQueue.Count > 0)
            {
                Object o = s_destroyQueue[0];
                s_destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
        }

        // OnDisable for everything in the hierarchy, then OnDestroy, then the objects count as null.
        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (GameObject g in all)
                    foreach (Component c in g.m_components.ToArray()) Disable(c);
                foreach (GameObject g in all)
                    foreach (Component c in g.m_components.ToArray()) { if (c.m_awoken) Send(c, "OnDestroy"); c.m_destroyed = true; }
                foreach (GameObject g in all) { s_objects.Remove(g); g.m_destroyed = true; }
                go.transform.SetParentRaw(null);
            }
            else if (obj is Component c && !(c is Transform))
            {
                Disable(c);
                if (c.m_awoken) Send(c, "OnDestroy");
                c.gameObject.m_components.Remove(c);
                c.m_destroyed = true;
            }
            else if (!(obj is Component)) obj.m_destroyed = true;
        }

        private static void Disable(Component c)
        {
            if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.CancelInvoke(); }
            if (!c.m_enabledState) return;
            c.m_enabledState = false;
            Send(c, "OnDisable");
        }

        private static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.m_children) Collect(child.gameObject, all);
        }
    }
}
