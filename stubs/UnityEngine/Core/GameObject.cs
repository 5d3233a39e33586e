// Stand-in for the Unity engine: UnityEngine.GameObject (components, activation, tags, lookup by path).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_all = new List<GameObject>();
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_dontDestroyOnLoad;
        Transform m_transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            base.name = name ?? "";
            bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            m_transform = rect ? new RectTransform() : new Transform();
            AttachComponent(m_transform);
            s_all.Add(this);
            foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// This stub accepts any string as a tag, unlike Unity, which rejects a tag not defined in
        /// the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored here, unlike Unity, which rejects a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.parent)
                    if (!t.gameObject.m_activeSelf) return false;
                return !m_destroyed;
            }
        }
        public bool CompareTag(string t) { return tag == t; }
        /// <summary>
        /// This always gives the scene that is active at the moment of the call. In Unity an object
        /// belongs to the scene it was loaded or created in, or to the DontDestroyOnLoad scene.
        /// </summary>
        public Scene scene { get { return SceneManager.GetActiveScene(); } }

        internal void ReplaceTransform(Transform t)
        {
            int i = m_components.IndexOf(m_transform);
            t.m_gameObject = this;
            t.CopyLocalFrom(m_transform);
            Transform oldParent = m_transform.parent;
            foreach (Transform child in m_transform.m_children.ToArray()) child.m_parent = t;
            t.m_children.AddRange(m_transform.m_children);
            m_transform.m_children.Clear();
            if (oldParent != null) { int si = oldParent.m_children.IndexOf(m_transform); oldParent.m_children[si] = t; t.m_parent = oldParent; }
            m_components[i] = t;
            m_transform.m_destroyed = true;
            m_transform = t;
        }

        void AttachComponent(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(RectTransform).IsAssignableFrom(type))
            {
                if (!(m_transform is RectTransform)) ReplaceTransform(new RectTransform());
                return m_transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
                foreach (Type rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            var c = (Component)Activator.CreateInstance(type, true);
            InitSerializedDefaults(c);
            AttachComponent(c);
            if (c is Behaviour b) EngineLoop.Register(b);
            if (activeInHierarchy && c is MonoBehaviour mb) mb.DoAwakeAndEnable();
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components) if (c && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in m_components) if (c && c.GetType().Name == type) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() { return m_components.Where(c => c && c is T).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return m_components.Where(c => c && type.IsInstanceOfType(c)).ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return (Component)CollectInChildren(type, includeInactive).FirstOrDefault();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return CollectInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return CollectInChildren(type, includeInactive).Cast<Component>().ToArray(); }

        IEnumerable<object> CollectInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (Component c in m_components) if (c && type.IsInstanceOfType(c)) yield return c;
            foreach (Transform child in m_transform.m_children.ToArray())
                foreach (object c in child.gameObject.CollectInChildren(type, includeInactive)) yield return c;
        }

        public T GetComponentInParent<T>() { return GetComponentsInParent<T>(false).FirstOrDefault(); }
        public T GetComponentInParent<T>(bool includeInactive) { return GetComponentsInParent<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            for (Transform t = m_transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    result.AddRange(t.gameObject.GetComponents<T>());
            return result.ToArray();
        }

        // ---- activation ----
        public void SetActive(bool value)
        {
            if (m_activeSelf == value || m_destroyed) return;
            bool wasActive = activeInHierarchy;
            m_activeSelf = value;
            bool nowActive = activeInHierarchy;
            if (wasActive != nowActive) PropagateActivation(nowActive);
        }

        internal void PropagateActivation(bool active)
        {
            foreach (Component c in m_components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || !c) continue;
                if (active) mb.DoAwakeAndEnable();
                else mb.DoDisable(true);
            }
            foreach (Transform child in m_transform.m_children.ToArray())
                if (child && child.gameObject.m_activeSelf) child.gameObject.PropagateActivation(active);
        }

        // ---- cloning ----
        internal GameObject CloneHierarchy(Dictionary<object, object> map)
        {
            var clone = new GameObject(name);
            clone.m_activeSelf = m_activeSelf;
            clone.tag = tag; clone.layer = layer;
            if (m_transform is RectTransform) clone.ReplaceTransform(new RectTransform());
            map[this] = clone;
            map[m_transform] = clone.m_transform;
            foreach (Component c in m_components)
            {
                if (c is Transform || !c) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.AttachComponent(cc);
                if (cc is Behaviour b) { b.m_enabled = ((Behaviour)c).m_enabled; EngineLoop.Register(b); }
                map[c] = cc;
            }
            foreach (Transform child in m_transform.m_children)
            {
                if (!child) continue;
                GameObject cg = child.gameObject.CloneHierarchy(map);
                cg.m_transform.m_parent = clone.m_transform;
                clone.m_transform.m_children.Add(cg.m_transform);
            }
            return clone;
        }

        // ---- destruction ----
        internal void DestroyGameObject()
        {
            if (m_destroyed) return;
            // As in the engine, the whole hierarchy is switched off (OnDisable, its parts still there) before any of it is
            // destroyed.
            if (activeInHierarchy) PropagateActivation(false);
            DestroyHierarchy();
        }

        void DestroyHierarchy()
        {
            if (m_destroyed) return;
            foreach (Transform child in m_transform.m_children.ToArray()) if (child) child.gameObject.DestroyHierarchy();
            foreach (Component c in m_components.ToArray())
                if (c is MonoBehaviour mb) mb.DoDestroy();
            if (m_transform.parent != null) m_transform.parent.m_children.Remove(m_transform);
            m_transform.m_parent = null;
            foreach (Component c in m_components) { c.m_destroyed = true; if (c is Behaviour b) EngineLoop.Unregister(b); }
            m_destroyed = true;
            s_all.Remove(this);
        }

        internal void RemoveComponent(Component c) { m_components.Remove(c); }

        // ---- lookup ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in s_all.ToArray())
            {
                if (!go || !go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.m_transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.parent;
                    ok = t != null && t.name == parts[i];
                }
                if (ok && (!rooted || t.parent == null)) return go;
            }
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An undefined tag gives an empty array here, unlike Unity, which throws for a tag not
            // defined in the project.
            return s_all.Where(go => go && go.activeInHierarchy && go.tag == tag).ToArray();
        }


        // ---- messages ----
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in m_components.ToArray())
                if (c is MonoBehaviour mb && mb) received |= mb.InvokeByName(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options are passed down but never acted on, so no error is logged when nothing
            // in the hierarchy receives the message. Unity logs one under RequireReceiver.
            SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
            foreach (Transform child in m_transform.m_children.ToArray()) child.gameObject.BroadcastMessage(methodName, value, options);
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
