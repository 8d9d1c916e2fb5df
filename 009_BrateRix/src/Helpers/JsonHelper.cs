/*
 * Reads loosely typed Json.NET tokens into strings, ints and joined text. Missing or unexpected
 * shapes become a fallback (empty string, -1 or a caller default) rather than an exception, and
 * GetStringOrDefault builds on the private GetString.
 */
using System.Text;
using Newtonsoft.Json.Linq;

namespace BrateRix.Helpers
{
    public static class JsonHelper
    {
        /// <summary>
        /// Only String tokens and arrays give text, an array giving its first element; a null
        /// token, any other type, or a first element that cannot be cast to string (swallowed by
        /// the catch) gives empty.
        /// </summary>
        private static string GetString(JToken token)
        {
            if (token == null)
            {
                return string.Empty;
            }
            var newValue = string.Empty;
            try
            {
                if (token.Type == JTokenType.String)
                {
                    newValue = token.ToString();
                }
                else if(token.Type == JTokenType.Array)
                {
                    // Do not use Values<string> or FirstOrDefault<string> and others
                    newValue = (string)token.First ?? string.Empty;
                }
            }
            catch
            {
            }
            return newValue;
        }

        public static int GetIntFromObj(JObject obj, string key)
        {
            // -1 comes back both for a missing key and for a non-integer value such as "5" or 5.5.
            if(obj[key] == null || obj[key].Type != JTokenType.Integer)
            {
                return -1;
            }
            return (int)obj[key];
        }

        public static JToken GetFirstArrayItemOrDefault(JToken token, string defaultValue = "")
        {
            return token == null || token.First == null ? defaultValue : token.First;
        }

        public static string GetStringOrDefault(JToken token, string defaultValue = "")
        {
            var val = GetString(token);
            // An empty string read from the JSON is treated the same as a missing token and
            // replaced by the default.
            if(val == string.Empty)
            {
                val = defaultValue;
            }
            return val;
        }

        public static string ArrayToStringWithDelimiter(JToken token, string delimiter)
        {
            if(token == null)
            {
                return string.Empty;
            }
            var sb = new StringBuilder();
            foreach (var item in token)
            {
                // Example: ["a","b"] with ", " gives "a, b"; the delimiter is left out while the
                // builder is still empty, so ["","b"] gives "b".
                sb.AppendFormat("{0}{1}", sb.Length == 0 ? "" : delimiter, item);
            }
            return sb.ToString();
        }
    }
}
