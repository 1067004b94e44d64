// Stand-in for ootii's JSON utility (com.ootii.Utilities): a JSONNode over Newtonsoft's JToken. A missing key gives
// an empty node (null string, 0, empty array), as the original's lenient nodes do.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace com.ootii.Utilities
{
    public class JSONNode : IEnumerable<JSONNode>
    {
        private readonly JToken _token;

        private JSONNode(JToken token) { _token = token; }

        public static JSONNode Parse(string json)
        {
            using (var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return new JSONNode(JToken.ReadFrom(reader));
            }
        }

        public JSONNode this[string key] => new JSONNode((_token as JObject)?[key]);

        private string Value
        {
            get
            {
                switch (_token)
                {
                    case null: return null;
                    case JValue v when v.Type == JTokenType.Null: return null;
                    case JValue v when v.Type == JTokenType.Boolean: return (bool)v ? "true" : "false";
                    case JValue v: return System.Convert.ToString(v.Value, CultureInfo.InvariantCulture);
                    default: return _token.ToString(Formatting.None);
                }
            }
        }

        public int AsInt
        {
            get
            {
                string s = Value;
                if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
                return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : 0;
            }
        }

        public JSONNode AsArray => new JSONNode(_token as JArray ?? new JArray());

        public int Count => _token is JContainer c ? c.Count : 0;

        public static explicit operator string(JSONNode node) => node?.Value;

        public IEnumerator<JSONNode> GetEnumerator()
        {
            if (_token is JArray array)
                foreach (JToken item in array) yield return new JSONNode(item);
            else if (_token is JObject obj)
                foreach (var pair in obj) yield return new JSONNode(pair.Value);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => _token == null ? "" : _token.ToString(Formatting.None);
    }
}
