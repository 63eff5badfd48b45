// Stand-in for SimpleJSON (JSON reader): JSON.Parse and a node tree, built on System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON {
    public static class JSON {
        /// <summary>Parses a JSON text into a node tree; throws JsonException on bad JSON.</summary>
        public static JSONNode Parse(string text) {
            var options = new JsonDocumentOptions {
                AllowTrailingCommas = true,
                CommentHandling = JsonCommentHandling.Skip
            };
            using (JsonDocument doc = JsonDocument.Parse(text, options)) {
                return Convert(doc.RootElement);
            }
        }

        static JSONNode Convert(JsonElement e) {
            switch (e.ValueKind) {
                case JsonValueKind.Object:
                    var obj = new JSONObject();
                    foreach (JsonProperty p in e.EnumerateObject()) obj.Add(p.Name, Convert(p.Value));
                    return obj;
                case JsonValueKind.Array:
                    var arr = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray()) arr.Add(Convert(item));
                    return arr;
                case JsonValueKind.String:
                    return new JSONNode(e.GetString());
                case JsonValueKind.Null:
                    return new JSONNode(string.Empty);
                default: // number, true, false: their JSON text
                    return new JSONNode(e.GetRawText());
            }
        }
    }

    /// <summary>
    /// A JSON value. A plain node is a leaf (string, number, bool); a missing key or index gives an
    /// empty leaf, so reading on through it yields "" and 0 rather than throwing.
    /// </summary>
    public class JSONNode {
        readonly string value;

        public JSONNode() : this(string.Empty) { }
        public JSONNode(string value) { this.value = value ?? string.Empty; }

        public virtual JSONNode this[string key] {
            get { return new JSONNode(); }
        }

        /// <summary>The text of a leaf; "" for an object or array.</summary>
        public virtual string Value {
            get { return value; }
        }

        public int AsInt {
            get {
                double d;
                if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return (int)d;
                return 0;
            }
        }

        /// <summary>This node as an array, or null when it is not one.</summary>
        public JSONArray AsArray {
            get { return this as JSONArray; }
        }

        public static implicit operator string(JSONNode node) {
            return node == null ? null : node.Value;
        }
    }

    public class JSONArray : JSONNode, IEnumerable<JSONNode> {
        readonly List<JSONNode> items = new List<JSONNode>();

        public void Add(JSONNode item) { items.Add(item); }

        public JSONNode this[int index] {
            get { return index >= 0 && index < items.Count ? items[index] : new JSONNode(); }
        }

        public int Count {
            get { return items.Count; }
        }

        public override string Value {
            get { return string.Empty; }
        }

        public IEnumerator<JSONNode> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class JSONObject : JSONNode {
        readonly Dictionary<string, JSONNode> members = new Dictionary<string, JSONNode>();

        /// <summary>Adds a member; a repeated key replaces the earlier value.</summary>
        public void Add(string key, JSONNode item) {
            members[key] = item;
        }

        public override JSONNode this[string key] {
            get {
                JSONNode node;
                return members.TryGetValue(key, out node) ? node : new JSONNode();
            }
        }

        public override string Value {
            get { return string.Empty; }
        }
    }
}
