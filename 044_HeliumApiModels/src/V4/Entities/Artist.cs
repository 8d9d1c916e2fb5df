/*
 * Artist record with name, picture path, an int rating and a favourite flag.
 */
namespace Helium.Api.Models.V4.Entities
{
    public class Artist
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string ArtistPicturePath { get; set; }

        public int Rating { get; set; }

        public bool IsFavourite { get; set; }
    }
}
