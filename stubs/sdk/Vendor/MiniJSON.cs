// The small JSON serializer the analytics items use (MiniJSON.Json.Serialize): dictionaries, lists,
// strings, numbers, bools and null; any other value is written as its string.
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace MiniJSON
{
    public static class Json
    {
        public static string Serialize(object value)
        {
            var builder = new StringBuilder();
            Write(builder, value);
            return builder.ToString();
        }

        static void Write(StringBuilder b, object value)
        {
            if (value == null)
                b.Append("null");
            else if (value is string || value is char || value is Enum)
                WriteString(b, value.ToString());
            else if (value is bool flag)
                b.Append(flag ? "true" : "false");
            else if (value is IDictionary dictionary)
            {
                b.Append('{');
                bool first = true;
                foreach (DictionaryEntry entry in dictionary)
                {
                    if (!first) b.Append(',');
                    first = false;
                    WriteString(b, entry.Key.ToString());
                    b.Append(':');
                    Write(b, entry.Value);
                }
                b.Append('}');
            }
            else if (value is IEnumerable list)
            {
                b.Append('[');
                bool first = true;
                foreach (object item in list)
                {
                    if (!first) b.Append(',');
                    first = false;
                    Write(b, item);
                }
                b.Append(']');
            }
            else if (value is float single)
                b.Append(single.ToString("R", CultureInfo.InvariantCulture));
            else if (value is double || value is decimal || value is int || value is uint || value is long || value is ulong
                     || value is short || value is ushort || value is byte || value is sbyte)
                b.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            else
                WriteString(b, value.ToString());
        }

        static void WriteString(StringBuilder b, string s)
        {
            b.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': b.Append("\\\""); break;
                    case '\\': b.Append("\\\\"); break;
                    case '\b': b.Append("\\b"); break;
                    case '\f': b.Append("\\f"); break;
                    case '\n': b.Append("\\n"); break;
                    case '\r': b.Append("\\r"); break;
                    case '\t': b.Append("\\t"); break;
                    default:
                        if (c < ' ')
                            b.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            b.Append(c);
                        break;
                }
            }
            b.Append('"');
        }
    }
}
