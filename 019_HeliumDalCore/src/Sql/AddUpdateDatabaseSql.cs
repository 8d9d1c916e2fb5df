/*
 * Gathers SQL text and column positions for adding and updating track details, albums, artists,
 * genres, labels, IDs and add-paths. Statements are composite-format strings whose numbered slots
 * are filled by plain substitution elsewhere. Two families of index constants name positions in
 * two SELECT column lists, ST_IDX_ for SQL_INSERT_SUBTRACK_DDL and IDX_ for ALL_DETAIL_FIELDS_ADD,
 * so any row read by these indexes depends on lists and constants keeping the same order. Several
 * album statements coordinate through the IsNew flag on tblAlbums.
 */
namespace Helium.Dal.Core.Sql
{
    public class AddUpdateDatabaseSql
    {
        /// <summary>
        /// ST_IDX_ values are positions 0 to 50 in the SELECT list of SQL_INSERT_SUBTRACK_DDL, in
        /// the same order; e.g. ST_IDX_ALBUM_ID 24 is Album_ID there. Reordering the list or a
        /// constant shifts every value read through them.
        /// </summary>
        public const int ST_IDX_CURRENT_TRACK = 0;
        public const int ST_IDX_TOTAL_TRACKS = 1;
        public const int ST_IDX_ARTIST = 2;
        public const int ST_IDX_TITLE = 3;
        public const int ST_IDX_REMIX = 4;
        public const int ST_IDX_SUBTITLE = 5;
        public const int ST_IDX_RELYEAR = 6;
        public const int ST_IDX_BPM = 7;
        public const int ST_IDX_SONGLENGTH = 8;
        public const int ST_IDX_GENRE = 9;
        public const int ST_IDX_MOOD = 10;
        public const int ST_IDX_PREFERENCE = 11;
        public const int ST_IDX_SITUATION = 12;
        public const int ST_IDX_TEMPO = 13;
        public const int ST_IDX_LYRICIST = 14;
        public const int ST_IDX_COMPOSER = 15;

        /// <summary>
        /// Continues the same list: band_orch at 16 through Album at 25.
        /// </summary>
        public const int ST_IDX_BANDORCH = 16;
        public const int ST_IDX_CONDUCTOR = 17;
        public const int ST_IDX_CURRENT_CD = 18;
        public const int ST_IDX_TOTAL_CDS = 19;
        public const int ST_IDX_OBSCURE = 20;
        public const int ST_IDX_PARENT_DETAIL_ID = 21;
        public const int ST_IDX_RECYEAR = 22;
        public const int ST_IDX_TOTALARTISTS = 23;
        public const int ST_IDX_ALBUM_ID = 24;
        public const int ST_IDX_ALBUM = 25;

        /// <summary>
        /// Path at 26 through addeddate at 44, matching the SELECT order exactly.
        /// </summary>
        public const int ST_IDX_PATH = 26;
        public const int ST_IDX_FILENAME = 27;
        public const int ST_IDX_OFFSET = 28;
        public const int ST_IDX_PARENT_CURRENT_TRACK = 29;
        public const int ST_IDX_ALBUM_ARTIST = 30;
        public const int ST_IDX_VBR_CBR = 31;
        public const int ST_IDX_BITRATE = 32;
        public const int ST_IDX_FREQ = 33;
        public const int ST_IDX_PLAYCOUNTER = 34;
        public const int ST_IDX_COPYRIGHT = 35;
        public const int ST_IDX_MEDIA = 36;
        public const int ST_IDX_PRODUCED = 37;
        public const int ST_IDX_PUBLISHER = 38;
        public const int ST_IDX_ALBUMSUBTITLE = 39;
        public const int ST_IDX_CATALOG_ID = 40;
        public const int ST_IDX_ALBUM_VERSION = 41;
        public const int ST_IDX_ENCODED_BY = 42;
        public const int ST_IDX_SOFTWARE_SETTINGS = 43;
        public const int ST_IDX_ADDED_DATE = 44;

        /// <summary>
        /// The sort-order and gain columns close the list; ST_IDX_ALBUM_GAIN 50 is the last of its
        /// 51 columns.
        /// </summary>
        public const int ST_IDX_TITLE_SO = 45;
        public const int ST_IDX_ARTIST_SO = 46;
        public const int ST_IDX_ALBUM_ARTIST_SO = 47;
        public const int ST_IDX_ALBUM_SO = 48;
        public const int ST_IDX_TRACK_GAIN = 49;
        public const int ST_IDX_ALBUM_GAIN = 50;

        /// <summary>
        /// IDX_ values are positions 0 to 85 in ALL_DETAIL_FIELDS_ADD (86 columns), e.g.
        /// IDX_FILESIZE 13 is filesize; they also fit GET_UPDATE_FILES_FIELDS_BY_FILENAME_CE, which
        /// spells out the same list.
        /// </summary>
        public const int IDX_DETAIL_ID = 0;
        public const int IDX_ALBUM_ID = 1;
        public const int IDX_PARENT_DETAIL_ID = 2;
        public const int IDX_OFFSET = 3;
        public const int IDX_PATH = 4;
        public const int IDX_FILENAME = 5;
        public const int IDX_ARTIST = 6;
        public const int IDX_TITLE = 7;
        public const int IDX_SUBTITLE = 8;
        public const int IDX_ALBUM = 9;
        public const int IDX_REMIX = 10;
        public const int IDX_RECYEAR = 11;
        public const int IDX_SONGLENGTH = 12;
        public const int IDX_FILESIZE = 13;
        public const int IDX_BPM = 14;
        public const int IDX_GENRE = 15;
        public const int IDX_TAGS = 16;
        public const int IDX_CURRENT_TRACK = 17;
        public const int IDX_TOTAL_TRACKS = 18;
        public const int IDX_CURRENT_CD = 19;
        public const int IDX_TOTAL_CD = 20;
        public const int IDX_VBR_CBR = 21;
        public const int IDX_BITRATE = 22;
        public const int IDX_FREQUENCY = 23;
        public const int IDX_TEMPO = 24;
        public const int IDX_MOOD = 25;
        public const int IDX_PREFERENCE = 26;
        public const int IDX_SITUATION = 27;
        public const int IDX_ARTISTSORTORDER = 28;
        public const int IDX_TITLESORTORDER = 29;
        public const int IDX_ALBUMSORTORDER = 30;
        public const int IDX_ITEMTYPE = 31;
        public const int IDX_COMMENT = 32;
        public const int IDX_COMPOSER = 33;
        public const int IDX_COPYRIGHT = 34;
        public const int IDX_ENCODED_BY = 35;
        public const int IDX_MEDIA = 36;
        public const int IDX_PRODUCED = 37;
        public const int IDX_PUBLISHER = 38;
        public const int IDX_RELYEAR = 39;
        public const int IDX_SOFTWARESETTINGS = 40;
        public const int IDX_LYRICIST = 41;
        public const int IDX_ALBUMSUBTITLE = 42;
        public const int IDX_LANG = 43;
        public const int IDX_ORG_ARTIST = 44;
        public const int IDX_ORG_TITLE = 45;
        public const int IDX_ORG_LYRICIST = 46;
        public const int IDX_ORG_YEAR = 47;
        public const int IDX_PICS = 48;
        public const int IDX_BANDORCH = 49;
        public const int IDX_CONDUCTOR = 50;
        public const int IDX_MIXMASTER = 51;
        public const int IDX_HASMULTIPLECOMMENTS = 52;
        public const int IDX_RELEASETYPE = 53;
        public const int IDX_QUALITY = 54;
        public const int IDX_PARTOFSERIES = 55;
        public const int IDX_ALBUMARTIST = 56;
        public const int IDX_GROUPING = 57;
        public const int IDX_CATALOGID = 58;
        public const int IDX_ADDEDDATE = 59;
        public const int IDX_ISRC = 60;
        public const int IDX_PLAYCOUNTER = 61;
        public const int IDX_LASTPLAYED = 62;
        public const int IDX_TOTALARTISTS = 63;
        public const int IDX_FILEOWNER = 64;
        public const int IDX_OBSCURE = 65;
        public const int IDX_ALBUMARTISTSORTORDER = 66;
        public const int IDX_TRACK_GAIN = 67;
        public const int IDX_ALBUM_GAIN = 68;
        /// <summary>
        /// The ten custom columns take 69 to 78 in a row; an added column must keep this numbering
        /// unbroken.
        /// </summary>
        public const int IDX_CUSTOM1 = 69;
        public const int IDX_CUSTOM2 = 70;
        public const int IDX_CUSTOM3 = 71;
        public const int IDX_CUSTOM4 = 72;
        public const int IDX_CUSTOM5 = 73;
        public const int IDX_CUSTOM6 = 74;
        public const int IDX_CUSTOM7 = 75;
        public const int IDX_CUSTOM8 = 76;
        public const int IDX_CUSTOM9 = 77;
        public const int IDX_CUSTOM10 = 78;
        public const int IDX_HASLYRICS = 79;
        public const int IDX_TKEY = 80;
        public const int IDX_ISDIRTY = 81;
        public const int IDX_MODIFIEDDATE = 82;
        public const int IDX_ALBUMVERSION = 83;
        public const int IDX_LASTMODIFIED = 84;
        public const int IDX_PARENT_CURRENT_TRACK = 85;

        /// <summary>
        /// Shared column list behind the GET_ADD and GET_UPDATE detail queries; a new column has to
        /// go here, into the CE query at the same spot, and into an IDX_ constant with the matching
        /// position.
        /// </summary>
        private const string ALL_DETAIL_FIELDS_ADD = "Detail_ID, Album_ID, Parent_Detail_ID, songoffset, path, filename, artist, title, subtitle, album, remix, recyear, songlength, filesize, bpm, genre, tags, current_track, total_tracks, current_cd, total_cds, vbr_cbr, bitrate, frequency, tempo, mood, preference, situation, artistsortorder, titlesortorder, albumsortorder, ItemType, comment, composer, copyright, encoded_by, media, produced, publisher, relyear, software_settings, lyricist, AlbumSubtitle, lang, org_artist, org_title, org_lyricist, orgyear, pics, band_orch, conductor, mixmaster, HasMultipleComments, releasetype, Quality, PartOfSeries, AlbumArtist, grouping, catalog_id, AddedDate, isrc, PlayCounter, LastPlayed, TotalArtists, FileOwner, Obscure, AlbumArtistSortOrder, track_gain, album_gain, custom1, custom2, custom3, custom4, custom5, custom6, custom7, custom8, custom9, custom10, haslyrics, tkey, isdirty, ModifiedDate, AlbumVersion, LastModified, ParentCurrentTrack ";
        
        /// <summary>
        /// Slots are filled by text substitution with no quoting added, so each argument must
        /// already be a full SQL literal or parameter name, e.g. a quoted string.
        /// </summary>
        public const string SQL_ADD_COMMENT = "INSERT INTO tblComments (CommentName, CommentContent, Detail_id) VALUES ({0},{1},{2})";
        public const string SQL_SELECT_MULTIPLE_ARTISTS = "SELECT distinct artist FROM tblArtist_x_Detail WHERE detail_id = {0}";
        
        /// <summary>
        /// Column order matches the ST_IDX_ constants; the Detail_id=-1 filter returns the column
        /// layout with no rows unless a detail row has that id.
        /// </summary>
        public const string SQL_INSERT_SUBTRACK_DDL = "SELECT current_track, total_tracks, artist, title, remix, subtitle, relyear, bpm, songlength, genre, mood, preference, situation, tempo, lyricist, composer, band_orch, conductor, current_cd, total_cds, obscure, parent_detail_id, recyear, TotalArtists, Album_ID, Album, Path, Filename, songoffset, ParentCurrentTrack, AlbumArtist, Vbr_Cbr, Bitrate, Frequency, PlayCounter, Copyright, Media, Produced, Publisher, AlbumSubtitle, Catalog_id, Albumversion, encoded_by, software_settings, addeddate, titlesortorder, artistsortorder, albumartistsortorder, albumsortorder, track_gain, album_gain FROM tblDetail WHERE Detail_id=-1";
        public const string SQL_DELETE_MULTIPLE_ARTISTS = "DELETE FROM tblArtist_x_Detail WHERE detail_id = {0}";
        /// <summary>
        /// Same -1 filter, over the full ALL_DETAIL_FIELDS_ADD list, so IDX_ constants index its
        /// columns.
        /// </summary>
        public const string GET_ADD_FILES_FIELDS = "SELECT " + ALL_DETAIL_FIELDS_ADD + " FROM tblDetail WHERE Detail_ID=-1";
        public const string GET_UPDATE_FILES_FIELDS_BY_FILENAME = "SELECT " + ALL_DETAIL_FIELDS_ADD + " FROM tblDetail WHERE Path={0} AND Filename={1}";
        /// <summary>
        /// Same columns and order as ALL_DETAIL_FIELDS_ADD, written out, but matched with LIKE
        /// instead of =, so a % or _ in the substituted path or filename acts as a wildcard.
        /// </summary>
        public const string GET_UPDATE_FILES_FIELDS_BY_FILENAME_CE = "SELECT Detail_ID, Album_ID, Parent_Detail_ID, songoffset, path, filename, artist, title, subtitle, album, remix, recyear, songlength, filesize, bpm, genre, tags, current_track, total_tracks, current_cd, total_cds, vbr_cbr, bitrate, frequency, tempo, mood, preference, situation, artistsortorder, titlesortorder, albumsortorder, ItemType, comment, composer, copyright, encoded_by, media, produced, publisher, relyear, software_settings, lyricist, AlbumSubtitle, lang, org_artist, org_title, org_lyricist, orgyear, pics, band_orch, conductor, mixmaster, HasMultipleComments, releasetype, Quality, PartOfSeries, AlbumArtist, grouping, catalog_id, AddedDate, isrc, PlayCounter, LastPlayed, TotalArtists, FileOwner, Obscure, AlbumArtistSortOrder, track_gain, album_gain, custom1, custom2, custom3, custom4, custom5, custom6, custom7, custom8, custom9, custom10, haslyrics, tkey, isdirty, ModifiedDate, AlbumVersion, LastModified, ParentCurrentTrack " + " FROM tblDetail WHERE Path LIKE {0} AND Filename LIKE {1}";
        public const string GET_UPDATE_FILES_FIELDS_BY_DETAIL_ID = "SELECT " + ALL_DETAIL_FIELDS_ADD + " FROM tblDetail WHERE Detail_ID={0}";
        public const string GET_DETAIL_ID_BY_FILENAME = "SELECT Detail_ID FROM tblDetail WHERE Path={0} AND Filename={1}";
        public const string SQL_GET_ADDPATHS = "SELECT Path FROM tblAddPaths ";
        /// <summary>
        /// New paths are always stored with AutoSync 0.
        /// </summary>
        public const string SQL_ADD_ADDPATH = "INSERT INTO tblAddPaths (Path, AutoSync) VALUES({0}, 0)";
        public const string SQL_CREATE_ID = "INSERT INTO tblID (IDType, ID, ReferenceID) VALUES ({0}, {1}, {2})";
        public const string SQL_DROP_ID = "DELETE FROM tblID WHERE IDType={0} AND ReferenceID={1}";
        /// <summary>
        /// {1} is a ready-made comma-separated list, e.g. 4,7,9 gives ReferenceID IN (4,7,9).
        /// </summary>
        public const string SQL_DROP_ID_MULT = "DELETE FROM tblID WHERE IDType={0} AND ReferenceID IN ({1})";
        /// <summary>
        /// Resets IsNew on every album; SQL_BULK_CREATE_ALBUM_RATING and SQL_DELETE_TBL_ALBUMS both
        /// select IsNew=1, so they find nothing once this has run.
        /// </summary>
        public const string SQL_CLEAR_IS_NEW_ALBUM = "UPDATE tblAlbums SET IsNew = NULL";
        /// <summary>
        /// Gives user {0} a rating of 0 on every album still flagged IsNew=1.
        /// </summary>
        public const string SQL_BULK_CREATE_ALBUM_RATING = "INSERT INTO tblAlbumRating (Album_ID, User_Id, Rating) SELECT tblAlbums.album_id, {0}, 0 FROM tblAlbums WHERE tblAlbums.IsNew=1";
        /// <summary>
        /// Same list form as SQL_DROP_ID_MULT: {1} such as 12,15 moves those details to album {0}.
        /// </summary>
        public const string UPDATE_ALBUM_ID_FOR_DETAIL = "UPDATE tblDetail SET album_id = {0} WHERE detail_id IN ({1})";
        /// <summary>
        /// Album columns with the same -1 filter as the detail queries.
        /// </summary>
        public const string GET_ADD_ALBUM_FIELDS = "SELECT AlbumName, AlbumArtist, AlbumPath, AlbumPicturePath, IsNew FROM tblAlbums WHERE Album_ID=-1";
        /// <summary>
        /// Cleanup: details with no album, albums still flagged new, and artist links with no
        /// artist are deleted.
        /// </summary>
        public const string SQL_DELETE_TBL_DETAILS = "DELETE FROM tblDetail WHERE Album_ID IS NULL";
        public const string SQL_DELETE_TBL_ALBUMS = "DELETE FROM tblAlbums WHERE IsNew = 1";
        public const string SQL_DELETE_TBL_AXD = "DELETE FROM tblArtist_x_Detail WHERE Artist_id IS NULL";
        public const string SQL_INSERT_ARTIST = "INSERT INTO tblArtists (ArtistName, ArtistSortOrder) VALUES ({0},{1})";
        public const string SQL_GET_ARTIST_ID_BY_NAME = "SELECT Artist_ID FROM tblArtists WHERE ArtistName={0}";
        public const string SQL_INSERT_ARTIST_RATING = "INSERT INTO tblArtistRating (Artist_id, user_id, rating, isfavourite) VALUES ({0},{1},{2},{3})";
        public static string SQL_CREATE_GENRE = "INSERT INTO tblGenres (GenreName) VALUES({0})";
        public static string SQL_GET_LAST_GENRE_ID_EX = "SELECT genre_id FROM tblGenres WHERE genrename = {0}";
        public static string SQL_GET_LAST_LABEL_ID_EX = "SELECT label_id FROM tblLabels WHERE labelname={0}";
        public static string SQL_CREATE_LABEL = "INSERT INTO tblLabels (LabelName) VALUES({0})";
        /// <summary>
        /// Deletes every genre that no tblGenre_x_detail row refers to; the label statement below
        /// does the same through tbllabels_x_detail.
        /// </summary>
        public const string SQL_HOUSEKEEP_GENRES = "DELETE FROM tblGenres WHERE NOT EXISTS(SELECT NULL    FROM tblGenre_x_detail     WHERE tblGenre_x_detail.genre_id = tblgenres.Genre_ID) ";
        public const string SQL_HOUSEKEEP_LABELS = "DELETE FROM tblLabels WHERE NOT EXISTS(SELECT NULL    FROM tbllabels_x_detail     WHERE tbllabels_x_detail.label_id = tbllabels.label_ID) ";
    }
}
