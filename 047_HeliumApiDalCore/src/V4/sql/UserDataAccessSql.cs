/*
 * Builds SQL text for user accounts and for the per-user rows a new user needs. Every method
 * returns a string that the caller binds with @-named parameters and runs. Creating a user takes
 * several statements: the tblUser insert, then rows in tblRating, tblAlbumRating and
 * tblArtistRating, a system playlist and a permissions template. The Delete methods remove those
 * same per-user rows.
 */
using JetBrains.Annotations;

namespace Helium.Api.Dal.Core.V4.sql
{
    [PublicAPI]
    public static class UserDataAccessSql
    {
        /// <summary>
        /// Lists every user, with the same column order as GetById and Login.
        /// </summary>
        public static string GetAll()
        {
            return " SELECT VisualName, UserName, UserPassword, DefaultUser, Avatar, User_ID  FROM tblUser ";
        }

        public static string GetById()
        {
            return "  SELECT VisualName, UserName, UserPassword, DefaultUser, Avatar, User_ID \r\n                FROM tblUser \r\n                WHERE User_ID = @userid";
        }

        public static string GetUserServices()
        {
            // Returns every tblServices row of the user, including the stored login fields.
            return
                "SELECT Service_ID, UserLogin, UserPassword, UserEmail, InUse, ExtraOption, ServiceOptions FROM tblServices WHERE User_ID = @userid ";
        }

        public static string UpdatePassword()
        {
            return "UPDATE tblUser SET UserPassword=@password WHERE User_ID=@userid";
        }

        public static string HasDefaultPassword()
        {
            // Only reads the stored password. Deciding whether it is the default is left to the
            // caller.
            return "SELECT UserPassword from tblUser WHERE User_ID=@userid";
        }

        /// <summary>
        /// Get SQL to insert a user into the database
        /// </summary>
        public static string Add()
        {
            // DefaultUser is always written as 0, so a user added here is never the default user.
            return "INSERT INTO tblUser (VisualName, UserName, UserPassword, DefaultUser) VALUES (@visualname, @username, @userpassword, 0)";
        }

        /// <summary>
        /// Get SQL required to add default ratings for a newly created user
        /// </summary>
        public static string AddRatingsForUser()
        {
            // Adds a NULL-rated row for every track, for @userid. Track reads inner join tblRating
            // on User_ID, and SetRating and SetFavourite are plain updates. Without these rows,
            // tracks would be missing for the new user and rating changes would have nothing to
            // update.
            return "INSERT INTO tblRating (User_ID, Detail_ID, Rating)\r\n" +
                   "                    SELECT @userid, tblDetail.Detail_ID, NULL \r\n" +
                   "                    FROM tblDetail";
        }

        /// <summary>
        /// Get SQL required to add default album ratings for a newly created user
        /// </summary>
        public static string AddAlbumRatingsForUser()
        {
            return "INSERT INTO tblAlbumRating (User_ID, Album_ID, Rating)\r\n" +
                   "                SELECT @userid, tblAlbums.Album_ID, NULL\r\n" +
                   "                FROM tblAlbums";
        }

        /// <summary>
        /// Get SQL required to add default artist ratings for a newly created user
        /// </summary>
        public static string AddArtistRatingsForUser()
        {
            return "INSERT INTO tblArtistRating (User_ID, Artist_ID, Rating) \r\n" +
                   "                SELECT @userid, tblArtists.Artist_ID, NULL \r\n" +
                   "                FROM tblArtists";
        }

        /// <summary>
        /// Creates the user's "Now Playing" playlist, with System = 1.
        /// </summary>
        public static string AddPlaylistForUser()
        {
            return "INSERT INTO tblPlaylists (Name, System, User_ID) \r\n"+
                "            VALUES ('Now Playing', 1, @userid)";
        }

        /// <summary>
        /// Get SQL required to add the default permissions for a newly created user
        /// </summary>
        public static string AddUserPermissions()
        {
            // Permissions are stored as a tblTemplates row with TemplateType 'permissions'.
            // UpdateUserPermissions, GetUserPermissions and DeleteFromPermissions all match on
            // that same literal and User_ID.
            return "\r\n                    INSERT INTO tblTemplates\r\n                    (TemplateData, TemplateType, User_ID)\r\n                    VALUES(@templatedata, 'permissions', @userid)\r\n                ";
        }

        /// <summary>
        /// Get SQL to update user permissions
        /// </summary>
        public static string UpdateUserPermissions()
        {
            return "UPDATE tblTemplates SET TemplateData = @templatedata WHERE TemplateType = 'permissions' AND User_ID = @userid";
        }

        /// <summary>
        /// Get SQL to find user permissions
        /// </summary>
        public static string GetUserPermissions()
        {
            return "SELECT TemplateData FROM tblTemplates WHERE TemplateType = 'permissions' AND User_ID = @userid";
        }

        /// <summary>
        /// Get SQL to update a user without changing the password
        /// </summary>
        public static string UpdateUserWithoutPassword()
        {
            return "UPDATE tblUser SET VisualName = @visualname, UserName = @username WHERE User_ID = @userid";
        }

        /// <summary>
        /// Get SQL to update a user and change the password
        /// </summary>
        public static string UpdateUserWithPassword()
        {
            return "UPDATE tblUser SET VisualName = @visualname, UserName = @username, UserPassword = @userpassword WHERE User_ID = @userid";
        }

        /// <summary>
        /// Get SQL to log a user in
        /// </summary>
        public static string Login()
        {
            // Returns a row only when both the user name and the stored password equal the bound
            // values.
            return "\r\n        SELECT VisualName, UserName, UserPassword, DefaultUser, Avatar, User_ID  \r\n        FROM tblUser   \r\n        WHERE UserName = @username \r\n        AND UserPassword=@password";
        }

        /// <summary>
        /// Get SQL to log a user in even if the password is incorrect
        /// </summary>
        public static string LoginDebug()
        {
            return " SELECT VisualName, UserName, UserPassword, DefaultUser, Avatar, User_ID  FROM tblUser ";
        }

        /// <summary>
        /// Get SQL to delete records in tblArtistRating for a user
        /// </summary>
        public static string DeleteFromArtistRating()
        {
            // DeleteFromArtistRating and the Delete methods that follow each clear one table for
            // @userid. Together they undo the rows added when the user was created.
            return "DELETE FROM tblArtistRating WHERE User_ID = @userid";
        }

        /// <summary>
        /// Get SQL to delete records in tblAlbumRating for a user
        /// </summary>
        public static string DeleteFromAlbumRating()
        {
            return "DELETE FROM tblAlbumRating WHERE User_ID = @userid";
        }

        /// <summary>
        /// Get SQL to delete records in tblRating for a user
        /// </summary>
        public static string DeleteFromRating()
        {
            return "DELETE FROM tblRating WHERE User_ID = @userid";
        }

        /// <summary>
        /// Get SQL to delete records in tblPlaylists for a user
        /// </summary>
        public static string DeleteFromPlaylists()
        {
            return "DELETE FROM tblPlaylists WHERE User_ID = @userid";
        }

        /// <summary>
        /// Get SQL to delete records in tblUser for a user
        /// </summary>
        public static string DeleteFromUsers()
        {
            return "DELETE FROM tblUser WHERE User_ID = @userid";
        }

        /// <summary>
        /// Get SQL to delete records in tblTemplates for a user
        /// </summary>
        public static string DeleteFromPermissions()
        {
            return "DELETE FROM tblTemplates WHERE User_ID = @userid AND TemplateType = 'permissions'";
        }
    }
}
