// Stand-in for the SimpleJSON library (JSONNode, JSONObject, JSONArray, JSON.Parse), covering only
// what src/KaleidoscopeJSON.cs uses; the parsing and writing are done by System.Text.Json.Nodes.
using System;
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public class JSONNode
    {
        // The wrapped node; null for a missing key or a JSON null.
        internal JsonNode Node;

        internal JSONNode(JsonNode node) { Node = node; }

        internal static JSONNode Wrap(JsonNode node)
        {
            if (node is JsonObject o) return new JSONObject(o);
            if (node is JsonArray a) return new JSONArray(a);
            return new JSONNode(node);
        }

        public JSONNode this[string key]
        {
            get
            {
                if (Node is JsonObject o && key != null && o.TryGetPropertyValue(key, out JsonNode value))
                    return Wrap(value);
                return new JSONNode(null);
            }
        }

        public JSONNode this[int index]
        {
            get
            {
                if (Node is JsonArray a && index >= 0 && index < a.Count) return Wrap(a[index]);
                return new JSONNode(null);
            }
        }

        // The node's number text: a JSON number as written, or the text of a JSON string; otherwise null.
        private string NumberText()
        {
            if (!(Node is JsonValue)) return null;
            switch (Node.GetValueKind())
            {
                case JsonValueKind.Number: return Node.ToJsonString();
                case JsonValueKind.String: return Node.GetValue<string>().Trim();
                default: return null;
            }
        }

        public float AsFloat =>
            float.TryParse(NumberText(), NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f;

        public int AsInt =>
            double.TryParse(NumberText(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)Math.Truncate(d) : 0;

        /// <summary>
        /// Only a JSON true gives true here; SimpleJSON reads the node's text instead, so a string
        /// such as "true", or any other non-empty string, gives true there.
        /// </summary>
        public bool AsBool => Node is JsonValue && Node.GetValueKind() == JsonValueKind.True;

        /// <summary>
        /// Anything but an array gives a new empty array here, where SimpleJSON returns null.
        /// </summary>
        public JSONArray AsArray => Node is JsonArray a ? new JSONArray(a) : new JSONArray();

        public static implicit operator JSONNode(float value) => new JSONNode(JsonValue.Create(value));
        public static implicit operator JSONNode(int value) => new JSONNode(JsonValue.Create(value));
        public static implicit operator JSONNode(bool value) => new JSONNode(JsonValue.Create(value));
        public static implicit operator JSONNode(string value) => new JSONNode(JsonValue.Create(value));

        public static implicit operator string(JSONNode node)
        {
            if (node?.Node == null) return null;
            if (node.Node is JsonValue && node.Node.GetValueKind() == JsonValueKind.String) return node.Node.GetValue<string>();
            return node.ToString();
        }

        private static readonly JsonSerializerOptions Compact = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public override string ToString() => Node == null ? "null" : Node.ToJsonString(Compact);

        public string ToString(int indent)
        {
            if (Node == null) return "null";
            var options = new JsonSerializerOptions
            {
                WriteIndented = true,
                IndentSize = indent,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            };
            return Node.ToJsonString(options);
        }

    }

    public class JSONObject : JSONNode
    {
        public JSONObject() : base(new JsonObject()) { }
        internal JSONObject(JsonObject node) : base(node) { }

        public void Add(string key, JSONNode value)
        {
            ((JsonObject)Node)[key] = value.Node;
        }
    }

    public class JSONArray : JSONNode
    {
        public JSONArray() : base(new JsonArray()) { }
        internal JSONArray(JsonArray node) : base(node) { }

        public void Add(JSONNode value)
        {
            ((JsonArray)Node).Add(value.Node);
        }

        public int Count => ((JsonArray)Node).Count;
    }

    public static class JSON
    {
        public static JSONNode Parse(string text) => JSONNode.Wrap(JsonNode.Parse(text));
    }
}
