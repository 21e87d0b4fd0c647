/*
 * Serialises plain .NET values to JSON text and parses JSON back into dictionaries, lists,
 * strings, doubles, booleans and null. Write recurses through WriteValue, with WriteString doing
 * the escaping. Parse drives a recursive descent in which every helper shares the position i by
 * ref and leaves it just past what it consumed. The accessors at the end read the parsed shapes,
 * and O builds an object for writing.
 */
using System;
using Strings = ma.rs;
using System.Text;
using System.Collections.Generic;

namespace RalteRix.Core
{
    /// <summary>Minimal JSON reader/writer - objects, arrays, strings, numbers, booleans, null.
    /// Enough for the tool-server protocol; not a full JSON implementation.</summary>
    public static class Json
    {
        public static string Write(object value)
        {
            var sb = new StringBuilder();
            WriteValue(sb, value);
            return sb.ToString();
        }

        static void WriteValue(StringBuilder sb, object v)
        {
            // Type tests run in order. The string test precedes the IEnumerable test because a
            // string is enumerable. The dictionary test precedes it because a dictionary would
            // otherwise be written as an array of its pairs.
            if (v == null) { sb.Append(Strings.gE()); return; }
            if (v is string s) { WriteString(sb, s); return; }
            if (v is bool b) { sb.Append(b ? Strings.w() : Strings.W()); return; }
            // Numbers are formatted with the invariant culture, so a locale's decimal comma never
            // reaches the output.
            if (v is int i) { sb.Append(i.ToString(System.Globalization.CultureInfo.InvariantCulture)); return; }
            if (v is long l) { sb.Append(l.ToString(System.Globalization.CultureInfo.InvariantCulture)); return; }
            if (v is double d) { sb.Append(d.ToString(Strings.ge(), System.Globalization.CultureInfo.InvariantCulture)); return; }
            if (v is IDictionary<string, object> dict)
            {
                sb.Append('{');
                bool first = true;
                foreach (var kv in dict)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    WriteString(sb, kv.Key);
                    sb.Append(':');
                    WriteValue(sb, kv.Value);
                }
                sb.Append('}');
                return;
            }
            if (v is System.Collections.IEnumerable list)
            {
                sb.Append('[');
                bool first = true;
                foreach (var item in list)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    WriteValue(sb, item);
                }
                sb.Append(']');
                return;
            }
            // Any other value, an enum for example, is written as the string its ToString returns.
            WriteString(sb, v.ToString());
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append(Strings.gF()); break;
                    case '\\': sb.Append(Strings.gf()); break;
                    case '\n': sb.Append(Strings.gG()); break;
                    case '\r': sb.Append(Strings.gg()); break;
                    case '\t': sb.Append(Strings.gH()); break;
                    default:
                        // Other characters below 0x20 are written as Strings.gh() followed by
                        // their code formatted with Strings.gI(). Characters from 0x20 upward,
                        // non-ASCII included, pass through unescaped.
                        if (c < 0x20) sb.Append(Strings.gh() + ((int)c).ToString(Strings.gI()));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        // ---------------------------------------------------------------- parser

        public static object Parse(string text)
        {
            int i = 0;
            object v = ParseValue(text, ref i);
            SkipWs(text, ref i);
            // The whole text must be one value. Only whitespace may follow it; otherwise the
            // exception reports the offset where the extra text starts.
            if (i != text.Length) throw new FormatException(Strings.gi() + i);
            return v;
        }

        static void SkipWs(string t, ref int i)
        {
            while (i < t.Length && char.IsWhiteSpace(t[i])) i++;
        }

        static object ParseValue(string t, ref int i)
        {
            SkipWs(t, ref i);
            if (i >= t.Length) throw new FormatException(Strings.gJ());
            char c = t[i];
            if (c == '{')
            {
                var obj = new Dictionary<string, object>();
                i++;
                SkipWs(t, ref i);
                // An empty object is handled before the loop because the loop always expects a
                // key. A trailing comma before } therefore fails in ParseString's Expect.
                if (i < t.Length && t[i] == '}') { i++; return obj; }
                while (true)
                {
                    SkipWs(t, ref i);
                    string key = ParseString(t, ref i);
                    SkipWs(t, ref i);
                    Expect(t, ref i, ':');
                    // A repeated key overwrites the earlier value, so the last occurrence wins.
                    obj[key] = ParseValue(t, ref i);
                    SkipWs(t, ref i);
                    if (i < t.Length && t[i] == ',') { i++; continue; }
                    break;
                }
                Expect(t, ref i, '}');
                return obj;
            }
            if (c == '[')
            {
                var arr = new List<object>();
                i++;
                SkipWs(t, ref i);
                if (i < t.Length && t[i] == ']') { i++; return arr; }
                while (true)
                {
                    arr.Add(ParseValue(t, ref i));
                    SkipWs(t, ref i);
                    if (i < t.Length && t[i] == ',') { i++; continue; }
                    break;
                }
                Expect(t, ref i, ']');
                return arr;
            }
            if (c == '"') return ParseString(t, ref i);
            // The literals are matched ordinally at i against the same tokens WriteValue emits, so
            // written booleans and nulls read back unchanged.
            if (Match(t, ref i, Strings.w())) return true;
            if (Match(t, ref i, Strings.W())) return false;
            if (Match(t, ref i, Strings.gE())) return null;

            // Anything else is read as a number. The run of characters found in Strings.gj() goes
            // to double.Parse, so every number, including one written from an int or long, comes
            // back as a double.
            int start = i;
            while (i < t.Length && Strings.gj().IndexOf(t[i]) >= 0) i++;
            if (i == start) throw new FormatException(Strings.gK() + c + Strings.gk() + i);
            return double.Parse(t.Substring(start, i - start), System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture);
        }

        static bool Match(string t, ref int i, string word)
        {
            // On a mismatch i stays where it was, so ParseValue can try the next literal from the
            // same position.
            if (string.CompareOrdinal(t, i, word, 0, word.Length) != 0) return false;
            i += word.Length;
            return true;
        }

        static void Expect(string t, ref int i, char c)
        {
            if (i >= t.Length || t[i] != c) throw new FormatException(Strings.gL() + c + Strings.gk() + i);
            i++;
        }

        static string ParseString(string t, ref int i)
        {
            Expect(t, ref i, '"');
            var sb = new StringBuilder();
            while (i < t.Length)
            {
                char c = t[i++];
                if (c == '"') return sb.ToString();
                if (c == '\\')
                {
                    if (i >= t.Length) break;
                    char e = t[i++];
                    switch (e)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'u':
                            // Takes exactly the next four characters as hex for one UTF-16 code
                            // unit.
                            sb.Append((char)int.Parse(t.Substring(i, 4),
                                System.Globalization.NumberStyles.HexNumber,
                                System.Globalization.CultureInfo.InvariantCulture));
                            i += 4;
                            break;
                        // Any other escaped character is kept as is, which covers an escaped
                        // quote, backslash or slash.
                        default: sb.Append(e); break;
                    }
                }
                else sb.Append(c);
            }
            // Reached when the text ends inside a string, including straight after a backslash.
            throw new FormatException(Strings.gl());
        }

        // convenience accessors
        public static Dictionary<string, object> Obj(object v) => v as Dictionary<string, object>;
        /// <summary>
        /// Arr never returns null: a missing or non-array value becomes a new empty list. Obj, by
        /// contrast, yields null for anything but a parsed object.
        /// </summary>
        public static List<object> Arr(object v) => v as List<object> ?? new List<object>();
        public static string Str(object map, string key)
            => Obj(map) != null && Obj(map).TryGetValue(key, out object v) ? v as string : null;
        public static object Get(object map, string key)
            => Obj(map) != null && Obj(map).TryGetValue(key, out object v) ? v : null;
        public static Dictionary<string, object> O(params object[] keyValues)
        {
            var d = new Dictionary<string, object>();
            // Arguments are read in pairs, so a trailing key without a value is ignored and a
            // repeated key keeps the later value. A key that is not a string makes the cast throw.
            for (int i = 0; i + 1 < keyValues.Length; i += 2)
                d[(string)keyValues[i]] = keyValues[i + 1];
            return d;
        }
    }
}
