// Stand-in for DOTween (DG.Tweening): tweens and sequences stepped frame by frame on the engine stand-in's loop, with the members the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad }
    public enum RotateMode { Fast, FastBeyond360 }

    // DOTween names this base Tween; here it is TweenBase, so that it never hides the game's own global Tween class
    // in the files that import DG.Tweening.
    public abstract class TweenBase
    {
        internal object target;
        internal float duration;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1, completedLoops;
        internal float position;
        internal bool isPlaying = true, killed, inSequence;
        internal readonly int createdFrame = Time.frameCount;
        public Action onComplete;

        public bool IsActive() { return !killed; }
        public bool IsPlaying() { return !killed && isPlaying; }

        // Draws the tween at a time within one loop (0..duration).
        internal abstract void Render(float time);
        // Back to the start values before a new loop.
        internal abstract void Rewind();

        // Advances by dt; answers true when the tween has finished all its loops.
        internal bool Step(float dt)
        {
            if (killed) return true;
            if (!isPlaying) return false;
            position += dt;
            while (position >= duration)
            {
                Render(duration);
                completedLoops++;
                if (duration <= 0f || (loops >= 0 && completedLoops >= loops)) { Finish(); return true; }
                position -= duration;
                Rewind();
            }
            Render(position);
            return false;
        }

        internal void Finish()
        {
            if (killed) return;
            killed = true;
            onComplete?.Invoke();
        }

        internal bool TargetGone { get { return target is UnityEngine.Object o && !o; } }
    }

    public sealed class Tweener : TweenBase
    {
        readonly Func<Action<float>> m_startup;
        Action<float> m_apply;

        // startup reads the start value when the tween first draws and returns the setter for an eased 0..1 factor.
        internal Tweener(object target, float duration, Func<Action<float>> startup)
        {
            this.target = target; this.duration = duration; m_startup = startup;
        }

        internal override void Render(float time)
        {
            if (m_apply == null) m_apply = m_startup();
            m_apply(DOTween.Evaluate(ease, duration > 0f ? Mathf.Clamp01(time / duration) : 1f));
        }

        internal override void Rewind() { if (m_apply != null) m_apply(DOTween.Evaluate(ease, 0f)); }
    }

    public sealed class Sequence : TweenBase
    {
        readonly List<KeyValuePair<float, TweenBase>> m_items = new List<KeyValuePair<float, TweenBase>>();
        readonly List<KeyValuePair<float, Action>> m_callbacks = new List<KeyValuePair<float, Action>>();
        float m_appendAt, m_last = -1f;

        internal Sequence() { ease = Ease.Linear; }

        internal void AddTween(float at, TweenBase t)
        {
            DOTween.Detach(t);
            t.inSequence = true;
            m_items.Add(new KeyValuePair<float, TweenBase>(at, t));
            // Only one loop of an added tween counts toward its place and the sequence's length,
            // and Render below plays that loop once; DOTween places and times a nested tween by
            // its full duration, all loops included.
            duration = Mathf.Max(duration, at + t.duration);
        }

        internal void Append(TweenBase t) { float at = m_appendAt; AddTween(at, t); m_appendAt = at + t.duration; }

        internal void AddCallback(float at, Action callback)
        {
            m_callbacks.Add(new KeyValuePair<float, Action>(at, callback));
            duration = Mathf.Max(duration, at);
        }

        /// <summary>
        /// A sequence's own ease is never used here, so SetEase on a sequence changes nothing;
        /// DOTween eases the whole sequence timeline by it.
        /// </summary>
        internal override void Render(float time)
        {
            foreach (var item in m_items)
                if (time >= item.Key) item.Value.Render(time - item.Key);
            foreach (var cb in m_callbacks)
                if (cb.Key > m_last && cb.Key <= time) cb.Value?.Invoke();
            m_last = time;
        }

        internal override void Rewind()
        {
            for (int i = m_items.Count - 1; i >= 0; i--) m_items[i].Value.Rewind();
            m_last = -1f;
        }
    }

    public static class DOTween
    {
        static readonly List<TweenBase> s_tweens = new List<TweenBase>();
        static GameObject s_driver;

        sealed class Driver : MonoBehaviour
        {
            void Update() { DOTween.Update(Time.deltaTime); }
        }

        internal static T Add<T>(T t) where T : TweenBase
        {
            if (!s_driver)
            {
                s_tweens.Clear();
                s_driver = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(s_driver);
                s_driver.AddComponent<Driver>();
            }
            s_tweens.Add(t);
            return t;
        }

        internal static void Detach(TweenBase t) { s_tweens.Remove(t); }

        internal static void Update(float dt)
        {
            foreach (TweenBase t in s_tweens.ToArray())
            {
                if (t.createdFrame >= Time.frameCount) continue;
                bool done;
                try { done = t.TargetGone || t.Step(dt); }
                catch (Exception e) { Debug.LogException(e); done = true; }
                if (done) { t.killed = true; s_tweens.Remove(t); }
            }
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        // Plays the tweens whose target is targetOrId (or the tween itself); answers how many.
        public static int Play(object targetOrId)
        {
            int n = 0;
            foreach (TweenBase t in s_tweens)
                if (!t.killed && (ReferenceEquals(t, targetOrId) || Equals(t.target, targetOrId))) { t.isPlaying = true; n++; }
            return n;
        }

        internal static int Kill(object target, bool complete)
        {
            int n = 0;
            foreach (TweenBase t in s_tweens.ToArray())
            {
                if (t.killed || !ReferenceEquals(t.target, target)) continue;
                s_tweens.Remove(t);
                if (complete) { t.Render(t.duration); t.Finish(); } else t.killed = true;
                n++;
            }
            return n;
        }

        internal static float Evaluate(Ease ease, float k)
        {
            switch (ease)
            {
                case Ease.Linear: return k;
                case Ease.InQuad: return k * k;
                case Ease.InOutQuad: return k < 0.5f ? 2f * k * k : 1f - 2f * (1f - k) * (1f - k);
                default: return 1f - (1f - k) * (1f - k); // OutQuad, the default ease
            }
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener Make(object target, float duration, Func<Action<float>> startup)
        {
            return DOTween.Add(new Tweener(target, duration, startup));
        }

        static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Make(target, duration, () =>
            {
                Vector3 from = target.localPosition;
                return k => target.localPosition = Snap(Vector3.LerpUnclamped(from, endValue, k), snapping);
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, duration, () =>
            {
                float from = target.localPosition.y;
                return k =>
                {
                    Vector3 p = target.localPosition;
                    float y = from + (endValue - from) * k;
                    target.localPosition = new Vector3(p.x, snapping ? Mathf.Round(y) : y, p.z);
                };
            });
        }

        // FastBeyond360 turns through the given angles as written; Fast takes the shortest way to the end rotation.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Make(target, duration, () =>
            {
                Vector3 fromEuler = target.localEulerAngles;
                Quaternion from = target.localRotation, to = Quaternion.Euler(endValue);
                if (mode == RotateMode.FastBeyond360)
                    return k => target.localRotation = Quaternion.Euler(Vector3.LerpUnclamped(fromEuler, endValue, k));
                return k => target.localRotation = Quaternion.SlerpUnclamped(from, to, k);
            });
        }

        // Fades any component with a Color "color" member (UI graphics, sprite renderers).
        public static Tweener DOFade(this Component target, float endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                // A component with no public Color color member, such as a CanvasGroup, throws
                // here on the first frame the tween draws, and Update then logs the exception and
                // drops the tween; DOTween's own CanvasGroup.DOFade tweens its alpha instead.
                var member = ColorMember.Of(target);
                float from = member.Get(target).a;
                return k =>
                {
                    Color c = member.Get(target);
                    c.a = from + (endValue - from) * k;
                    member.Set(target, c);
                };
            });
        }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
    }

    static class ColorMember
    {
        internal sealed class Access
        {
            internal Func<object, Color> Get;
            internal Action<object, Color> Set;
        }

        internal static Access Of(object target)
        {
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public;
            var p = target.GetType().GetProperty("color", flags);
            if (p != null && p.PropertyType == typeof(Color) && p.CanRead && p.CanWrite)
                return new Access { Get = o => (Color)p.GetValue(o), Set = (o, c) => p.SetValue(o, c) };
            var f = target.GetType().GetField("color", flags);
            if (f != null && f.FieldType == typeof(Color))
                return new Access { Get = o => (Color)f.GetValue(o), Set = (o, c) => f.SetValue(o, c) };
            throw new ArgumentException("DOFade: " + target.GetType().Name + " has no Color 'color' member");
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : TweenBase { t.ease = ease == Ease.Unset ? Ease.OutQuad : ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : TweenBase { t.loops = loops == 0 ? 1 : loops; return t; }
        public static Sequence Append(this Sequence s, TweenBase t) { s.Append(t); return s; }
        public static Sequence InsertCallback(this Sequence s, float atPosition, Action callback) { s.AddCallback(atPosition, callback); return s; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : TweenBase { if (!t.killed) t.isPlaying = true; return t; }
    }
}
