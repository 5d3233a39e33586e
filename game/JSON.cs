/*
 * Encodes through a recursive Write that picks a form by runtime type. Decodes with a small
 * recursive-descent Parser that moves one index through the text and reports failure by returning
 * false instead of throwing. Parse accepts one value with optional surrounding whitespace and
 * turns any syntax error or trailing text into null. Encoding does not keep every type: dictionary
 * keys become strings, enums become numbers, dates become ISO strings and plain objects become
 * tables.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

// The game's JSON codec for Hashtable/ArrayList data (server replies, configs, the local state
// summary). Objects decode to Hashtable, arrays to ArrayList, numbers to float (callers cast
// with (float)), true/false to bool. A text that is not a JSON object decodes to null.
public static class JSON
{
    public static Hashtable JsonDecode(string json)
    {
        // A valid top-level array or scalar also yields null here because of the as-cast.
        return Parse(json) as Hashtable;
    }

    // Any JSON value (table, list, string, float, bool), or null when the text is not JSON.
    internal static object Parse(string json)
    {
        if (json == null)
            return null;
        Parser parser = new Parser(json);
        object value;
        // Parse("null") also returns null, so a JSON null cannot be told apart from bad input.
        if (!parser.TryValue(out value))
            return null;
        parser.SkipWhite();
        // Trailing text rejects the whole input, so "{} x" gives null.
        return parser.AtEnd ? value : null;
    }

    public static string JsonEncode(object value)
    {
        StringBuilder builder = new StringBuilder();
        Write(builder, value);
        return builder.ToString();
    }

    private static void Write(StringBuilder sb, object value)
    {
        // Case order matters: string and IDictionary must come before IEnumerable, since both are
        // enumerable, and float and double before the general numeric case.
        switch (value)
        {
            case null: sb.Append("null"); return;
            case string s: WriteString(sb, s); return;
            case bool b: sb.Append(b ? "true" : "false"); return;
            case char c: WriteString(sb, c.ToString()); return;
            case Enum e: sb.Append(Convert.ToInt64(e).ToString(CultureInfo.InvariantCulture)); return;
            // The float is widened and written in round-trip form, so 0.1f becomes
            // 0.10000000149011612, which float parsing reads back as the same float.
            case float f: sb.Append(((double)f).ToString("R", CultureInfo.InvariantCulture)); return;
            case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); return;
            // Covers the remaining integer types and decimal by TypeCode range. Char was handled
            // above as a one-character string, and DateTime falls outside the range and reaches
            // its own case.
            case IConvertible n when n.GetTypeCode() >= TypeCode.SByte && n.GetTypeCode() <= TypeCode.Decimal:
                sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture)); return;
            case DateTime date: WriteString(sb, date.ToString("o", CultureInfo.InvariantCulture)); return;
            case IDictionary table:
            {
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry entry in table)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    // Every key is written as a string, so an int-keyed table with key 3 comes
                    // back keyed "3".
                    WriteString(sb, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    sb.Append(':');
                    Write(sb, entry.Value);
                }
                sb.Append('}');
                return;
            }
            // Arrays, ArrayLists and other enumerables all become JSON arrays.
            case IEnumerable list:
            {
                sb.Append('[');
                bool first = true;
                foreach (object item in list)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    Write(sb, item);
                }
                sb.Append(']');
                return;
            }
            default:
            {
                // Other objects (such as Coins.Item.Reward kept in a config table) are written by
                // their public fields, so they read back as a table.
                sb.Append('{');
                bool first = true;
                // Only public instance fields are written; properties are not.
                foreach (var field in value.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
                {
                    if (!first) sb.Append(',');
                    first = false;
                    WriteString(sb, field.Name);
                    sb.Append(':');
                    Write(sb, field.GetValue(value));
                }
                sb.Append('}');
                return;
            }
        }
    }

    private static void WriteString(StringBuilder sb, string s)
    {
        sb.Append('"');
        foreach (char c in s)
        {
            switch (c)
            {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\b': sb.Append("\\b"); break;
                case '\f': sb.Append("\\f"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                default:
                    if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                    else sb.Append(c);
                    break;
            }
        }
        sb.Append('"');
    }

    /// <summary>
    /// Holds the text and one read position i shared by all methods. Each Try method starts at i
    /// and leaves i after what it consumed. After a false return the position is left mid-text and
    /// the whole parse is abandoned.
    /// </summary>
    private sealed class Parser
    {
        private readonly string s;
        private int i;

        public Parser(string text) { s = text; }

        public bool AtEnd { get { return i >= s.Length; } }

        public void SkipWhite()
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
        }

        public bool TryValue(out object value)
        {
            value = null;
            SkipWhite();
            if (AtEnd) return false;
            char c = s[i];
            if (c == '{') return TryObject(out value);
            if (c == '[') return TryArray(out value);
            if (c == '"')
            {
                string str;
                bool ok = TryString(out str);
                value = str;
                return ok;
            }
            if (Word("true")) { value = true; return true; }
            if (Word("false")) { value = false; return true; }
            // Literals are matched case-sensitively without checking the next character, so
            // "trueX" reads true and leaves X, which then fails in the surrounding context.
            if (Word("null")) { value = null; return true; }
            return TryNumber(out value);
        }

        private bool Word(string word)
        {
            // CompareOrdinal with a length stops at the end of s, so a shorter remainder compares
            // unequal instead of throwing.
            if (string.CompareOrdinal(s, i, word, 0, word.Length) != 0) return false;
            i += word.Length;
            return true;
        }

        private bool TryObject(out object value)
        {
            value = null;
            Hashtable table = new Hashtable();
            // Skips the '{' that TryValue saw.
            i++;
            SkipWhite();
            if (i < s.Length && s[i] == '}') { i++; value = table; return true; }
            while (true)
            {
                SkipWhite();
                string key;
                // Keys must be quoted strings, so {a:1} fails.
                if (AtEnd || s[i] != '"' || !TryString(out key)) return false;
                SkipWhite();
                if (AtEnd || s[i] != ':') return false;
                i++;
                object item;
                if (!TryValue(out item)) return false;
                // A repeated key keeps its last value.
                table[key] = item;
                SkipWhite();
                if (AtEnd) return false;
                // A comma must be followed by another pair, so a trailing comma as in {"a":1,}
                // fails at the key check.
                if (s[i] == ',') { i++; continue; }
                if (s[i] == '}') { i++; value = table; return true; }
                return false;
            }
        }

        private bool TryArray(out object value)
        {
            value = null;
            ArrayList list = new ArrayList();
            i++;
            SkipWhite();
            if (i < s.Length && s[i] == ']') { i++; value = list; return true; }
            while (true)
            {
                object item;
                if (!TryValue(out item)) return false;
                list.Add(item);
                SkipWhite();
                if (AtEnd) return false;
                // "[1,]" fails because TryValue then meets ']', which TryNumber does not accept.
                if (s[i] == ',') { i++; continue; }
                if (s[i] == ']') { i++; value = list; return true; }
                return false;
            }
        }

        private bool TryString(out string value)
        {
            value = null;
            StringBuilder sb = new StringBuilder();
            i++;
            while (i < s.Length)
            {
                char c = s[i++];
                // The closing quote ends the string; reaching the end of the text first returns
                // false.
                if (c == '"') { value = sb.ToString(); return true; }
                if (c != '\\') { sb.Append(c); continue; }
                if (i >= s.Length) return false;
                char e = s[i++];
                switch (e)
                {
                    case '"': sb.Append('"'); break;
                    case '\\': sb.Append('\\'); break;
                    case '/': sb.Append('/'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        int code;
                        if (i + 4 > s.Length || !int.TryParse(s.Substring(i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code)) return false;
                        sb.Append((char)code);
                        i += 4;
                        break;
                    // Any other escape letter is rejected.
                    default: return false;
                }
            }
            return false;
        }

        private bool TryNumber(out object value)
        {
            value = null;
            int start = i;
            while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
            float number;
            if (i == start || !float.TryParse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return false;
            // Every number is a float: "3" gives 3f, and 16777217 comes back as 16777216 because a
            // float keeps 24 bits of mantissa.
            value = number;
            return true;
        }
    }
}
