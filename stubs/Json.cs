// Stand-ins for SimpleJSON and OneSignal's MiniJSON (not their code): the calls that the game's
// scripts use, handed on to Newtonsoft.Json.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) =>
            new JSONNode(JToken.ReadFrom(new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None }));
    }

    /// <summary>A missing key gives an empty node: Value "", nothing to enumerate.</summary>
    public class JSONNode
    {
        readonly JToken token;
        internal JSONNode(JToken token) { this.token = token; }

        public JSONNode this[string aKey] => new JSONNode((token as JObject)?[aKey]);

        public string Value => token is JValue v ? System.Convert.ToString(v.Value, CultureInfo.InvariantCulture) ?? "" : ToString();

        /// <summary>Compact JSON.</summary>
        public override string ToString() => token?.ToString(Formatting.None) ?? "";

        /// <summary>An object's key/value pairs; an array's items, with empty keys.</summary>
        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            if (token is JObject o)
                foreach (JProperty p in o.Properties()) yield return new KeyValuePair<string, JSONNode>(p.Name, new JSONNode(p.Value));
            else if (token is JArray a)
                foreach (JToken item in a) yield return new KeyValuePair<string, JSONNode>("", new JSONNode(item));
        }

        public static implicit operator JSONNode(KeyValuePair<string, JSONNode> pair) => pair.Value;
    }
}

namespace OneSignalPush.MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj) => JsonConvert.SerializeObject(obj);
    }
}
