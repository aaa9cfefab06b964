// Stand-in for the UPSDK's MiniJSON (PolyXXJSON), handed on to System.Text.Json: objects are read as Hashtable,
// arrays as ArrayList, numbers as double; text that is not JSON gives null.
using System.Collections;
using System.Text.Json;

namespace PolyXXJSON
{
    public class MiniJSON
    {
        public static object jsonDecode(string json)
        {
            try
            {
                return ToObject(JsonDocument.Parse(json).RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static string jsonEncode(object json)
        {
            return JsonSerializer.Serialize(json);
        }

        static object ToObject(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var table = new Hashtable();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        table[property.Name] = ToObject(property.Value);
                    }
                    return table;
                case JsonValueKind.Array:
                    var list = new ArrayList();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(ToObject(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.GetDouble();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return element.GetBoolean();
                default:
                    return null;
            }
        }
    }
}
