/*
 * These are Json.NET models for the service's nested "result" → "track" reply. The lookup reads
 * only Text. Name and Text have no attribute, so they bind by property name.
 */
using Newtonsoft.Json;

namespace ApiSeedsLyricsPlugin
{
    public class ApiSeedsResponseModel
    {
        [JsonProperty(PropertyName = "result")]
        public ApiSeedsMainResult Result { get; set; }
    }

    public class ApiSeedsMainResult
    {
        [JsonProperty(PropertyName = "track")]
        public ApiSeedsTrackResult Track { get; set; }

    }


    public class ApiSeedsTrackResult
    {
        public string Name { get; set; }
        public string Text { get; set; }

    }
}
