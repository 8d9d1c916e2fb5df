/*
 * Holds SQL text used when track details and albums are edited. It covers deleting and reinserting
 * genre, label, artist and lyric links, reassigning or removing albums, removing child track rows
 * and clearing orphaned genres and labels. Each method returns a fixed string, and most expect
 * named parameters such as @detailid or @albumid to be bound by the caller. The InStatement and
 * instr variants instead insert a caller-built comma list into an IN clause.
 */
namespace Helium.Dal.Core.Repositories.Sql
{
    public static class UpdateDetailSqlRepository
    {
        public static string DeleteGenreById()
        {
            return "DELETE FROM tblGenre_x_Detail WHERE Detail_ID=@detailid";
        }

        public static string DeleteLabelById()
        {
            return "DELETE FROM tblLabels_x_Detail WHERE Detail_ID=@detailid";
        }

        /// <summary>
        /// Max yields a single album name even when the album's tracks store different names.
        /// </summary>
        public static string GetAlbumNameFromDetail()
        {
            return "SELECT Max(tblDetail.Album) FROM tblDetail WHERE Album_ID=@albumid";
        }

        public static string UpdateAlbumName()
        {
            return "UPDATE tblAlbums SET AlbumName=@name WHERE Album_ID=@albumid";
        }

        public static string UpdateAlbumIdInTblDetail()
        {
            return "UPDATE tblDetail SET Album_ID=@newalbumid WHERE Album_ID=@oldalbumid";
        }

        public static string DeleteAlbum()
        {
            return "DELETE FROM tblAlbums WHERE Album_ID=@albumid";
        }

        /// <summary>
        /// DISTINCT gives one row per differing albumartist value among the album's tracks, so more
        /// than one row means those tracks disagree.
        /// </summary>
        public static string GetAlbumArtist()
        {
            return "SELECT DISTINCT albumartist FROM tblDetail WHERE Album_ID=@albumid";
        }

        /// <summary>
        /// Returns artist names linked to rows whose Parent_Detail_ID is the given track.
        /// </summary>
        public static string GetArtistsFromSubtrack()
        {
            return "SELECT tblArtist_x_Detail.artist FROM tblArtist_x_Detail INNER JOIN tblDetail ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID WHERE tblDetail.Parent_Detail_ID = @detailid";
        }

        public static string DeleteSubtracks()
        {
            return "DELETE FROM tblDetail WHERE parent_detail_id=@detailid";
        }

        public static string SelectMultipleArtists()
        {
            return "SELECT distinct artist FROM tblArtist_x_Detail WHERE detail_id = @detailid";
        }

        public static string DeleteMultipleArtists()
        {
            return "DELETE FROM tblArtist_x_Detail WHERE detail_id = @detailid";
        }

        /// <summary>
        /// inStatement must be a comma-separated list such as "12,15,20"; it is inserted into the
        /// SQL text as is, as in the two methods below.
        /// </summary>
        public static string DeleteTracksUsingInStatement(string inStatement)
        {
            return "DELETE FROM tblDetail WHERE detail_id IN (" + inStatement + ")";
        }

        public static string DeleteRatingsUsingInStatement(string inStatement)
        {
            return "DELETE FROM tblRating WHERE detail_id IN (" + inStatement + ")";
        }

        public static string DeleteGenresUsingInStatement(string inStatement)
        {
            return "DELETE FROM tblgenre_x_detail WHERE detail_id IN (" + inStatement + ")";
        }

        public static string GetDetailIdByParentId()
        {
            return "SELECT detail_id FROM tbldetail WHERE parent_detail_id=@detailid";
        }

        public static string DeleteLyricsByDetailId()
        {
            return "DELETE FROM tbllyrics WHERE detail_id=@detailid";
        }

        public static string UpdateAlbumPicture()
        {
            return "UPDATE tblAlbums SET AlbumPicturePath = @filename WHERE Album_ID = @albumid";
        }

        public static string GetAlbumData()
        {
            return "SELECT AlbumName, AlbumArtist, AlbumPicturePath, AlbumPath, AlbumVersion, AlbumLabel FROM tblAlbums WHERE Album_ID = @albumid";
        }

        /// <summary>
        /// Parent_Detail_ID IS NULL limits the path and filename lookup to top-level rows, so child
        /// rows for the same file are not returned.
        /// </summary>
        public static string GetBasicTrackInformation()
        {
            return "SELECT detail_id, album_id, mixmaster, bps FROM tbldetail WHERE path=@path AND filename=@filename AND parent_detail_id IS NULL";
        }

        public static string GetBasicTrackInformationById()
        {
            return "SELECT detail_id, album_id, mixmaster, bps FROM tbldetail WHERE detail_id=@detailid";
        }

        /// <summary>
        /// Changes only an existing rating row; if the user has no row for the track, no row is
        /// affected.
        /// </summary>
        public static string UpdateRating()
        {
            return "UPDATE tblRating SET rating=@rating WHERE user_id=@userid AND detail_id=@detailid";
        }

        /// <summary>
        /// Deletes genres that no tblGenre_x_detail row references any more, so it should run after
        /// link rows are removed.
        /// </summary>
        public static string HousekeepGenres()
        {
            return "DELETE FROM tblGenres WHERE NOT EXISTS(SELECT NULL    FROM tblGenre_x_detail     WHERE tblGenre_x_detail.genre_id = tblgenres.Genre_ID) ";
        }

        /// <summary>
        /// Same as HousekeepGenres for labels and tbllabels_x_detail.
        /// </summary>
        public static string HousekeepLabels()
        {
            return "DELETE FROM tblLabels WHERE NOT EXISTS(SELECT NULL    FROM tbllabels_x_detail     WHERE tbllabels_x_detail.label_id = tbllabels.label_ID) ";
        }

        public static string InsertArtist()
        {
            return "INSERT INTO tblArtists (ArtistName, ArtistSortOrder) VALUES (@name,@sort)";
        }

        public static string GetArtistInfo()
        {
            return "SELECT artist_id, artistname FROM tblArtists";
        }

        public static string DeleteFromArtistXAlbums()
        {
            return "DELETE FROM tblArtists_x_album WHERE Album_ID=@albumid";
        }

        public static string GetAlbumArtistFromDetailByAlbumId()
        {
            return "select distinct tblArtist_x_Detail.artist from tblArtist_x_Detail inner join tblDetail on tblDetail.detail_id = tblArtist_x_Detail.Detail_ID where tbldetail.Album_ID = @albumid";
        }

        public static string GetInsertMultipleArtists()
        {
            return "INSERT INTO tblArtist_x_Detail (Detail_id, Artist_id, ArtistFunction, OrderNumber, Artist, ArtistSortOrder ) VALUES (@detail_Id,@artist_Id,@artistFunction,@orderNumber,@artist,@artistSortOrder)";
        }

        /// <summary>
        /// instr is a comma list of album IDs inserted into the IN clause; one row comes back for
        /// each album that exists.
        /// </summary>
        public static string GetAlbumCompareFields(string instr)
        {
            return "SELECT AlbumName, AlbumArtist, ReleaseType, AlbumPath FROM tblAlbums WHERE Album_ID IN (" + instr + ")";
        }
    }
}
