// Stand-in for the Unity engine: UnityEngine.Object (identity, null-on-destroy, Instantiate, Destroy, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId = 1;
        readonly int m_instanceId = s_nextId++;
        string m_name = "";
        internal bool m_destroyed;
        internal bool m_destroyPending;

        public string name
        {
            get { return this is Component c && !c.m_destroyed && c.m_gameObject != null ? c.m_gameObject.name : m_name; }
            set { if (this is Component c && c.m_gameObject != null) c.m_gameObject.name = value; else m_name = value ?? ""; }
        }


        public int GetInstanceID() { return m_instanceId; }

        public override int GetHashCode() { return m_instanceId; }
        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && !IsAlive(this)); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xa = IsAlive(x), ya = IsAlive(y);
            if (!xa || !ya) return xa == ya;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object o) { return IsAlive(o); }

        // ---- destruction ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            if (t > 0f) { EngineLoop.Schedule(t, () => Destroy(obj)); return; }
            if (EngineLoop.InFrame) { obj.m_destroyPending = true; EngineLoop.QueueDestroy(obj); }
            else DestroyNow(obj);
        }
        public static void DestroyImmediate(Object obj) { if (IsAlive(obj)) DestroyNow(obj); }
        /// <summary>
        /// The allowDestroyingAssets flag is ignored in this stub. Unity refuses to destroy an
        /// asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }

        internal static void DestroyNow(Object obj)
        {
            if (!IsAlive(obj)) return;
            // Destroying a Transform here destroys its whole GameObject, unlike Unity, which
            // refuses to destroy a Transform component and logs an error.
            if (obj is GameObject go) go.DestroyGameObject();
            else if (obj is Transform tr) { if (tr.gameObject != null) tr.gameObject.DestroyGameObject(); }
            else if (obj is Component c) c.DestroyComponent();
            else obj.m_destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_dontDestroyOnLoad = true;
        }

        // ---- finding ----
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var result = new List<Object>();
            foreach (GameObject go in GameObject.s_all.ToArray())
            {
                if (!go || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (Component c in go.m_components)
                    if (c && type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) result.Add(c);
            }
            // As in the engine, the array's own type is the type asked for, so callers may cast it.
            Array typed = Array.CreateInstance(type, result.Count);
            for (int i = 0; i < result.Count; i++) typed.SetValue(result[i], i);
            return (Object[])typed;
        }

        // ---- instantiation ----
        public static T Instantiate<T>(T original) where T : Object { return (T)CloneObject(original, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)CloneObject(original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Instantiate(original, position, rotation, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T clone = (T)CloneObject(original, parent, true);
            Transform t = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return clone;
        }
        public static Object Instantiate(Object original) { return CloneObject(original, null, false); }
        public static Object Instantiate(Object original, Transform parent) { return CloneObject(original, parent, false); }
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) { return CloneObject(original, parent, worldPositionStays); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Instantiate<Object>(original, position, rotation, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Instantiate<Object>(original, position, rotation, parent); }

        static Object CloneObject(Object original, Transform parent, bool worldPositionStays)
        {
            if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopySerializedFields(original, copy, new Dictionary<object, object>());
                copy.m_name = original.m_name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject cloneGo = sourceGo.CloneHierarchy(map);
            cloneGo.name = sourceGo.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopySerializedFields(pair.Key, pair.Value, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Transform st && pair.Value is Transform ct) ct.CopyLocalFrom(st);
            cloneGo.m_activeSelf = false;
            if (parent != null) cloneGo.transform.SetParent(parent, worldPositionStays);
            cloneGo.SetActive(sourceGo.activeSelf);
            return original is GameObject ? cloneGo : (Object)map[original];
        }

        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (f.IsPublic) return true;
            return f.GetCustomAttribute<SerializeField>() != null;
        }

        // The engine's serializer never leaves a serialized field null: strings are empty, arrays and
        // lists are empty, and [Serializable] classes are made (to a depth of ten, as the engine does).
        internal static void InitSerializedDefaults(object obj, int depth = 0)
        {
            if (depth > 9) return;
            foreach (FieldInfo f in AllFields(obj.GetType()))
            {
                if (!IsSerializedField(f) || f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
                object value = f.GetValue(obj);
                Type t = f.FieldType;
                if (value != null)
                {
                    if (!t.IsValueType && IsSerializableClass(t) && depth < 9) InitSerializedDefaults(value, depth + 1);
                    continue;
                }
                if (t == typeof(string)) f.SetValue(obj, "");
                else if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(obj, Activator.CreateInstance(t));
                else if (IsSerializableClass(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    object made = Activator.CreateInstance(t, true);
                    f.SetValue(obj, made);
                    InitSerializedDefaults(made, depth + 1);
                }
            }
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && t.GetCustomAttribute<SerializableAttribute>() != null && t.Namespace?.StartsWith("System") != true && !t.IsGenericType;
        }

        internal static IEnumerable<FieldInfo> AllFields(Type t)
        {
            for (; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static void CopySerializedFields(object from, object to, Dictionary<object, object> map)
        {
            if (from is Object) foreach (FieldInfo f in AllFields(from.GetType()))
            {
                if (f.DeclaringType.Assembly == typeof(Object).Assembly) { if (!f.IsNotSerialized && !f.IsStatic && !f.IsInitOnly && f.Name.StartsWith("m_serialized")) f.SetValue(to, CopyValue(f.GetValue(from), map, 0)); continue; }
                if (IsSerializedField(f)) f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            if (depth > 8 || value is Delegate) return value;
            Type t = value.GetType();
            if (t.IsArray)
            {
                Array src = (Array)value;
                Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) dst.SetValue(CopyValue(src.GetValue(i), map, depth + 1), i);
                return dst;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList src = (IList)value;
                IList dst = (IList)Activator.CreateInstance(t);
                foreach (object item in src) dst.Add(CopyValue(item, map, depth + 1));
                return dst;
            }
            // A serializable class or struct of the game's is copied field by field (its references pointed into the copy).
            if (!t.IsSerializable || t.Namespace?.StartsWith("System") == true || (t.IsValueType && t.Assembly == typeof(Object).Assembly)) return value;
            object copy = t.IsValueType ? Activator.CreateInstance(t) : Activator.CreateInstance(t, true);
            foreach (FieldInfo f in AllFields(t))
                if (!f.IsStatic && !f.IsLiteral) f.SetValue(copy, IsSerializedField(f) ? CopyValue(f.GetValue(value), map, depth + 1) : f.GetValue(value));
            return copy;
        }
    }
}
