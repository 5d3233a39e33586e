// Stand-in for the engine's Java bridge (UnityEngine.AndroidJavaObject, AndroidJavaClass): there is no Java here, so each call
// is only recorded (class, member, arguments) and answers a plain value: a Java object is another such recording object,
// a string is empty, anything else is its type's default (false, 0), unless a test has set the member's answer. The
// publisher SDK's activity answers as the phone's SDK does, by messages to the "Renvevo" object on the next frames: a
// payment gets its order's number and then "not paid", an order's check "not paid".
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public struct JavaCall
        {
            public string ClassName, Member;
            public object[] Args;
            public override string ToString() { return ClassName + "." + Member + "(" + string.Join(", ", Args) + ")"; }
        }

        static readonly List<JavaCall> s_calls = new List<JavaCall>();
        // The latest calls made across the bridge, oldest first (at most 500).
        public static IReadOnlyList<JavaCall> Calls { get { return s_calls; } }

        readonly string m_className;

        // Answers a test has set, by member (the SDK's channel), kept until it clears them.
        public static readonly Dictionary<string, object> Answers = new Dictionary<string, object>();

        public AndroidJavaObject(string className, params object[] args) { m_className = className; Record("<new>", args); }

        protected void Record(string member, object[] args)
        {
            lock (s_calls)
            {
                if (s_calls.Count >= 500) s_calls.RemoveAt(0);
                s_calls.Add(new JavaCall { ClassName = m_className, Member = member, Args = args ?? new object[0] });
            }
        }

        public void Call(string methodName, params object[] args)
        {
            Record(methodName, args);
            if (m_className != "currentActivity") return;
            if (methodName == "pay")
                Send("ReturnOrderNo", "{\"code\":0,\"msg\":\"" + Guid.NewGuid().ToString("N") + "\"}", () => Send("PayCallback", "{\"code\":33,\"msg\":\"not paid\"}"));
            else if (methodName == "checkPay")
                Send("PayCallback", "{\"code\":102,\"msg\":\"not paid\"}");
        }

        // A message of the phone's SDK to the "Renvevo" object on the next frame, then what follows it.
        static void Send(string message, string json, Action then = null)
        {
            EngineLoop.Post(() => { GameObject.Find("Renvevo")?.SendMessage(message, json, SendMessageOptions.DontRequireReceiver); then?.Invoke(); });
        }

        public T Call<T>(string methodName, params object[] args) { Record(methodName, args); return Answer<T>(methodName); }
        public T Get<T>(string fieldName) { Record(fieldName, null); return Answer<T>(fieldName); }
        public void CallStatic(string methodName, params object[] args) { Record(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { Record(methodName, args); return Answer<T>(methodName); }
        public T GetStatic<T>(string fieldName) { Record(fieldName, null); return Answer<T>(fieldName); }

        static T Answer<T>(string member)
        {
            if (Answers.TryGetValue(member, out object set)) return (T)set;
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(member);
            if (typeof(T) == typeof(string)) return (T)(object)string.Empty;
            return default(T);
        }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
