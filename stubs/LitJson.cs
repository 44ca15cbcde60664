// Replacement for LitJson, which no registry serves: written from its callers in src/, handing the
// parsing on to System.Text.Json. Bad JSON throws.
using System.Linq;
using System.Text.Json;

namespace LitJson
{
    public class JsonData
    {
        readonly JsonElement element;

        JsonData(JsonElement element) { this.element = element; }

        public JsonData this[string prop_name] => new JsonData(element.GetProperty(prop_name));

        public int Count => element.EnumerateObject().Count();

        // A string's text, a number as written, a boolean as True or False
        public override string ToString() => element.ValueKind switch
        {
            JsonValueKind.String => element.GetString(),
            JsonValueKind.True => "True",
            JsonValueKind.False => "False",
            _ => element.GetRawText()
        };

        public static implicit operator JsonData(string data) => new JsonData(JsonSerializer.SerializeToElement(data));

        internal static JsonData Parse(string json) => new JsonData(JsonDocument.Parse(json).RootElement);
    }

    public static class JsonMapper
    {
        public static JsonData ToObject(string json) => JsonData.Parse(json);
    }
}
