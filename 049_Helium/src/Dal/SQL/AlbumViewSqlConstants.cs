/*
 * Holds SQL text templates for the album view as composite format strings; the caller fills the
 * {0}, {1} and {2} slots before the query runs. The album queries come in families that share one
 * select list and differ only in how rows are reached. The _OPT forms join tblAlbums to
 * tblAlbumRating only. The plain forms also join tblDetail, so the caller's condition can test
 * track columns. The _DYNAMIC forms take the whole FROM clause as an argument. The id-only
 * SQL_GET_ALBUM_IDS forms mirror these joins, and their results fit the IN list the cache forms
 * expect.
 */
namespace Helium.Dal.SQL
{
    /// <summary>
    /// Only constants; nothing here runs a query or substitutes values, so each template's
    /// placeholder count and order are the contract with its caller.
    /// </summary>
    public class AlbumViewSqlConstants
    {
        /// <summary>
        /// Loads every track row of one album for one user: {0} is the album id and {1} the user
        /// id. Because of the INNER JOIN, a track without a tblRating row for that user is left
        /// out. Rows sort by disc, then ParentCurrentTrack, then current_track, so tracks sharing a
        /// parent position stay together in disc order.
        /// </summary>
        public const string SQL_GET_TRACKS_FOR_ALBUM = "SELECT tblDetail.Detail_Id, tblDetail.Album_ID, tblDetail.Parent_Detail_ID, tblRating.rating, tblRating.isfavourite, tblDetail.path, tblDetail.filename, tblDetail.artist, tblDetail.title, tblDetail.subtitle, tblDetail.album, tblDetail.remix, tblDetail.recyear, tblDetail.songlength, tblDetail.filesize, tblDetail.bpm, tblDetail.genre, tblDetail.tags, tblDetail.current_track, tblDetail.total_tracks, tblDetail.current_cd, tblDetail.total_cds, tblDetail.vbr_cbr, tblDetail.bitrate, tblDetail.frequency, tblDetail.tempo, tblDetail.mood, tblDetail.preference, tblDetail.situation, tblDetail.artistsortorder, tblDetail.titlesortorder, tblDetail.albumsortorder, tblDetail.ItemType, tblDetail.comment, tblDetail.composer, tblDetail.copyright, tblDetail.encoded_by, tblDetail.media, tblDetail.produced, tblDetail.publisher, tblDetail.relyear, tblDetail.software_settings, tblDetail.lyricist, tblDetail.AlbumSubtitle, tblDetail.lang, tblDetail.org_artist, tblDetail.org_title, tblDetail.org_lyricist, tblDetail.orgyear, tblDetail.pics, tblDetail.band_orch, tblDetail.conductor, tblDetail.mixmaster, tblDetail.songoffset, tblDetail.ParentCurrentTrack, tblDetail.HasMultipleComments, tblDetail.releasetype, tblDetail.Quality, tblDetail.PartOfSeries, tblDetail.AlbumArtist, tblDetail.grouping, tblDetail.catalog_id, tblDetail.AddedDate, tblDetail.isrc, tblDetail.PlayCounter, tblDetail.LastPlayed, tblDetail.TotalArtists, tblDetail.FileOwner, tblDetail.Obscure, tblDetail.AlbumArtistSortOrder, tblDetail.track_gain, tblDetail.album_gain, tblDetail.custom1, tblDetail.custom2, tblDetail.custom3, tblDetail.custom4, tblDetail.custom5, tblDetail.custom6, tblDetail.custom7, tblDetail.custom8, tblDetail.custom9, tblDetail.custom10, tblDetail.haslyrics, tblDetail.tkey, tblDetail.isdirty, tblDetail.ModifiedDate, tblDetail.AlbumVersion, tblDetail.LastModified FROM tblDetail INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE (tblDetail.Album_id = {0}) AND (tblRating.User_ID={1}) ORDER BY tblDetail.current_cd, tblDetail.ParentCurrentTrack, tblDetail.current_track";

        /// <summary>
        /// {0} is a comma list of album ids, e.g. 3,7,12 gives IN (3,7,12), and {1} is a complete
        /// boolean condition placed in its own parentheses. Any user filter on tblAlbumRating must
        /// come through {1}, since this form has none of its own. Without the tblDetail join, each
        /// album yields one row per rating row, and no DISTINCT is applied.
        /// </summary>
        public const string SQL_CACHE_ALBUMS_OPT = "SELECT tblAlbums.Album_ID, tblAlbums.AlbumName, tblAlbums.AlbumSortorder, tblAlbums.AlbumSubtitle, tblAlbums.AlbumArtist, tblAlbums.AlbumPicturePath, tblAlbums.AlbumLabel, tblAlbums.TotalItems,  tblAlbums.TotalLength, tblAlbums.TotalSize, tblAlbums.Releasetype, tblAlbums.ReleaseYear, tblAlbums.PartOfSeries, tblAlbums.TotalCDs, tblAlbums.ArtistSortOrder, tblAlbums.AlbumPath, tblAlbums.AddedDate, tblAlbums.albumversion, tblAlbums.RecYear, tblAlbumRating.Rating, tblAlbumRating.isfavourite, tblAlbums.IsVa FROM tblAlbums INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID WHERE (tblAlbums.Album_ID IN ({0})) AND ({1})";
        /// <summary>
        /// Uses the same 22 columns in the same order as the other cache forms, so one reader can
        /// handle all of them; the only filter is the user id in {0}, giving every album that user
        /// has a rating row for.
        /// </summary>
        public const string SQL_CACHE_ALBUMS_ALL = "SELECT tblAlbums.Album_ID, tblAlbums.AlbumName, tblAlbums.AlbumSortorder, tblAlbums.AlbumSubtitle, tblAlbums.AlbumArtist, tblAlbums.AlbumPicturePath, tblAlbums.AlbumLabel, tblAlbums.TotalItems,  tblAlbums.TotalLength, tblAlbums.TotalSize, tblAlbums.Releasetype, tblAlbums.ReleaseYear, tblAlbums.PartOfSeries, tblAlbums.TotalCDs, tblAlbums.ArtistSortOrder, tblAlbums.AlbumPath, tblAlbums.AddedDate, tblAlbums.albumversion, tblAlbums.RecYear, tblAlbumRating.Rating, tblAlbumRating.isfavourite, tblAlbums.IsVa FROM tblAlbums INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID WHERE tblAlbumRating.user_id={0}";
        /// <summary>
        /// Adds the tblDetail join so {1} can test track columns; that join yields one row per
        /// track, which DISTINCT collapses back to one row per album and rating.
        /// </summary>
        public const string SQL_CACHE_ALBUMS = "SELECT DISTINCT tblAlbums.Album_ID, tblAlbums.AlbumName, tblAlbums.AlbumSortorder, tblAlbums.AlbumSubtitle, tblAlbums.AlbumArtist, tblAlbums.AlbumPicturePath, tblAlbums.AlbumLabel, tblAlbums.TotalItems,  tblAlbums.TotalLength, tblAlbums.TotalSize, tblAlbums.Releasetype, tblAlbums.ReleaseYear, tblAlbums.PartOfSeries, tblAlbums.TotalCDs, tblAlbums.ArtistSortOrder, tblAlbums.AlbumPath, tblAlbums.AddedDate, tblAlbums.albumversion, tblAlbums.RecYear, tblAlbumRating.Rating, tblAlbumRating.isfavourite, tblAlbums.IsVa FROM tblAlbums INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID INNER JOIN tblDetail ON tblAlbums.album_id = tblDetail.Album_id WHERE (tblAlbums.Album_ID IN ({0})) AND ({1})";
        /// <summary>
        /// {0} is the entire FROM clause with its joins, and it must bring in tblAlbums and
        /// tblAlbumRating under those names because the select list and the IN test refer to them;
        /// {1} is the id list and {2} the condition.
        /// </summary>
        public const string SQL_CACHE_ALBUMS_DYNAMIC = "SELECT DISTINCT tblAlbums.Album_ID, tblAlbums.AlbumName, tblAlbums.AlbumSortorder, tblAlbums.AlbumSubtitle, tblAlbums.AlbumArtist, tblAlbums.AlbumPicturePath, tblAlbums.AlbumLabel, tblAlbums.TotalItems,  tblAlbums.TotalLength, tblAlbums.TotalSize, tblAlbums.Releasetype, tblAlbums.ReleaseYear, tblAlbums.PartOfSeries, tblAlbums.TotalCDs, tblAlbums.ArtistSortOrder, tblAlbums.AlbumPath, tblAlbums.AddedDate, tblAlbums.albumversion, tblAlbums.RecYear, tblAlbumRating.Rating, tblAlbumRating.isfavourite, tblAlbums.IsVa FROM {0} WHERE (tblAlbums.Album_ID IN ({1})) AND ({2})";
        /// <summary>
        /// Returns only album ids for condition {0}; the join matches SQL_CACHE_ALBUMS_OPT, so a
        /// condition written for one fits the other.
        /// </summary>
        public const string SQL_GET_ALBUM_IDS_OPT = "SELECT DISTINCT tblAlbums.Album_ID FROM tblAlbums INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID WHERE {0}";
        /// <summary>
        /// With the tblDetail join one album matches once per track, so DISTINCT is what keeps each
        /// id to a single row.
        /// </summary>
        public const string SQL_GET_ALBUM_IDS = "SELECT DISTINCT tblAlbums.Album_ID FROM tblAlbums INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID WHERE {0}";
        /// <summary>
        /// {0} is the FROM clause and {1} the bare condition, without the surrounding parentheses
        /// the cache forms add.
        /// </summary>
        public const string SQL_GET_ALBUM_IDS_DYNAMIC = "SELECT DISTINCT tblAlbums.Album_ID FROM {0} WHERE {1}";

        /// <summary>
        /// Unlike the cache forms, this select list includes LendOutTo and not IsVa, and the user
        /// is fixed at User_ID 1 in the text, so it takes no arguments.
        /// </summary>
        public const string sql = "SELECT tblAlbums.Album_ID, tblAlbums.AlbumName, tblAlbums.AlbumSortorder, tblAlbums.AlbumSubtitle, tblAlbums.AlbumArtist, tblAlbums.AlbumPicturePath, tblAlbums.AlbumLabel, tblAlbums.TotalItems,  tblAlbums.TotalLength, tblAlbums.TotalSize, tblAlbums.Releasetype, tblAlbums.ReleaseYear, tblAlbums.PartOfSeries, tblAlbums.TotalCDs, tblAlbums.LendOutTo, tblAlbums.ArtistSortOrder, tblAlbums.AlbumPath, tblAlbums.AddedDate, tblAlbums.albumversion, tblAlbums.RecYear, tblAlbumRating.Rating, tblAlbumRating.isfavourite FROM tblAlbums INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID WHERE (tblAlbumRating.User_ID = 1)";

        /// <summary>
        /// {0} is an artist id; tracks whose Album text is empty are excluded, so they contribute
        /// no album id.
        /// </summary>
        public const string SQL_GET_ALBUMS_FROM_ARTIST = "SELECT DISTINCT tblDetail.Album_ID FROM tblDetail INNER JOIN tblArtist_x_Detail ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID WHERE (tblArtist_x_Detail.Artist_ID = {0}) AND (tblDetail.Album <> '') ";
        /// <summary>
        /// Matches on the track-level AlbumArtist column rather than the artist link table; the
        /// template has no quotes around {0}, so the argument must arrive as a complete SQL string
        /// literal.
        /// </summary>
        public const string SQL_GET_ALBUMS_FROM_ARTIST_BY_ALBUM_ARTIST_NAME = "SELECT DISTINCT tblDetail.Album_ID FROM tblDetail WHERE (tblDetail.AlbumArtist = {0}) AND (tblDetail.Album <> '') ";
        /// <summary>
        /// Album ids are reached through the label link table for label id {0}; unlike the artist
        /// form, tracks with empty Album text are not filtered out.
        /// </summary>
        public const string SQL_GET_ALBUMS_FROM_LABEL = "SELECT DISTINCT tblDetail.Album_ID FROM tblDetail INNER JOIN tblLabels_x_Detail ON tblDetail.Detail_ID = tblLabels_x_Detail.Detail_ID WHERE (tblLabels_x_Detail.Label_ID = {0})";
        /// <summary>
        /// {0} is the new picture path as a literal and {1} the album id.
        /// </summary>
        public const string SQL_UPDATE_ALBUM_PICTURE = "UPDATE tblAlbums SET tblAlbums.AlbumPicturePath={0} WHERE tblAlbums.Album_ID={1}";
        /// <summary>
        /// Returns a short list of track id, folder and file name for album {0}, ordered by disc
        /// and track; there is no rating join, so the result does not depend on any user.
        /// </summary>
        public const string SQL_GET_FILELIST_FOR_ALBUM = "SELECT detail_id, path, filename FROM tblDetail WHERE album_id={0} ORDER BY tblDetail.current_cd, tblDetail.current_track";

        /// <summary>
        /// Same columns as SQL_GET_TRACKS_FOR_ALBUM, but selects the children of parent track {0}
        /// for user {1}, ordered by disc and track only.
        /// </summary>
        public const string SQL_GET_SUBTRACKS_FOR_ALBUM = "SELECT tblDetail.Detail_Id, tblDetail.Album_ID, tblDetail.Parent_Detail_ID, tblRating.rating, tblRating.isfavourite, tblDetail.path, tblDetail.filename, tblDetail.artist, tblDetail.title, tblDetail.subtitle, tblDetail.album, tblDetail.remix, tblDetail.recyear, tblDetail.songlength, tblDetail.filesize, tblDetail.bpm, tblDetail.genre, tblDetail.tags, tblDetail.current_track, tblDetail.total_tracks, tblDetail.current_cd, tblDetail.total_cds, tblDetail.vbr_cbr, tblDetail.bitrate, tblDetail.frequency, tblDetail.tempo, tblDetail.mood, tblDetail.preference, tblDetail.situation, tblDetail.artistsortorder, tblDetail.titlesortorder, tblDetail.albumsortorder, tblDetail.ItemType, tblDetail.comment, tblDetail.composer, tblDetail.copyright, tblDetail.encoded_by, tblDetail.media, tblDetail.produced, tblDetail.publisher, tblDetail.relyear, tblDetail.software_settings, tblDetail.lyricist, tblDetail.AlbumSubtitle, tblDetail.lang, tblDetail.org_artist, tblDetail.org_title, tblDetail.org_lyricist, tblDetail.orgyear, tblDetail.pics, tblDetail.band_orch, tblDetail.conductor, tblDetail.mixmaster, tblDetail.songoffset, tblDetail.ParentCurrentTrack, tblDetail.HasMultipleComments, tblDetail.releasetype, tblDetail.Quality, tblDetail.PartOfSeries, tblDetail.AlbumArtist, tblDetail.grouping, tblDetail.catalog_id, tblDetail.AddedDate, tblDetail.isrc, tblDetail.PlayCounter, tblDetail.LastPlayed, tblDetail.TotalArtists, tblDetail.FileOwner, tblDetail.Obscure, tblDetail.AlbumArtistSortOrder, tblDetail.track_gain, tblDetail.album_gain, tblDetail.custom1, tblDetail.custom2, tblDetail.custom3, tblDetail.custom4, tblDetail.custom5, tblDetail.custom6, tblDetail.custom7, tblDetail.custom8, tblDetail.custom9, tblDetail.custom10, tblDetail.haslyrics, tblDetail.tkey, tblDetail.isdirty, tblDetail.ModifiedDate, tblDetail.AlbumVersion, tblDetail.LastModified FROM tblDetail INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE (tblDetail.parent_detail_id = {0}) AND (tblRating.User_ID={1}) ORDER BY tblDetail.current_cd, tblDetail.current_track ";
        /// <summary>
        /// The release type list has no ORDER BY, so its order is whatever the database returns;
        /// years below come newest first.
        /// </summary>
        public const string SQL_GET_RELEASETYPES = "SELECT DISTINCT ReleaseType FROM tblAlbums";
        public const string SQL_GET_YEARS = "SELECT DISTINCT ReleaseYear FROM tblAlbums ORDER BY ReleaseYear DESC";

        /// <summary>
        /// {0} is the flag value, {1} the album id and {2} the user id; only that user's rating row
        /// changes.
        /// </summary>
        public const string SQL_SET_ALBUM_FAVOURITE = "UPDATE tblAlbumRating SET isfavourite={0} WHERE album_id={1} AND user_id={2}";


        /// <summary>
        /// Removes the album's track rows only; the tblAlbums row stays until SQL_DELETE_ALBUM runs
        /// with the same id.
        /// </summary>
        public const string SQL_DELETE_ALBUM_TRACKS = "DELETE FROM tblDetail WHERE album_id={0}";
        public const string SQL_DELETE_ALBUM = "DELETE FROM tblAlbums WHERE album_id={0}";

        /// <summary>
        /// Finds ids of albums stored with an empty AlbumName.
        /// </summary>
        public const string SQL_GET_EMPTY_ALBUM_ID = "SELECT album_id FROM tblAlbums WHERE AlbumName=''";
        /// <summary>
        /// {0} and {2} are compared for equality and {1} with LIKE, so wildcards in the title
        /// argument widen the match; each argument needs its own quoting.
        /// </summary>
        public const string SQL_GET_ALBUMS_WHERE_TITLE_APPEARS = "SELECT DISTINCT album_id FROM tblDetail WHERE artist={0} AND title LIKE {1} AND remix={2}";
        /// <summary>
        /// Returns the label names across all tracks of album {0}, each name once and sorted.
        /// </summary>
        public const string SQL_GET_LABELS_FOR_ALBUM = "SELECT DISTINCT tblLabels.LabelName FROM tblLabels INNER JOIN tblLabels_x_Detail ON tblLabels_x_Detail.Label_id = tblLabels.Label_id INNER JOIN tblDetail ON tblDetail.Detail_id = tblLabels_x_Detail.Detail_id WHERE tblDetail.Album_id={0} ORDER BY tblLabels.LabelName ";

        /// <summary>
        /// The single argument {0} is reused in all four LIKE tests, so one pattern such as
        /// '%live%' is checked against name, subtitle, artist and version.
        /// </summary>
        public const string SQL_GET_ALBUMS_MATCHING_EXPR = "SELECT album_id FROM tblAlbums WHERE AlbumName LIKE {0} OR AlbumSubtitle LIKE {0} OR AlbumArtist LIKE {0} OR AlbumVersion LIKE {0} ";
        /// <summary>
        /// {0} is the FROM clause and {1} the pattern used four times. {2} is appended after the
        /// closing parenthesis, so it must supply its own leading AND or OR.
        /// </summary>
        public const string SQL_GET_ALBUMS_MATCHING_EXPR_DYNAMIC = "SELECT DISTINCT tblAlbums.album_id FROM {0} WHERE (tblAlbums.AlbumName LIKE {1} OR tblAlbums.AlbumSubtitle LIKE {1} OR tblAlbums.AlbumArtist LIKE {1} OR tblAlbums.AlbumVersion LIKE {1}) {2}";

        /// <summary>
        /// Gives per-track play counts for album {0} and user {1}; the inner join on tblhistory
        /// drops tracks the user never played instead of returning them with a zero count.
        /// </summary>
        public const string SQL_GET_TRACK_STATISTICS_FOR_ALBUM = "select tbldetail.detail_id, count(tblhistory.detail_id) as cnt from tbldetail inner join tblhistory on  tblhistory.detail_id = tbldetail.detail_id where tbldetail.album_id = {0} AND tblhistory.user_id={1} group by tbldetail.detail_id ";
        /// <summary>
        /// Counts plays per calendar year for album {0} and user {1}. DatePart is repeated in GROUP
        /// BY because SQL Server cannot group by a select alias, while the MYSQL form uses YEAR()
        /// and groups by the alias dp.
        /// </summary>
        public const string SQL_GET_OVERALL_STATISTICS_FOR_ALBUM = "select DatePart(year, tblhistory.PlayedDate) as dp, count(tbldetail.detail_id) FROM tblAlbums INNER JOIN tblDetail ON tblDetail.album_id = tblalbums.album_id INNER JOIN tblHistory ON tblHistory.detail_id = tbldetail.detail_id WHERE tblalbums.album_id={0} and tblhistory.user_id={1} GROUP BY DatePart(year, tblhistory.PlayedDate)";
        public const string SQL_GET_OVERALL_STATISTICS_FOR_ALBUM_MYSQL = "select YEAR(tblhistory.PlayedDate) as dp, count(tbldetail.detail_id) FROM tblAlbums INNER JOIN tblDetail ON tblDetail.album_id = tblalbums.album_id INNER JOIN tblHistory ON tblHistory.detail_id = tbldetail.detail_id WHERE tblalbums.album_id={0} and tblhistory.user_id={1} GROUP BY dp";

        /// <summary>
        /// Returns albums with at least one track in genre id {0}, limited to albums with a rating
        /// row for user {1}.
        /// </summary>
        public const string SQL_GET_ALBUMS_FROM_GENRE = "select distinct tblalbums.album_id from tblalbumrating inner join tblalbums on tblalbums.album_id=tblalbumrating.album_id inner join tbldetail on tbldetail.album_id = tblalbums.album_id inner join tblgenre_x_detail on tblgenre_x_detail.detail_id = tbldetail.detail_id where tblgenre_x_detail.Genre_ID = {0} and tblalbumrating.user_id={1} ";
        /// <summary>
        /// {0} carries both operator and value: = 4 gives genre_style_id = 4, and IN (4,9) matches
        /// either style.
        /// </summary>
        public const string SQL_GET_ALBUMS_FROM_GENRE_STYLE = "select distinct tblalbums.album_id from tblalbumrating inner join tblalbums on tblalbums.album_id=tblalbumrating.album_id inner join tbldetail on tbldetail.album_id = tblalbums.album_id inner join tblgenre_x_detail on tblgenre_x_detail.detail_id = tbldetail.detail_id inner join tblGenres on tblgenres.genre_id = tblGenre_x_Detail.genre_id where tblgenres.genre_style_id {0} and tblalbumrating.user_id={1} ";
        /// <summary>
        /// {0} is a release year compared for equality and {1} the user id.
        /// </summary>
        public const string SQL_GET_ALBUMS_FROM_YEAR = "select distinct tblalbums.album_id from tblalbumrating inner join tblalbums on tblalbums.album_id=tblalbumrating.album_id where tblalbums.releaseyear={0} and tblalbumrating.user_id={1} ";

        /// <summary>
        /// MAX picks the greatest path text among the album's tracks, giving one value even when
        /// tracks sit in several folders; with no tracks the aggregate yields NULL.
        /// </summary>
        public const string SQL_GET_ALBUM_PATH = "select Max(tblDetail.path) from tbldetail where album_id={0}";
        /// <summary>
        /// {0} is the path literal and {1} the album id; SQL_GET_ALBUM_PATH can supply the value.
        /// </summary>
        public const string SQL_UPDATE_ALBUM_PATH = "update tblalbums set albumpath={0} where album_id={1}";

        /// <summary>
        /// Reads and writes one album's picturesettings column; the update takes the new value as
        /// {0} and the album id as {1}.
        /// </summary>
        public const string SQL_GET_ALBUM_PICTURE_OPTIONS = "select picturesettings FROM tblalbums where album_id={0}";
        public const string SQL_GET_UPDATE_ALBUM_PICTURE_OPTIONS = "UPDATE tblAlbums SET picturesettings={0} WHERE album_id={1};";
    }
}
