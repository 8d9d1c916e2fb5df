using System.Text.Json.Serialization;

namespace Helium.Api.Models.Types
{
    /// <summary>
    /// One of several genres on a track; DetailId is used server-side only.
    /// </summary>
    public class TrackGenre
    {
        [JsonIgnore]
        public int DetailId { get; set; }

        public int Id { get; set; }

        public string Name { get; set; }
    }
}
