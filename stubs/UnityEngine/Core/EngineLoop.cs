// Stand-in for the Unity engine's player loop: the host program and the tests drive it frame by frame.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<Behaviour> s_behaviours = new List<Behaviour>();
        static readonly List<MonoBehaviour> s_startQueue = new List<MonoBehaviour>();
        static readonly List<Object> s_destroyQueue = new List<Object>();
        static readonly List<(float at, Action action)> s_scheduled = new List<(float, Action)>();
        static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static readonly Queue<Action> s_mainThread = new Queue<Action>();

        class InvokeEntry { public MonoBehaviour owner; public string method; public float at; public float repeat; }

        internal static bool s_loadingScene;
        internal static readonly List<MonoBehaviour> s_deferredAwake = new List<MonoBehaviour>();

        /// <summary>Makes a scene's objects as Unity loads one: every object first, then Awake/OnEnable in order.</summary>
        public static void LoadObjects(Action build)
        {
            bool outer = !s_loadingScene;
            s_loadingScene = true;
            try { build(); }
            finally
            {
                if (outer)
                {
                    s_loadingScene = false;
                    MonoBehaviour[] pending = s_deferredAwake.ToArray();
                    s_deferredAwake.Clear();
                    foreach (MonoBehaviour mb in pending)
                        if (mb && mb.gameObject.activeInHierarchy) Safe(mb.DoAwakeAndEnable);
                }
            }
        }

        public static bool InFrame { get; private set; }
        public static bool QuitRequested { get; private set; }
        /// <summary>
        /// This starts at 60 here, unlike Unity's Application.targetFrameRate, which starts at -1.
        /// Run treats 0 or less as 60.
        /// </summary>
        public static int TargetFrameRate = 60;

        internal static void Register(Behaviour b) { if (!s_behaviours.Contains(b)) s_behaviours.Add(b); }
        internal static void Unregister(Behaviour b) { s_behaviours.Remove(b); }
        internal static void QueueStart(MonoBehaviour b) { s_startQueue.Add(b); }
        internal static void QueueDestroy(Object o) { s_destroyQueue.Add(o); }
        internal static void Schedule(float delay, Action a) { s_scheduled.Add((Time.time + delay, a)); }

        /// <summary>Runs an action on the loop's thread at the start of the next frame (for callbacks from other threads).</summary>
        public static void Post(Action a) { lock (s_mainThread) s_mainThread.Enqueue(a); }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            s_invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + delay, repeat = repeat });
        }
        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            s_invokes.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_invokes.Any(e => e.owner == (object)owner && (method == null || e.method == method));
        }

        static void Safe(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.ReportUncaught(e); }
        }

        /// <summary>Runs one frame: Start, Update, the animators, coroutines, Invoke, LateUpdate, end of frame, destroys.</summary>
        public static void Frame(float deltaTime)
        {
            InFrame = true;
            try
            {
                Time.Advance(deltaTime);
                Action[] posted;
                lock (s_mainThread) { posted = s_mainThread.ToArray(); s_mainThread.Clear(); }
                foreach (Action a in posted) Safe(a);
                // No FixedUpdate or physics step runs anywhere in this frame, unlike Unity's
                // player loop, which calls FixedUpdate before Update.
                RunStarts();
                foreach (Behaviour b in s_behaviours.ToArray())
                    if (b is MonoBehaviour mb && mb.m_started && mb && mb.isActiveAndEnabled) mb.Call("Update");
                RunStarts();
                foreach (Behaviour b in s_behaviours.ToArray())
                    if (b is Animator animator && animator && animator.isActiveAndEnabled) animator.Update(deltaTime);
                foreach (var s in s_scheduled.Where(s => s.at <= Time.time).ToList()) { s_scheduled.Remove(s); Safe(s.action); }
                foreach (InvokeEntry e in s_invokes.Where(e => e.at <= Time.time).ToList())
                {
                    if (!e.owner) { s_invokes.Remove(e); continue; }
                    if (e.repeat > 0f) e.at += e.repeat; else s_invokes.Remove(e);
                    if (e.owner.isActiveAndEnabled || e.repeat <= 0f) e.owner.InvokeByName(e.method, null);
                }
                StepCoroutines(false);
                foreach (Behaviour b in s_behaviours.ToArray())
                    if (b is MonoBehaviour mb && mb.m_started && mb && mb.isActiveAndEnabled) mb.Call("LateUpdate");
                StepCoroutines(true);
                FlushDestroys();
            }
            finally { InFrame = false; }
        }

        static void RunStarts()
        {
            while (s_startQueue.Count > 0)
            {
                MonoBehaviour[] pending = s_startQueue.ToArray();
                s_startQueue.Clear();
                foreach (MonoBehaviour mb in pending) mb.RunStart();
            }
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Behaviour b in s_behaviours.ToArray())
            {
                if (!(b is MonoBehaviour mb) || mb.m_coroutines.Count == 0) continue;
                foreach (Coroutine c in mb.m_coroutines.ToArray())
                {
                    bool ready;
                    try { ready = c.Ready(endOfFrame); }
                    catch (Exception e) { Debug.ReportUncaught(e); c.Stop(); continue; }
                    if (ready) c.Step();
                }
            }
        }

        static void FlushDestroys()
        {
            while (s_destroyQueue.Count > 0)
            {
                Object[] pending = s_destroyQueue.ToArray();
                s_destroyQueue.Clear();
                foreach (Object o in pending) Safe(() => Object.DestroyNow(o));
            }
        }

        /// <summary>Runs frames in real time until stop() answers true or Application.Quit is called.</summary>
        public static void Run(Func<bool> stop = null)
        {
            Time.s_realTime = true;
            var clock = Stopwatch.StartNew();
            double last = 0;
            while (!QuitRequested && (stop == null || !stop()))
            {
                double now = clock.Elapsed.TotalSeconds;
                Frame((float)Math.Min(now - last, 0.1));
                last = now;
                int fps = TargetFrameRate > 0 ? TargetFrameRate : 60;
                double wait = 1.0 / fps - (clock.Elapsed.TotalSeconds - now);
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
        }

        /// <summary>Runs the given number of frames of fixed length (for tests).</summary>
        public static void RunFrames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count && !QuitRequested; i++)
            {
                if (Time.s_realTime) Time.s_fixedFramesTime += deltaTime;
                Frame(deltaTime);
            }
        }

        /// <summary>Application.Quit: OnApplicationQuit on every live script, then the loop stops.</summary>
        internal static void Quit()
        {
            if (QuitRequested) return;
            // This stub sends only OnApplicationQuit and sets the flag, and no object is disabled
            // or destroyed. In Unity, OnDisable and OnDestroy follow as the player shuts down.
            SendToAll("OnApplicationQuit", null);
            QuitRequested = true;
        }

        /// <summary>Sends an application message (OnApplicationPause, OnApplicationFocus, OnApplicationQuit) to every script.</summary>
        public static void SendToAll(string message, object arg)
        {
            foreach (Behaviour b in s_behaviours.ToArray())
                if (b is MonoBehaviour mb && mb && mb.m_awoken) mb.Call(message, arg);
        }

        /// <summary>Destroys every object and resets the clock and queues (between tests).</summary>
        public static void Reset()
        {
            // OnDisable/OnDestroy may make new objects (a singleton asked for while its own is gone): destroy those too.
            for (int pass = 0; pass < 5 && GameObject.s_all.Count > 0; pass++)
                foreach (GameObject go in GameObject.s_all.ToArray()) if (go && go.transform.parent == null) Safe(() => Object.DestroyNow(go));
            GameObject.s_all.Clear();
            s_behaviours.Clear(); s_startQueue.Clear(); s_deferredAwake.Clear(); s_loadingScene = false; s_destroyQueue.Clear(); s_scheduled.Clear(); s_invokes.Clear();
            lock (s_mainThread) s_mainThread.Clear();
            QuitRequested = false;
            Time.Reset();
        }

        internal static IEnumerable<GameObject> RootObjects()
        {
            return GameObject.s_all.Where(go => go && go.transform.parent == null).ToArray();
        }
    }
}
