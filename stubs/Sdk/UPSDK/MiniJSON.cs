// Stand-in for the UPSDK's MiniJSON (PolyXXJSON): reads JSON into Hashtable, ArrayList, string, long, double, bool and null, and writes them back.
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace PolyXXJSON
{
    public class MiniJSON
    {
        /// <summary>
        /// Objects become Hashtable, arrays ArrayList, whole numbers long, other numbers double.
        /// Returns null when the text is not JSON.
        /// </summary>
        public static object jsonDecode(string json)
        {
            if (json == null)
                return null;
            int index = 0;
            bool ok = true;
            object value = ParseValue(json, ref index, ref ok);
            SkipWhite(json, ref index);
            return ok && index == json.Length ? value : null;
        }

        /// <summary>
        /// Returns null when the object holds something that JSON cannot write.
        /// </summary>
        public static string jsonEncode(object json)
        {
            StringBuilder builder = new StringBuilder();
            return WriteValue(json, builder) ? builder.ToString() : null;
        }

        static void SkipWhite(string json, ref int index)
        {
            while (index < json.Length && char.IsWhiteSpace(json[index]))
                index++;
        }

        static object ParseValue(string json, ref int index, ref bool ok)
        {
            SkipWhite(json, ref index);
            if (index >= json.Length)
            {
                ok = false;
                return null;
            }
            char c = json[index];
            if (c == '{')
                return ParseObject(json, ref index, ref ok);
            if (c == '[')
                return ParseArray(json, ref index, ref ok);
            if (c == '"')
                return ParseString(json, ref index, ref ok);
            if (c == '-' || char.IsDigit(c))
                return ParseNumber(json, ref index, ref ok);
            if (Word(json, ref index, "true"))
                return true;
            if (Word(json, ref index, "false"))
                return false;
            if (Word(json, ref index, "null"))
                return null;
            ok = false;
            return null;
        }

        static bool Word(string json, ref int index, string word)
        {
            if (string.CompareOrdinal(json, index, word, 0, word.Length) != 0)
                return false;
            index += word.Length;
            return true;
        }

        static Hashtable ParseObject(string json, ref int index, ref bool ok)
        {
            Hashtable table = new Hashtable();
            index++;
            SkipWhite(json, ref index);
            if (index < json.Length && json[index] == '}')
            {
                index++;
                return table;
            }
            while (ok)
            {
                SkipWhite(json, ref index);
                if (index >= json.Length || json[index] != '"')
                    break;
                string key = ParseString(json, ref index, ref ok);
                SkipWhite(json, ref index);
                if (!ok || index >= json.Length || json[index] != ':')
                    break;
                index++;
                table[key] = ParseValue(json, ref index, ref ok);
                SkipWhite(json, ref index);
                if (index < json.Length && json[index] == ',')
                {
                    index++;
                    continue;
                }
                if (index < json.Length && json[index] == '}')
                {
                    index++;
                    return table;
                }
                break;
            }
            ok = false;
            return null;
        }

        static ArrayList ParseArray(string json, ref int index, ref bool ok)
        {
            ArrayList list = new ArrayList();
            index++;
            SkipWhite(json, ref index);
            if (index < json.Length && json[index] == ']')
            {
                index++;
                return list;
            }
            while (ok)
            {
                list.Add(ParseValue(json, ref index, ref ok));
                SkipWhite(json, ref index);
                if (index < json.Length && json[index] == ',')
                {
                    index++;
                    continue;
                }
                if (index < json.Length && json[index] == ']')
                {
                    index++;
                    return list;
                }
                break;
            }
            ok = false;
            return null;
        }

        static string ParseString(string json, ref int index, ref bool ok)
        {
            StringBuilder builder = new StringBuilder();
            index++;
            while (index < json.Length)
            {
                char c = json[index++];
                if (c == '"')
                    return builder.ToString();
                if (c != '\\')
                {
                    builder.Append(c);
                    continue;
                }
                if (index >= json.Length)
                    break;
                c = json[index++];
                switch (c)
                {
                    case '"': case '\\': case '/': builder.Append(c); break;
                    case 'b': builder.Append('\b'); break;
                    case 'f': builder.Append('\f'); break;
                    case 'n': builder.Append('\n'); break;
                    case 'r': builder.Append('\r'); break;
                    case 't': builder.Append('\t'); break;
                    case 'u':
                        int code;
                        if (index + 4 > json.Length || !int.TryParse(json.Substring(index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                        {
                            ok = false;
                            return null;
                        }
                        builder.Append((char)code);
                        index += 4;
                        break;
                    default:
                        ok = false;
                        return null;
                }
            }
            ok = false;
            return null;
        }

        static object ParseNumber(string json, ref int index, ref bool ok)
        {
            int start = index;
            while (index < json.Length && "0123456789+-.eE".IndexOf(json[index]) >= 0)
                index++;
            string text = json.Substring(start, index - start);
            long whole;
            if (text.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out whole))
                return whole;
            double number;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return number;
            ok = false;
            return null;
        }

        static bool WriteValue(object value, StringBuilder builder)
        {
            if (value == null)
                builder.Append("null");
            else if (value is string || value is char)
                WriteString(value.ToString(), builder);
            else if (value is bool)
                builder.Append((bool)value ? "true" : "false");
            else if (value is IDictionary)
            {
                IDictionary table = (IDictionary)value;
                builder.Append('{');
                bool first = true;
                foreach (DictionaryEntry entry in table)
                {
                    if (!first)
                        builder.Append(',');
                    first = false;
                    WriteString(entry.Key.ToString(), builder);
                    builder.Append(':');
                    if (!WriteValue(entry.Value, builder))
                        return false;
                }
                builder.Append('}');
            }
            else if (value is IList)
            {
                builder.Append('[');
                bool first = true;
                foreach (object item in (IList)value)
                {
                    if (!first)
                        builder.Append(',');
                    first = false;
                    if (!WriteValue(item, builder))
                        return false;
                }
                builder.Append(']');
            }
            else if (value is float || value is double || value is decimal)
                builder.Append(Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
            else if (value is IConvertible && !(value is DateTime))
                builder.Append(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
            else
                return false;
            return true;
        }

        static void WriteString(string text, StringBuilder builder)
        {
            builder.Append('"');
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c < ' ')
                            builder.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            builder.Append(c);
                        break;
                }
            }
            builder.Append('"');
        }
    }
}
