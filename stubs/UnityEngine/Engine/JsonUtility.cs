// Stand-in for the Unity engine: JsonUtility (Unity's serialization rules: public and [SerializeField] fields of [Serializable] types, arrays and Lists, enums as numbers; no properties or dictionaries).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Writes objects to JSON by reflection over the fields chosen by Fields, and reads JSON
    /// through Reader into dictionaries, lists, strings and Number text that Convert then maps onto
    /// field types, filling a new instance.
    /// </summary>
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            if (IsLeaf(obj.GetType()) || obj is IList) throw new ArgumentException("JSON must represent an object type.");
            var sb = new StringBuilder();
            WriteObject(sb, obj, prettyPrint, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object target = New(type);
            Populate(ParseRoot(json), ref target, type);
            return target;
        }


        static object ParseRoot(string json)
        {
            var r = new Reader(json);
            object v = r.Value();
            r.End();
            if (!(v is Dictionary<string, object>)) throw new ArgumentException("JSON must represent an object type.");
            return v;
        }

        // ---- which fields are serialized ----
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] Fields(Type t)
        {
            lock (s_fields)
            {
                if (s_fields.TryGetValue(t, out FieldInfo[] f)) return f;
                var chain = new List<Type>();
                for (Type b = t; b != null && b != typeof(object) && b != typeof(ValueType) && b != typeof(Object); b = b.BaseType) chain.Insert(0, b);
                f = chain.SelectMany(b => b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(x => !x.IsInitOnly && !x.IsLiteral && !x.IsDefined(typeof(NonSerializedAttribute))
                                && (x.IsPublic || x.IsDefined(typeof(SerializeField))) && CanSerialize(x.FieldType))
                    .ToArray();
                s_fields[t] = f;
                return f;
            }
        }

        static bool IsLeaf(Type t) { return t.IsPrimitive || t.IsEnum || t == typeof(string); }
        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
        static Type ElementType(Type t) { return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]; }

        static bool CanSerialize(Type t)
        {
            if (IsLeaf(t)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if ((t.IsArray && t.GetArrayRank() == 1) || IsList(t))
            {
                Type e = ElementType(t);
                return !e.IsArray && !IsList(e) && CanSerialize(e);
            }
            // Fields holding engine objects are left out here, where Unity writes them as an
            // instance ID.
            if (typeof(Object).IsAssignableFrom(t)) return false;
            if (t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition || t.IsPointer) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
        }

        static object New(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            ConstructorInfo c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return c != null ? c.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        // ---- writing ----
        static void WriteObject(StringBuilder sb, object obj, bool pretty, int depth)
        {
            sb.Append('{');
            bool first = true;
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                object v = f.GetValue(obj);
                if (!IsLeaf(f.FieldType) && !f.FieldType.IsArray && !IsList(f.FieldType) && depth >= MaxDepth) continue;
                if (!first) sb.Append(',');
                first = false;
                Indent(sb, pretty, depth + 1);
                WriteString(sb, f.Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, v, f.FieldType, pretty, depth + 1);
            }
            if (!first) Indent(sb, pretty, depth);
            sb.Append('}');
        }

        static void Indent(StringBuilder sb, bool pretty, int depth) { if (pretty) sb.Append('\n').Append(' ', depth * 4); }

        static void WriteValue(StringBuilder sb, object v, Type t, bool pretty, int depth)
        {
            if (t == typeof(string)) { WriteString(sb, (string)v ?? ""); return; }
            if (t.IsEnum) { sb.Append(System.Convert.ToInt64(v, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)); return; }
            if (t == typeof(bool)) { sb.Append((bool)v ? "true" : "false"); return; }
            if (t == typeof(char)) { sb.Append((int)(char)v); return; }
            if (t == typeof(float)) { WriteReal(sb, ((float)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t == typeof(double)) { WriteReal(sb, ((double)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t.IsPrimitive) { sb.Append(System.Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
            if (t.IsArray || IsList(t))
            {
                Type e = ElementType(t);
                sb.Append('[');
                int i = 0;
                if (v != null && depth < MaxDepth + 1)
                    foreach (object item in (IList)v)
                    {
                        if (i++ > 0) sb.Append(',');
                        Indent(sb, pretty, depth + 1);
                        WriteValue(sb, item, e, pretty, depth + 1);
                    }
                if (i > 0) Indent(sb, pretty, depth);
                sb.Append(']');
                return;
            }
            WriteObject(sb, v ?? New(t), pretty, depth);
        }

        static void WriteReal(StringBuilder sb, string s)
        {
            if (s == "NaN" || s.Contains("Infinity")) { sb.Append(s.StartsWith("-") ? "-Infinity" : s); return; }
            sb.Append(s);
            if (s.IndexOfAny(new[] { '.', 'E', 'e' }) < 0) sb.Append(".0");
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            sb.Append('"');
        }

        // ---- reading into objects: fields absent from the JSON keep their values ----
        static void Populate(object json, ref object target, Type t)
        {
            if (!(json is Dictionary<string, object> map)) return;
            foreach (FieldInfo f in Fields(t))
            {
                if (!map.TryGetValue(f.Name, out object jv)) continue;
                f.SetValue(target, Convert(jv, f.FieldType, f.GetValue(target)));
            }
        }

        static object Convert(object jv, Type t, object existing)
        {
            if (t == typeof(string)) return jv is string s ? s : (jv is Number n0 ? n0.Text : (jv == null ? null : existing));
            if (t == typeof(bool)) return jv is bool b ? b : (jv is Number nb ? nb.Text != "0" : existing);
            if (t.IsEnum)
            {
                if (jv is Number ne) return Enum.ToObject(t, long.Parse(ne.Text, NumberStyles.Float, CultureInfo.InvariantCulture));
                if (jv is string se && Enum.TryParse(t, se, out object ev)) return ev;
                return existing;
            }
            if (t.IsPrimitive)
            {
                string text = jv is Number n ? n.Text : jv as string;
                if (text == null) return existing;
                if (t == typeof(float)) return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
                if (t == typeof(double)) return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
                if (t == typeof(char)) return (char)int.Parse(text, CultureInfo.InvariantCulture);
                decimal d = decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
                return System.Convert.ChangeType(decimal.Truncate(d), t, CultureInfo.InvariantCulture);
            }
            if (t.IsArray || IsList(t))
            {
                if (!(jv is List<object> items)) return existing;
                Type e = ElementType(t);
                IList list = t.IsArray ? Array.CreateInstance(e, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                {
                    object v = Convert(items[i], e, IsLeaf(e) ? (e.IsValueType ? Activator.CreateInstance(e) : null) : New(e));
                    if (t.IsArray) list[i] = v; else list.Add(v);
                }
                return list;
            }
            if (!(jv is Dictionary<string, object>)) return existing;
            object target = existing ?? New(t);
            Populate(jv, ref target, t);
            return target;
        }

        // ---- a small JSON reader: objects, arrays, strings, numbers (kept as text), true/false/null ----
        sealed class Number { public string Text; }

        sealed class Reader
        {
            readonly string m_s;
            int m_i;
            public Reader(string s) { m_s = s; }

            Exception Error(string what) { return new ArgumentException("JSON parse error: " + what + " at position " + m_i + "."); }
            void Skip() { while (m_i < m_s.Length && char.IsWhiteSpace(m_s[m_i])) m_i++; }
            char Peek() { Skip(); if (m_i >= m_s.Length) throw Error("unexpected end"); return m_s[m_i]; }
            void Expect(char c) { if (Peek() != c) throw Error("expected '" + c + "'"); m_i++; }
            public void End() { Skip(); if (m_i < m_s.Length) throw Error("unexpected text after the root value"); }

            public object Value()
            {
                char c = Peek();
                if (c == '{')
                {
                    m_i++;
                    var map = new Dictionary<string, object>();
                    if (Peek() == '}') { m_i++; return map; }
                    while (true)
                    {
                        if (Peek() != '"') throw Error("expected a name");
                        string key = String();
                        Expect(':');
                        map[key] = Value();
                        if (Peek() == ',') { m_i++; continue; }
                        Expect('}');
                        return map;
                    }
                }
                if (c == '[')
                {
                    m_i++;
                    var list = new List<object>();
                    if (Peek() == ']') { m_i++; return list; }
                    while (true)
                    {
                        list.Add(Value());
                        if (Peek() == ',') { m_i++; continue; }
                        Expect(']');
                        return list;
                    }
                }
                if (c == '"') return String();
                if (Word("true")) return true;
                if (Word("false")) return false;
                if (Word("null")) return null;
                int start = m_i;
                while (m_i < m_s.Length && "+-0123456789.eEInfinityNa".IndexOf(m_s[m_i]) >= 0) m_i++;
                if (m_i == start) throw Error("unexpected character '" + c + "'");
                return new Number { Text = m_s.Substring(start, m_i - start) };
            }

            bool Word(string w)
            {
                if (string.CompareOrdinal(m_s, m_i, w, 0, w.Length) != 0) return false;
                m_i += w.Length;
                return true;
            }

            string String()
            {
                m_i++;
                var sb = new StringBuilder();
                while (true)
                {
                    if (m_i >= m_s.Length) throw Error("unterminated string");
                    char c = m_s[m_i++];
                    if (c == '"') return sb.ToString();
                    if (c != '\\') { sb.Append(c); continue; }
                    if (m_i >= m_s.Length) throw Error("unterminated string");
                    char e = m_s[m_i++];
                    switch (e)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'u':
                            if (m_i + 4 > m_s.Length) throw Error("bad escape");
                            sb.Append((char)int.Parse(m_s.Substring(m_i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                            m_i += 4;
                            break;
                        default: sb.Append(e); break;
                    }
                }
            }
        }
    }
}
