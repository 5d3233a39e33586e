// Stand-in for the Unity engine: UnityEngine.Events (UnityAction delegates and UnityEvent with run-time listeners).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // Run-time listeners belong to one event object: a copy made by Instantiate starts with none, as in Unity.
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] List<Delegate> m_calls;
        [NonSerialized] UnityEventBase m_callsOwner;

        List<Delegate> Calls
        {
            get
            {
                if (!ReferenceEquals(m_callsOwner, this)) { m_calls = new List<Delegate>(); m_callsOwner = this; }
                return m_calls;
            }
        }

        protected void AddCall(Delegate call) { if (call == null) throw new ArgumentNullException("call"); Calls.Add(call); }
        protected void RemoveCall(Delegate call) { Calls.RemoveAll(c => c.Equals(call)); }
        // Listeners added or removed while the event runs take effect from the next Invoke.
        protected Delegate[] CallsSnapshot() { return Calls.ToArray(); }

        public void RemoveAllListeners() { Calls.Clear(); }
        internal int ListenerCount { get { return Calls.Count; } }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { foreach (Delegate d in CallsSnapshot()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0) { foreach (Delegate d in CallsSnapshot()) ((UnityAction<T0>)d)(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (Delegate d in CallsSnapshot()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }
}
