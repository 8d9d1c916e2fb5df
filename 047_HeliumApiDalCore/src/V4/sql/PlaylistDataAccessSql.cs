/*
 * Builds SQL for playlists, their entries and playlist folders. Each entry carries an Order_ID
 * position: GetLastOrderBy reads the highest one, UpdateOrderId shifts later entries to open a
 * gap, and AddTrackToEntries writes a new row into that gap. A user's System = 1 playlist is left
 * out of every listing except GetPlaylist. Null folder or parent ids need the IS NULL variants,
 * because = NULL never matches.
 */
namespace Helium.Api.Dal.Core.V4.sql;

public static class PlaylistDataAccessSql
{
    public static string GetAllPlaylists()
    {
        // The inner join to tblEntries drops playlists with no entries, so an empty playlist is
        // not listed. The user's own playlists and anyone's shared ones are included.
        return @"
                SELECT tblPlaylists.Playlist_ID, tblPlaylists.Name, tblPlaylists.Comment, tblPlaylists.Shared, tblPlaylists.Sync, count(tblEntries.detail_id) as TotalItems
                FROM tblEntries
                INNER JOIN tblPlaylists on tblPlaylists.Playlist_ID = tblEntries.Playlist_ID
                WHERE tblPlaylists.System = 0 AND ((tblPlaylists.User_ID = @userid) OR (tblPlaylists.Shared = 1)) 
                GROUP by tblPlaylists.Playlist_ID, tblPlaylists.Name, tblPlaylists.comment, tblPlaylists.Shared, tblPlaylists.Sync
                ORDER by tblPlaylists.Name            
                ";
    }

    public static string GetLastOrderBy()
    {
        // Returns NULL when the playlist has no entries, so the caller has to treat that result as
        // zero.
        return @"SELECT Max(Order_ID) FROM tblEntries WHERE Playlist_ID = @playlistid";
    }

    public static string RenameFolder()
    {
        return @"UPDATE tblPlaylistFolders SET folder_name = @foldername WHERE folder_id = @folder_id";
    }

    public static string GetFolder()
    {
        return @"SELECT folder_id, folder_name, folder_parent_id FROM tblPlaylistFolders WHERE folder_id=@folderid";
    }

    public static string GetFoldersByParent(bool parentIdIsNull)
    {
        return @"SELECT folder_id, folder_name, folder_parent_id FROM tblPlaylistFolders WHERE " +
               (!parentIdIsNull ? "folder_parent_id = @folderid " : "folder_parent_id IS NULL ") + @"AND User_ID=@userid";
    }

    public static string PlayQueueId()
    {
        // Finds the user's System = 1 playlist; no row comes back if the user has none.
        return "SELECT Playlist_ID FROM tblPlaylists WHERE System = 1 AND User_ID = @userid";
    }

    public static string Clear()
    {
        return "DELETE FROM tblEntries WHERE Playlist_ID = @playlistid";
    }

    public static string AddPlaylist()
    {
        // System is fixed at 0, so a playlist created here is never the one PlayQueueId finds.
        return @"INSERT INTO tblPlaylists (Name, Comment, User_ID, Shared, folder_id, System) 
                        VALUES (@name, @comment, @user_id, @shared, @folder_id, 0)";
    }

    public static string AddPlaylistFolder()
    {
        return @"INSERT INTO tblPlaylistFolders (folder_name, folder_parent_id, User_ID)
                                    VALUES (@foldername, @parent_id, @user_id)";
    }

    public static string DeleteFromEntries()
    {
        return @"DELETE FROM tblEntries WHERE Playlist_ID = @playlistid";
    }

    public static string DeletePlaylist()
    {
        // Removes only the playlist row; its entries are deleted separately by DeleteFromEntries.
        return @"DELETE FROM tblPlaylists WHERE Playlist_ID = @playlistid";
    }

    public static string Update()
    {
        return @"UPDATE tblPlaylists 
                                    SET Name = @Name, Shared = @shared 
                                    WHERE Playlist_ID = @playlist_id";
    }

    public static string DeleteFolder()
    {
        return @"DELETE FROM tblPlaylistFolders WHERE folder_id = @folderid";
    }

    public static string UpdateOrderId()
    {
        // Example: with entries at Order_ID 1 to 5, inserting 2 tracks at 3 moves 3, 4 and 5 to 5,
        // 6 and 7, leaving 3 and 4 free. Shifting before inserting avoids duplicate positions.
        return "UPDATE tblEntries SET Order_ID = Order_ID + @totaltracks WHERE Playlist_ID = @playlistid AND Order_ID >= @orderid";
    }

    public static string AddTrackToEntries()
    {
        return @"INSERT INTO tblEntries (Playlist_ID, Detail_ID, Manual, Order_ID) VALUES (@playlistid, @detailid, @manual, @orderid)";
    }

    public static string Move()
    {
        return @"UPDATE tblPlaylists SET folder_id = @folderid WHERE Playlist_ID = @playlistid";
    }

    public static string MoveFolder()
    {
        return @"UPDATE tblPlaylistFolders SET folder_parent_id = @destid WHERE folder_id = @sourceid";
    }

    public static string GetPlaylist()
    {
        // The LEFT JOINs keep a playlist with no entries, and COUNT(Entry_ID) skips the NULL
        // entry, giving TotalItems 0. Only the owner's playlist matches, so a playlist shared by
        // another user returns no row here.
        return @"
            SELECT 
            tblPlaylists.Playlist_ID, tblPlaylists.Name, tblPlaylists.Comment, tblPlaylists.System, Count(tblEntries.Entry_ID) AS TotalItems, tblPlaylists.Shared, tblPlaylists.folder_id 

            FROM 
            (tblPlaylists LEFT JOIN tblEntries ON tblPlaylists.Playlist_ID = tblEntries.Playlist_ID) 
            LEFT JOIN tblDetail ON tblEntries.Detail_ID = tblDetail.Detail_ID 

            WHERE 
            (tblPlaylists.Name <> '')  
            AND tblPlaylists.Playlist_ID = @playlistid 
            AND tblPlaylists.User_ID = @userid  
            GROUP BY tblPlaylists.Playlist_ID, tblPlaylists.Name, tblPlaylists.Comment, tblPlaylists.System, tblPlaylists.Shared, tblPlaylists.folder_id ORDER BY tblPlaylists.Name ";
    }

    public static string GetPlaylistsByFolder(bool folderIdIsNull)
    {
        // Uses the same columns and counting as GetPlaylist, limited to the user's non-system
        // playlists in one folder. folderIdIsNull selects the IS NULL test for playlists at the
        // root.
        return @"
            SELECT 
            tblPlaylists.Playlist_ID, tblPlaylists.Name, tblPlaylists.Comment, tblPlaylists.System, Count(tblEntries.Entry_ID) AS TotalItems, tblPlaylists.Shared, tblPlaylists.folder_id 
            FROM (tblPlaylists LEFT JOIN tblEntries ON tblPlaylists.Playlist_ID = tblEntries.Playlist_ID) 
            LEFT JOIN tblDetail ON tblEntries.Detail_ID = tblDetail.Detail_ID 
            WHERE (tblPlaylists.Name <> '')  AND (tblPlaylists.System <> 1) " +
               (!folderIdIsNull ? "AND tblPlaylists.folder_id = @folderid " : "AND tblPlaylists.folder_id IS NULL ") +
               @"
            AND tblPlaylists.User_ID = @userid  
            GROUP BY tblPlaylists.Playlist_ID, tblPlaylists.Name, tblPlaylists.Comment, tblPlaylists.System, tblPlaylists.Shared, tblPlaylists.folder_id ORDER BY tblPlaylists.Name ";
    }

    public static string GetPlaylistsSharedWithMe()
    {
        // Lists other users' shared non-system playlists and never the caller's own.
        return @"SELECT 
            tblPlaylists.Playlist_ID, tblPlaylists.Name, tblPlaylists.Comment, tblPlaylists.System, Count(tblEntries.Entry_ID) AS TotalItems, tblPlaylists.Shared, tblPlaylists.folder_id 
            FROM 
            (tblPlaylists LEFT JOIN tblEntries ON tblPlaylists.Playlist_ID = tblEntries.Playlist_ID) 
            LEFT JOIN tblDetail ON tblEntries.Detail_ID = tblDetail.Detail_ID 
            WHERE 
            (tblPlaylists.Name <> '')  
            AND (tblPlaylists.System <> 1) 
            AND tblPlaylists.User_ID <> @userid 
            AND tblPlaylists.Shared = 1 
            GROUP BY tblPlaylists.Playlist_ID, tblPlaylists.Name, tblPlaylists.Comment, tblPlaylists.System, tblPlaylists.Shared, tblPlaylists.folder_id ORDER BY tblPlaylists.Name 
            ";
    }
}
