// Stands in for MiniJSON on System.Text.Json: objects as Dictionary<string, object>, arrays as List<object>,
// whole numbers as long, other numbers as double.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        // Null when the text is not JSON.
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                // JsonDocument.Parse allows at most 64 levels of nesting by default, so deeper
                // text gives null here, while MiniJSON parses it.
                using (JsonDocument document = JsonDocument.Parse(json))
                    return ToObject(document.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object ToObject(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var map = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) map[p.Name] = ToObject(p.Value);
                    return map;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray()) list.Add(ToObject(item));
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long whole;
                    if (e.TryGetInt64(out whole)) return whole;
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        // Strings, numbers, bools, null, dictionaries and lists; anything else is written as its ToString() text.
        public static string Serialize(object obj)
        {
            var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                Write(writer, obj);
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }

        static void Write(Utf8JsonWriter writer, object value)
        {
            switch (value)
            {
                case null: writer.WriteNullValue(); break;
                case string s: writer.WriteStringValue(s); break;
                case bool b: writer.WriteBooleanValue(b); break;
                case char c: writer.WriteStringValue(c.ToString()); break;
                // Utf8JsonWriter throws ArgumentException for a NaN or infinite float or double,
                // while MiniJSON writes the number's text.
                case float f: writer.WriteNumberValue(f); break;
                case double d: writer.WriteNumberValue(d); break;
                case decimal m: writer.WriteNumberValue(m); break;
                case sbyte or byte or short or ushort or int or uint or long:
                    writer.WriteNumberValue(System.Convert.ToInt64(value, CultureInfo.InvariantCulture)); break;
                case ulong u: writer.WriteNumberValue(u); break;
                case IDictionary map:
                    writer.WriteStartObject();
                    foreach (DictionaryEntry entry in map)
                    {
                        writer.WritePropertyName(entry.Key.ToString());
                        Write(writer, entry.Value);
                    }
                    writer.WriteEndObject();
                    break;
                case IEnumerable list:
                    writer.WriteStartArray();
                    foreach (object item in list) Write(writer, item);
                    writer.WriteEndArray();
                    break;
                default: writer.WriteStringValue(value.ToString()); break;
            }
        }
    }
}
