/*
 * Defines APEv2 item keys as string constants in three groups: current keys, older H2_-prefixed
 * spellings in a legacy class, and two BPM keys in a class of their own. APEv2TextFrame compares
 * its Key against some of these with ordinal, case-sensitive equality and substring checks. Each
 * value must therefore match the stored key character for character, including case and spaces.
 * Changing a value changes which items that code recognizes.
 */
namespace ZalreLia.TagFormats.APEv2
{
    /// <summary>
    /// Current key names. Several values differ from their constant name or keep the H2_ prefix, so
    /// use the constant rather than retyping the string.
    /// </summary>
    public class APEv2TagFrameConstants
    {
        public const string TITLE = "Title";

        public const string SUBTITLE = "Subtitle";

        public const string ARTIST = "Artist";

        public const string ALBUM = "Album";

        public const string PUBLISHER = "Publisher";

        public const string CONDUCTOR = "Conductor";

        public const string TRACK = "Track";

        public const string COMPOSER = "Composer";

        public const string COMMENT = "Comment";

        public const string COPYRIGHT = "Copyright";

        /// <summary>
        /// PUBLICATIONRIGHT, EAN_UPC and ISBN are in the fixed list that makes
        /// APEv2TextFrame.IsCopyNeeded return true.
        /// </summary>
        public const string PUBLICATIONRIGHT = "Publicationright";

        public const string EAN_UPC = "EAN/UPC";

        public const string ISBN = "ISBN";

        public const string CATALOG = "Catalog";

        public const string YEAR = "Year";

        /// <summary>
        /// RECORD_DATE and RECORD_LOCATION contain a space, and that space has to be kept for key
        /// comparisons to match.
        /// </summary>
        public const string RECORD_DATE = "Record Date";

        /// <summary>
        /// The value SetSubtitle does not repeat the constant name, and its legacy form is
        /// H2_SetSubtitle.
        /// </summary>
        public const string ALBUM_SUBTITLE = "SetSubtitle";

        public const string RECORD_LOCATION = "Record Location";

        public const string GENRE = "Genre";

        public const string ISRC = "ISRC";

        public const string LANGUAGE = "Language";

        public const string BIBLIOGRAPHY = "Bibliography";

        public const string ARTIST_SORT_ORDER = "ArtistSortOrder";

        public const string TITLE_SORT_ORDER = "TitleSortOrder";

        public const string ALBUM_SORT_ORDER = "AlbumSortOrder";

        /// <summary>
        /// The value is AlbumArtistSort, without the Order suffix that the other sort keys carry,
        /// and its legacy form is H2_AlbumArtistSO.
        /// </summary>
        public const string ALBUM_ARTIST_SORT_ORDER = "AlbumArtistSort";

        public const string REMIX = "Remix";

        /// <summary>
        /// RATING, FEATURED_ARTIST, H2_BPM, SUBTRACKS, TAGGING_TIME, INVOLVED_PEOPLE,
        /// MUSICIAN_CREDIT_LIST and MULTIPLE_ARTISTS keep the H2_ prefix in the current set and
        /// have no entry in the legacy class.
        /// </summary>
        public const string RATING = "H2_Rating";

        /// <summary>
        /// OBSCURE, RELEASE_TYPE, QUALITY and BPM are numeric keys for APEv2TextFrame. An item with
        /// one of them counts as existing only when its content parses to an integer above zero.
        /// </summary>
        public const string OBSCURE = "Obscure";

        public const string RELEASE_TYPE = "ReleaseType";

        public const string RELEASE_YEAR = "ReleaseYear";

        public const string FEATURED_ARTIST = "H2_FeaturedArtist";

        /// <summary>
        /// H2_BPM and BPM are separate keys, and only BPM gets the numeric existence test.
        /// </summary>
        public const string H2_BPM = "H2_BPM";

        public const string MOOD = "Mood";

        /// <summary>
        /// PREFERENCE, SITUATION, TEMPO and the Custom keys also have H2_-prefixed counterparts in
        /// the legacy class.
        /// </summary>
        public const string PREFERENCE = "Preference";

        public const string SITUATION = "Situation";

        public const string TEMPO = "Tempo";

        /// <summary>
        /// CD and Mp3TagCd hold two different key strings, CD and DISCNUMBER, so a lookup on one
        /// never finds an item stored under the other.
        /// </summary>
        public const string CD = "CD";

        public const string Mp3TagCd = "DISCNUMBER";

        public const string BAND_ORCHESTRA = "BandOrchestra";

        public const string ALBUM_ARTIST = "AlbumArtist";

        /// <summary>
        /// SUBTRACKS is also in the fixed list checked by IsCopyNeeded.
        /// </summary>
        public const string SUBTRACKS = "H2_Subtracks";

        public const string LYRICS = "Lyrics";

        public const string ENCODED_BY = "EncodedBy";

        public const string LYRICIST = "Lyricist";

        public const string ORIGINAL_FILENAME = "OriginalFilename";

        public const string ORIGINAL_TITLE = "OriginalTitle";

        public const string ORIGINAL_ARTIST = "OriginalArtist";

        public const string ARTIST_URL = "ArtistURL";

        public const string AUDIO_FILE_URL = "AudioFileURL";

        public const string ORIGINAL_LYRICIST = "OriginalLyricist";

        public const string PART_OF_SERIES = "PartOfSeries";

        public const string TAGGING_TIME = "H2_TaggingTime";

        public const string QUALITY = "Quality";

        public const string ORIGINAL_RECORDING_DATE = "OriginalRecordingDate";

        public const string MEDIA = "Media";

        public const string SOFTWARE_SETTINGS = "SoftwareSettings";

        public const string COMMERCIAL_URL = "CommercialURL";

        public const string CONTENT_GROUP_DESCRIPTION = "ContentGroupDescription";

        /// <summary>
        /// The value FileOwner differs from the constant name OWNER.
        /// </summary>
        public const string OWNER = "FileOwner";

        public const string PRODUCED_NOTICE = "ProducedNotice";

        public const string PUBLISHER_URL = "PublisherURL";

        public const string RADIO_STATION_URL = "RadioStationURL";

        public const string INVOLVED_PEOPLE = "H2_TIPL";

        public const string MUSICIAN_CREDIT_LIST = "H2_TMCL";

        public const string CATALOG_NUMBER = "CatalogNumber";

        public const string MULTIPLE_ARTISTS = "H2_MultipleArtists";

        public const string CUSTOM_1 = "Custom1";

        public const string CUSTOM_2 = "Custom2";

        public const string CUSTOM_3 = "Custom3";

        public const string CUSTOM_4 = "Custom4";

        public const string CUSTOM_5 = "Custom5";

        public const string CUSTOM_6 = "Custom6";

        public const string CUSTOM_7 = "Custom7";

        public const string CUSTOM_8 = "Custom8";

        public const string CUSTOM_9 = "Custom9";

        public const string CUSTOM_10 = "Custom10";

        public const string INITIALKEY = "InitialKey";

        public const string ALBUMVERSION = "AlbumVersion";

        public const string BPM = "BPM";

        /// <summary>
        /// The keys from here to ACCURATE_RIP use mixed case with underscores, and because
        /// comparisons are case-sensitive the casing must be kept as written.
        /// </summary>
        public const string PUID = "Musicip_Puid";

        public const string MUSICBRAINZ_ARTIST = "Musicbrainz_Artistid";

        public const string MUSICBRAINZ_ALBUM = "Musicbrainz_Albumid";

        public const string ACOUSTID = "Acoustid";

        public const string ACOUSTID_FINGERPRINT = "Acoustid_Fingerprint";

        public const string MUSICBRAINZ_RECORDING = "Musicbrainz_Trackid";

        public const string ACCURATE_RIP = "AccurateRipDiscID";

        /// <summary>
        /// APEv2TextFrame.IsCopyNeeded writes the literal Debut Album directly instead of using
        /// this constant, so a change here does not reach that list.
        /// </summary>
        public const string DEBUT_ALBUM = "Debut Album";

        #region MP3Gain

        /// <summary>
        /// Every key in this region contains MP3GAIN or REPLAYGAIN, so IsCopyNeeded returns true
        /// for each of them through its substring check.
        /// </summary>
        public const string MP3GAIN_ALBUM_MINMAX = "MP3GAIN_ALBUM_MINMAX";

        public const string REPLAYGAIN_TRACK_GAIN = "REPLAYGAIN_TRACK_GAIN";

        public const string REPLAYGAIN_TRACK_PEAK = "REPLAYGAIN_TRACK_PEAK";

        public const string REPLAYGAIN_ALBUM_GAIN = "REPLAYGAIN_ALBUM_GAIN";

        public const string REPLAYGAIN_ALBUM_PEAK = "REPLAYGAIN_ALBUM_PEAK";

        #endregion
    }

    /// <summary>
    /// Older H2_-prefixed spellings of current keys, each named with an _OLD suffix after the
    /// current constant it parallels.
    /// </summary>
    public class APEv2LegacyTagFrameConstants
    {
        #region Legacy Tag Recipe

        public const string PREFERENCE_OLD = "H2_Preference";
        public const string SITUATION_OLD = "H2_Situation";
        public const string TEMPO_OLD = "H2_Tempo";
        public const string CUSTOM_1_OLD = "H2_Custom1";
        public const string CUSTOM_2_OLD = "H2_Custom2";
        public const string CUSTOM_3_OLD = "H2_Custom3";
        public const string CUSTOM_4_OLD = "H2_Custom4";
        public const string CUSTOM_5_OLD = "H2_Custom5";
        public const string CUSTOM_6_OLD = "H2_Custom6";
        public const string CUSTOM_7_OLD = "H2_Custom7";
        public const string CUSTOM_8_OLD = "H2_Custom8";
        public const string CUSTOM_9_OLD = "H2_Custom9";
        public const string CUSTOM_10_OLD = "H2_Custom10";

        public const string CATALOG_NUMBER_OLD = "H2_CatalogNumber";
        public const string PRODUCED_NOTICE_OLD = "H2_ProducedNotice";
        public const string PUBLISHER_URL_OLD = "H2_PublisherURL";
        public const string RADIO_STATION_URL_OLD = "H2_RadioStationURL";

        public const string REMIX_OLD = "H2_Remix";
        public const string OBSCURE_OLD = "H2_Obscure";
        public const string RELEASE_TYPE_OLD = "H2_ReleaseType";
        public const string RELEASE_YEAR_OLD = "H2_ReleaseYear";
        public const string MOOD_OLD = "H2_Mood";
        public const string CD_OLD = "H2_CD";

        public const string ALBUM_SUBTITLE_OLD = "H2_SetSubtitle";
        public const string ARTIST_SORT_ORDER_OLD = "H2_ArtistSortOrder";
        public const string ALBUM_SORT_ORDER_OLD = "H2_AlbumSortOrder";
        public const string TITLE_SORT_ORDER_OLD = "H2_TitleSortOrder";
        /// <summary>
        /// H2_AlbumArtistSO is shorter than the current AlbumArtistSort value.
        /// </summary>
        public const string ALBUM_ARTIST_SORT_ORDER_OLD = "H2_AlbumArtistSO";
        public const string BAND_ORCHESTRA_OLD = "H2_BandOrchestra";
        public const string ALBUM_ARTIST_OLD = "H2_AlbumArtist";
        public const string LYRICS_OLD = "H2_Lyrics";
        public const string ENCODED_BY_OLD = "H2_EncodedBy";
        public const string LYRICIST_OLD = "H2_Lyricist";
        public const string ORIGINAL_FILENAME_OLD = "H2_OriginalFilename";
        public const string ORIGINAL_TITLE_OLD = "H2_OriginalTitle";
        public const string ORIGINAL_ARTIST_OLD = "H2_OriginalArtist";
        public const string ARTIST_URL_OLD = "H2_ArtistURL";
        public const string AUDIO_FILE_URL_OLD = "H2_AudioFileURL";
        public const string ORIGINAL_LYRICIST_OLD = "H2_OriginalLyricist";
        public const string PART_OF_SERIES_OLD = "H2_PartOfSeries";
        public const string QUALITY_OLD = "H2_Quality";
        /// <summary>
        /// The name uses RECORD where the current constant uses RECORDING, although the value
        /// carries OriginalRecordingDate.
        /// </summary>
        public const string ORIGINAL_RECORD_DATE_OLD = "H2_OriginalRecordingDate";
        public const string MEDIA_OLD = "H2_Media";
        public const string SOFTWARE_SETTINGS_OLD = "H2_SoftwareSettings";
        public const string COMMERCIAL_URL_OLD = "H2_CommercialURL";
        public const string CONTENT_GROUP_DESCRIPTION_OLD = "H2_ContentGroupDescription";
        public const string OWNER_OLD = "H2_FileOwner";

        #endregion
    }

    /// <summary>
    /// BPM keys under MM/ and WM/ prefixes, grouped apart from the two sets above; both contain a
    /// slash, as EAN_UPC does.
    /// </summary>
    public class APEv2ReadOnlyTagFrameConstants
    {
        public const string MM_BPM = "MM/BPM";
        public const string WM_BPM = "WM/BPM";
    }
}
