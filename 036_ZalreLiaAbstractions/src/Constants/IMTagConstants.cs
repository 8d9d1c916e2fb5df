/*
 * Central string keys and numeric scales for reading and writing tag fields: rating and obscure
 * levels on a 0–255 byte scale, current and legacy key names for the same fields, numbered
 * custom-field slots, and keys for external identifiers.
 */
namespace ZalreLia.Abstractions.Constants;

/// <summary>
/// constants for Helium tag reads and writes
/// </summary>
public static class IMTagConstants
{
    // RATING MAP
    public const int HELIUM_RATING_5 = 255;
    /// <summary>
    /// Each half-star step adds 25.5 on the 0–255 scale and the fraction is dropped: 4.5 × 51 =
    /// 229.5 gives 229, and 0.5 × 51 = 25.5 gives 25, while whole stars are exact multiples of 51.
    /// </summary>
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

    //OBSCURE MAP
    public const int HELIUM_OBSCURE_5 = 255;
    /// <summary>
    /// Uses exactly the same 0–255 values as the rating map, so an obscure level converts with the
    /// same arithmetic, e.g. 3 → 153.
    /// </summary>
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

    //TAGS
    public const string HELIUM_RATING_ID = "#Helium Rating";
    /// <summary>
    /// Release type has three key spellings in this class: this one, HELIUM_RELEASETYPE_ID_OLD and
    /// HELIUM_RELEASETYPE_ID_DBPOWERAMP.
    /// </summary>
    public const string HELIUM_RELEASETYPE_ID = "ReleaseType";
    /// <summary>
    /// Legacy album id key; this class defines no current-style counterpart for it.
    /// </summary>
    public const string HELIUM_OLD_ALBUM_ID = "#Helium2 AlbumID";
    public const string DEFAULT_RATING_USER_NAME = "Default"; //this is the rating user that has no name
    public const string HELIUM_MULTIPLE_ARTISTS = "#Helium Multiple Artists";
    public const string HELIUM_SINGLE_COMMENT = "Comment";
    public const string HELIUM_SINGLE_COMMENT_OLD = "#Helium Comment"; // use for read migration , written as vorbis comment now 3.3.5.3
    public const string HELIUM_ALBUM_ARTIST = "AlbumArtist";
    public const string HELIUM_EXTERNAL_ALBUM_ARTIST = "Album Artist"; // only for external reads/rights
    /// <summary>
    /// Legacy key for the same field as HELIUM_ALBUM_ARTIST; HELIUM_EXTERNAL_ALBUM_ARTIST is a
    /// third, spaced spelling.
    /// </summary>
    public const string HELIUM_ALBUM_ARTIST_OLD = "#Helium2 AlbumArtist";
    public const string HELIUM_PART_OF_SERIES_ID = "PartOfSeries"; // for SETUP and COMPILATION tags
    /// <summary>
    /// Legacy counterpart of HELIUM_PART_OF_SERIES_ID.
    /// </summary>
    public const string HELIUM_PART_OF_SERIES_ID_OLD = "#Helium2 PartOfSeries";
    public const string HELIUM_MIX_ID = "#Helium2 MixTag";
    /// <summary>
    /// Current key for the obscure value; HELIUM_OBSCURE_ID_OLD is its legacy spelling.
    /// </summary>
    public const string HELIUM_OBSCURE_ID = "Obscure";
    public const string HELIUM_OBSCURE_ID_OLD = "#Helium Obscure"; // for Obscure - tags support legacy Helium obscure value
    public const string HELIUM_RELEASETYPE_ID_OLD = "#Helium2 ReleaseType";
    public const string HELIUM_RELEASETYPE_ID_DBPOWERAMP = "H2_RELEASE_TYPE";
    public const string HELIUM_ALBUM_VERSION = "AlbumVersion";
    public const string HELIUM_ALBUM_ARTIST_SORT_ORDER = "#Helium Album Artist Sort Order"; // album artist sort order
    /// <summary>
    /// Ten numbered custom-field keys; slot N here lines up by number with MM3_CUST_FIELD_N below.
    /// </summary>
    public const string HELIUM_CUST_FIELD_1 = "#Helium Custom Field 1"; // ######### CUSTOM MAPPING ####################################
    public const string HELIUM_CUST_FIELD_2 = "#Helium Custom Field 2";
    public const string HELIUM_CUST_FIELD_3 = "#Helium Custom Field 3";
    public const string HELIUM_CUST_FIELD_4 = "#Helium Custom Field 4";
    public const string HELIUM_CUST_FIELD_5 = "#Helium Custom Field 5";
    public const string HELIUM_CUST_FIELD_6 = "#Helium Custom Field 6";
    public const string HELIUM_CUST_FIELD_7 = "#Helium Custom Field 7";
    public const string HELIUM_CUST_FIELD_8 = "#Helium Custom Field 8";
    public const string HELIUM_CUST_FIELD_9 = "#Helium Custom Field 9";
    public const string HELIUM_CUST_FIELD_10 = "#Helium Custom Field 10";

    public const string MM3_CUST_FIELD_1 = "Songs-DB_Custom1"; // ########## MM3 CUSTOM MAPPING #######################################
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
    /// Keys naming identifier fields from public metadata and fingerprint services.
    /// </summary>
    public const string MB_PUID_ID32 = "MusicIP PUID";
    public const string MB_ARTIST_ID = "MusicBrainz Artist Id"; // Musicbrainz artist id
    public const string MB_ALBUM_ID = "MusicBrainz Album Id"; // Musicbrainz album id
    public const string MB_RECORDING_ID = "MusicBrainz Recording Id"; // Musicbrainz recording id ie: versions + live versions + remastered etc
    public const string MB_ALBUM_ARTIST_ID = "MusicBrainz Album Artist Id"; // Musicbrainz album artist id
    /// <summary>
    /// The fingerprint and its looked-up id are kept under two separate keys.
    /// </summary>
    public const string ACOUST_ID_FINGERPRINT = "Acoustid Fingerprint";
    public const string ACOUST_ID_ID = "Acoustid Id";
    public const string ACCURATE_RIP_ID = "AccurateRipDiscID";
    public const string RELEASE_DATE = "release date"; // release date in YYYY at he absolute minimum YYYY-MM-DD preferred
    public const string DISCOGS_RELEASE_ID = "Discogs Release Id";
    public const string DISCOGS_ARTIST_ID = "Discogs Artist Id";
    public const string CD_SUBTITLE = "CD Subtitle"; // USED TO SAVE THIRD ARTIST in WAVE FILES
    /// <summary>
    /// Plain key without the '#Helium' prefix, in the same style as current keys such as Obscure
    /// and AlbumVersion.
    /// </summary>
    public const string HELIUM_TEMPERATURE_ID = "Temperature";
}
