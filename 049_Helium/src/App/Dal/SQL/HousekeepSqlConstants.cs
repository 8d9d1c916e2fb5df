/*
 * Builds SQL text for finding and deleting unreferenced artists.
 */
namespace Helium.App.Dal.SQL;

public static class HousekeepSqlConstants
{

    public static string RemoveOrphanedArtists()
    {
        // Deletes an artist only when TotalItems is 0 and no album link, track link or relation
        // row names it on either side.
        return @"DELETE FROM tblartists
          WHERE (TotalItems = 0)
          AND NOT EXISTS (SELECT 1 FROM tblartists_x_album  WHERE tblartists_x_album.Artist_ID       = tblartists.Artist_ID)
          AND NOT EXISTS (SELECT 1 FROM tblartist_x_detail  WHERE tblartist_x_detail.Artist_ID        = tblartists.Artist_ID)
          AND NOT EXISTS (SELECT 1 FROM tblartistrelations   WHERE tblartistrelations.Artist_ID        = tblartists.Artist_ID)
          AND NOT EXISTS (SELECT 1 FROM tblArtistRelations   WHERE tblArtistRelations.RelatedArtist_ID = tblartists.Artist_ID)";
    }

    public static string ArtistsWithoutTracks()
    {
        // The LEFT JOIN keeps artists that have no tblArtist_x_Detail row.
        return @"
                    SELECT art.Artist_ID
                    FROM tblArtists art
                    LEFT JOIN tblArtist_x_Detail artxdet ON artxdet.Artist_ID=art.Artist_ID
                    WHERE artxdet.Artist_ID IS NULL
                    ";
    }

    public static string DeleteArtistsFromTable(string table, string field)
    {
        // table and field are interpolated now, while {0} stays literal for a later string.Format,
        // giving e.g. DELETE FROM tblArtists WHERE Artist_ID IN ({0}).
        return $"DELETE FROM {table} " +
            $"WHERE {field} IN " +
            "({0}) ";
    }
}
