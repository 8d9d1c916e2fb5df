/*
 * One artist credited on an album, with its function and name; Order stays out of JSON.
 */
using System.Text.Json.Serialization;

namespace Helium.Api.Models.Types
{
    public class MultipleAlbumArtist
    {
        public int AlbumId { get; set; }

        public int ArtistId { get; set; }

        public string Function { get; set; }

        public string Name { get; set; }

        [JsonIgnore]
        public int Order { get; set; }
    }
}
