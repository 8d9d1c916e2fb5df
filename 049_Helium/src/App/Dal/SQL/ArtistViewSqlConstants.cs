/*
 * Format string for distinct artist ids: {0} tables, {1} condition.
 */
namespace Helium.App.Dal.SQL
{
    public class ArtistViewSqlConstants
    {
        public const string SQL_GET_ARTIST_IDS_DYNAMIC = "SELECT DISTINCT tblArtists.Artist_ID FROM {0} WHERE {1}";

    }
}
