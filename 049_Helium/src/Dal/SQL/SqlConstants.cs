/*
 * Holds the SQL text and the column positions used by the data access layer; the class has no
 * state and no methods. The TI_ and TIL_ numbers are zero-based positions into the column lists
 * ALL_DETAIL_FIELDS_SELECT and ALL_DETAIL_FIELDS_SELECT_LIGHT, so a result row can be read by
 * index, and each list must change together with its numbers. The other strings are composite
 * format templates whose {0}, {1} slots are filled before the query runs. The slots have no quotes
 * around them, so the text put into a slot must carry its own literal syntax.
 */
using System.Linq;

namespace Helium.Dal.SQL
{
    public class SqlConstants
    {
        /// <summary>
        /// Positions in ALL_DETAIL_FIELDS_SELECT, running 0 to 87 over its 88 columns; for example
        /// TI_RATING = 3 reads tblRating.rating, the fourth column listed. Inserting a column in
        /// the middle of that list shifts every later number here.
        /// </summary>
        public const int TI_DETAIL_ID = 0;
        public const int TI_ALBUM_ID = 1;
        public const int TI_PARENT_DETAIL_ID = 2;
        public const int TI_RATING = 3;
        public const int TI_ISFAV = 4;
        public const int TI_PATH = 5;
        public const int TI_FILENAME = 6;
        public const int TI_ARTIST = 7;
        public const int TI_TITLE = 8;
        public const int TI_SUBTITLE = 9;
        public const int TI_ALBUM = 10;
        public const int TI_REMIX = 11;
        public const int TI_RECYEAR = 12;
        public const int TI_SONGLENGTH = 13;
        public const int TI_FILESIZE = 14;
        public const int TI_BPM = 15;
        public const int TI_GENRE = 16;
        public const int TI_TAGS = 17;
        public const int TI_CURRENT_TRACK = 18;
        public const int TI_TOTAL_TRACKS = 19;
        public const int TI_CURRENT_CD = 20;
        public const int TI_TOTAL_CDS = 21;
        public const int TI_VBRCBR = 22;
        public const int TI_BITRATE = 23;
        public const int TI_FREQUENCY = 24;
        public const int TI_TEMPO = 25;
        public const int TI_MOOD = 26;
        public const int TI_PREFERENCE = 27;
        public const int TI_SITUATION = 28;
        public const int TI_ARTIST_SORT_ORDER = 29;
        public const int TI_TITLE_SORT_ORDER = 30;
        public const int TI_ALBUM_SORT_ORDER = 31;
        public const int TI_ITEMTYPE = 32;
        public const int TI_COMMENT = 33;
        public const int TI_COMPOSER = 34;
        public const int TI_COPYRIGHT = 35;
        public const int TI_ENCODEDBY = 36;
        public const int TI_MEDIA = 37;
        public const int TI_PRODUCED = 38;
        public const int TI_PUBLISHER = 39;
        public const int TI_RELEASEYEAR = 40;
        public const int TI_SOFTWARESETTINGS = 41;
        public const int TI_LYRICIST = 42;
        public const int TI_ALBUMSUBTITLE = 43;
        public const int TI_LANG = 44;
        public const int TI_ORG_ARTIST = 45;
        public const int TI_ORG_TITLE = 46;
        public const int TI_ORG_LYRICIST = 47;
        public const int TI_ORG_YEAR = 48;
        public const int TI_PICS = 49;
        public const int TI_BANDORCH = 50;
        public const int TI_CONDUCTOR = 51;
        public const int TI_MIXMASTER = 52;
        public const int TI_SONGOFFSET = 53;
        public const int TI_PARENT_CURRENT_TRACK = 54;
        public const int TI_HAS_MULTIPLE_COMMENTS = 55;
        public const int TI_RELEASETYPE = 56;
        public const int TI_QUALITY = 57;
        public const int TI_PART_OF_SERIES = 58;
        public const int TI_ALBUM_ARTIST = 59;
        public const int TI_GROUPING = 60;
        public const int TI_CATALOG_ID = 61;
        public const int TI_ADDED_DATE = 62;
        public const int TI_ISRC = 63;
        public const int TI_PLAYCOUNTER = 64;
        public const int TI_LASTPLAYED = 65;
        public const int TI_TOTALARTISTS = 66;
        public const int TI_FILEOWNER = 67;
        public const int TI_OBSCURE = 68;
        public const int TI_ALBUMARTIST_SORTORDER = 69;
        public const int TI_TRACK_GAIN = 70;
        public const int TI_ALBUM_GAIN = 71;
        public const int TI_CUSTOM1 = 72;
        public const int TI_CUSTOM2 = 73;
        public const int TI_CUSTOM3 = 74;
        public const int TI_CUSTOM4 = 75;
        public const int TI_CUSTOM5 = 76;
        public const int TI_CUSTOM6 = 77;
        public const int TI_CUSTOM7 = 78;
        public const int TI_CUSTOM8 = 79;
        public const int TI_CUSTOM9 = 80;
        public const int TI_CUSTOM10 = 81;
        public const int TI_HAS_LYRICS = 82;
        public const int TI_KEY = 83;
        public const int TI_IS_DIRTY = 84;
        public const int TI_MODIFIED_DATE = 85;
        public const int TI_ALBUM_VERSION = 86;
        public const int TI_LAST_MODIFIED = 87;

        /// <summary>
        /// Positions in ALL_DETAIL_FIELDS_SELECT_LIGHT, running 0 to 52 over its 53 columns.
        /// Positions 0 to 13 match the TI_ set, but they split from TIL_GENRE = 14 on: the light
        /// list drops filesize and bpm, so TI_GENRE is 16. Reading a light row with a TI_ constant
        /// returns the wrong column.
        /// </summary>
        public const int TIL_DETAIL_ID = 0;
        public const int TIL_ALBUM_ID = 1;
        public const int TIL_PARENT_DETAIL_ID = 2;
        public const int TIL_RATING = 3;
        public const int TIL_ISFAV = 4;
        public const int TIL_PATH = 5;
        public const int TIL_FILENAME = 6;
        public const int TIL_ARTIST = 7;
        public const int TIL_TITLE = 8;
        public const int TIL_SUBTITLE = 9;
        public const int TIL_ALBUM = 10;
        public const int TIL_REMIX = 11;
        public const int TIL_RECYEAR = 12;
        public const int TIL_SONGLENGTH = 13;
        public const int TIL_GENRE = 14;
        public const int TIL_CURRENT_TRACK = 15;
        public const int TIL_TOTAL_TRACKS = 16;
        public const int TIL_CURRENT_CD = 17;
        public const int TIL_TOTAL_CDS = 18;
        public const int TIL_PUBLISHER = 19;
        public const int TIL_RELEASEYEAR = 20;
        public const int TIL_MIXMASTER = 21;
        public const int TIL_SONGOFFSET = 22;
        public const int TIL_PARENT_CURRENT_TRACK = 23;
        public const int TIL_RELEASETYPE = 24;
        public const int TIL_QUALITY = 25;
        public const int TIL_ALBUM_ARTIST = 26;
        public const int TIL_CUSTOM1 = 27;
        public const int TIL_CUSTOM2 = 28;
        public const int TIL_CUSTOM3 = 29;
        public const int TIL_CUSTOM4 = 30;
        public const int TIL_CUSTOM5 = 31;
        public const int TIL_CUSTOM6 = 32;
        public const int TIL_CUSTOM7 = 33;
        public const int TIL_CUSTOM8 = 34;
        public const int TIL_CUSTOM9 = 35;
        public const int TIL_CUSTOM10 = 36;
        public const int TIL_OBSCURE = 37;
        public const int TIL_ISRC = 38;
        public const int TIL_KEY = 39;
        public const int TIL_LANG = 40;
        public const int TIL_LASTPLAYED = 41;
        public const int TIL_MOOD = 42;
        public const int TIL_PREFERENCE = 43;
        public const int TIL_TEMPO = 44;
        public const int TIL_SITUATION = 45;
        public const int TIL_PLAYCOUNTER = 46;
        public const int TIL_COMPOSER = 47;
        public const int TIL_LYRICIST = 48;
        /// <summary>
        /// releasetype appears twice in the light list, at 24 and 49, so TIL_RELTYPE and
        /// TIL_RELEASETYPE read the same value.
        /// </summary>
        public const int TIL_RELTYPE = 49;
        public const int TIL_TRACK_GAIN = 50;
        public const int TIL_ALBUM_GAIN = 51;
        public const int TIL_ALBUMARTIST_SORTORDER = 52;


        /// <summary>
        /// Only the column list, with no SELECT keyword and no FROM clause; the caller adds both.
        /// It names tblRating columns, so the FROM part must join tblRating. The trailing space
        /// keeps the next appended word apart from LastModified.
        /// </summary>
        public const string ALL_DETAIL_FIELDS_SELECT = "tblDetail.Detail_Id, tblDetail.Album_ID, tblDetail.Parent_Detail_ID, tblRating.rating, tblRating.isfavourite, tblDetail.path, tblDetail.filename, tblDetail.artist, tblDetail.title, tblDetail.subtitle, tblDetail.album, tblDetail.remix, tblDetail.recyear, tblDetail.songlength, tblDetail.filesize, tblDetail.bpm, tblDetail.genre, tblDetail.tags, tblDetail.current_track, tblDetail.total_tracks, tblDetail.current_cd, tblDetail.total_cds, tblDetail.vbr_cbr, tblDetail.bitrate, tblDetail.frequency, tblDetail.tempo, tblDetail.mood, tblDetail.preference, tblDetail.situation, tblDetail.artistsortorder, tblDetail.titlesortorder, tblDetail.albumsortorder, tblDetail.ItemType, tblDetail.comment, tblDetail.composer, tblDetail.copyright, tblDetail.encoded_by, tblDetail.media, tblDetail.produced, tblDetail.publisher, tblDetail.relyear, tblDetail.software_settings, tblDetail.lyricist, tblDetail.AlbumSubtitle, tblDetail.lang, tblDetail.org_artist, tblDetail.org_title, tblDetail.org_lyricist, tblDetail.orgyear, tblDetail.pics, tblDetail.band_orch, tblDetail.conductor, tblDetail.mixmaster, tblDetail.songoffset, tblDetail.ParentCurrentTrack, tblDetail.HasMultipleComments, tblDetail.releasetype, tblDetail.Quality, tblDetail.PartOfSeries, tblDetail.AlbumArtist, tblDetail.grouping, tblDetail.catalog_id, tblDetail.AddedDate, tblDetail.isrc, tblDetail.PlayCounter, tblDetail.LastPlayed, tblDetail.TotalArtists, tblDetail.FileOwner, tblDetail.Obscure, tblDetail.AlbumArtistSortOrder, tblDetail.track_gain, tblDetail.album_gain, tblDetail.custom1, tblDetail.custom2, tblDetail.custom3, tblDetail.custom4, tblDetail.custom5, tblDetail.custom6, tblDetail.custom7, tblDetail.custom8, tblDetail.custom9, tblDetail.custom10, tblDetail.haslyrics, tblDetail.tkey, tblDetail.isdirty, tblDetail.ModifiedDate, tblDetail.AlbumVersion, tblDetail.LastModified ";
        /// <summary>
        /// A shorter column list for the same kind of query, with the same join need on tblRating;
        /// its order must stay in step with the TIL_ numbers above.
        /// </summary>
        public const string ALL_DETAIL_FIELDS_SELECT_LIGHT = "tblDetail.Detail_Id, tblDetail.Album_ID, tblDetail.Parent_Detail_ID, tblRating.rating, tblRating.isfavourite, tblDetail.path, tblDetail.filename, tblDetail.artist, tblDetail.title, tblDetail.subtitle, tblDetail.album, tblDetail.remix, tblDetail.recyear, tblDetail.songlength, tblDetail.genre, tblDetail.current_track, tblDetail.total_tracks, tblDetail.current_cd, tblDetail.total_cds, tblDetail.publisher, tblDetail.relyear, tblDetail.mixmaster, tblDetail.songoffset, tblDetail.ParentCurrentTrack, tblDetail.releasetype, tbldetail.quality, tbldetail.albumartist, tbldetail.custom1, tbldetail.custom2,tbldetail.custom3,tbldetail.custom4,tbldetail.custom5,tbldetail.custom6,tbldetail.custom7,tbldetail.custom8,tbldetail.custom9,tbldetail.custom10, tblDetail.Obscure, tblDetail.isrc, tblDetail.tkey, tblDetail.lang, tblDetail.LastPlayed, tblDetail.mood, tblDetail.preference, tblDetail.tempo, tblDetail.situation, tblDetail.PlayCounter, tblDetail.composer, tblDetail.lyricist, tblDetail.releasetype, tblDetail.track_gain, tblDetail.album_gain, tblDetail.AlbumArtistSortOrder ";
        public const string GET_EXISTING_ALBUMS_FOR_ALBUM_HANDLING = "SELECT Album_ID, AlbumName, AlbumArtist, AlbumPath FROM tblAlbums";

        /// <summary>
        /// Fills in only detail_id, user_id and rating, in that order. isfavourite and isdirty are
        /// not given here.
        /// </summary>
        public const string SQL_INSERT_INTO_RATING = "INSERT INTO tblRating (detail_id, user_id, rating) VALUES ({0}, {1}, {2})";
        /// <summary>
        /// Deletes every genre link of one track, so genres can be relinked or the track removed.
        /// </summary>
        public static string SQL_DELETE_CROSS_GENRE = "DELETE FROM tblGenre_x_Detail WHERE detail_id={0}";

        /// <summary>
        /// Read and write timeouts are set by two separate statements for the current session only.
        /// </summary>
        public const string SQL_SET_MYSQL_NET_TIMEOUT_READ = "set @@session.net_read_timeout = 999999;";
        public const string SQL_SET_MYSQL_NET_TIMEOUT_WRITE = "set @@session.net_write_timeout = 999999;";
        /// <summary>
        /// Two statements in one string, split by a semicolon, so the connection must accept
        /// multiple statements per command.
        /// </summary>
        public const string SQL_ADJUST_MYSQL_TIMEOUT = "set net_write_timeout=99999; set net_read_timeout=99999";
        public const string SQL_AUTOINC_LOCK = "set innodb_autoinc_lock_mode=2";
        /// <summary>
        /// Deletes only the tblDetail row; link tables such as tblGenre_x_Detail have their own
        /// delete text, for example SQL_DELETE_CROSS_GENRE.
        /// </summary>
        public const string SQL_DELETE_TRACK = "DELETE FROM tblDetail WHERE detail_id={0}";

        public const string SQL_GET_LYRICS_FOR_TRACK = "SELECT lyrics FROM tblLyrics WHERE detail_id={0}";

        /// <summary>
        /// Returns the two gain columns named at TI_TRACK_GAIN and TI_ALBUM_GAIN, read as one pair.
        /// </summary>
        public const string SQL_GET_GAIN_FOR_TRACK = "SELECT track_gain, album_gain FROM tblDetail WHERE detail_id={0}";
        /// <summary>
        /// Slots are track gain, album gain, then the track id.
        /// </summary>
        public const string SQL_UPDATE_GAIN_BY_ID = "UPDATE tblDetail SET track_gain={0}, album_gain={1} WHERE detail_id={2}";
        /// <summary>
        /// Matches on parent_detail_id, so one call writes the same pair of gains to every subtrack
        /// of a parent.
        /// </summary>
        public const string SQL_UPDATE_GAIN_BY_ID_FOR_SUBTRACKS = "UPDATE tblDetail SET track_gain={0}, album_gain={1} WHERE parent_detail_id={2}";

        /// <summary>
        /// Joins the artist link table, so only tracks linked to artist {1} are returned, and only
        /// those whose album_id equals {0}.
        /// </summary>
        public const string SQL_GET_ARTIST_TRACKS_WITH_NO_ALBUM = "select tbldetail.detail_id  from tbldetail inner join tblArtist_x_Detail on tblArtist_x_Detail.detail_id = tblDetail.detail_id where tbldetail.album_id = {0} and tblartist_x_detail.artist_id={1} ";
        public const string SQL_GET_ARTIST_TRACKS = "select tbldetail.detail_id  from tbldetail inner join tblArtist_x_Detail on tblArtist_x_Detail.detail_id = tblDetail.detail_id where tblartist_x_detail.artist_id={0} ";

        /// <summary>
        /// The track is matched on both path and filename, so each slot needs a quoted string
        /// literal.
        /// </summary>
        public const string SQL_GET_DETAIL_ID_BY_FILENAME = "SELECT detail_id FROM tblDetail WHERE path={0} AND filename={1}";
        public const string SQL_GET_ALBUM_ID_FROM_DETAIL_ID = "SELECT album_id FROM tblDetail WHERE detail_id={0}";

        /// <summary>
        /// Newest play first, filtered by both track and user.
        /// </summary>
        public const string SQL_GET_PLAYED_HISTORY = "SELECT PlayedDate FROM tblHistory WHERE Detail_id={0} AND User_ID={1} ORDER BY PlayedDate DESC";

        /// <summary>
        /// The genre is matched by name, not by id, so {0} must be a quoted name.
        /// </summary>
        public const string SQL_GET_TRACKS_FROM_SAME_GENRE = "SELECT tblGenre_X_detail.detail_id FROM tblGenres INNER JOIN tblGenre_x_detail ON tblGenre_x_detail.genre_id = tblGenres.genre_id WHERE tblGenres.GenreName = {0} ";
        /// <summary>
        /// Both bounds are inclusive: {0}=1995 and {1}=1999 match release years 1995 through 1999.
        /// </summary>
        public const string SQL_GET_TRACKS_FROM_SIMILAR_YEARS = "SELECT tblDetail.detail_id FROM tbldetail WHERE tblDetail.RelYear >= {0} AND tblDetail.RelYear <= {1}";

        /// <summary>
        /// Counts history rows of every user for the track, unlike SQL_GET_PLAYED_HISTORY, which
        /// filters by user; a track never played gives 0.
        /// </summary>
        public const string SQL_GET_PLAYCOUNTER_FROM_TRACK = "select count(detail_id) from tblhistory where detail_id={0}";
        /// <summary>
        /// MAX over no rows gives NULL, so a track never played returns NULL, not a date.
        /// </summary>
        public const string SQL_GET_LAST_PLAYED_FOR_TRACK = "select max(PlayedDate) from tblhistory where detail_id={0}";

        /// <summary>
        /// string.Format puts the same argument into every {0}, so one pattern such as '%love%' is
        /// tried against artist, title, subtitle, remix and album, and a row matches if any one of
        /// them does.
        /// </summary>
        public const string SQL_GET_SEARCH_RESULT = "SELECT tblDetail.detail_id FROM tblDetail WHERE tbldetail.artist LIKE {0} OR tbldetail.title LIKE {0} OR tbldetail.subtitle LIKE {0} OR tbldetail.remix LIKE {0} OR tbldetail.album LIKE {0} ";
        /// <summary>
        /// The inner join on tblRating for user {1} leaves out tracks that have no rating row for
        /// that user.
        /// </summary>
        public const string SQL_TRACKS_FOR_GENRES = "select tbldetail.detail_id from tbldetail inner join tblgenre_x_detail on tblgenre_x_detail.detail_id = tbldetail.detail_id inner join tblrating on tblrating.detail_id = tbldetail.detail_id where tblgenre_x_detail.genre_id = {0} and tblrating.user_id={1}";
        /// <summary>
        /// No operator follows genre_style_id, so {0} must bring its own comparison, such as "= 3"
        /// or "IN (1,2)".
        /// </summary>
        public const string SQL_TRACKS_FOR_GENRE_STYLES = "select tbldetail.detail_id from tbldetail inner join tblgenre_x_detail on tblgenre_x_detail.detail_id = tbldetail.detail_id inner join tblrating on tblrating.detail_id = tbldetail.detail_id inner join tblGenres on tblgenres.genre_id = tblGenre_x_Detail.genre_id where tblgenres.genre_style_id {0} and tblrating.user_id={1}";
        /// <summary>
        /// Like SQL_TRACKS_FOR_GENRES, this keeps only tracks with a rating row for user {1}.
        /// </summary>
        public const string SQL_TRACKS_FOR_RELYEAR = "select tbldetail.detail_id from tbldetail inner join tblrating on tblrating.detail_id = tbldetail.detail_id where tbldetail.relyear = {0} and tblrating.user_id={1}";
        /// <summary>
        /// Subtracks come back in play order: by current_track, then by songoffset when track
        /// numbers tie.
        /// </summary>
        public const string SQL_SUBTRACK_IDS_FROM_PARENT = "SELECT detail_id FROM tblDetail WHERE parent_detail_id={0} ORDER BY current_track, songoffset";
        
        /// <summary>
        /// A rating counts as changed when its isdirty column is not NULL; User_ID has no table
        /// prefix and resolves to tblRating, the only table here that has it.
        /// </summary>
        public const string SQL_WSUPDATES_RATING = "SELECT tblDetail.Detail_ID, tblRating.Rating, tblDetail.path, tblDetail.filename FROM tblDetail INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE User_ID={0} AND tblRating.isdirty IS NOT NULL";
        /// <summary>
        /// Run after SQL_WSUPDATES_RATING has been read. Clearing first would leave nothing for
        /// that query to return.
        /// </summary>
        public const string SQL_WSUPDATES_CLEAR_DIRTY_RATING = "UPDATE tblRating SET isdirty=NULL WHERE User_ID={0} AND isdirty IS NOT NULL";

        public const string SQL_GET_ALL_ADD_ROOTS = "SELECT Path FROM tblAddPaths";
        /// <summary>
        /// LIKE only matches a whole subtree when the pattern ends in a wildcard, for example
        /// 'C:\Music\%'.
        /// </summary>
        public const string SQL_NUM_ITEMS_WITHIN_PATH = "SELECT count(detail_id) FROM tblDetail WHERE path LIKE {0}";
        public const string SQL_DELETE_ADD_PATH = "DELETE FROM tblAddPaths WHERE path={0}";
        /// <summary>
        /// DISTINCT gives each folder holding tracks once, however many tracks it has.
        /// </summary>
        public const string SQL_ALL_DISTINCT_PATHS = "select distinct path from tbldetail";
        /// <summary>
        /// Unlike SQL_DELETE_ADD_PATH it has no WHERE clause and empties the whole table.
        /// </summary>
        public const string SQL_DELETE_ALL_ADDPATHS = "DELETE FROM tblAddPaths";

        /// <summary>
        /// Returns the ids of tracks linked to label {0} through the label link table.
        /// </summary>
        public const string SQL_GET_LABEL_TRACKS = "select tbldetail.detail_id  from tblDetail inner join tblLabels_x_detail ON tblLabels_x_detail.detail_id = tbldetail.detail_id where tblLabels_x_detail.label_id= {0}";
    }
}
