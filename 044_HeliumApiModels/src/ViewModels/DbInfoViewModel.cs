/*
 * Holds track, album and artist counts from the database.
 */
namespace Helium.Api.Models.ViewModels
{
    public class DbInfoViewModel
    {
        public int TracksCount { get; set; }
        public int AlbumsCount { get; set; }
        public int ArtistsCount { get; set; }
    }
}
