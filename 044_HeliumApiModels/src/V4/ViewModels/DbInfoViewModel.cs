/*
 * Counts of tracks, albums and artists in the database.
 */
namespace Helium.Api.Models.V4.ViewModels
{
    public class DbInfoViewModel
    {
        public int TracksCount { get; set; }

        public int AlbumsCount { get; set; }

        public int ArtistsCount { get; set; }
    }
}
