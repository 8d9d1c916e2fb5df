/*
 * SQL text for track work. It covers id and full-row loads filtered by a caller-supplied
 * condition, lookups of genres, styles and artist or genre links, and updates of rating, mood,
 * favourite flag, history and play counts. Ratings live per user in tblRating, so most statements
 * take a user id. Placeholders are filled by string formatting; the _PARAMS statements use named @
 * parameters instead.
 */
namespace Helium.App.Dal.SQL
{
    public class TracksRepositorySqlConstants
    {
        /// <summary>
        /// {0} is the whole condition without the WHERE keyword. The rating join lets it filter on
        /// tblRating columns, and DISTINCT removes repeats when a track has rating rows for several
        /// users.
        /// </summary>
        public const string SQL_GET_TRACK_IDS = "SELECT DISTINCT tblDetail.Detail_ID FROM tblDetail INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID "
            + "WHERE {0}";

        /// <summary>
        /// No rating join, so tracks without any rating row are included too.
        /// </summary>
        public const string SQL_GET_TRACK_IDS_NO_WHERE = "SELECT DISTINCT tblDetail.Detail_ID FROM tblDetail";

        /// <summary>
        /// Rows are sorted by disc, then track number. Unless {0} restricts tblRating.User_ID, a
        /// track rated by several users comes back once per rating row.
        /// </summary>
        public const string SQL_CACHE_TRACKS = "SELECT " +
            "tblDetail.Detail_Id, tblDetail.Album_ID, tblDetail.Parent_Detail_ID, tblRating.rating, tblRating.isfavourite, tblDetail.path, tblDetail.filename, tblDetail.artist, tblDetail.title, tblDetail.subtitle, tblDetail.album, tblDetail.remix, tblDetail.recyear, tblDetail.songlength, " +
            "tblDetail.filesize, tblDetail.bpm, tblDetail.genre, tblDetail.tags, tblDetail.current_track, tblDetail.total_tracks, tblDetail.current_cd, tblDetail.total_cds, tblDetail.vbr_cbr, tblDetail.bitrate, tblDetail.frequency, tblDetail.tempo, tblDetail.mood, tblDetail.preference, " +
            "tblDetail.situation, tblDetail.artistsortorder, tblDetail.titlesortorder, tblDetail.albumsortorder, tblDetail.ItemType, tblDetail.comment, tblDetail.composer, tblDetail.copyright, tblDetail.encoded_by, tblDetail.media, tblDetail.produced, tblDetail.publisher, tblDetail.relyear, tblDetail.software_settings, " +
            "tblDetail.lyricist, tblDetail.AlbumSubtitle, tblDetail.lang, tblDetail.org_artist, tblDetail.org_title, tblDetail.org_lyricist, tblDetail.orgyear, tblDetail.pics, tblDetail.band_orch, tblDetail.conductor, tblDetail.mixmaster, tblDetail.songoffset, tblDetail.ParentCurrentTrack, " +
            "tblDetail.HasMultipleComments, tblDetail.releasetype, tblDetail.Quality, tblDetail.PartOfSeries, tblDetail.AlbumArtist, tblDetail.grouping, tblDetail.catalog_id, tblDetail.AddedDate, tblDetail.isrc, tblDetail.PlayCounter, tblDetail.LastPlayed, " +
            "tblDetail.TotalArtists, tblDetail.FileOwner, tblDetail.Obscure, tblDetail.AlbumArtistSortOrder, tblDetail.track_gain, tblDetail.album_gain, tblDetail.custom1, tblDetail.custom2, tblDetail.custom3, tblDetail.custom4, tblDetail.custom5, " +
            "tblDetail.custom6, tblDetail.custom7, tblDetail.custom8, tblDetail.custom9, tblDetail.custom10, tblDetail.haslyrics, tblDetail.tkey, tblDetail.isdirty, tblDetail.ModifiedDate, tblDetail.AlbumVersion, tblDetail.LastModified,  " +
            "tblDetail.rely_mmdd, tbldetail.recy_mmdd, tbldetail.orgy_mmdd, tbldetail.bps " +
            "FROM tblDetail INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE {0} ORDER BY tblDetail.current_cd, tblDetail.current_track ";

        /// <summary>
        /// Limited to the rating rows of user {0}, and unsorted.
        /// </summary>
        public const string SQL_CACHE_TRACKS_NO_WHERE = "SELECT " +
            "tblDetail.Detail_Id, tblDetail.Album_ID, tblDetail.Parent_Detail_ID, tblRating.rating, tblRating.isfavourite, tblDetail.path, tblDetail.filename, tblDetail.artist, tblDetail.title, tblDetail.subtitle, tblDetail.album, tblDetail.remix, tblDetail.recyear, tblDetail.songlength, " +
            "tblDetail.filesize, tblDetail.bpm, tblDetail.genre, tblDetail.tags, tblDetail.current_track, tblDetail.total_tracks, tblDetail.current_cd, tblDetail.total_cds, tblDetail.vbr_cbr, tblDetail.bitrate, tblDetail.frequency, tblDetail.tempo, tblDetail.mood, tblDetail.preference, " +
            "tblDetail.situation, tblDetail.artistsortorder, tblDetail.titlesortorder, tblDetail.albumsortorder, tblDetail.ItemType, tblDetail.comment, tblDetail.composer, tblDetail.copyright, tblDetail.encoded_by, tblDetail.media, tblDetail.produced, tblDetail.publisher, tblDetail.relyear, tblDetail.software_settings, " +
            "tblDetail.lyricist, tblDetail.AlbumSubtitle, tblDetail.lang, tblDetail.org_artist, tblDetail.org_title, tblDetail.org_lyricist, tblDetail.orgyear, tblDetail.pics, tblDetail.band_orch, tblDetail.conductor, tblDetail.mixmaster, tblDetail.songoffset, tblDetail.ParentCurrentTrack, " +
            "tblDetail.HasMultipleComments, tblDetail.releasetype, tblDetail.Quality, tblDetail.PartOfSeries, tblDetail.AlbumArtist, tblDetail.grouping, tblDetail.catalog_id, tblDetail.AddedDate, tblDetail.isrc, tblDetail.PlayCounter, tblDetail.LastPlayed, " +
            "tblDetail.TotalArtists, tblDetail.FileOwner, tblDetail.Obscure, tblDetail.AlbumArtistSortOrder, tblDetail.track_gain, tblDetail.album_gain, tblDetail.custom1, tblDetail.custom2, tblDetail.custom3, tblDetail.custom4, tblDetail.custom5, " +
            "tblDetail.custom6, tblDetail.custom7, tblDetail.custom8, tblDetail.custom9, tblDetail.custom10, tblDetail.haslyrics, tblDetail.tkey, tblDetail.isdirty, tblDetail.ModifiedDate, tblDetail.AlbumVersion, tblDetail.LastModified,  " +
            "tblDetail.rely_mmdd, tbldetail.recy_mmdd, tbldetail.orgy_mmdd, tbldetail.bps " +
            "FROM tblDetail INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE tblRating.User_id={0}";


        /// <summary>
        /// {0} is the flag value; only the rating row of user {2} for track {1} changes.
        /// </summary>
        public const string SQL_SET_TRACK_FAVOURITE = "UPDATE tblRating SET isfavourite = {0} WHERE detail_Id = {1} AND user_id={2}";

        /// <summary>
        /// Leaves out empty genre names and sorts by name.
        /// </summary>
        public const string SQL_GET_GENRES = "SELECT GenreName FROM tblGenres WHERE GenreName <> '' ORDER BY GenreName";
        public const string SQL_GET_GENRES_FULL = "SELECT Genre_ID, GenreName, genre_style_id FROM tblGenres";
        public const string SQL_GET_STYLES_FULL = "SELECT genre_style_id, genre_style_name FROM tblGenreStyles";

        /// <summary>
        /// Ordered by Detail_Id so all genre links of one track arrive together.
        /// </summary>
        public const string SQL_GET_GENRE_MAPPINGS = "SELECT Detail_Id, Genre_Id FROM tblGenre_x_detail ORDER BY Detail_Id";

        /// <summary>
        /// Grouped by track, with each track's artists in OrderNumber order.
        /// </summary>
        public const string SQL_GET_ARTIST_MAPPINGS = "SELECT Detail_id, Artist_id, ArtistFunction, ArtistSortOrder FROM tblArtist_x_detail ORDER BY Detail_id, OrderNumber";

        public const string SQL_UPDATE_RATING_FOR_TRACK = "UPDATE tblRating SET Rating={0} WHERE Detail_ID={1} AND User_ID={2}";
        public const string SQL_UPDATE_MOOD_FOR_TRACK = "UPDATE tblDetail SET mood={0} WHERE Detail_ID={1}";

        /// <summary>
        /// Returns the ratings of child tracks, those whose Parent_Detail_ID is {0}, for user {1}.
        /// </summary>
        public const string SQL_GET_RATINGS_FOR_SUBTRACK = "SELECT Rating  FROM tblRating WHERE detail_id IN (SELECT detail_id FROM tbldetail WHERE Parent_Detail_ID = {0}) AND User_ID={1}";

        public const string SQL_GET_RATING_FOR_TRACK = "SELECT Rating FROM tblRating WHERE detail_id={0} AND User_ID={1}";

        /// <summary>
        /// Takes only the link with OrderNumber 1.
        /// </summary>
        public const string SQL_GET_MAIN_ARTIST_ID_FOR_TRACK = "SELECT Artist_Id FROM tblArtist_x_detail WHERE detail_id={0} AND OrderNumber=1";

        public const string SQL_GET_ARTIST_IDS_FOR_TRACK = "SELECT Artist_Id FROM tblArtist_x_detail WHERE detail_id={0} ORDER BY OrderNumber";

        public const string SQL_GET_ARTISTS_FOR_TRACK = "SELECT Artist FROM tblArtist_x_detail WHERE detail_id={0} ORDER BY OrderNumber";


        public const string SQL_INSERT_HISTORY = "INSERT INTO tblHistory (Detail_ID, PlayedDate, User_ID) VALUES ({0}, {1}, {2})";
        public const string SQL_INSERT_HISTORY_PARAMS = "INSERT INTO tblHistory (Detail_ID, PlayedDate, User_ID) VALUES (@detailId, @playedDate, @userId)";

        public const string SQL_UPDATE_LASTPLAYED = "UPDATE tblDetail SET LastPlayed={0}, PlayCounter=PlayCounter+1 WHERE Detail_ID={1}";
        public const string SQL_GET_PLAYCOUNTER = "SELECT playcounter FROM tblDetail WHERE detail_Id={0}";
        public const string SQL_UPDATE_LASTPLAYED_PARAMS = "UPDATE tblDetail SET LastPlayed=@playedDate, PlayCounter=@playCounter WHERE Detail_ID=@detailId";

        /// <summary>
        /// Returns the id itself when the track exists and no row otherwise.
        /// </summary>
        public const string SQL_CHECK_IF_TRACK_EXISTS = "SELECT Detail_id FROM tblDetail WHERE detail_id={0}";

        /// <summary>
        /// A file with more than one link row for artist {0} comes back once per row.
        /// </summary>
        public const string SQL_GET_FILES_BY_ARTIST = "select tbldetail.detail_id, tbldetail.path, tbldetail.filename from tbldetail inner join tblartist_x_detail on tblartist_x_detail.detail_id = tbldetail.detail_id where tblartist_x_detail.artist_id={0}";

        public const string SQL_GET_FILES_BY_ALBUM = "select tbldetail.detail_id, tbldetail.path, tbldetail.filename from tbldetail where Album_ID={0}";


    }
}
