// Stand-in for the engine's player loop and Time: the frame loop that a host (the example or a test) drives.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        // Game time: advances by Frame.TimeStep each frame, so runs repeat.
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = Frame.TimeStep;

        // Wall-clock seconds (the time a reply from a server takes is real), plus what Frame.SkipRealtime skipped.
        public static float realtimeSinceStartup { get { return (float)(clock.Elapsed.TotalSeconds + skipped); } }
        internal static double skipped;

        internal static void Reset()
        {
            time = 0f;
            deltaTime = Frame.TimeStep;
            clock.Restart();
            skipped = 0;
        }
    }

    // The stand-in's own API: the host drives frames with Run/RunUntil and clears everything between tests with Reset.
    // One frame: posted actions, Start, Update, Frame.Updating, Invoke, coroutines, LateUpdate, end-of-frame coroutines,
    // destroys, scene loads, quit.
    public static class Frame
    {
        // Game seconds per frame.
        public static float TimeStep { get; set; } = 1f / 60f;

        // Set by Application.Quit; Run and RunUntil stop once it is set.
        public static bool QuitRequested { get; internal set; }

        // The urls given to Application.OpenURL, last one last.
        public static List<string> OpenedUrls { get; } = new List<string>();
        public static string LastOpenedUrl { get { return OpenedUrls.Count > 0 ? OpenedUrls[OpenedUrls.Count - 1] : null; } }

        // Raised each frame after the scripts' Update (for stand-ins that advance with the frame, e.g. tweens).
        public static event Action Updating;

        // Raised by Reset, for stand-ins that keep state of their own.
        public static event Action Resetting;

        internal static int count;
        internal static int mainThread = Environment.CurrentManagedThreadId;
        internal static bool inFrame;
        private static bool quitDelivered;
        private static int pendingIo;

        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        private static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();

        private sealed class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public float at;
            public int frame;
        }

        // Moves the wall clock (Time.realtimeSinceStartup) on by the seconds, as if they had passed.
        public static void SkipRealtime(float seconds) { Time.skipped += seconds; }

        // Runs an action on the frame loop (at the start of the next frame); callable from any thread.
        public static void Post(Action action) { posted.Enqueue(action); }

        public static void Run(int frames)
        {
            mainThread = Environment.CurrentManagedThreadId;
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                OneFrame();
                if (Volatile.Read(ref pendingIo) > 0) Thread.Sleep(1);
            }
        }

        // Runs frames until the condition holds (true), or maxFrames frames, the wall-clock timeout or a quit (false).
        // With a timeout, each frame also sleeps about 1 ms, so replies from sockets and servers have time to come.
        public static bool RunUntil(Func<bool> condition, int maxFrames = 100000, TimeSpan? timeout = null)
        {
            mainThread = Environment.CurrentManagedThreadId;
            var watch = Stopwatch.StartNew();
            for (int i = 0; ; i++)
            {
                if (condition()) return true;
                if (i >= maxFrames || QuitRequested) return false;
                if (timeout.HasValue && watch.Elapsed > timeout.Value) return false;
                OneFrame();
                if (timeout.HasValue || Volatile.Read(ref pendingIo) > 0) Thread.Sleep(1);
            }
        }

        // Destroys every object and clears scene state, invokes, coroutines, registered resources, loaded prefs,
        // log listeners and the quit flag; restores Time and the release build flag.
        public static void Reset()
        {
            mainThread = Environment.CurrentManagedThreadId;
            inFrame = false;
            foreach (var go in gameObjects.ToArray())
            {
                if (!go.m_Destroyed && go.transform.parentInternal == null) DestroyNow(go);
            }
            foreach (var go in gameObjects.ToArray())
            {
                if (!go.m_Destroyed) DestroyNow(go);
            }
            foreach (var so in scriptables) so.m_Destroyed = true;
            gameObjects.Clear();
            behaviours.Clear();
            scriptables.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            Action ignored;
            while (posted.TryDequeue(out ignored)) { }
            count = 0;
            QuitRequested = false;
            quitDelivered = false;
            OpenedUrls.Clear();
            Time.Reset();
            Debug.isDebugBuild = false;
            Random.Reset();
            SceneManager.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            Application.Reset();
            Resetting?.Invoke();
        }

        internal static void BeginIo() { Interlocked.Increment(ref pendingIo); }
        internal static void EndIo() { Interlocked.Decrement(ref pendingIo); }

        internal static void RegisterGameObject(GameObject go) { gameObjects.Add(go); }
        internal static void RegisterBehaviour(MonoBehaviour mb) { behaviours.Add(mb); }
        internal static void RegisterScriptable(ScriptableObject so) { scriptables.Add(so); }

        internal static IEnumerable<GameObject> GameObjects()
        {
            foreach (var go in gameObjects.ToArray())
                if (!go.m_Destroyed) yield return go;
        }

        // Objects of a type on active objects (components, game objects) or loaded scriptable objects.
        internal static IEnumerable<Object> FindObjects(Type type)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object))
            {
                foreach (var so in scriptables.ToArray())
                    if (!so.m_Destroyed && type.IsInstanceOfType(so)) yield return so;
            }
            foreach (var go in GameObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        private static void OneFrame()
        {
            count++;
            Time.deltaTime = TimeStep;
            Time.time += TimeStep;
            inFrame = true;
            try
            {
                behaviours.RemoveAll(b => b.m_Destroyed);
                gameObjects.RemoveAll(g => g.m_Destroyed);

                Action action;
                while (posted.TryDequeue(out action)) Guard(action);

                // Start, before the first Update (also for scripts that a Start adds).
                for (int pass = 0; pass < 10; pass++)
                {
                    bool any = false;
                    foreach (var mb in behaviours.ToArray())
                    {
                        if (mb.m_Destroyed || mb.m_Started || !mb.m_EnabledState) continue;
                        any = true;
                        mb.m_Started = true;
                        var result = Lifecycle.Call(Lifecycle.Of(mb).Start, mb);
                        if (result is IEnumerator routine && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
                            StartCoroutine(mb, routine);
                    }
                    if (!any) break;
                }

                foreach (var mb in behaviours.ToArray())
                    if (!mb.m_Destroyed && mb.m_Started && mb.m_EnabledState) Lifecycle.Call(Lifecycle.Of(mb).Update, mb);

                if (Updating != null) Guard(Updating);

                foreach (var entry in invokes.ToArray())
                {
                    if (entry.target.m_Destroyed) { invokes.Remove(entry); continue; }
                    if (entry.frame >= count || Time.time < entry.at) continue;
                    invokes.Remove(entry);
                    var method = Lifecycle.Find(entry.target.GetType(), entry.method);
                    if (method == null) Debug.LogError("Trying to Invoke method: " + entry.target.GetType().Name + "." + entry.method + " couldn't be called.");
                    else Lifecycle.Call(method, entry.target);
                }

                RunCoroutines(false);

                foreach (var mb in behaviours.ToArray())
                    if (!mb.m_Destroyed && mb.m_Started && mb.m_EnabledState) Lifecycle.Call(Lifecycle.Of(mb).LateUpdate, mb);

                RunCoroutines(true);

                foreach (var d in destroys.ToArray())
                {
                    if (d.Value > Time.time) continue;
                    destroys.Remove(d);
                    if (!Object.IsNull(d.Key)) DestroyNow(d.Key);
                }

                SceneManager.ProcessPending();

                if (QuitRequested) DeliverQuit();
                coroutines.RemoveAll(c => c.done);
            }
            finally
            {
                inFrame = false;
            }
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // After a level is loaded, scripts that ask for it hear of it (OnLevelWasLoaded), as the engine tells them.
        internal static void DeliverLevelLoaded(int level)
        {
            foreach (var mb in behaviours.ToArray())
            {
                var m = mb.m_Destroyed || !mb.m_EnabledState ? null : mb.GetType().GetMethod("OnLevelWasLoaded",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                    null, new[] { typeof(int) }, null);
                if (m == null) continue;
                try { m.Invoke(mb, new object[] { level }); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }

        internal static void DeliverQuit()
        {
            if (quitDelivered) return;
            quitDelivered = true;
            PlayerPrefs.SaveIfLoaded();
            foreach (var mb in behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_EnabledState) Lifecycle.Call(Lifecycle.Of(mb).OnApplicationQuit, mb);
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.m_Destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    c.Stop();
                    continue;
                }
                if (c.Ready(count, endOfFrame)) c.Step(count, endOfFrame);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            coroutines.Add(c);
            c.Step(count, false);
            return c;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in coroutines)
                if (c.owner == owner && ReferenceEquals(c.routine, routine)) c.Stop();
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines)
                if (ReferenceEquals(c.owner, owner)) c.Stop();
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time)
        {
            invokes.Add(new InvokeEntry { target = target, method = method, at = Time.time + time, frame = count });
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        // Destroys now: OnDisable and OnDestroy of the scripts, the object and (for a game object) all below it.
        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>(go.Hierarchy());
                var scripts = new List<MonoBehaviour>();
                foreach (var g in all)
                    foreach (var c in g.m_Components)
                        if (c is MonoBehaviour mb) scripts.Add(mb);
                foreach (var mb in scripts) Lifecycle.Disable(mb);
                foreach (var mb in scripts)
                    if (mb.m_Awoken && !mb.m_Destroyed) Lifecycle.Call(Lifecycle.Of(mb).OnDestroy, mb);
                var t = go.transform;
                if (t.parentInternal != null)
                {
                    t.parentInternal.children.Remove(t);
                    t.parentInternal = null;
                }
                foreach (var g in all)
                {
                    g.m_Destroyed = true;
                    foreach (var c in g.m_Components)
                    {
                        c.m_Destroyed = true;
                        if (c is MonoBehaviour mb) StopCoroutines(mb);
                    }
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour mb)
                {
                    Lifecycle.Disable(mb);
                    if (mb.m_Awoken) Lifecycle.Call(Lifecycle.Of(mb).OnDestroy, mb);
                    StopCoroutines(mb);
                }
                component.m_Destroyed = true;
                if (component.gameObject != null) component.gameObject.m_Components.Remove(component);
            }
            else
            {
                obj.m_Destroyed = true;
                if (obj is ScriptableObject so) scriptables.Remove(so);
            }
        }
    }
}
