/*
 * Holds SQL text templates for building and maintaining per-album summary rows in tblAlbums from
 * the track rows in tblDetail, plus album rating writes. Numbered placeholders such as {0} are
 * filled in as text before execution, so each argument must already be valid SQL literal text,
 * quoted where needed. The aggregate and lookup queries read track-level data, and the two UPDATE
 * templates write the collected values back to tblAlbums.
 */
namespace Helium.Dal.Core.Sql
{
    public static class AlbumSummarySqlConstants
    {
        /// <summary>
        /// The inner join with tblRating keeps only tracks that have a rating row for user {1}.
        /// Parent_detail_id is null restricts the sums and counts to top-level tracks. Max() picks
        /// one value per album for per-track columns. The .0 in 1048576.0 keeps fractions, so a
        /// filesize of 3145728 adds 3.0 to TotalSize.
        /// </summary>
        public const string GET_ALBUM_SUMMARY_PRECALC = @"SELECT
                tblAlbums.Album_ID, 
                Avg(tblRating.rating) AS AvgRating, 
                Max(tblDetail.total_cds) AS total_cds, 
                Max(tblDetail.PartOfSeries) AS PartOfSeries, 
                Max(tblDetail.relyear) AS relyear, 
                Max(tblDetail.releasetype) AS releasetype, 
                Max(tblDetail.albumsortorder) AS albumsortorder, 
                Count(tblDetail.Detail_ID) AS TotalItems, 
                Sum(tblDetail.songlength) AS TotalLength, 
                Sum(tblDetail.filesize/1048576.0) AS TotalSize, 
                Max(tblDetail.publisher) AS publisher, 
                Max(tblDetail.recyear) AS recyear, 
                tblAlbums.albumartist AS albumartist, 
                Max(tblDetail.artist) AS artist, 
                Max(tblDetail.artistsortorder) AS artistsortorder, 
                Max(tblDetail.albumartist) AS albumartist2, 
                tblAlbums.AlbumName, 
                Max(tblDetail.mixmaster) AS mixmaster, 
                Max(tblDetail.path) AS AlbumPath, 
                Max(tblDetail.TotalArtists) AS TotalArtists, 
                Max(tblDetail.albumversion) as AlbumVersion 
            FROM 
                (tblAlbums INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID) 
            INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID 
            WHERE 
                (tblAlbums.Album_ID={0}) AND (tblRating.User_ID = {1}) AND (tblDetail.Parent_detail_id is null) 
            GROUP BY 
                tblAlbums.Album_ID, tblAlbums.AlbumName, tblAlbums.albumartist;";

        /// <summary>
        /// Counts the album's rows that have a parent track.
        /// </summary>
        public const string SQL_GET_TRACK_COUNT_FOR_SUBTRACK_ALBUM = "SELECT COUNT(detail_id) FROM tblDetail WHERE album_id={0} and Parent_Detail_ID IS NOT NULL";
        /// <summary>
        /// Under SQL null rules, rows whose MixMaster is NULL fail &lt;&gt;1 and are not counted.
        /// </summary>
        public const string SQL_GET_PARENTTRACK_COUNT_FOR_SUBTRACK_ALBUM = "SELECT COUNT(detail_id) FROM tblDetail WHERE album_id={0} and MixMaster<>1";
        /// <summary>
        /// Gives one row per distinct subtitle and disc pair, in disc order.
        /// </summary>
        public const string SQL_GET_ALBUMSUBTITLE_FOR_ALBUM = "SELECT DISTINCT albumsubtitle, current_cd FROM tblDetail WHERE Album_ID = {0} ORDER BY current_cd";
        /// <summary>
        /// The LEFT JOIN gives each album row one result per child row, or one row when it has
        /// none. A track with three children adds 3 and a childless track adds 1.
        /// </summary>
        public const string SQL_GET_TOTALTRACKS_FOR_SUBTRACKED_ALBUM = "SELECT Count(tblAlbums.Album_ID) AS Antal FROM (tblAlbums INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID) LEFT JOIN tblDetail as tblSubtracks ON tblDetail.Detail_ID = tblSubtracks.Parent_Detail_ID WHERE tblAlbums.Album_ID={0};";
        public const string SQL_CALCULATE_ALBUM_PATH = "SELECT DISTINCT tblDetail.path FROM   tblAlbums INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID WHERE   tblAlbums.Album_ID={0} ORDER BY tblDetail.path;";
        /// <summary>
        /// Removes only the tblAlbums row and leaves tblDetail untouched.
        /// </summary>
        public const string SQL_DELETE_ALBUM = "DELETE FROM tblAlbums WHERE Album_id={0}";
        /// <summary>
        /// {0} to {17} are the values and {18} is the album id, so the argument list needs nineteen
        /// entries in this order.
        /// </summary>
        public const string SQL_ALBUM_SUMMARY_UPDATE_ITEM = "UPDATE tblAlbums SET " +
"  tblAlbums.TotalItems = {0}, " +
"  tblAlbums.TotalSize = {1}, " +
"  tblAlbums.TotalLength = {2}, " +
"  tblAlbums.AlbumArtist = {3}, " +
"  tblAlbums.ReleaseType = {4}, " +
"  tblAlbums.TotalCDs = {5}, " +
"  tblAlbums.PartOfSeries = {6}, " +
"  tblAlbums.ReleaseYear = {7}, " +
"  tblAlbums.AlbumSortorder = {8}, " +
"  tblAlbums.AlbumSubtitle = {9}, " +
"  tblAlbums.AlbumLabel = {10}, " +
"  tblAlbums.ArtistSortOrder = {11}, " +
"  tblAlbums.AlbumPath = {12}, " +
"  tblAlbums.AlbumVersion = {13}, " +
"  tblAlbums.RecYear = {14}, " +
"  tblAlbums.AddedDate = {15}, " +
"  tblAlbums.IsVa = {16}, " +
"  tblAlbums.AlbumName = {17}" +
" WHERE " +
"  (tblAlbums.album_id={18});";

        /// <summary>
        /// AddedDate is assigned to itself, so {15} is never read. Its argument slot must still be
        /// supplied so that {16} to {18} keep their positions.
        /// </summary>
        public const string SQL_ALBUM_SUMMARY_UPDATE_ITEM_NO_DATE = "UPDATE tblAlbums SET " +
"  tblAlbums.TotalItems = {0}, " +
"  tblAlbums.TotalSize = {1}, " +
"  tblAlbums.TotalLength = {2}, " +
"  tblAlbums.AlbumArtist = {3}, " +
"  tblAlbums.ReleaseType = {4}, " +
"  tblAlbums.TotalCDs = {5}, " +
"  tblAlbums.PartOfSeries = {6}, " +
"  tblAlbums.ReleaseYear = {7}, " +
"  tblAlbums.AlbumSortorder = {8}, " +
"  tblAlbums.AlbumSubtitle = {9}, " +
"  tblAlbums.AlbumLabel = {10}, " +
"  tblAlbums.ArtistSortOrder = {11}, " +
"  tblAlbums.AlbumPath = {12}, " +
"  tblAlbums.AlbumVersion = {13}, " +
"  tblAlbums.RecYear = {14}, " +
"  tblAlbums.AddedDate = tblAlbums.AddedDate, " +
"  tblAlbums.IsVa = {16}, " +
"  tblAlbums.AlbumName = {17}" +
" WHERE " +
"  (tblAlbums.album_id={18});";

        /// <summary>
        /// Each returned row is one distinct album-artist value, with NULL and empty strings
        /// excluded, so the row count gives the number of different values.
        /// </summary>
        public const string SQL_IS_VARIOUS_ARTISTS_ALBUM_ARTIST = "SELECT DISTINCT tblDetail.AlbumArtist FROM tblDetail WHERE (tblDetail.album_id={0}) AND (tblDetail.AlbumArtist IS NOT NULL) AND (tblDetail.AlbumArtist <> '');";
        /// <summary>
        /// OrderNumber=1 limits the result to the first-listed artist of each track.
        /// </summary>
        public const string SQL_IS_VARIOUS_ARTISTS = "SELECT DISTINCT tblArtist_x_Detail.artist FROM tblDetail INNER JOIN tblArtist_x_Detail ON tblArtist_x_Detail.Detail_ID = tblDetail.Detail_ID WHERE (tblDetail.album_id={0}) AND (tblArtist_x_Detail.OrderNumber=1) ;";
        public const string SQL_GET_AASO = "SELECT DISTINCT tblDetail.AlbumArtistSortOrder FROM tblDetail INNER JOIN tblArtist_x_Detail ON tblArtist_x_Detail.Detail_ID = tblDetail.Detail_ID WHERE (tblDetail.album_id={0}) AND (tblArtist_x_Detail.OrderNumber=1)";
        public const string SQL_GET_ASO = "SELECT DISTINCT tblArtist_x_Detail.ArtistSortOrder FROM tblDetail INNER JOIN tblArtist_x_Detail ON tblArtist_x_Detail.Detail_ID = tblDetail.Detail_ID WHERE (tblDetail.album_id={0}) AND (tblArtist_x_Detail.OrderNumber=1) ;";
        /// <summary>
        /// Placeholder order here is rating, album, user. The INSERT below uses album, user,
        /// rating.
        /// </summary>
        public const string SQL_ALBUM_SUMMARY_RATING_UPDATE = "UPDATE tblAlbumRating SET rating = {0} WHERE Album_ID = {1} AND User_ID = {2}";
        public const string SQL_ALBUM_SUMMARY_RATING_INSERT = "INSERT INTO tblAlbumRating (Album_ID, User_ID, Rating) VALUES ({0}, {1}, {2})";
        /// <summary>
        /// MAX picks a single Album value from the album's tracks. It yields NULL when the album
        /// has no tracks.
        /// </summary>
        public const string SQL_GET_ALBUM_NAME_FROM_DETAIL = "SELECT MAX(tblDetail.Album) FROM tblDetail WHERE tblDetail.album_id = {0}";
    }
}
