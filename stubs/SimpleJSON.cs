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

        public bool AsBool
        {
            get
            {
                if (!(Node is JsonValue)) return false;
                JsonValueKind kind = Node.GetValueKind();
                if (kind == JsonValueKind.True) return true;
                if (kind == JsonValueKind.String && bool.TryParse(Node.GetValue<string>().Trim(), out bool b)) return b;
                return double.TryParse(NumberText(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) && d != 0;
            }
        }

        public JSONArray AsArray => Node is JsonArray a ? new JSONArray(a) : new JSONArray();

        // NaN and infinities are not valid JSON numbers, so they are stored as strings that AsFloat reads back.
        public static implicit operator JSONNode(float value) =>
            new JSONNode(float.IsFinite(value) ? JsonValue.Create(value) : JsonValue.Create(value.ToString(CultureInfo.InvariantCulture)));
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

        // A JsonNode can have only one parent, so a node already inside a container (or this
        // container's own root, which would make a cycle) is copied before being added.
        internal JsonNode Detached(JSONNode value)
        {
            JsonNode n = value?.Node;
            return n != null && (n.Parent != null || n == Node.Root) ? n.DeepClone() : n;
        }
    }

    public class JSONObject : JSONNode
    {
        public JSONObject() : base(new JsonObject()) { }
        internal JSONObject(JsonObject node) : base(node) { }

        public void Add(string key, JSONNode value)
        {
            ((JsonObject)Node)[key] = Detached(value);
        }
    }

    public class JSONArray : JSONNode
    {
        public JSONArray() : base(new JsonArray()) { }
        internal JSONArray(JsonArray node) : base(node) { }

        public void Add(JSONNode value)
        {
            ((JsonArray)Node).Add(Detached(value));
        }

        public int Count => ((JsonArray)Node).Count;
    }

    public static class JSON
    {
        public static JSONNode Parse(string text) => JSONNode.Wrap(JsonNode.Parse(text));
    }
}
