/*
 * Keeps every running tween in one static list, advanced by a single hidden runner in LateUpdate
 * and created by the first Start. Each Step skips the frame the tween was started in and drops
 * tweens whose Unity target is gone. It then counts elapsed time against the delay and calls Begin
 * and OnStart once. The elapsed time becomes a 0..1 fraction, is eased and goes to Apply, which
 * subclasses override to move, scale or report a value. Ending goes through End, whose true result
 * lets each end callback fire only once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The game's own timers and tweens: Tween.Delay / Value / Move / Scale build a tween, the fluent
// calls set it up (From/To, Ease, Target, Tags, RealTime, PingPong/Loop, OnStart/OnUpdate/
// OnComplete/OnFinal) and Start() hands it to a hidden runner whose Update advances every
// running tween once a frame. A tween waits its delay, then runs for its time; game time is used
// unless RealTime is set (unscaled time, which ignores Time.timeScale). OnComplete runs when a
// tween reaches its end; OnFinal runs when it ends either way (completed or stopped).
// Tween.Stop(...) stops tweens by target and/or tag; a tween whose target object was destroyed
// is dropped without callbacks.
public class Tween
{
    public enum EaseType { Linear, QuadraticIn, QuadraticOut, QuadraticInOut, BackOut }

    public static class Ease
    {
        public static float linear(float t) { return t; }
        public static float easeInQuad(float t) { return t * t; }
        public static float easeOutQuad(float t) { return t * (2f - t); }
        /// <summary>
        /// At t = 0.75 this gives -1 + 2.5 * 0.75 = 0.875.
        /// </summary>
        public static float easeInOutQuad(float t) { return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t; }
        /// <summary>
        /// Has no EaseType; use it through Ease(Func&lt;float, float&gt;).
        /// </summary>
        public static float easeInOutQuart(float t)
        {
            if (t < 0.5f) return 8f * t * t * t * t;
            float u = t - 1f;
            return 1f - 8f * u * u * u * u;
        }
        public static float backOut(float t)
        {
            // Overshoots before settling: t = 0.5 gives about 1.088, past the end value.
            const float s = 1.70158f;
            float u = t - 1f;
            return u * u * ((s + 1f) * u + s) + 1f;
        }

        /// <summary>
        /// Linear and any unlisted value give linear.
        /// </summary>
        internal static Func<float, float> Of(EaseType type)
        {
            switch (type)
            {
                case EaseType.QuadraticIn: return easeInQuad;
                case EaseType.QuadraticOut: return easeOutQuad;
                case EaseType.QuadraticInOut: return easeInOutQuad;
                case EaseType.BackOut: return backOut;
                default: return linear;
            }
        }
    }

    private enum LoopMode { None, Loop, PingPong }

    private static readonly List<Tween> s_running = new List<Tween>();
    private static Runner s_runner;

    private readonly float m_time;
    private readonly float m_delay;
    private double m_elapsed;
    private float m_runningTime;
    /// <summary>
    /// Frame number at Start; Step does nothing during that frame.
    /// </summary>
    private int m_startFrame;
    private bool m_running, m_begun;
    internal bool m_realTime;
    internal object m_target;
    internal string[] m_tags = new string[0];
    internal Action m_onStart, m_onUpdate, m_onComplete, m_onFinal;
    internal Func<float, float> m_ease = Ease.linear;
    private LoopMode m_loop;

    protected Tween(float time, float delay)
    {
        m_time = time;
        m_delay = delay;
    }

    // ---- building ----

    public static Base Delay(float time, Action action)
    {
        // A DelayTween has zero run time and the given time as its delay. On its first step past
        // the delay the fraction is 1, so it completes at once and calls the action as OnComplete.
        DelayTween tween = new DelayTween(time);
        tween.m_onComplete = action;
        return tween;
    }

    public static Game.Windows.UnityGui.ValueTween Value(float time, float delay)
    {
        return new TweenValue(time, delay);
    }

    /// <summary>
    /// The target doubles as the tween's Target, so Stop(target) and the destroyed-target check
    /// cover it.
    /// </summary>
    public static TweenVector3 Move(object target, float time, float delay = 0f)
    {
        return new TweenVector3(target, false, time, delay);
    }

    public static TweenVector3 Scale(object target, float time, float delay = 0f)
    {
        return new TweenVector3(target, true, time, delay);
    }

    // ---- control ----

    // Seconds run since the delay ended; 0 while waiting and after the tween has ended.
    public float runningTime { get { return m_runningTime; } }

    /// <summary>
    /// Calling Start on a running tween changes nothing. After it has ended, Start resets the
    /// elapsed time and Begin runs again, rereading the transform.
    /// </summary>
    public Base Start()
    {
        if (!m_running)
        {
            if (s_runner == null)
            {
                // The runner goes with the scene objects (e.g. an engine reset): its tweens go too.
                s_running.Clear();
                GameObject go = new GameObject("_Tween");
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_runner = go.AddComponent<Runner>();
            }
            m_running = true;
            m_begun = false;
            m_elapsed = 0;
            m_runningTime = 0f;
            m_startFrame = Time.frameCount;
            s_running.Add(this);
        }
        return (Base)this;
    }

    /// <summary>
    /// Ending by hand calls OnFinal but not OnComplete, and nothing at all when the tween is not
    /// running.
    /// </summary>
    public void Stop()
    {
        if (End())
            Call(m_onFinal);
    }

    public static void Stop(object target)
    {
        StopWhere(t => SameTarget(t.m_target, target));
    }

    public static void Stop(object target, string tag)
    {
        StopWhere(t => SameTarget(t.m_target, target) && Array.IndexOf(t.m_tags, tag) >= 0);
    }

    public static void Stop(string tag)
    {
        StopWhere(t => Array.IndexOf(t.m_tags, tag) >= 0);
    }

    public static void Stop(string[] tags)
    {
        // A tween stops if it carries any of the given tags.
        StopWhere(t => Array.Exists(tags, tag => Array.IndexOf(t.m_tags, tag) >= 0));
    }

    public static bool IsRunning(string tag)
    {
        return s_running.Exists(t => Array.IndexOf(t.m_tags, tag) >= 0);
    }

    // ---- running ----

    protected virtual void Begin() { }

    /// <summary>
    /// Receives the eased fraction; the base does nothing, which is all a delay needs.
    /// </summary>
    protected virtual void Apply(float eased) { }

    internal void SetLoop(bool pingPong)
    {
        m_loop = pingPong ? LoopMode.PingPong : LoopMode.Loop;
    }

    private static void StopWhere(Predicate<Tween> match)
    {
        // FindAll returns a new list, so Stop can remove tweens from s_running during the loop.
        foreach (Tween tween in s_running.FindAll(match))
            tween.Stop();
    }

    private static bool SameTarget(object a, object b)
    {
        // A tween with no target never matches. The same object matches, and so does a component
        // against its own GameObject. Two different components of one GameObject do not match.
        if (a == null || b == null)
            return false;
        if (ReferenceEquals(a, b))
            return true;
        GameObject ga = AsGameObject(a), gb = AsGameObject(b);
        return ga != null && ReferenceEquals(ga, gb) && (a is GameObject || b is GameObject);
    }

    internal static GameObject AsGameObject(object o)
    {
        if (o is GameObject go) return go;
        // Unity's equality makes a destroyed component count as null here.
        if (o is Component c && c != null) return c.gameObject;
        return null;
    }

    private bool End()
    {
        // Refuses a second end, so OnComplete and OnFinal run once.
        if (!m_running)
            return false;
        m_running = false;
        m_runningTime = 0f;
        s_running.Remove(this);
        return true;
    }

    private static void Call(Action action)
    {
        if (action == null)
            return;
        // A failing callback is logged and does not stop the tween's other callbacks or other
        // tweens.
        try { action(); }
        catch (Exception e) { UnityEngine.Debug.LogException(e); }
    }

    private static void Tick()
    {
        // Loops over a snapshot and skips any tween that another tween's callback ended earlier in
        // this pass.
        foreach (Tween tween in s_running.ToArray())
            if (tween.m_running)
                tween.Step(tween.m_realTime ? Time.unscaledDeltaTime : Time.deltaTime);
    }

    private void Step(float dt)
    {
        if (m_startFrame == Time.frameCount)
            return;
        if (m_target is UnityEngine.Object unityTarget && unityTarget == null)
        {
            End();
            return;
        }
        m_elapsed += dt;
        if (m_elapsed < m_delay)
            return;
        try
        {
            if (!m_begun)
            {
                m_begun = true;
                Begin();
                Call(m_onStart);
                // OnStart may stop the tween; then nothing is applied.
                if (!m_running)
                    return;
            }
            m_runningTime = (float)(m_elapsed - m_delay);
            // With time 2, delay 0.5 and 1.5 s elapsed, the running time is 1 and the fraction
            // 0.5. A zero time gives 1 and ends on the first step.
            float raw = m_time > 0f ? m_runningTime / m_time : 1f;
            if (m_loop == LoopMode.None)
            {
                if (raw >= 1f)
                {
                    // The exact end value is applied before the callbacks, so they see the final
                    // state.
                    Apply(m_ease(1f));
                    if (End())
                    {
                        Call(m_onComplete);
                        Call(m_onFinal);
                    }
                    return;
                }
                Apply(m_ease(raw));
                Call(m_onUpdate);
            }
            else
            {
                // With raw 2.3 the fraction is 0.3. Raw 3.3 under PingPong is an odd cycle and
                // runs backwards at 0.7. Looping tweens never reach OnComplete.
                float cycle = Mathf.Floor(raw);
                float t = raw - cycle;
                if (m_loop == LoopMode.PingPong && ((int)cycle & 1) == 1)
                    t = 1f - t;
                Apply(m_ease(t));
                Call(m_onUpdate);
            }
        }
        catch (Exception e)
        {
            // An exception from Begin, Apply or the ease ends the tween without OnComplete or
            // OnFinal.
            UnityEngine.Debug.LogException(e);
            End();
        }
    }

    // Tweens advance after every script's Update: what a tween's callback switches on starts (Start) before the
    // scripts that watch for it update again.
    private sealed class Runner : MonoBehaviour
    {
        private void LateUpdate()
        {
            Tick();
        }
    }

    // ---- the fluent set-up shared by all tweens ----

    public abstract class Base : Tween
    {
        protected Base(float time, float delay) : base(time, delay) { }

        public Base Target(object target) { m_target = target; return this; }
        /// <summary>
        /// Null tags become an empty array, so tag searches never see null.
        /// </summary>
        public Base Tags(params string[] tags) { m_tags = tags ?? new string[0]; return this; }
        public Base OnStart(Action action) { m_onStart = action; return this; }
        public Base OnUpdate(Action action) { m_onUpdate = action; return this; }
        public Base OnComplete(Action action) { m_onComplete = action; return this; }
        public Base OnFinal(Action action) { m_onFinal = action; return this; }
        /// <summary>
        /// A null delegate falls back to linear, as a null curve does below.
        /// </summary>
        public Base Ease(Func<float, float> ease) { m_ease = ease ?? Tween.Ease.linear; return this; }
        public Base Ease(EaseType ease) { m_ease = Tween.Ease.Of(ease); return this; }
        /// <summary>
        /// The curve is evaluated at the raw 0..1 fraction.
        /// </summary>
        public Base Ease(AnimationCurve curve) { m_ease = curve == null ? (Func<float, float>)Tween.Ease.linear : curve.Evaluate; return this; }
        /// <summary>
        /// Reading the property is what switches the tween to unscaled time.
        /// </summary>
        public Base RealTime { get { m_realTime = true; return this; } }
        public Base Loop { get { SetLoop(false); return this; } }
        public Base PingPong { get { SetLoop(true); return this; } }
    }

    // The same set-up returning the tween's own type, so its From/To/OnUpdate stay reachable.
    public abstract class Fluent<T> : Base where T : Fluent<T>
    {
        protected Fluent(float time, float delay) : base(time, delay) { }

        /// <summary>
        /// These hide the Base versions with new, so through a Base reference the Base ones run and
        /// return Base.
        /// </summary>
        public new T Start() { base.Start(); return (T)this; }
        public new T Target(object target) { base.Target(target); return (T)this; }
        public new T Tags(params string[] tags) { base.Tags(tags); return (T)this; }
        public new T OnStart(Action action) { base.OnStart(action); return (T)this; }
        public new T OnComplete(Action action) { base.OnComplete(action); return (T)this; }
        public new T OnFinal(Action action) { base.OnFinal(action); return (T)this; }
        public new T Ease(Func<float, float> ease) { base.Ease(ease); return (T)this; }
        public new T Ease(EaseType ease) { base.Ease(ease); return (T)this; }
        public new T Ease(AnimationCurve curve) { base.Ease(curve); return (T)this; }
        public new T RealTime { get { m_realTime = true; return (T)this; } }
        public new T Loop { get { SetLoop(false); return (T)this; } }
        public new T PingPong { get { SetLoop(true); return (T)this; } }
    }

    private sealed class DelayTween : Base
    {
        /// <summary>
        /// Zero run time, with the given time as the delay.
        /// </summary>
        public DelayTween(float time) : base(0f, time) { }
    }

    // What Tween.Value makes.
    public sealed class TweenValue : Game.Windows.UnityGui.ValueTween
    {
        internal TweenValue(float time, float delay) : base(time, delay) { }
    }

    // Moves (local position) or scales (local scale) a transform; components not given by
    // From/To keep the value the transform has when the tween starts running.
    public sealed class TweenVector3 : Fluent<TweenVector3>
    {
        /// <summary>
        /// The object moved is fixed here; a later Target() changes only what Stop and the
        /// destroyed check look at.
        /// </summary>
        private readonly object m_object;
        private readonly bool m_scale;
        /// <summary>
        /// A null entry means keep the transform's value at the moment the tween begins.
        /// </summary>
        private float?[] m_from = new float?[3];
        private float?[] m_to = new float?[3];
        private Vector3 m_start, m_end;
        private Transform m_transform;

        internal TweenVector3(object target, bool scale, float time, float delay) : base(time, delay)
        {
            m_object = target;
            m_scale = scale;
            m_target = target;
        }

        /// <summary>
        /// The Vector3 forms set all three components; the two-number forms leave z as it was.
        /// </summary>
        public TweenVector3 From(Vector3 v) { m_from = new float?[] { v.x, v.y, v.z }; return this; }
        public TweenVector3 From(float x, float y) { m_from[0] = x; m_from[1] = y; return this; }
        public TweenVector3 FromX(float x) { m_from[0] = x; return this; }
        public TweenVector3 FromY(float y) { m_from[1] = y; return this; }
        public TweenVector3 To(Vector3 v) { m_to = new float?[] { v.x, v.y, v.z }; return this; }
        public TweenVector3 To(float x, float y) { m_to[0] = x; m_to[1] = y; return this; }
        public TweenVector3 ToX(float x) { m_to[0] = x; return this; }
        public TweenVector3 ToY(float y) { m_to[1] = y; return this; }

        protected override void Begin()
        {
            GameObject go = AsGameObject(m_object);
            if (go == null)
                throw new InvalidOperationException("Tween: nothing to move or scale");
            m_transform = go.transform;
            // Read when the delay is over, not when the tween is built.
            Vector3 current = m_scale ? m_transform.localScale : m_transform.localPosition;
            m_start = Pick(m_from, current);
            m_end = Pick(m_to, current);
        }

        protected override void Apply(float eased)
        {
            // Unclamped, so eases like backOut can carry the transform past the end value.
            Vector3 v = Vector3.LerpUnclamped(m_start, m_end, eased);
            if (m_scale)
                m_transform.localScale = v;
            else
                m_transform.localPosition = v;
        }

        private static Vector3 Pick(float?[] set, Vector3 current)
        {
            // With only From(1, 2) set and a current position of (5, 6, 7), the start is (1, 2,
            // 7).
            return new Vector3(set[0] ?? current.x, set[1] ?? current.y, set[2] ?? current.z);
        }
    }
}

// tutorial.mask.Stop(): stops the tweens running on a component.
public static class TweenExtensions
{
    /// <summary>
    /// Stops every tween whose target is this component or its GameObject.
    /// </summary>
    public static void Stop(this Component target)
    {
        Tween.Stop(target);
    }
}
