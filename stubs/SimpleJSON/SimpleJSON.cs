// Stand-in for the SimpleJSON library (namespace SimpleJSON), read-only, on top of System.Text.Json.
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            try { return JSONNode.Wrap(JsonSerializer.Deserialize<JsonElement>(aJSON)); }
            catch (System.Exception) { return aJSON; }
        }
    }

    public class JSONNode
    {
        readonly JsonElement? element; // null: a key or index that isn't there
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        internal JSONNode(JsonElement? element) { this.element = element; }

        internal static JSONNode Wrap(JsonElement? element)
            => element?.ValueKind == JsonValueKind.Array ? new JSONArray(element.Value) : new JSONNode(element);

        JsonValueKind Kind => element?.ValueKind ?? JsonValueKind.Undefined;

        /// <summary>
        /// A missing key gives a node with an empty Value that does not equal null, unlike
        /// SimpleJSON, where a missing key compares equal to null.
        /// </summary>
        public JSONNode this[string aKey]
            => Kind == JsonValueKind.Object && element.Value.TryGetProperty(aKey, out var v) ? Wrap(v) : new JSONNode(null);

        public JSONNode this[int aIndex]
            => Kind == JsonValueKind.Array && aIndex >= 0 && aIndex < element.Value.GetArrayLength() ? Wrap(element.Value[aIndex])
             : Kind == JsonValueKind.Object && aIndex >= 0 && aIndex < Count ? Wrap(element.Value.EnumerateObject().ElementAt(aIndex).Value)
             : new JSONNode(null);

        public int Count
            => Kind == JsonValueKind.Array ? element.Value.GetArrayLength() : Kind == JsonValueKind.Object ? element.Value.EnumerateObject().Count() : 0;

        public string Value => Kind switch
        {
            JsonValueKind.String => element.Value.GetString(),
            JsonValueKind.Number => element.Value.GetRawText(),
            JsonValueKind.True => "true",
            JsonValueKind.False => "false",
            _ => ""
        };

        public int AsInt => int.TryParse(Value, NumberStyles.Integer, Inv, out int i) ? i
            : double.TryParse(Value, NumberStyles.Float, Inv, out double d) ? (int)d : 0;

        public float AsFloat => float.TryParse(Value, NumberStyles.Float, Inv, out float f) ? f : 0f;

        public bool AsBool => bool.TryParse(Value, out bool b) ? b
            : double.TryParse(Value, NumberStyles.Float, Inv, out double d) ? d != 0 : !string.IsNullOrEmpty(Value);

        public JSONArray AsArray => this as JSONArray;

        public override string ToString() => element?.GetRawText() ?? "";

        public static implicit operator string(JSONNode d) => d?.Value;

        public static implicit operator JSONNode(string s) => s == null ? null : new JSONNode(JsonSerializer.SerializeToElement(s));
    }

    public class JSONArray : JSONNode
    {
        internal JSONArray(JsonElement element) : base(element) { }
    }
}
