// Stand-in core shared by the JSON stand-ins (SimpleJSON's JSON, MiniJSON, YMMJSONUtils' JSONEncoder): one reader and one writer
// over Hashtable (objects), ArrayList (arrays), string, bool, null and numbers.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace PluginStandIns
{
    internal static class JsonText
    {
        // Reads one JSON value; number turns the text of a number into its value. Throws FormatException on bad text.
        internal static object Parse(string json, Func<string, object> number)
        {
            int i = 0;
            object value = ReadValue(json, ref i, number);
            SkipSpace(json, ref i);
            if (i != json.Length) throw Bad(i);
            return value;
        }

        static FormatException Bad(int at) { return new FormatException("bad JSON at " + at); }

        static void SkipSpace(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

        static object ReadValue(string s, ref int i, Func<string, object> number)
        {
            SkipSpace(s, ref i);
            if (i >= s.Length) throw Bad(i);
            char c = s[i];
            if (c == '{')
            {
                var table = new Hashtable();
                i++; SkipSpace(s, ref i);
                if (i < s.Length && s[i] == '}') { i++; return table; }
                while (true)
                {
                    SkipSpace(s, ref i);
                    if (i >= s.Length || s[i] != '"') throw Bad(i);
                    string key = ReadString(s, ref i);
                    SkipSpace(s, ref i);
                    if (i >= s.Length || s[i++] != ':') throw Bad(i);
                    table[key] = ReadValue(s, ref i, number);
                    SkipSpace(s, ref i);
                    if (i < s.Length && s[i] == ',') { i++; continue; }
                    if (i < s.Length && s[i] == '}') { i++; return table; }
                    throw Bad(i);
                }
            }
            if (c == '[')
            {
                var list = new ArrayList();
                i++; SkipSpace(s, ref i);
                if (i < s.Length && s[i] == ']') { i++; return list; }
                while (true)
                {
                    list.Add(ReadValue(s, ref i, number));
                    SkipSpace(s, ref i);
                    if (i < s.Length && s[i] == ',') { i++; continue; }
                    if (i < s.Length && s[i] == ']') { i++; return list; }
                    throw Bad(i);
                }
            }
            if (c == '"') return ReadString(s, ref i);
            if (Word(s, ref i, "true")) return true;
            if (Word(s, ref i, "false")) return false;
            if (Word(s, ref i, "null")) return null;
            int start = i;
            while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
            if (i == start) throw Bad(i);
            return number(s.Substring(start, i - start));
        }

        static bool Word(string s, ref int i, string word)
        {
            if (string.CompareOrdinal(s, i, word, 0, word.Length) != 0) return false;
            i += word.Length;
            return true;
        }

        static string ReadString(string s, ref int i)
        {
            var sb = new StringBuilder();
            i++;
            while (i < s.Length)
            {
                char c = s[i++];
                if (c == '"') return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                if (i >= s.Length) break;
                char e = s[i++];
                switch (e)
                {
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        if (i + 4 > s.Length) throw Bad(i);
                        sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        i += 4;
                        break;
                    default: sb.Append(e); break;
                }
            }
            throw Bad(i);
        }

        // Writes a value: dictionaries as objects, other enumerables as arrays, enums as their numbers,
        // and any other object as an object of its public fields.
        internal static string Write(object value)
        {
            var sb = new StringBuilder();
            WriteValue(sb, value, 0);
            return sb.ToString();
        }

        static void WriteValue(StringBuilder sb, object value, int depth)
        {
            if (depth > 64) throw new InvalidOperationException("JSON nesting too deep (a cycle?)");
            switch (value)
            {
                case null: sb.Append("null"); return;
                case string s: WriteString(sb, s); return;
                case char ch: WriteString(sb, ch.ToString()); return;
                case bool b: sb.Append(b ? "true" : "false"); return;
                case Enum e: sb.Append(Convert.ToInt64(e, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)); return;
                case float f: sb.Append(float.IsNaN(f) || float.IsInfinity(f) ? "null" : f.ToString("R", CultureInfo.InvariantCulture)); return;
                case double d: sb.Append(double.IsNaN(d) || double.IsInfinity(d) ? "null" : d.ToString("R", CultureInfo.InvariantCulture)); return;
                case IConvertible n when value.GetType().IsPrimitive || value is decimal: sb.Append(n.ToString(CultureInfo.InvariantCulture)); return;
                case IDictionary map:
                    sb.Append('{');
                    bool first = true;
                    foreach (DictionaryEntry entry in map)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        WriteString(sb, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                        sb.Append(':');
                        WriteValue(sb, entry.Value, depth + 1);
                    }
                    sb.Append('}');
                    return;
                case IEnumerable items:
                    sb.Append('[');
                    bool head = true;
                    foreach (object item in items)
                    {
                        if (!head) sb.Append(',');
                        head = false;
                        WriteValue(sb, item, depth + 1);
                    }
                    sb.Append(']');
                    return;
            }
            sb.Append('{');
            bool firstField = true;
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (!firstField) sb.Append(',');
                firstField = false;
                WriteString(sb, field.Name);
                sb.Append(':');
                WriteValue(sb, field.GetValue(value), depth + 1);
            }
            sb.Append('}');
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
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
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
