// Stand-in for DigitalRuby's Tween (DigitalRuby.Tween): keyed value tweens stepped frame by frame on the engine stand-in's loop,
// calling progress each frame and completion once. TweenState and TweenStopBehavior are the game's own copy (DigitalRubyTween.cs).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.Tween
{
    public interface ITween
    {
        object Key { get; }
        TweenState State { get; }
        void Stop(TweenStopBehavior stopBehavior);
    }

    public interface ITween<T> : ITween where T : struct
    {
        T CurrentValue { get; }
        float CurrentProgress { get; }
    }

    public static class TweenScaleFunctions
    {
        public static readonly Func<float, float> Linear = t => t;
        public static readonly Func<float, float> CubicEaseInOut = t =>
            t < 0.5f ? 4f * t * t * t : 1f - (-2f * t + 2f) * (-2f * t + 2f) * (-2f * t + 2f) / 2f;
    }

    abstract class TweenBase : ITween
    {
        internal GameObject owner;
        internal readonly int createdFrame = Time.frameCount;
        public abstract object Key { get; }
        public abstract TweenState State { get; }
        public abstract void Stop(TweenStopBehavior stopBehavior);
        // Advances by dt; answers true when the tween is over.
        internal abstract bool Update(float dt);
    }

    sealed class ValueTween<T> : TweenBase, ITween<T> where T : struct
    {
        readonly T m_start, m_end;
        readonly float m_duration;
        readonly Func<float, float> m_scale;
        readonly Func<T, T, float, T> m_lerp;
        readonly Action<ITween<T>> m_progress, m_completion;
        readonly object m_key;
        TweenState m_state = TweenState.Running;
        float m_elapsed;

        internal ValueTween(object key, T start, T end, float duration, Func<float, float> scale, Func<T, T, float, T> lerp,
            Action<ITween<T>> progress, Action<ITween<T>> completion)
        {
            m_key = key; m_start = start; m_end = end; m_duration = duration; m_scale = scale ?? TweenScaleFunctions.Linear;
            m_lerp = lerp; m_progress = progress; m_completion = completion; CurrentValue = start;
        }

        public override object Key { get { return m_key; } }
        public override TweenState State { get { return m_state; } }
        public T CurrentValue { get; private set; }
        public float CurrentProgress { get; private set; }

        internal override bool Update(float dt)
        {
            if (m_state == TweenState.Stopped) return true;
            // Nothing in this stub ever sets a tween to Paused, since it offers no Pause or
            // Resume; DigitalRuby's ITween has both.
            if (m_state == TweenState.Paused) return false;
            m_elapsed += dt;
            if (m_elapsed >= m_duration) { Stop(TweenStopBehavior.Complete); return true; }
            Set(m_elapsed / m_duration);
            m_progress?.Invoke(this);
            return false;
        }

        void Set(float progress)
        {
            CurrentProgress = progress;
            CurrentValue = m_lerp(m_start, m_end, m_scale(progress));
        }

        // Complete draws the end value and calls completion; DoNotModify leaves the target where it is.
        public override void Stop(TweenStopBehavior stopBehavior)
        {
            if (m_state == TweenState.Stopped) return;
            m_state = TweenState.Stopped;
            TweenFactory.Forget(this);
            if (stopBehavior != TweenStopBehavior.Complete) return;
            Set(1f);
            m_progress?.Invoke(this);
            m_completion?.Invoke(this);
        }
    }

    public static class TweenFactory
    {
        static readonly List<TweenBase> s_tweens = new List<TweenBase>();
        static GameObject s_driver;

        sealed class Driver : MonoBehaviour
        {
            void Update() { TweenFactory.Update(Time.deltaTime); }
        }

        internal static ITween<T> Add<T>(ValueTween<T> tween) where T : struct
        {
            if (!s_driver)
            {
                s_tweens.Clear();
                s_driver = new GameObject("[DigitalRubyTween]");
                UnityEngine.Object.DontDestroyOnLoad(s_driver);
                s_driver.AddComponent<Driver>();
            }
            // A new tween under a key already in use replaces the old one where it stands.
            if (tween.Key != null) RemoveTweenKey(tween.Key, TweenStopBehavior.DoNotModify);
            s_tweens.Add(tween);
            return tween;
        }

        internal static void Forget(TweenBase tween) { s_tweens.Remove(tween); }

        public static void RemoveTweenKey(object key, TweenStopBehavior stopBehavior)
        {
            if (key == null) return;
            foreach (TweenBase t in s_tweens.ToArray())
                if (Equals(t.Key, key)) t.Stop(stopBehavior);
        }

        static void Update(float dt)
        {
            foreach (TweenBase t in s_tweens.ToArray())
            {
                if (t.createdFrame >= Time.frameCount || !s_tweens.Contains(t)) continue;
                try
                {
                    // A tween whose object was destroyed ends without calling back.
                    if (ReferenceEquals(t.owner, null) || t.owner) t.Update(dt);
                    else t.Stop(TweenStopBehavior.DoNotModify);
                }
                catch (Exception e) { Debug.LogException(e); s_tweens.Remove(t); }
            }
        }
    }

    public static class GameObjectTweenExtensions
    {
        static ITween<T> Start<T>(GameObject obj, object key, T start, T end, float duration, Func<float, float> scale, Func<T, T, float, T> lerp,
            Action<ITween<T>> progress, Action<ITween<T>> completion) where T : struct
        {
            var tween = new ValueTween<T>(key, start, end, duration, scale, lerp, progress, completion) { owner = obj };
            return TweenFactory.Add(tween);
        }

        public static ITween<Vector2> Tween(this GameObject obj, object key, Vector2 start, Vector2 end, float duration, Func<float, float> scaleFunc,
            Action<ITween<Vector2>> progress, Action<ITween<Vector2>> completion = null)
        { return Start(obj, key, start, end, duration, scaleFunc, Vector2.LerpUnclamped, progress, completion); }

        public static ITween<Vector3> Tween(this GameObject obj, object key, Vector3 start, Vector3 end, float duration, Func<float, float> scaleFunc,
            Action<ITween<Vector3>> progress, Action<ITween<Vector3>> completion = null)
        { return Start(obj, key, start, end, duration, scaleFunc, Vector3.LerpUnclamped, progress, completion); }

        public static ITween<Color> Tween(this GameObject obj, object key, Color start, Color end, float duration, Func<float, float> scaleFunc,
            Action<ITween<Color>> progress, Action<ITween<Color>> completion = null)
        { return Start(obj, key, start, end, duration, scaleFunc, Color.LerpUnclamped, progress, completion); }
    }
}
