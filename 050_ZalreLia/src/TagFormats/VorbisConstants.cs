using System.Linq;

namespace ZalreLia.TagFormats
{
    /// <summary>
    /// Field names for Vorbis comments, used in Ogg and FLAC tags. Names prefixed H2_ or marked OLD
    /// are alternate or older spellings of a field.
    /// </summary>
    public static class VorbisConstants
    {
        #region Constants



        /// <summary>
        /// CHR_3 is the packet-type byte prefixed to "vorbis" in VORBIS_TAG_ID.
        /// </summary>
        private const char CHR_3 = '\x0003'; //ETX
        //The name of the software generating VORBIS - an example ogg containing
        //a Xiph.Org libVorbis comment block has the magic bytes 05 76 6F 72 62 69 73 (0x05 is the block byte type).
        public const string VORBIS_OGG_VENDOR = "Xiph.Org libVorbis I 20020717";

        //The ogg vorbis spec says to use capital letters for each comment
        //so values which should be recorded as AlbumArtist must be stored as ALBUMARTIST

        //Reference audio level receommended for a song in a computer equalized music setting
        //dB SPL
        public const string OGG_REPLAYGAIN_TRACK_PEAK = "REPLAYGAIN_TRACK_PEAK";
        public const string OGG_REPLAYGAIN_TRACK_GAIN = "REPLAYGAIN_TRACK_GAIN";
        public const string OGG_REPLAYGAIN_ALBUM_PEAK = "REPLAYGAIN_ALBUM_PEAK";
        public const string OGG_REPLAYGAIN_ALBUM_GAIN = "REPLAYGAIN_ALBUM_GAIN";
        public const string OGG_REPLAYGAIN_REFERENCE_LOUDNESS = "REPLAYGAIN_REFERENCE_LOUDNESS";

        //https://hydrogenaud.io/index.php?topic=74759.msg2911530#msg2911530
        public const string C_COVERART = "coverart=";
        public const string C_COVERART_KEY = "COVERART";
        public const int C_OGG_BLOCK_LENGTH = 44;
        public const int C_OGG_SEGMENT_SIZE = 4379;

        public const string C_LYRICS = "lyrics=";
        public const string C_LYRICS_KEY = "LYRICS";

        //Work arounds to revert back to old INF tagging format
        public const string KEY_ARTIST = VorbisConstants.OGG_ARTIST_ID;

        //Per Vorbis Comment Information Fields - http://www.xiph.org/vorbis/doc/v-comment.html
        public const string OGG_ARTIST_ID = "ARTIST";
        public const string OGG_TITLE_ID = "TITLE";
        public const string OGG_ISRC = "ISRC";
        public const string OGG_ALBUM_ID = "ALBUM";
        public const string OGG_COMMENT_ID = "COMMENT";
        public const string OGG_GENRE_ID = "GENRE";
        public const string OGG_LYRICS_ID = "LYRICS";


        public const string OGG_PART = "PART";
        public const string OGG_SUBTITLE = "SUBTITLE";

        //Old Id3v2.3, ITunes and other for us are FOO=AlbumArtist, foo=Albumartist we want FOO=AlbumArtist
        public const string OGG_ALBUM_ARTIST = "ALBUM ARTIST";
        public const string OGG_ALBUM_ARTIST_SAGE = "ALBUMARTIST";
        public const string OGG_H2_ALBUM_ARTIST = "H2_ALBUM_ARTIST"; //http://forum.doom9.org/showthread.php?t=130512 new value on write
        public const string OGG_DBPOWERAMP_ALBUM_ARTIST = "WM/ALBUMARTIST";


        public const string OGG_VERSION_ID = "VERSION";
        public const string OGG_DB_POWERAMP_REMIX = "INTERPRETED, REMIXED, OR OTHERWISE MODIFIED BY";

        public const string OGG_ALBUMSORTORDER = "ALBUMSORTORDER"; //http://wiki.hydrogenaudio.org/index.php?title=EasyTAG_tag_mapping#Old_.28APEv2.2C_ID3v2.2F4.2C_ext._Vorbis.29_Foobar2000_1.0.2_.28APEv2.2C_ID3v2.2F4.2C_ext._Vorbis.29
        public const string OGG_H2_ALBUM_SORT_ORDER = "H2_ASO";

        public const string OGG_ARTISTSORTORDER = "ARTISTSORT";
        public const string OGG_ARTISTSORTORDER_OLD = "ARTISTSORTORDER";
        public const string OGG_H2_ARTIST_SORT_ORDER = "H2_ARSO";



        public const string OGG_TITLESORTORDER = "TITLESORTORDER";
        public const string OGG_H2_TITLE_SORT_ORDER = "H2_TSO";



        public const string OGG_ENSEMBLE = "ENSEMBLE";

        public const string OGG_BIOGRAPHY = "BIOGRAPHY";
        public const string OGG_H2_BIOGRAPHY = "H2_BIO";

        public const string OGG_BPM = "BPM";
        public const string OGG_COMPOSER = "COMPOSER";
        public const string OGG_CONDUCTOR = "CONDUCTOR";
        public const string OGG_COPYRIGHT_ID = "COPYRIGHT";

        public const string OGG_ENCODED_BY = "ENCODED-BY"; //Mp3tag tag mapping = ENCODED-BY
        public const string OGG_ENCODED_BY_EX = "ENCODED BY";
        /// <summary>
        /// Has the same value as OGG_ENCODED_BY_EX, so matching either finds the same key.
        /// </summary>
        public const string OGG_ENCODED_BY_EX_EX = "ENCODED BY";
        public const string OGG_LYRICIST = "LYRICIST";
        public const string OGG_MOOD = "MOOD";
        public const string OGG_ORIGINALFILENAME = "ORIGINALFILENAME";
        public const string OGG_H2_ORIGINAL_FILENAME = "H2_ORIGINAL_FILENAME";
        public const string OGG_PREFERENCE = "PREFERENCE";
        public const string OGG_H2_PREFERENCE = "H2_PREFERENCE";
        public const string OGG_PUBLISHER = "PUBLISHER";
        public const string OGG_ORGANIZATION = "ORGANIZATION";
        //SituationType : Default values are morning mood rainy appropriate sad street shopping romantic club eat play cool funny radio
        //SituationRef : an URL to a page maybe with a description of the situation (url)
        public const string OGG_SITUATION = "SITUATION"; //Format - URL Name
        public const string OGG_H2_SITUATION = "H2_SITUATION"; //Format - URL Name

        public const string OGG_LOCATION_ID = "LOCATION";

        //Previously TEMPO was used but this is not implemented in SoundBooth/Helium
        public const string OGG_TEMPO = "TEMPO";
        public const string OGG_H2_TEMPO = "H2_TEMPO";


        public const string OGG_ORIGINALTITLE = "ORIGINALTITLE";
        public const string OGG_H2_ORIGINAL_TITLE = "H2_ORIGINAL_TITLE";


        public const string OGG_ORIGINAL_ARTIST = "ORIGINALARTIST"; //Who created the text or the music, if the whole data (text and music) was created by one artist field ARTIST is supposed to be used instead. ORIGINALARTIST would be orchestra or producer.
        public const string OGG_H2_ORIGINAL_ARTIST = "H2_ORIGINAL_ARTIST"; 

        public const string OGG_AUTHOR_URL = "AUTHORURL"; //Official website of the author or performer (url)


        public const string OGG_AUDIO_FILE_URL = "AUDIOFILEURL";//Link to the bought file (url)
        public const string OGG_ORIGINALLYRICIST = "ORIGINALLYRICIST";
        public const string OGG_H2_ORIGINAL_LYRICIST = "H2_ORIGINAL_LYRICIST";
        public const string OGG_LANGUAGE = "LANGUAGE"; //http://www.loc.gov/standards/iso639-2/ (Numeric representation)
        public const string OGG_H2_LANGUAGE = "H2_LANGUAGE";

        //SOUND BOOTH's TREATMENT OF INDEX AND SERIES TITLE IS HORRIBLE - UNSURE OF XIPH.ORG EXTENSION OR WHETHER
        //WE'RE SUPOPSED TO CREATE OUR OWN, NEITHER ART, MATRIX NUMBER OR MATRIX_NUMBER ARE ON THE SWEDISH WEBSITE.
        public const string OGG_H2_PART_OF_SERIES = "PART_OF_SERIES";
        public const string OGG_H2_PART_OF_SERIES_OLD = "H2_PART_OF_SERIES";
        public const string OGG_H2_SUBTRACKS = "H2_SUBTRACKS";              
        public const string OGG_ALBUM_SUBTITLE = "ALBUMSUBTITLE";
        public const string OGG_H2_ALBUM_SUBTITLE = "H2_ALBUM_SUBTITLE";
        public const string OGG_ALBUM_VERSION = "ALBUMVERSION";
        public const string OGG_H2_ALBUM_GUID = "H2_ALBUM_GUID";


        public const string OGG_SOURCEMEDIA = "SOURCEMEDIA"; //Tells the user from which medium the data is. Some defaults values are: cd cs vhs radio tv
        public const string OGG_SOURCEMEDIA_EX = "SOURCE"; //MP3TAG MAPPING
        public const string OGG_ENCODING = "ENCODING"; //Information about how the file was encoded and with what

        public const string OGG_ALBUMARTISTSORTORDER = "ALBUMARTISTSORT";
        public const string OGG_ALBUMARTISTSORTORDER_OLD = "ALBUMARTISTSORTORDER";

        public const string OGG_H2_ALBUM_ARTIST_SO = "H2_ALBUM_ARTIST_SORT_ORDER"; //(poss obsolete on WRITE)

        public const string OGG_H2_CUST_1 = "CUSTOM_1";
        public const string OGG_H2_CUST_1_OLD = "H2_CUSTOM_1";
        public const string OGG_H2_CUST_2 = "CUSTOM_2";
        public const string OGG_H2_CUST_2_OLD = "H2_CUSTOM_2";
        public const string OGG_H2_CUST_3 = "CUSTOM_3";
        public const string OGG_H2_CUST_3_OLD = "H2_CUSTOM_3";
        public const string OGG_H2_CUST_4 = "CUSTOM_4";
        public const string OGG_H2_CUST_4_OLD = "H2_CUSTOM_4";
        public const string OGG_H2_CUST_5 = "CUSTOM_5";
        public const string OGG_H2_CUST_5_OLD = "H2_CUSTOM_5";
        public const string OGG_H2_CUST_6 = "CUSTOM_6";
        public const string OGG_H2_CUST_6_OLD = "H2_CUSTOM_6";
        public const string OGG_H2_CUST_7 = "CUSTOM_7";
        public const string OGG_H2_CUST_7_OLD = "H2_CUSTOM_7";
        public const string OGG_H2_CUST_8 = "CUSTOM_8";
        public const string OGG_H2_CUST_8_OLD = "H2_CUSTOM_8";
        public const string OGG_H2_CUST_9 = "CUSTOM_9";
        public const string OGG_H2_CUST_9_OLD = "H2_CUSTOM_9";
        public const string OGG_H2_CUST_10 = "CUSTOM_10";
        public const string OGG_H2_CUST_10_OLD = "H2_CUSTOM_10";

        public const string OGG_INITIALKEY = "INITIALKEY";

        //http://services.musicip.com/content/owner-agreement-music-id
        public const string OGG_PUID = "MUSICIP_PUID";
        public const string OGG_CONTENTGROUPDESCRIPTION = "CONTENTGROUPDESCRIPTION";

        //This is from the 1.0.6 code, what it has confluxed is TITLE2
        public const string OGG_OLD_CONTENCTGROUPDESCRIPTION = "CONTENCTGROUPDESCRIPTION";
        public const string OGG_H2_CONTENT_GROUP_DESCRIPTION = "H2_CONTENTGROUPDESCRIPTION";


        public const string OGG_COMMERCIALURL = "COMMERCIALURL"; //URL To sell said file (url)
        public const string OGG_H2_COMMERCIAL_URL = "H2_COMMERCIAL_URL";

        public const string OGG_RADIOSTATION_URL = "RADIOSTATIONURL"; //RadioStation webpage (url)
        //DBPOWERAMP USES AUDIOSOURCEURL for radio webpage

        public const string OGG_PUBLISHERURL = "PUBLISHERURL"; //URL of publisher webpage (url)
        public const string OGG_H2_PUBLISHER_URL = "H2_PUBLISHERURL";

        //http://id3.org/id3v2.3.0 KEY,VALUE conventions for TIPL.
        //The involved people list is a list of people and their involvement names.
        //Every odd field is an involvement and every even field is a name where the names are seperated by a terminator.
        //The list has the following format:
        //People list strings    <text string> $00 (00)
        //The names should be seperated with the Unicode value 0x0000, making the terminator for Unicode formatted text $00 00 instead of $00.
        //TIPL and earlier IPLS means involved people.
        public const string OGG_INVOLVEDPEOPLES = "INVOLVEDPEOPLES";
        public const string OGG_H2_TIPL = "H2_TIPL";

        public const string OGG_MUSICIANCREDITS = "MUSICIANCREDITS";
        public const string OGG_H2_TMCL = "H2_TMCL";

        public const string OGG_FILEOWNER = "FILEOWNER";
        public const string OGG_H2_FILEOWNER = "H2_FILEOWNER";

        public const string OGG_PRODUCED_NOTICE = "PRODUCEDNOTICE";
        public const string OGG_H2_PRODUCED_NOTICE = "H2_PRODUCEDNOTICE";

        public const string OGG_LABELNO = "LABELNO"; //OLGV-9851
        public const string OGG_DBPOWERAMP_CATALOG_NUMBER = "CATALOG NUMBER"; //OLGV-9851
        
        public const string OGG_H2_MULTIPLE_ARTISTS = "H2_MULTIPLE_ARTISTS"; //(no sb support) This is a flag to define whether we have multiple artists that need to map over to the Multiple Artists frame.


        //CAUSES PROBLEMS WITH BRIDGE
        public const string OGG_TRACKNUMBER_ID = "TRACKNUMBER";
        public const string OGG_TRACKNUMBER_TOTAL = "TRACKTOTAL";

        //The terminology under the Vorbis handbook is illogical.
        //"title" actually refers to the name of the track...
        //In the real world, a title track is "the track on the album that has the same name as the album".
        ///http://www.hydrogenaudio.org/forums/index.php?showtopic=28831&st=0
        public const string OGG_DISCNUMBER = "DISCNUMBER";
        public const string OGG_DISC = "DISC";


        public const string OGG_H2_RATING = "H2_RATING";
        /// <summary>
        /// Several new names drop the H2_ prefix, and the matching _OLD constants keep it so older
        /// tags can still be read.
        /// </summary>
        public const string OGG_H2_OBSCURE = "OBSCURE";
        public const string OGG_H2_OBSCURE_OLD = "H2_OBSCURE";
        public const string OGG_H2_RELEASETYPE = "RELEASE_TYPE";
        public const string OGG_H2_RELEASETYPE_OLD = "H2_RELEASE_TYPE";

        public const string OGG_RELEASEYEAR = "RELEASEYEAR";
        public const string OGG_H2_RELEASEYEAR = "H2_RELEASE_YEAR";

        public const string OGG_H2_TAGGING_TIME = "TAGGING_TIME";
        public const string OGG_H2_TAGGING_TIME_OLD = "H2_TAGGING_TIME";

        public const string OGG_DATE_ID = "DATE";
        public const string OGG_ORIGYEAR = "ORIGYEAR";
        public const string OGG_H2_ORIGINAL_DATE_ID = "H2_ORIGINAL_DATE";


        public const string OGG_H2_QUALITY = "QUALITY";
        public const string OGG_H2_QUALITY_OLD = "H2_QUALITY";


        //Better approach http://wiki.musicbrainz.org/Field_Migration_Table since they've been using vorbis comments all along
        public const string OGG_MUSICBRAINZ_RECORDINGID = "MUSICBRAINZ_TRACKID";
        public const string OGG_MUSICBRAINZ_ARTISTID = "MUSICBRAINZ_ARTISTID";
        public const string OGG_MUSICBRAINZ_ALBUMID = "MUSICBRAINZ_ALBUMID";

        public const string OGG_ACOUST_ID_ID = "ACOUSTID_ID";
        public const string OGG_ACOUST_ID_FINGERPRINT = "ACOUSTID_FINGERPRINT";


        //MP3Tag on http://www.maven-music.com/files/mp3tag_CHANGELOG.html states ACCURATERIPD and
        //"accurip" is assigned to vorbis
        public const string OGG_ACCURATE_RIP_ID = "ACCURATERIPDISCID";

        //http://forum.doom9.org/showthread.php?t=130512, having CDNUMBER in read list is right
        public const string OGG_CDNUMBER = "CDNUMBER";



        //WHAT WE DONT WANT TO WRITE.
        //***********************************************************************************************
        public const string OGG_DISCTOTAL = "DISCTOTAL";
        public const string OGG_CDCOUNT = "CDCOUNT"; //Internal
        public const string OGG_TOTALDISCS = "TOTALDISCS"; //Foolish since tag mapping shows it as poss clashes
        /// <summary>
        /// Has the same value as OGG_ORGANIZATION.
        /// </summary>
        public const string OGG_ORGANIZATION_ID = "ORGANIZATION";
        public const string OGG_RATING = "RATING";
        public const string OGG_H2_SUBTITLE = "H2_SUBTITLE";
        public const string OGG_H2_BANDORCH = "H2_BAND_ORCH";
        public const string OGG_H2_MOOD = "H2_MOOD";
        public const string OGG_H2_FEAT_ARTIST = "H2_FEAT_ARTIST";
        public const string OGG_H2_CONDUCTOR = "H2_CONDUCTOR";
        public const string OGG_H2_COMPOSER = "H2_COMP"; //Use composer on read/write
        public const string OGG_H2_ENCODED_BY = "H2_ENCODEDBY";
        public const string OGG_H2_LYRICIST_ID = "H2_LYRICIST";
        public const string OGG_H2_LYRICS_ID = "H2_LYRICS";
        public const string OGG_H2_ARTIST_URL = "H2_ARTIST_URL";

        //Fairly bizarre, this becomes a url when sent out to (pop it into Notepad and see)
        public const string OGG_H2_AUDIO_FILE_URL = "H2_AUDIO_FILE_URL";

        //Potentially useful for reporting a "genre" type of value such as vinyl
        public const string OGG_H2_MEDIA = "H2_MEDIA";

        public const string OGG_H2_RADIO_STATION_URL = "H2_RADIOSTATIONURL";
        public const string OGG_H2_SOFTWARE_SETTINGS = "H2_SOFTWARE_SETTINGS";

        public const string OGG_H2_CATALOG_NUMBER = "H2_CATALOG_NUMBER";
        public const string OGG_H2_ISRC = "H2_ISRC";

        #endregion

        #region Magic Bytes

        /// <summary>
        /// A static field rather than a constant, so it can be reassigned at run time.
        /// </summary>
        public static string VORBIS_TAG_ID = CHR_3 + "vorbis";
        #endregion
    }
}
