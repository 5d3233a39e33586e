// Stand-in for the Unity engine: coroutines and the yield instructions they wait on.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Nothing here waits for a physics step. Coroutine.Ready treats this value like a plain yield
    /// and resumes at the next frame's coroutine pass, unlike Unity, which resumes after the next
    /// FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_waitUntil = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_waitUntil < 0f) m_waitUntil = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < m_waitUntil;
                if (!wait) m_waitUntil = -1f;
                return wait;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting { get { return !m_predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting { get { return m_predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_root;
        internal string m_methodName;
        IEnumerator m_routine;
        object m_waitFor;
        float m_resumeAt;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_owner = owner; m_root = m_routine = routine; }

        internal void Stop()
        {
            m_done = true;
            m_owner.m_coroutines.Remove(this);
        }

        // Resumable now? (checked by the frame loop after Update; atEndOfFrame = the end-of-frame pass)
        internal bool Ready(bool endOfFrame)
        {
            if (m_done) return false;
            if (m_waitFor is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            switch (m_waitFor)
            {
                case WaitForSeconds _: return Time.time >= m_resumeAt;
                case Coroutine c: return c.m_done;
                case AsyncOperation op: return op.isDone;
                case IEnumerator e: return !e.MoveNext();
                default: return true;
            }
        }

        internal void Step()
        {
            if (m_done) return;
            bool more;
            try { more = m_routine.MoveNext(); }
            catch (Exception e) { Debug.ReportUncaught(e); Stop(); return; }
            if (!more) { Stop(); return; }
            object y = m_routine.Current;
            m_waitFor = y;
            if (y is WaitForSeconds w) m_resumeAt = Time.time + w.m_Seconds;
            else if (y is IEnumerator nested && !(y is CustomYieldInstruction))
            {
                if (!m_owner.gameObject.activeInHierarchy) { Stop(); return; }
                var child = new Coroutine(m_owner, nested);
                m_owner.m_coroutines.Add(child);
                m_waitFor = child;
                child.Step();
            }
        }
    }
}
