/*
 * One artist credited on a track, with its function and name; DetailId and Order stay out of JSON.
 */
using System.Text.Json.Serialization;

namespace Helium.Api.Models.Types
{
    public class MultipleArtist
    {
        [JsonIgnore]
        public int DetailId { get; set; }

        public int ArtistId { get; set; }

        public string Function { get; set; }

        public string Name { get; set; }

        [JsonIgnore]
        public int Order { get; set; }
    }
}
