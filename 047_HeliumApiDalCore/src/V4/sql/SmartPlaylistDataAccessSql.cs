/*
 * Builds SQL text for reading smart playlists and their folders from tblSmps and tblSmpFolders.
 * Every method only returns a string; the caller binds @userid, @folderid and @smpid and runs it.
 * A playlist is visible to a user who owns it, or to everyone when Shared = 1.
 */
using JetBrains.Annotations;

namespace Helium.Api.Dal.Core.V4.sql
{
    [PublicAPI]
    public static class SmartPlaylistDataAccessSql
    {
        public static string GetByFolder(bool folderIdIsNull)
        {
            return "SELECT tblSmps.SMP_ID, tblSmps.Name, tblSmps.Comment, tblSmps.Shared, tblSmps.folder_id \r\n            " +
                   "FROM tblSmps \r\n            " +
                   "WHERE (tblSmps.Name <> '') " + (folderIdIsNull ? "AND tblSmps.folder_id IS NULL " : "AND tblSmps.folder_id = @folderid ") +
                   "\r\n            AND tblSmps.User_ID = @userid \r\n            " +
                   "ORDER BY tblSmps.Name ";
        }

        public static string GetFoldersByParent(bool parentIdIsNull)
        {
            return "SELECT folder_id, folder_name, folder_parent_id FROM tblSmpFolders WHERE " + (parentIdIsNull ? "folder_parent_id IS NULL " : "folder_parent_id = @folderid ")+ "AND User_ID = @userid";
        }

        public static string GetFolder()
        {
            return "SELECT folder_id, folder_name, folder_parent_id FROM tblSmpFolders WHERE folder_id=@folderid";
        }

        /// <summary>
        /// Returns the caller's own playlists and every shared playlist of any user, sorted by
        /// name.
        /// </summary>
        public static string GetAll()
        {
            return "SELECT SMP_ID, Name, Comment FROM tblSmps WHERE (User_ID = @userid) OR (Shared = 1) ORDER BY Name";
        }

        /// <summary>
        /// The OR is in parentheses so the SMP_ID match applies to both visibility cases.
        /// </summary>
        public static string GetSingleSmp()
        {
            return "SELECT SMP_ID, Name, Comment FROM tblSmps WHERE ((User_ID = @userid OR Shared = 1) AND SMP_ID = @smpid)";
        }
    }
}
