/*
 * Holds rating counts and averages, the submitter and contributor entries, and identifiers.
 * Submitter maps resource_url through an attribute, while Contributor uses a property literally
 * named resource_url.
 */
using System.Text.Json.Serialization;

namespace DiscogsPlugin.Types
{
    public class Rating
    {
        public int Count { get; set; }
        public float Average { get; set; }
    }

    public class Submitter
    {
        public string Username { get; set; }

        [JsonPropertyName("resource_url")]
        public string ResourceUrl { get; set; }
    }

    public class Contributor
    {
        public string username { get; set; }
        public string resource_url { get; set; }
    }

    public class Identifier
    {
        public string type { get; set; }
        public string value { get; set; }
        public string description { get; set; }
    }
}
