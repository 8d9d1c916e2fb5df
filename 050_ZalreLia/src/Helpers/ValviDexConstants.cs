/*
 * Holds shared compile-time values for tag handling: two parallel byte scales that map half-star
 * steps onto 0 to 255, and the exact field-name strings used as tag keys. Every member is a const,
 * so its value is copied into each caller at compile time, and a change here only reaches code
 * that is rebuilt.
 */
namespace ZalreLia.Helpers
{
    public static class ValviDexConstants
    {
        /// <summary>
        /// Each step is the star count times 51 with the fraction dropped: 5 × 51 = 255 fills a
        /// byte, 4.5 × 51 = 229.5 gives 229, and 0.5 × 51 = 25.5 gives 25.
        /// </summary>
        public const int HELIUM_RATING_5 = 255;
        public const int HELIUM_RATING_4_5 = 229;
        public const int HELIUM_RATING_4 = 204;
        public const int HELIUM_RATING_3_5 = 178;
        public const int HELIUM_RATING_3 = 153;
        public const int HELIUM_RATING_2_5 = 127;
        public const int HELIUM_RATING_2 = 102;
        public const int HELIUM_RATING_1_5 = 76;
        public const int HELIUM_RATING_1 = 51;
        public const int HELIUM_RATING_0_5 = 25;
        public const int HELIUM_RATING_0 = 0;
        /// <summary>
        /// The obscure scale repeats the rating scale value for value, so the same byte means the
        /// same step on either scale.
        /// </summary>
        public const int HELIUM_OBSCURE_5 = 255;
        public const int HELIUM_OBSCURE_4_5 = 229;
        public const int HELIUM_OBSCURE_4 = 204;
        public const int HELIUM_OBSCURE_3_5 = 178;
        public const int HELIUM_OBSCURE_3 = 153;
        public const int HELIUM_OBSCURE_2_5 = 127;
        public const int HELIUM_OBSCURE_2 = 102;
        public const int HELIUM_OBSCURE_1_5 = 76;
        public const int HELIUM_OBSCURE_1 = 51;
        public const int HELIUM_OBSCURE_0_5 = 25;
        public const int HELIUM_OBSCURE_0 = 0;
        /// <summary>
        /// Keys are exact strings; a difference in case, spacing or the leading '#' makes a
        /// different key.
        /// </summary>
        public const string HELIUM_RATING_ID = "#Helium Rating";
        public const string HELIUM_RELEASETYPE_ID = "ReleaseType";
        public const string HELIUM_OLD_ALBUM_ID = "#Helium2 AlbumID";
        public const string DEFAULT_RATING_USER_NAME = "Default";
        public const string HELIUM_MULTIPLE_ARTISTS = "#Helium Multiple Artists";
        public const string HELIUM_SINGLE_COMMENT = "Comment";
        public const string HELIUM_SINGLE_COMMENT_OLD = "#Helium Comment";
        public const string HELIUM_ALBUM_ARTIST = "AlbumArtist";
        public const string HELIUM_EXTERNAL_ALBUM_ARTIST = "Album Artist";
        /// <summary>
        /// Several fields have more than one key spelling, such as AlbumArtist, Album Artist and
        /// #Helium2 AlbumArtist, and each spelling is a separate constant.
        /// </summary>
        public const string HELIUM_ALBUM_ARTIST_OLD = "#Helium2 AlbumArtist";
        public const string HELIUM_PART_OF_SERIES_ID = "PartOfSeries";
        public const string HELIUM_PART_OF_SERIES_ID_OLD = "#Helium2 PartOfSeries";
        public const string HELIUM_MIX_ID = "#Helium2 MixTag";
        public const string HELIUM_OBSCURE_ID = "Obscure";

        public const string HELIUM_OBSCURE_ID_OLD = "#Helium Obscure";
        public const string HELIUM_RELEASETYPE_ID_OLD = "#Helium2 ReleaseType";
        /// <summary>
        /// Release type has three spellings in all: ReleaseType, #Helium2 ReleaseType and this
        /// upper-case underscore form.
        /// </summary>
        public const string HELIUM_RELEASETYPE_ID_DBPOWERAMP = "H2_RELEASE_TYPE";
        public const string HELIUM_ALBUM_VERSION = "AlbumVersion";
        public const string HELIUM_ALBUM_ARTIST_SORT_ORDER = "#Helium Album Artist Sort Order";
        /// <summary>
        /// The ten custom-field keys differ only in their trailing number, 1 to 10, and the
        /// Songs-DB set below follows the same numbering.
        /// </summary>
        public const string HELIUM_CUST_FIELD_1 = "#Helium Custom Field 1";
        public const string HELIUM_CUST_FIELD_2 = "#Helium Custom Field 2";
        public const string HELIUM_CUST_FIELD_3 = "#Helium Custom Field 3";
        public const string HELIUM_CUST_FIELD_4 = "#Helium Custom Field 4";
        public const string HELIUM_CUST_FIELD_5 = "#Helium Custom Field 5";
        public const string HELIUM_CUST_FIELD_6 = "#Helium Custom Field 6";
        public const string HELIUM_CUST_FIELD_7 = "#Helium Custom Field 7";
        public const string HELIUM_CUST_FIELD_8 = "#Helium Custom Field 8";
        public const string HELIUM_CUST_FIELD_9 = "#Helium Custom Field 9";
        public const string HELIUM_CUST_FIELD_10 = "#Helium Custom Field 10";
        public const string MM3_CUST_FIELD_1 = "Songs-DB_Custom1";
        public const string MM3_CUST_FIELD_2 = "Songs-DB_Custom2";
        public const string MM3_CUST_FIELD_3 = "Songs-DB_Custom3";
        public const string MM3_CUST_FIELD_4 = "Songs-DB_Custom4";
        public const string MM3_CUST_FIELD_5 = "Songs-DB_Custom5";
        public const string MM3_CUST_FIELD_6 = "Songs-DB_Custom6";
        public const string MM3_CUST_FIELD_7 = "Songs-DB_Custom7";
        public const string MM3_CUST_FIELD_8 = "Songs-DB_Custom8";
        public const string MM3_CUST_FIELD_9 = "Songs-DB_Custom9";
        public const string MM3_CUST_FIELD_10 = "Songs-DB_Custom10";

        /// <summary>
        /// Identifier keys for external lookup services, written as full names with spaces and
        /// mixed case.
        /// </summary>
        public const string MB_PUID_ID32 = "MusicIP PUID";
        public const string MB_ARTIST_ID = "MusicBrainz Artist Id";
        public const string MB_ALBUM_ID = "MusicBrainz Album Id";
        public const string MB_RECORDING_ID = "MusicBrainz Recording Id";
        public const string MB_ALBUM_ARTIST_ID = "MusicBrainz Album Artist Id";
        public const string ACOUST_ID_FINGERPRINT = "Acoustid Fingerprint";
        public const string ACOUST_ID_ID = "Acoustid Id";
        public const string ACCURATE_RIP_ID = "AccurateRipDiscID";

        /// <summary>
        /// Unlike the other keys, this one is all lower case.
        /// </summary>
        public const string RELEASE_DATE = "release date";
    }
}
