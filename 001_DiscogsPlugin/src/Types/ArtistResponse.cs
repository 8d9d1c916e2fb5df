/*
 * Holds one page of artist search results together with its pagination.
 */
namespace DiscogsPlugin.Types
{
    public class ArtistResponse
    {
        public Pagination pagination { get; set; }
        public ArtistResult[] results { get; set; }
    }
}
