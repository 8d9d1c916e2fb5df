/*
 * Builds SQL for smart playlists and their folders, limited to one user's items through @userid.
 * Both folder-level queries switch between IS NULL and = @folderid, because = against a NULL
 * parameter matches no rows in SQL. Passing true selects the root level, and @folderid then need
 * not be bound.
 */
namespace Helium.Api.Dal.Core.sql;

public static class SmartPlaylistDataAccessSql
{
    /// <summary>
    /// Playlists with an empty Name are left out, and rows come back sorted by Name.
    /// </summary>
    public static string GetByFolder(bool folderIdIsNull)
    {
        return @"SELECT tblSmps.SMP_ID, tblSmps.Name, tblSmps.Comment, tblSmps.Shared, tblSmps.folder_id 
            FROM tblSmps 
            WHERE (tblSmps.Name <> '') " + (folderIdIsNull ? "AND tblSmps.folder_id IS NULL " : "AND tblSmps.folder_id = @folderid ") +
                @"
            AND tblSmps.User_ID = @userid 
            ORDER BY tblSmps.Name ";
    }
    
    public static string GetFoldersByParent(bool parentIdIsNull)
    {
        return "SELECT folder_id, folder_name, folder_parent_id FROM tblSmpFolders WHERE " + 
               (parentIdIsNull ? "folder_parent_id IS NULL " : "folder_parent_id = @folderid ") +
               "AND User_ID = @userid";
    }

    public static string GetFolder()
    {
        return "SELECT folder_id, folder_name, folder_parent_id FROM tblSmpFolders WHERE folder_id=@folderid";
    }
    
    /// <summary>
    /// Also returns playlists that other users have marked Shared = 1.
    /// </summary>
    public static string GetAll()
    {
        return "SELECT SMP_ID, Name, Comment FROM tblSmps WHERE (User_ID = @userid) OR (Shared = 1) ORDER BY Name";
    }
    
    public static string GetSingleSmp()
    {
        return "SELECT SMP_ID, Name, Comment FROM tblSmps WHERE ((User_ID = @userid OR Shared = 1) AND SMP_ID = @smpid)";
    }
}
