// Stand-in for the Unity engine: UnityEngine.MonoBehaviour (message methods, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_started, m_startPending;
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

        // ---- message methods, found by name as the engine does ----
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (s_methods)
            {
                if (s_methods.TryGetValue((type, name), out MethodInfo m)) return m;
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition) { m = mi; break; }
                    if (m != null) break;
                }
                s_methods[(type, name)] = m;
                return m;
            }
        }

        internal object Call(string name, params object[] args)
        {
            MethodInfo m = FindMethod(GetType(), name);
            if (m == null) return null;
            object[] a = m.GetParameters().Length == 0 ? null : new[] { args.Length > 0 ? args[0] : null };
            try { return m.Invoke(this, a); }
            catch (TargetInvocationException e) { Debug.ReportUncaught(e.InnerException ?? e); return null; }
        }

        internal bool InvokeByName(string name, object value)
        {
            MethodInfo m = FindMethod(GetType(), name);
            if (m == null) return false;
            try { m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }); }
            catch (TargetInvocationException e) { Debug.ReportUncaught(e.InnerException ?? e); }
            return true;
        }

        internal void DoAwakeAndEnable()
        {
            if (m_destroyed) return;
            if (EngineLoop.s_loadingScene) { EngineLoop.s_deferredAwake.Add(this); return; }
            if (!m_awoken)
            {
                m_awoken = true;
                Call("Awake");
                if (m_destroyed || !gameObject.activeInHierarchy) return;
            }
            if (!m_enabled) return;
            Call("OnEnable");
            if (!m_started && !m_startPending) { m_startPending = true; EngineLoop.QueueStart(this); }
        }

        internal void RunStart()
        {
            m_startPending = false;
            if (m_started || m_destroyed || !isActiveAndEnabled) return;
            m_started = true;
            object r = Call("Start");
            if (r is IEnumerator e) StartCoroutine(e);
        }

        internal void DoDisable(bool gameObjectDeactivated)
        {
            if (!m_awoken || !m_enabled) return;
            Call("OnDisable");
            if (gameObjectDeactivated) StopAllCoroutines();
        }

        internal void DoDestroy()
        {
            StopAllCoroutines();
            CancelInvoke();
            if (m_awoken) Call("OnDestroy");
        }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            m_coroutines.Add(c);
            c.Step();
            return c;
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var c = StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }));
            if (c != null) c.m_methodName = methodName;
            return c;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in m_coroutines.ToArray()) if (c.m_root == routine) c.Stop();
        }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in m_coroutines.ToArray()) if (c.m_methodName == methodName) c.Stop();
        }
        public void StopAllCoroutines() { foreach (Coroutine c in m_coroutines.ToArray()) c.Stop(); }

        // ---- Invoke ----
        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }
        /// <summary>
        /// Here a repeatRate of zero or less gives a single call; Unity rejects such a rate with an
        /// exception.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { EngineLoop.CancelInvokes(this, null); }
        public void CancelInvoke(string methodName) { EngineLoop.CancelInvokes(this, methodName); }
        public bool IsInvoking() { return EngineLoop.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return EngineLoop.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
