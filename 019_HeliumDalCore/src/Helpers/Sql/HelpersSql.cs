/*
 * Returns fixed SQL statements for album, detail, lyrics and ID rows as strings with @-prefixed
 * parameter names that the caller must bind; nothing is executed here.
 */
namespace Helium.Dal.Core.Helpers.Sql;

public static class HelpersSql
{
    public static string AddAlbumCrossArtist()
    {

        return @"INSERT INTO tblArtists_x_album (Artist_ID, Album_ID, Command, OrderNumber) VALUES (@artistid, @albumid, @command, @order)";

    }

    public static string GetDetailIdsForAlbum()
    {
        return @"SELECT Detail_ID FROM tblDetail WHERE Album_ID=@albumid";
    }

    public static string CommitChanges()
    {
        return @"INSERT INTO tblArtist_x_Detail (Detail_id, Artist_id, ArtistFunction, OrderNumber, Artist, ArtistSortOrder ) VALUES (@detail_Id,@artist_Id,@artistFunction,@orderNumber,@artist,@artistSortOrder)";

    }

    /// <summary>
    /// Counts the distinct item types among an album's top-level detail rows (parent_detail_id is
    /// null), so itemtype values 1, 1, 2 give 2. MySQL requires the derived table to have an alias.
    /// </summary>
    public static string GetAlbumItemType()
    {
        return @"select count(*) from ( select distinct itemtype from tbldetail where Album_ID = @albumid and parent_detail_id is null) as myt";
    }

    public static string GetAlbumItemTypeMax()
    {
        // MAX yields NULL when the album has no top-level detail rows.
        return @"select max(itemtype) from tbldetail where Album_ID=@albumid and parent_detail_id is null";
    }
    
    public static string DeleteLyrics()
    {
        return @"DELETE FROM tblLyrics WHERE detail_id=@detailid";
    }
    
    public static string InsertLyrics()
    {
        return @"INSERT INTO tblLyrics (Detail_ID, lyrics ) VALUES (@detailid,@lyrics)";
    }
    
    public static string UpdateHasLyrics()
    {
        // Only ever sets the flag to 1; no statement here clears it.
        return @"UPDATE tbldetail SET haslyrics=1 WHERE detail_id=@detailid";
    }

    public static string DropId()
    {
        return @"DELETE FROM tblID WHERE IDType=@idtype AND ReferenceID=@referenceid";
    }

    public static string CreateId()
    {
        return @"INSERT INTO tblID (IDType, ID, ReferenceID) VALUES (@idtype, @id, @referenceid)";
    }

}
