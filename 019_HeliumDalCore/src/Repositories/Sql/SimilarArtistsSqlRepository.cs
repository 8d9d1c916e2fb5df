/*
 * Lists the related artist ids for @artistid whose relation type equals @reltype.
 */
namespace Helium.Dal.Core.Repositories.Sql
{
    public static class SimilarArtistsSqlRepository
    {
        public static string GetSimilarArtists()
        {
            return "SELECT relatedartist_id FROM tblartistrelations WHERE artist_id = @artistid AND relationtype = @reltype";
        }
    }
}
