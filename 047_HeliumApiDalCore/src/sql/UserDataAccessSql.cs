/*
 * Holds the SQL text for user accounts and the per-user rows in other tables, each as a constant
 * string whose named parameters (@userid, @username and so on) the caller must bind. Add inserts
 * the user without returning its id, so the id must be read back before the seeding statements
 * run. Those statements then give the new user a NULL rating per track, album and artist, a 'Now
 * Playing' playlist and a permissions template. The Delete statements each clear one table for a
 * user.
 */
using System.Linq;

namespace Helium.Api.Dal.Core.sql
{
    public static class UserDataAccessSql
    {
        /// <summary>
        /// The column list and order match GetById and Login, so one row mapping can read all three
        /// results.
        /// </summary>
        public static string GetAll()
        {
            return " SELECT VisualName, UserName, UserPassword, DefaultUser, Avatar, User_ID  FROM tblUser ";
        }

        public static string GetById()
        {
            return  "  SELECT VisualName, UserName, UserPassword, DefaultUser, Avatar, User_ID \r\n" +
                    "                FROM tblUser \r\n" +
                    "                WHERE User_ID = @userid";
        }

        public static string GetUserServices()
        {
            // A user with no services gives an empty result, not an error.
            return "SELECT Service_ID, UserLogin, UserPassword, UserEmail, InUse, ExtraOption, ServiceOptions FROM tblServices WHERE User_ID = @userid ";
        }

        public static string UpdatePassword()
        {
            return "UPDATE tblUser SET UserPassword=@password WHERE User_ID=@userid";
        }

        public static string HasDefaultPassword()
        {
            // The query does no comparison; it returns only the stored password, so any check
            // against a default is done by the caller.
            return "SELECT UserPassword from tblUser WHERE User_ID=@userid";
        }

        public static string Add()
        {
            // DefaultUser is fixed at 0, and Avatar and User_ID are not set here, so they take the
            // table's defaults.
            return "INSERT INTO tblUser (VisualName, UserName, UserPassword, DefaultUser) VALUES (@visualname, @username, @userpassword, 0)";
        }

        public static string AddRatingsForUser()
        {
            // Inserts one row per tblDetail row with a NULL rating, so 500 details give 500 rows;
            // existing pairs are not skipped.
            return "INSERT INTO tblRating (User_ID, Detail_ID, Rating)\r\n" +
              "                    SELECT @userid, tblDetail.Detail_ID, NULL \r\n" +
              "                    FROM tblDetail";
        }

        public static string AddAlbumRatingsForUser()
        {
            // Same pattern as AddRatingsForUser, over tblAlbums.
            return "INSERT INTO tblAlbumRating (User_ID, Album_ID, Rating)\r\n" +
              "                SELECT @userid, tblAlbums.Album_ID, NULL\r\n" +
              "                FROM tblAlbums";
        }

        public static string AddArtistRatingsForUser()
        {
            return "INSERT INTO tblArtistRating (User_ID, Artist_ID, Rating) \r\n" +
              "                SELECT @userid, tblArtists.Artist_ID, NULL \r\n" +
              "                FROM tblArtists";
        }

        public static string AddPlaylistForUser()
        {
            // The playlist name and System = 1 are literals, not parameters.
            return "INSERT INTO tblPlaylists (Name, System, User_ID) \r\n" +
              "            VALUES ('Now Playing', 1, @userid)";
        }

        public static string AddUserPermissions()
        {
            // The 'permissions' literal must stay equal to the one in the update, get and delete
            // statements, or they will not find this row.
            return "\r\n" +
              "                    INSERT INTO tblTemplates\r\n" +
              "                    (TemplateData, TemplateType, User_ID)\r\n" +
              "                    VALUES(@templatedata, 'permissions', @userid)\r\n" +
              "                ";
        }

        public static string UpdateUserPermissions()
        {
            // Changes nothing if AddUserPermissions never ran for the user, since it does not
            // insert.
            return "UPDATE tblTemplates SET TemplateData = @templatedata WHERE TemplateType = 'permissions' AND User_ID = @userid";
        }

        public static string GetUserPermissions()
        {
            return "SELECT TemplateData FROM tblTemplates WHERE TemplateType = 'permissions' AND User_ID = @userid";
        }

        public static string UpdateUserWithoutPassword()
        {
            // Used when the password is unchanged; the stored UserPassword is kept.
            return "UPDATE tblUser SET VisualName = @visualname, UserName = @username WHERE User_ID = @userid";
        }

        public static string UpdateUserWithPassword()
        {
            return "UPDATE tblUser SET VisualName = @visualname, UserName = @username, UserPassword = @userpassword WHERE User_ID = @userid";
        }

        public static string Login()
        {
            // Both name and password must equal the stored values exactly; no match returns no
            // rows.
            return "\r\n" +
              "        SELECT VisualName, UserName, UserPassword, DefaultUser, Avatar, User_ID  \r\n" +
              "        FROM tblUser   \r\n" +
              "        WHERE UserName = @username \r\n" +
              "        AND UserPassword=@password";
        }

        public static string LoginDebug()
        {
            // Same text as GetAll, with no filter on name or password.
            return " SELECT VisualName, UserName, UserPassword, DefaultUser, Avatar, User_ID  FROM tblUser ";
        }

        public static string DeleteFromArtistRating()
        {
            return "DELETE FROM tblArtistRating WHERE User_ID = @userid";
        }

        public static string DeleteFromAlbumRating()
        {
            return "DELETE FROM tblAlbumRating WHERE User_ID = @userid";
        }

        public static string DeleteFromRating()
        {
            return "DELETE FROM tblRating WHERE User_ID = @userid";
        }

        public static string DeleteFromPlaylists()
        {
            return "DELETE FROM tblPlaylists WHERE User_ID = @userid";
        }

        public static string DeleteFromUsers()
        {
            return "DELETE FROM tblUser WHERE User_ID = @userid";
        }

        public static string DeleteFromPermissions()
        {
            // Only the permissions template goes; the user's other template types stay.
            return "DELETE FROM tblTemplates WHERE User_ID = @userid AND TemplateType = 'permissions'";
        }
    }
}
