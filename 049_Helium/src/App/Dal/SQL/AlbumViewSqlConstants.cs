/*
 * Builds SQL that selects distinct album ids, either from a format string or by matching one
 * expression against four album text columns.
 */
namespace Helium.App.Dal.SQL;

public class AlbumViewSqlConstants
{

    public const string SQL_GET_ALBUM_IDS_DYNAMIC = "SELECT DISTINCT tblAlbums.Album_ID FROM {0} WHERE {1}";

    public static string SQL_GET_ALBUMS_MATCHING_EXPR_DYNAMIC(string extraJoinClause, string exprValue, string extraWhereClauses, string command)
    {
        // exprValue is inserted raw, so pass an already quoted literal.
        return "SELECT DISTINCT tblAlbums.Album_ID FROM " + extraJoinClause + " WHERE (" +
       $"tblAlbums.AlbumName {command} {exprValue} OR " +
        $"tblAlbums.AlbumSubtitle {command} {exprValue} OR " +
        $"tblAlbums.AlbumArtist {command} {exprValue} OR " +
         $"tblAlbums.AlbumVersion {command} {exprValue}) {extraWhereClauses}";
    }
}
