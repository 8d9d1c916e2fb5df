/*
 * Holds SQL text templates for artists, per-user artist ratings and the tblArtist_x_Detail cross
 * table. Placeholders such as {0} are filled by string formatting, so callers must pass values
 * already written as SQL literals, with text quoted. Several queries work in sequence.
 * SQL_INSERT_NEW_ARTIST marks rows with IsNew=1, and SQL_UPDATE_ARTIST_X_DETAIL links cross rows
 * to the new id. SQL_BULK_CREATE_ARTIST_RATING and SQL_GET_ALL_NEW_ARTIST_IDS read that flag, and
 * SQL_CLEAR_IS_NEW resets it last.
 */
namespace Helium.Dal.Core.Sql
{
  public class ArtistGenreSqlConstants
  {
    /// <summary>
    /// Gets all artists in id,name order
    /// </summary>
    public const string SQL_GET_ALL_ARTISTS = "SELECT artist_id, ArtistName FROM tblArtists";

    /// <summary>
    /// Creates a zero rating for artist {0} and user {1}.
    /// </summary>
    public const string SQL_INSERT_ARTIST_AVG_RATING = "INSERT INTO tblArtistRating (Artist_ID, User_ID, Rating) VALUES ({0}, {1}, 0)";

    /// <summary>
    /// A non-empty result means user {1} already has a rating row for artist {0}.
    /// </summary>
    public const string SQL_CHECK_IF_USER_EXISTS = "SELECT Artist_ID FROM tblArtistRating WHERE Artist_ID={0} AND User_ID={1}";

    public const string SQL_GET_ALL_ARTIST_RATINGS = "SELECT Artist_ID FROM tblArtistRating WHERE ArtistRating_ID > 0 AND User_ID={0}";

    public const string SQL_GET_ALL_ARTIST_RATINGS_INSERT = "SELECT ArtistRating_ID, Artist_ID, User_ID, Rating FROM tblArtistRating WHERE ArtistRating_ID < 0";

    /// <summary>
    /// Returns cross rows whose artist text has not yet been linked to an Artist_ID.
    /// </summary>
    public const string SQL_UPDATE_CROSS_ARTISTS = "SELECT Detail_ID, Artist_ID, Artist FROM tblArtist_x_Detail WHERE Artist_ID IS NULL";

    /// <summary>
    /// The left join with the null check keeps only cross-table names that have no tblArtists row.
    /// Grouping by name and sort order inserts each pair once. A name that appears with two
    /// different sort orders therefore gives two rows.
    /// </summary>
    public const string SQL_INSERT_MULTIPLE_ARTISTS =
      "INSERT INTO tblArtists ( ArtistName, ArtistSortorder ) SELECT tblArtist_x_Detail.artist, tblArtist_x_Detail.ArtistSortOrder FROM tblArtist_x_Detail LEFT JOIN tblArtists ON tblArtist_x_Detail.artist = tblArtists.ArtistName WHERE (((tblArtists.ArtistName) Is Null)) GROUP BY tblArtist_x_Detail.artist, tblArtist_x_Detail.ArtistSortOrder;";

    /// <summary>
    /// Matches unlinked cross rows to artist ids by name. MAIN keeps the first-listed artist of a
    /// detail (OrderNumber = 1), and SUB keeps the later positions.
    /// </summary>
    public const string SQL_SELECT_MAIN_ARTISTS = "SELECT tblArtists.Artist_ID, tblArtist_x_Detail.artist FROM tblArtists INNER JOIN tblArtist_x_Detail ON tblArtists.ArtistName = tblArtist_x_Detail.artist WHERE (tblArtist_x_Detail.Artist_ID IS NULL) AND tblArtist_x_Detail.OrderNumber = 1 ORDER BY tblArtists.Artist_ID";
    public const string SQL_SELECT_SUB_ARTISTS = "SELECT tblArtists.Artist_ID, tblArtist_x_Detail.artist FROM tblArtists INNER JOIN tblArtist_x_Detail ON tblArtists.ArtistName = tblArtist_x_Detail.artist WHERE (tblArtist_x_Detail.Artist_ID IS NULL)  AND tblArtist_x_Detail.OrderNumber > 1 ORDER BY tblArtists.Artist_ID";

    /// <summary>
    /// Turns zero ratings into NULL so AVG skips them. For example, ratings 4, 0 and 2 then average
    /// 3 instead of 2.
    /// </summary>
    public const string SQL_ARTIST_SUMMARY_PRECALC_CLN_RATING = "UPDATE tblRating SET rating = NULL WHERE rating = 0";
    public const string SQL_GET_ARTIST_ID_FROM_RATING_FOR_USER = "SELECT Artist_ID FROM tblArtistRating WHERE User_ID = {0}";
    /// <summary>
    /// Returns NULL when tblArtists is empty.
    /// </summary>
    public const string SQL_GET_MAX_ID = "SELECT max(Artist_id) FROM tblArtists";
    public const string SQL_GET_ARTIST_RATINGS = "SELECT ArtistRating_ID, Artist_ID, User_ID, Rating FROM tblArtistRating WHERE User_ID = {0}";
    /// <summary>
    /// The condition is never true, so only the column layout comes back.
    /// </summary>
    public const string SQL_GET_ARTIST_RATINGS_EMP = "SELECT ArtistRating_ID, Artist_ID, User_ID, Rating FROM tblArtistRating WHERE 0 = 1";
    /// <summary>
    /// {3} follows TotalItems directly, so it must be empty or start with a comma. {4} is the
    /// artist id. In the picture variant, {3} is the path, {4} the extra text and {5} the id.
    /// </summary>
    public const string SQL_UPDATE_ARTIST_INFO = "UPDATE tblArtists SET ArtistName={0}, ArtistSortorder={1}, TotalItems={2}{3} WHERE Artist_ID={4}";
    public const string SQL_UPDATE_ARTIST_INFO_WITH_PICTURE = "UPDATE tblArtists SET ArtistName={0}, ArtistSortorder={1}, TotalItems={2}, ArtistPicturePath={3}{4} WHERE Artist_ID={5}";
    public const string SQL_UPDATE_ARTIST_RATINGS = "UPDATE tblArtistRating SET Rating={0} WHERE User_Id={1} AND Artist_ID={2}";
    public const string SQL_INSERT_ARTIST_RATINGS = "INSERT INTO tblArtistRating (Artist_Id,User_id,Rating) VALUES ({0}, {1}, {2})";

    /// <summary>
    /// Builds a per-artist summary for user {0}: a count of linked details and the average of that
    /// user's ratings. The fourth column is always 0. The inner join with tblRating drops details
    /// that have no rating row for the user.
    /// </summary>
    public const string SQL_ARTIST_SUMMARY_PRECALC_X =
      "SELECT tblArtists.Artist_ID, tblArtists.ArtistName, tblArtists.ArtistSortorder, 0, Max(tblDetail.artistsortorder) AS MaxOfartistsortorder, Min(tblDetail.totalartists) AS MinOftotalartists, Count(tblDetail.Detail_ID) AS CountOfDetail_ID, Avg(tblRating.Rating) AS AvgOfRating, Max(tblDetail.totalartists) AS MinOftotalartists1, tblArtists.ArtistPicturePath FROM (tblDetail INNER JOIN (tblArtists INNER JOIN tblArtist_x_Detail ON tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID) ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID) INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE (tblRating.User_ID = {0}) GROUP BY tblArtists.Artist_ID, tblArtists.ArtistName, tblArtists.ArtistSortorder, tblArtists.ArtistPicturePath";
    /// <summary>
    /// {1} must be a non-empty, comma-separated list of artist ids.
    /// </summary>
    public const string SQL_ARTIST_SUMMARY_PRECALC_X_FROM_LIST = "SELECT tblArtists.Artist_ID, tblArtists.ArtistName, tblArtists.ArtistSortorder, 0, Max(tblDetail.artistsortorder) AS MaxOfartistsortorder, Min(tblDetail.totalartists) AS MinOftotalartists, Count(tblDetail.Detail_ID) AS CountOfDetail_ID, Avg(tblRating.Rating) AS AvgOfRating, Max(tblDetail.totalartists) AS MinOftotalartists1, tblArtists.ArtistPicturePath FROM (tblDetail INNER JOIN (tblArtists INNER JOIN tblArtist_x_Detail ON tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID) ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID) INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE (tblRating.User_ID = {0}) AND (tblArtists.Artist_ID IN ({1})) GROUP BY tblArtists.Artist_ID, tblArtists.ArtistName, tblArtists.ArtistSortorder, tblArtists.ArtistPicturePath";
    /// <summary>
    /// Averages user {0}'s ratings over the details linked to artist {1}; the result is NULL when
    /// there are none.
    /// </summary>
    public const string SQL_GET_ARTIST_RATING_FROM_LIST_MYSQL = "select Avg(tblRating.Rating) FROM tblRating INNER JOIN tblDetail ON tblDetail.Detail_id = tblRating.Detail_ID INNER JOIN tblArtist_x_Detail ON tblArtist_x_detail.Detail_id = tblDetail.detail_id WHERE tblRating.User_id={0} and tblArtist_x_detail.Artist_id = {1}";

    /// <summary>
    /// Gets the ArtistSummaryPrecalc list
    /// </summary>
    public const string SQL_ARTIST_SUMMARY_PRECALC_BY_ID =
      "SELECT tblArtists.Artist_ID, tblArtists.ArtistName, tblArtists.ArtistSortorder, 0, Max(tblDetail.artistsortorder) AS MaxOfartistsortorder, Min(tblDetail.totalartists) AS MinOftotalartists, Count(tblDetail.Detail_ID) AS CountOfDetail_ID, Avg(tblRating.Rating) AS AvgOfRating, Max(tblDetail.totalartists) AS MinOftotalartists1, tblArtists.ArtistPicturePath FROM (tblDetail INNER JOIN (tblArtists INNER JOIN tblArtist_x_Detail ON tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID) ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID) INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE (tblRating.User_ID = {0}) AND (tblArtists.Artist_ID = {1}) GROUP BY tblArtists.Artist_ID, tblArtists.ArtistName, tblArtists.ArtistSortorder, tblArtists.ArtistPicturePath";

    /// <summary>
    /// {0} appears twice, so relations are counted with the artist on either side.
    /// </summary>
    public const string SQL_CHECK_FOR_ARTIST_RELATIONS = "SELECT Count(ArtistRelation_ID) from tblArtistRelations where Artist_ID = {0} OR RelatedArtist_ID = {0}";
    public const string SQL_CHECK_IF_ARTIST_IS_ALBUMARTIST = "SELECT Album_ID from tblAlbums WHERE AlbumArtist = {0}";


    public const string SQL_DELETE_ARTIST_BY_NAME = "DELETE FROM tblArtists WHERE ArtistName={0}";

    /// <summary>
    /// New rows carry IsNew=1, which the bulk rating and new-id queries select on.
    /// </summary>
    public const string SQL_INSERT_NEW_ARTIST = "INSERT INTO tblArtists (ArtistName, ArtistSortorder, IsNew) VALUES ({0},{1},1)";

    public const string SQL_GET_INSERTED_ARTISTID = "SELECT CAST(@@IDENTITY AS INT)";

    /// <summary>
    /// The MySQL variant compares with utf8_bin, which is case sensitive, so "abba" and "ABBA" are
    /// linked separately.
    /// </summary>
    public const string SQL_UPDATE_ARTIST_X_DETAIL = "UPDATE tblArtist_x_Detail SET Artist_ID = {0} WHERE artist = {1}";
    public const string SQL_UPDATE_ARTIST_X_DETAIL_MYSQL = "UPDATE tblArtist_x_Detail SET Artist_ID = {0} WHERE artist = {1} COLLATE utf8_bin";

    /// <summary>
    /// Gives user {0} a zero rating for every artist flagged IsNew. It must run before
    /// SQL_CLEAR_IS_NEW, or it matches nothing.
    /// </summary>
    public const string SQL_BULK_CREATE_ARTIST_RATING = "INSERT INTO tblArtistRating (Artist_ID, User_Id, Rating) SELECT tblArtists.artist_id, {0}, 0 FROM tblArtists WHERE tblArtists.IsNew=1";

    public const string SQL_GET_ALL_NEW_ARTIST_IDS = "SELECT Artist_ID, ArtistName FROM tblArtists WHERE IsNew=1";

    /// <summary>
    /// Sets the flag to NULL on every row, so IsNew=1 no longer matches any artist.
    /// </summary>
    public const string SQL_CLEAR_IS_NEW = "UPDATE tblArtists SET IsNew = NULL";

    public const string SQL_GET_ARTIST_BY_ID = "SELECT ArtistName FROM tblArtists WHERE Artist_id={0}";

    public const string SQL_GET_ARTIST_ID_BY_NAME = "SELECT Artist_ID FROM tblArtists WHERE ArtistName={0}";

    public const string SQL_CLEAR_TOTAL_ITEMS_ARTIST_BY_ID = "UPDATE tblArtists SET TotalItems = 0 WHERE Artist_Id = {0}";

    /// <summary>
    /// Loads every rating of every user, with no filter.
    /// </summary>
    public const string SQL_GET_ALL_ARTIST_RATINGS_FOR_LOOKUP = "SELECT Artist_id, user_id, rating FROM tblArtistRating ";
  }
}
