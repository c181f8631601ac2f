// Stand-in server: short readers for the JSON tables it keeps.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    static class JsonExt
    {
        public static double Num(this JsonNode n, string key)
        {
            if (n?[key] is not JsonValue v)
                return 0;
            return v.GetValueKind() switch
            {
                JsonValueKind.Number => double.Parse(v.ToJsonString(), CultureInfo.InvariantCulture),
                JsonValueKind.True => 1,
                JsonValueKind.String => double.TryParse(v.GetValue<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0,
                _ => 0
            };
        }

        public static int Int(this JsonNode n, string key)
        {
            return (int)n.Num(key);
        }

        public static string Str(this JsonNode n, string key)
        {
            return n?[key] is JsonValue v ? (v.TryGetValue(out string s) ? s : v.ToJsonString()) : string.Empty;
        }

        public static bool Bool(this JsonNode n, string key)
        {
            return n.Num(key) != 0;
        }

        public static JsonArray Arr(this JsonNode n, string key)
        {
            return n[key].AsArray();
        }

        public static JsonNode ById(this JsonArray a, int id, string key = "ID")
        {
            return a.FirstOrDefault(x => x.Int(key) == id);
        }
    }
}
