/*
 * Defines named string constants that code elsewhere can use as keys instead of writing literal
 * strings. The class holds no state and no methods; each member is a public const, so the compiler
 * copies its value into every assembly that references it, and changing a value means rebuilding
 * those callers as well. All values are upper case, and no two constants in the list share a
 * value, so each value maps back to exactly one name.
 */
namespace ZenviNix
{
    public class TagConstants
    {
        public const string ALBUM = "ALBUM";
        public const string ALBUM_ARTIST = "ALBUMARTIST";
        /// <summary>
        /// Sort-order variants add "-SO" to the base value, so "ALBUMARTIST" becomes
        /// "ALBUMARTIST-SO"; ALBUM_SORT_ORDER, ARTIST_SORT_ORDER and TITLE_SORT_ORDER follow the
        /// same pattern.
        /// </summary>
        public const string ALBUM_ARTIST_SORT_ORDER = "ALBUMARTIST-SO";
        public const string ALBUM_SORT_ORDER = "ALBUM-SO";
        public const string ALBUM_SUBTITLE = "ALBUMSUBTITLE";
        public const string ALBUM_VERSION = "ALBUMVERSION";
        public const string ARTIST = "ARTIST";
        public const string ARTIST_SORT_ORDER = "ARTIST-SO";
        public const string BAND_ORCHESTRA = "BANDORCHESTRA";
        public const string BITRATE = "BITRATE";
        public const string BPM = "BPM";
        public const string CATALOG_NUMBER = "CATALOGNUMBER";
        public const string CHANNELS = "CHANNELS";
        public const string COMMENT = "COMMENT";
        public const string COMPOSER = "COMPOSER";
        public const string CONDUCTOR = "CONDUCTOR";
        public const string COPYRIGHT = "COPYRIGHT";
        /// <summary>
        /// The constant name and its value differ here: CURRENT_CD is "CD" and CURRENT_TRACK is
        /// "TRACK", so search by value, not by name, when tracing where one of these keys is used.
        /// </summary>
        public const string CURRENT_CD = "CD";
        public const string CURRENT_TRACK = "TRACK";
        /// <summary>
        /// Members are ordered by name as text, which puts CUSTOM_10 between CUSTOM_1 and CUSTOM_2;
        /// the values run from "CUSTOM1" to "CUSTOM10" with no zero padding.
        /// </summary>
        public const string CUSTOM_1 = "CUSTOM1";
        public const string CUSTOM_10 = "CUSTOM10";
        public const string CUSTOM_2 = "CUSTOM2";
        public const string CUSTOM_3 = "CUSTOM3";
        public const string CUSTOM_4 = "CUSTOM4";
        public const string CUSTOM_5 = "CUSTOM5";
        public const string CUSTOM_6 = "CUSTOM6";
        public const string CUSTOM_7 = "CUSTOM7";
        public const string CUSTOM_8 = "CUSTOM8";
        public const string CUSTOM_9 = "CUSTOM9";
        public const string ENCODED_BY = "ENCODEDBY";
        public const string ENCODING_TYPE = "ENCODINGTYPE";
        public const string FILE_DATE = "FILEDATE";
        /// <summary>
        /// The value "OWNER" leaves out the FILE prefix that FILE_DATE and FILE_SIZE keep in their
        /// values.
        /// </summary>
        public const string FILE_OWNER = "OWNER";
        public const string FILE_SIZE = "FILESIZE";
        public const string FILENAME = "FILENAME";
        public const string FREQUENCY = "FREQUENCY";
        public const string GENRE = "GENRE";
        public const string GROUPING = "GROUPING";
        public const string INITIAL_KEY = "INITIALKEY";
        public const string ISRC = "ISRC";
        public const string ITERATOR = "ITERATOR";
        public const string LABEL = "LABEL";
        public const string LANGUAGE = "LANGUAGE";
        public const string LYRICIST = "LYRICIST";
        public const string MEDIA = "MEDIA";
        public const string MOOD = "MOOD";
        public const string ORIGINAL_ARTIST = "ORIGINALARTIST";
        public const string ORIGINAL_FILENAME = "ORIGINALFILENAME";
        public const string ORIGINAL_LYRICIST = "ORIGINALLYRICIST";
        public const string ORIGINAL_RELEASE_YEAR = "ORIGINALRELEASEYEAR";
        public const string ORIGINAL_TITLE = "ORIGINALTITLE";
        public const string PART_OF_SERIES = "PARTOFSERIES";
        public const string PATH = "PATH";
        public const string PREFERENCE = "PREFERENCE";
        public const string PRODUCED = "PRODUCED";
        /// <summary>
        /// The _TEXT and _VALUE forms are separate keys: QUALITY_TEXT keeps its underscore in the
        /// value, while QUALITY_VALUE is just "QUALITY"; RATING_TEXT and RATING_VALUE pair the same
        /// way.
        /// </summary>
        public const string QUALITY_TEXT = "QUALITY_TEXT";
        public const string QUALITY_VALUE = "QUALITY";
        public const string RATING_TEXT = "RATING_TEXT";
        public const string RATING_VALUE = "RATING";
        public const string RECORDING_YEAR = "RECORDINGYEAR";
        public const string RELEASE_TYPE = "RELEASETYPE";
        public const string RELEASE_YEAR = "RELEASEYEAR";
        /// <summary>
        /// YEAR is a key of its own, distinct from RELEASEYEAR, RECORDINGYEAR and
        /// ORIGINALRELEASEYEAR.
        /// </summary>
        public const string YEAR = "YEAR";
        public const string REMIX = "REMIX";
        public const string SITUATION = "SITUATION";
        public const string SOFTWARE_SETTINGS = "SOFTWARESETTINGS";
        /// <summary>
        /// SONG_LENGTH maps to "LENGTH", which is a different key from TOTAL_LENGTH's
        /// "TOTALLENGTH".
        /// </summary>
        public const string SONG_LENGTH = "LENGTH";
        public const string STUDIO = "STUDIO";
        public const string SUBTITLE = "SUBTITLE";
        public const string TEMPO = "TEMPO";
        public const string TITLE = "TITLE";
        public const string TITLE_SORT_ORDER = "TITLE-SO";
        public const string TOTAL_CDS = "TOTALCDS";
        public const string TOTAL_TRACKS = "TOTALTRACKS";
        public const string FILETYPE = "FILETYPE";
        public const string TOTAL_LENGTH = "TOTALLENGTH";
        public const string ADDED_DATE = "ADDEDDATE";
        public const string ALBUMCOLLECTIONS = "ALBUMCOLLECTIONS";
        public const string ITEMTYPE = "ITEMTYPE";
        public const string COUNTRY = "COUNTRY";
        public const string FORMED = "FORMED";
        public const string DISBANDED = "DISBANDED";
        public const string ARTISTURL = "ARTISTURL";
        public const string BORNED = "BORNED";
        public const string ISARTIST = "ISARTIST";
        public const string DELETE = "DELETE";
    }
}
