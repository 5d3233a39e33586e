// Stand-in for the Unity engine: UnityEngine.Events (UnityAction delegates and UnityEvent with run-time listeners, and the
// persistent ones a scene or prefab holds: a script's method by name, with the bool it is called with if it takes one, pointed
// at the copy's script when the object is copied).
using System;
using System.Collections.Generic;
using System.Reflection;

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
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        [Serializable]
        class PersistentCall
        {
            [SerializeField] public Object m_Target;
            [SerializeField] public string m_MethodName;
            [SerializeField] public bool m_HasBoolArgument, m_BoolArgument;   // a method of one bool, called with the value kept
        }

        internal void AddPersistentCall(Object target, string method) { m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = method }); }
        internal void AddPersistentCall(Object target, string method, bool argument)
        {
            m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = method, m_HasBoolArgument = true, m_BoolArgument = argument });
        }

        // The persistent calls run first, each on its target while it lives.
        protected void InvokePersistent(object[] args)
        {
            foreach (PersistentCall c in m_PersistentCalls.ToArray())
                if (c.m_Target)
                    c.m_Target.GetType().GetMethod(c.m_MethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .Invoke(c.m_Target, c.m_HasBoolArgument ? new object[] { c.m_BoolArgument } : args);
        }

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
        public void Invoke() { InvokePersistent(null); foreach (Delegate d in CallsSnapshot()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0) { InvokePersistent(new object[] { arg0 }); foreach (Delegate d in CallsSnapshot()) ((UnityAction<T0>)d)(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (Delegate d in CallsSnapshot()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }
}

namespace UnityEditor.Events
{
    /// <summary>The editor's part: a listener kept with the scene or prefab (the method of a script, by its name).</summary>
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEngine.Events.UnityEvent unityEvent, UnityEngine.Events.UnityAction call)
        {
            unityEvent.AddPersistentCall((UnityEngine.Object)call.Target, call.Method.Name);
        }

        public static void AddBoolPersistentListener(UnityEngine.Events.UnityEventBase unityEvent, UnityEngine.Events.UnityAction<bool> call, bool argument)
        {
            unityEvent.AddPersistentCall((UnityEngine.Object)call.Target, call.Method.Name, argument);
        }

        /// <summary>A listener that takes the event's argument (a toggle's state).</summary>
        public static void AddPersistentListener<T0>(UnityEngine.Events.UnityEvent<T0> unityEvent, UnityEngine.Events.UnityAction<T0> call)
        {
            unityEvent.AddPersistentCall((UnityEngine.Object)call.Target, call.Method.Name);
        }
    }
}
