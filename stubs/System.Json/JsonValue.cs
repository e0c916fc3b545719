// Stand-in for System.Json, which is not served here: only the members LineView calls.
// Parsing is handed on to Newtonsoft.Json.
using Newtonsoft.Json.Linq;

namespace System.Json
{
    public class JsonValue
    {
        private readonly JToken _token;

        private JsonValue(JToken token)
        {
            _token = token;
        }

        public static JsonValue Parse(string jsonString)
        {
            return new JsonValue(JToken.Parse(jsonString));
        }
    }
}
