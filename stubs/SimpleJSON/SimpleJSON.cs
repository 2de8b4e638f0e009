// Stand-in for the SimpleJSON library: a read-only JSON tree over System.Text.Json with only the
// members the game calls (Parse, key and index lookup, Value, Count, ToString).
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    /// <summary>
    /// A missing key or index gives an empty node, so chained lookups such as
    /// node["result"]["image"].Value never throw and read as "".
    /// </summary>
    public class JSONNode
    {
        static readonly JSONNode emptyNode = new JSONNode(default(JsonElement));

        readonly JsonElement element;

        JSONNode(JsonElement _element)
        {
            element = _element;
        }

        /// <summary>
        /// Null, empty or invalid JSON text gives an empty node instead of throwing.
        /// </summary>
        public static JSONNode Parse(string _text)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(_text ?? string.Empty))
                {
                    return new JSONNode(document.RootElement.Clone());
                }
            }
            catch (JsonException)
            {
                return emptyNode;
            }
        }

        public JSONNode this[string _key]
        {
            get
            {
                JsonElement child;
                if (element.ValueKind == JsonValueKind.Object && _key != null && element.TryGetProperty(_key, out child))
                {
                    return new JSONNode(child);
                }
                return emptyNode;
            }
        }

        public JSONNode this[int _index]
        {
            get
            {
                if (element.ValueKind == JsonValueKind.Array && _index >= 0 && _index < element.GetArrayLength())
                {
                    return new JSONNode(element[_index]);
                }
                return emptyNode;
            }
        }

        /// <summary>
        /// A string's text, a number or boolean as written ("500", "0.4", "true"), else "".
        /// </summary>
        public string Value
        {
            get
            {
                switch (element.ValueKind)
                {
                    case JsonValueKind.String:
                        return element.GetString();
                    case JsonValueKind.Number:
                    case JsonValueKind.True:
                    case JsonValueKind.False:
                        return element.GetRawText();
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// The node as JSON text; an empty node is "".
        /// </summary>
        public override string ToString()
        {
            return element.ValueKind == JsonValueKind.Undefined ? string.Empty : element.GetRawText();
        }

        /// <summary>
        /// An array's elements or an object's fields; 0 for anything else.
        /// </summary>
        public int Count
        {
            get
            {
                switch (element.ValueKind)
                {
                    case JsonValueKind.Array:
                        return element.GetArrayLength();
                    case JsonValueKind.Object:
                        return element.EnumerateObject().Count();
                    default:
                        return 0;
                }
            }
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string _text)
        {
            return JSONNode.Parse(_text);
        }
    }
}
