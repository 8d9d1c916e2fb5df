/*
 * Defines the column list that selects every track detail field, plus the zero-based position of
 * each column in that list, so code reading a DbDataReader row can fetch a field by constant
 * instead of by name. AllDetailFieldsSelect picks one of two column-list strings depending on
 * FeatureToggler.IsVersion18. The TI_ constants follow the list order, so adding, removing or
 * reordering a column there shifts every later index. The class also holds MySQL statements that
 * raise the session network timeouts.
 */
using Helium.Core.Utils;

namespace Helium.App.Dal.SQL;

public class SqlConstants
{

    #region TRACK PROPERTY COLUMN INDEXES IN THE DB - 0 BASED OF COURSE!

    /// <summary>
    /// Detail_Id is column 0 of the select list, and each later constant is one more than the one
    /// before it, matching the column positions.
    /// </summary>
    public const int TI_DETAIL_ID = 0;
    public const int TI_ALBUM_ID = 1;
    public const int TI_PARENT_DETAIL_ID = 2;
    /// <summary>
    /// Rating and favourite come from tblRating rather than tblDetail, so any query using the list
    /// must join tblRating alongside tblDetail.
    /// </summary>
    public const int TI_RATING = 3;
    public const int TI_ISFAV = 4;
    /// <summary>
    /// Path and filename are separate columns, at 5 and 6.
    /// </summary>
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
    /// <summary>
    /// ItemType is the 33rd column in the list, hence index 32.
    /// </summary>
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
    /// <summary>
    /// AddedDate sits at 62, between catalog_id at 61 and isrc at 63.
    /// </summary>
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
    /// <summary>
    /// The ten custom columns take the consecutive indexes 72 through 81.
    /// </summary>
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
    /// <summary>
    /// ModifiedDate at 85 and LastModified at 87 are separate columns, with AlbumVersion between
    /// them at 86.
    /// </summary>
    public const int TI_MODIFIED_DATE = 85;
    public const int TI_ALBUM_VERSION = 86;
    public const int TI_LAST_MODIFIED = 87;
    /// <summary>
    /// The three MMDD indexes read rely_mmdd, recy_mmdd and orgy_mmdd, in that order.
    /// </summary>
    public const int TI_RELY_MMDD = 88;
    public const int TI_RECY_MMDD = 89;
    public const int TI_ORGY_MMDD = 90;
    public const int TI_BPS = 91;
    public const int TI_CDSUBTITLE = 92;
    /// <summary>
    /// TI_TEMPERATURE at 93 is the last index, so a row read with the list has 94 columns.
    /// </summary>
    public const int TI_TEMPERATURE = 93;
    #endregion

    #region "SQL SELECT construction and post-retrieval column indexes (0 based)"

    /// <summary>
    /// Holds no SELECT keyword and no FROM clause, which the caller supplies; the trailing space
    /// lets FROM follow directly. Its column order must match the TI_ indexes.
    /// </summary>
    const string ALL_DETAIL_FIELDS_SELECT_V17 = @"tblDetail.Detail_Id, tblDetail.Album_ID, tblDetail.Parent_Detail_ID, tblRating.rating, tblRating.isfavourite, tblDetail.path, tblDetail.filename, tblDetail.artist, tblDetail.title, tblDetail.subtitle, tblDetail.album, tblDetail.remix, tblDetail.recyear, tblDetail.songlength, tblDetail.filesize, tblDetail.bpm, tblDetail.genre, tblDetail.tags, tblDetail.current_track, tblDetail.total_tracks, tblDetail.current_cd, tblDetail.total_cds, tblDetail.vbr_cbr, tblDetail.bitrate, tblDetail.frequency, tblDetail.tempo, tblDetail.mood, tblDetail.preference, tblDetail.situation, tblDetail.artistsortorder, tblDetail.titlesortorder, tblDetail.albumsortorder, tblDetail.ItemType, tblDetail.comment, tblDetail.composer, tblDetail.copyright, tblDetail.encoded_by, tblDetail.media, tblDetail.produced, tblDetail.publisher, tblDetail.relyear, tblDetail.software_settings, tblDetail.lyricist, tblDetail.AlbumSubtitle, tblDetail.lang, tblDetail.org_artist, tblDetail.org_title, tblDetail.org_lyricist, tblDetail.orgyear, tblDetail.pics, tblDetail.band_orch, tblDetail.conductor, tblDetail.mixmaster, tblDetail.songoffset, tblDetail.ParentCurrentTrack, tblDetail.HasMultipleComments, tblDetail.releasetype, tblDetail.Quality, tblDetail.PartOfSeries, tblDetail.AlbumArtist, tblDetail.grouping, tblDetail.catalog_id, tblDetail.AddedDate, tblDetail.isrc, tblDetail.PlayCounter, tblDetail.LastPlayed, tblDetail.TotalArtists, tblDetail.FileOwner, tblDetail.Obscure, tblDetail.AlbumArtistSortOrder, tblDetail.track_gain, tblDetail.album_gain, tblDetail.custom1, tblDetail.custom2, tblDetail.custom3, tblDetail.custom4, tblDetail.custom5, tblDetail.custom6, tblDetail.custom7, tblDetail.custom8, tblDetail.custom9, tblDetail.custom10, tblDetail.haslyrics, tblDetail.tkey, tblDetail.isdirty, tblDetail.ModifiedDate, tblDetail.AlbumVersion, tblDetail.LastModified,  tblDetail.rely_mmdd, tbldetail.recy_mmdd, tbldetail.orgy_mmdd, tbldetail.bps, tbldetail.cdsubtitle, tbldetail.temperature ";
    /// <summary>
    /// Returned instead of the V17 list when the version-18 toggle is on, and its columns must keep
    /// the same TI_ order.
    /// </summary>
    const string ALL_DETAIL_FIELDS_SELECT_V18 = @"tblDetail.Detail_Id, tblDetail.Album_ID, tblDetail.Parent_Detail_ID, tblRating.rating, tblRating.isfavourite, tblDetail.path, tblDetail.filename, tblDetail.artist, tblDetail.title, tblDetail.subtitle, tblDetail.album, tblDetail.remix, tblDetail.recyear, tblDetail.songlength, tblDetail.filesize, tblDetail.bpm, tblDetail.genre, tblDetail.tags, tblDetail.current_track, tblDetail.total_tracks, tblDetail.current_cd, tblDetail.total_cds, tblDetail.vbr_cbr, tblDetail.bitrate, tblDetail.frequency, tblDetail.tempo, tblDetail.mood, tblDetail.preference, tblDetail.situation, tblDetail.artistsortorder, tblDetail.titlesortorder, tblDetail.albumsortorder, tblDetail.ItemType, tblDetail.comment, tblDetail.composer, tblDetail.copyright, tblDetail.encoded_by, tblDetail.media, tblDetail.produced, tblDetail.publisher, tblDetail.relyear, tblDetail.software_settings, tblDetail.lyricist, tblDetail.AlbumSubtitle, tblDetail.lang, tblDetail.org_artist, tblDetail.org_title, tblDetail.org_lyricist, tblDetail.orgyear, tblDetail.pics, tblDetail.band_orch, tblDetail.conductor, tblDetail.mixmaster, tblDetail.songoffset, tblDetail.ParentCurrentTrack, tblDetail.HasMultipleComments, tblDetail.releasetype, tblDetail.Quality, tblDetail.PartOfSeries, tblDetail.AlbumArtist, tblDetail.grouping, tblDetail.catalog_id, tblDetail.AddedDate, tblDetail.isrc, tblDetail.PlayCounter, tblDetail.LastPlayed, tblDetail.TotalArtists, tblDetail.FileOwner, tblDetail.Obscure, tblDetail.AlbumArtistSortOrder, tblDetail.track_gain, tblDetail.album_gain, tblDetail.custom1, tblDetail.custom2, tblDetail.custom3, tblDetail.custom4, tblDetail.custom5, tblDetail.custom6, tblDetail.custom7, tblDetail.custom8, tblDetail.custom9, tblDetail.custom10, tblDetail.haslyrics, tblDetail.tkey, tblDetail.isdirty, tblDetail.ModifiedDate, tblDetail.AlbumVersion, tblDetail.LastModified,  tblDetail.rely_mmdd, tbldetail.recy_mmdd, tbldetail.orgy_mmdd, tbldetail.bps, tbldetail.cdsubtitle, tbldetail.temperature ";
    #endregion

    /// <summary>
    /// MySQL's net_read_timeout is in seconds, and this sets it for the current session only, so it
    /// must run on the same connection as the long read.
    /// </summary>
    public const string SQL_SET_MYSQL_NET_TIMEOUT_READ = "set @@session.net_read_timeout = 999999;";
    /// <summary>
    /// Write-side counterpart of the read timeout above, with the same session-only scope.
    /// </summary>
    public const string SQL_SET_MYSQL_NET_TIMEOUT_WRITE = "set @@session.net_write_timeout = 999999;";
    /// <summary>
    /// Two statements in one string set both timeouts to 99999 seconds; a SET without GLOBAL
    /// changes only the session value.
    /// </summary>
    public const string SQL_ADJUST_MYSQL_TIMEOUT = @"set net_write_timeout=99999; set net_read_timeout=99999";


    public static string AllDetailFieldsSelect()
    {
        // The toggle is queried on every call, so the list chosen follows whatever IsVersion18
        // returns at that moment.
        if (FeatureToggler.IsVersion18())
        {
            return ALL_DETAIL_FIELDS_SELECT_V18;
        }
        return ALL_DETAIL_FIELDS_SELECT_V17;
    }

}
