/*
 * Provides SQL for renaming files and folders: repointing path and filename of a track and of its
 * subtracks, updating album path, picture and name, and rebuilding albums with their artist links.
 * New albums follow an IsNew sequence: insert with @IsNew, give each flagged album a zero rating
 * for @userid, then move tracks with UpdateAlbumIdForDetail.
 */
namespace Helium.Dal.Core.Repositories.Sql
{
    public static class RenameFilesSqlRepository
    {
        public static string RenameItem()
        {
            return "UPDATE tblDetail SET path=@path, filename=@filename WHERE detail_id=@detailid";
        }

        public static string RenameItemSubtracks()
        {
            // Matches on parent_detail_id, so every subtrack of @detailid gets the same path and
            // filename as its parent.
            return "UPDATE tblDetail SET path=@path, filename=@filename WHERE parent_detail_id=@detailid";
        }

        public static string RenameItemAlbum()
        {
            return "UPDATE tblAlbums SET AlbumPath=@path WHERE Album_ID=@albumid";
        }

        public static string RenameAlbumPicture()
        {
            return "UPDATE tblAlbums SET AlbumPicturePath=@path WHERE Album_ID=@albumid";
        }

        public static string GetExistingAlbums()
        {
            return "SELECT Album_ID, AlbumName, AlbumPath, AlbumPicturePath, AlbumArtist, TotalItems FROM tblAlbums";
        }

        public static string RenameAlbumName()
        {
            return "UPDATE tblalbums SET albumname=@name WHERE Album_ID=@id";
        }

        public static string GetAlbumArtistsForAlbum()
        {
            // Rows come back sorted by ordernumber, so the album's artist sequence is kept.
            return "SELECT artist_id, command, ordernumber FROM tblartists_x_album WHERE album_id=@albumid ORDER BY ordernumber";
        }

        public static string InsertAlbumFields()
        {
            return "INSERT INTO tblAlbums (AlbumName, AlbumArtist, AlbumPath, AlbumPicturePath, IsNew) VALUES (@AlbumName, @AlbumArtist, @AlbumPath, @AlbumPicturePath, @IsNew)";
        }

        public static string InsertAlbumArtist()
        {
            // @ordernr sets the position of this artist in the album's artist list.
            return "INSERT INTO tblartists_x_album (artist_id, album_id, command, ordernumber) VALUES (@artistid, @albumid, @command, @ordernr)";
        }

        public static string CreateAlbumRating()
        {
            // Every album still flagged IsNew=1 gets another zero rating, so the flag has to be
            // cleared between runs.
            return "INSERT INTO tblAlbumRating (Album_ID, User_Id, Rating) SELECT tblAlbums.Album_ID, @userid, 0 FROM tblAlbums WHERE tblAlbums.IsNew=1";
        }

        public static string UpdateAlbumIdForDetail(string inStatement)
        {
            // inStatement is placed inside IN ( ) unchanged and must be a non-empty
            // comma-separated list of detail ids.
            return "UPDATE tblDetail SET Album_ID = @albumid WHERE detail_id IN (" + inStatement + ")";
        }
    }
}
