/*
 * Album summary: id, name, album artist, release year, and whether a picture exists.
 */
namespace Helium.Abstractions.Models.Api.Hub.Models
{
    public class HeliumApiAlbum
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string AlbumArtist { get; set; }

        public int ReleaseYear { get; set; }

        public bool HasPicture { get; set; }
    }
}
