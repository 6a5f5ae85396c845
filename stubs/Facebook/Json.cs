// Stand-in for Facebook's MiniJSON and for JSONObject, the JSON helper: the members MyFB calls, on System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj) => JsonSerializer.Serialize(obj);

        public static object Deserialize(string json) => Value(JsonDocument.Parse(json).RootElement);

        static object Value(JsonElement e) => e.ValueKind switch
        {
            JsonValueKind.Object => e.EnumerateObject().ToDictionary(p => p.Name, p => Value(p.Value)),
            JsonValueKind.Array => e.EnumerateArray().Select(Value).ToList(),
            JsonValueKind.String => e.GetString(),
            JsonValueKind.Number => e.TryGetInt64(out long n) ? n : e.GetDouble(),
            JsonValueKind.True or JsonValueKind.False => e.GetBoolean(),
            _ => null
        };
    }
}

public class JSONObject
{
    readonly JsonElement json;

    JSONObject(JsonElement json) { this.json = json; }

    /// <summary>
    /// maxDepth, storeExcessLevels and strict have no effect in this stub, whereas JSONObject's own
    /// parser reads them.
    /// </summary>
    public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false) : this(JsonDocument.Parse(str).RootElement) { }

    public JSONObject GetField(string name) => json.ValueKind == JsonValueKind.Object && json.TryGetProperty(name, out var field) ? new(field) : null;
    public JSONObject this[string index] => GetField(index);
    public JSONObject this[int index] => new(json[index]);
    public int Count => json.GetArrayLength();
    public string str => json.ValueKind == JsonValueKind.String ? json.GetString() : null;
    public override string ToString() => json.GetRawText();
}
