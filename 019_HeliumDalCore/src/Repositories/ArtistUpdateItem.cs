/*
 * Holds an artist name together with its numeric artist id.
 */
namespace Helium.Dal.Core.Repositories
{
    public class ArtistUpdateItem
    {
        public string ArtistName { get; set; }
        public int ArtistId { get; set; }
    }
}
