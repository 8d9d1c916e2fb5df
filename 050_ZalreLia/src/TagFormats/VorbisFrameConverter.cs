/*
 * Holds groups of upper-case comment field names, one list per tag property; several lists carry
 * more than one spelling, often a plain name alongside an "H2_" form. The entries are upper-case,
 * which matches the form VorbisCommentField.LoadFromStream gives to keys read from a stream. Many
 * names here are absent from VorbisCommentField.IsKnownField, so a field carrying them reports
 * IsCopyNeeded as true.
 */
using System.Collections.Generic;
using ZalreLia.Abstractions.Types;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.TagData;

namespace ZalreLia.TagFormats
{
    /// <summary>
    /// These fields are public, static and not readonly. Any code can add to, remove from or
    /// replace a list, and the change is seen process-wide.
    /// </summary>
    public static class VorbisFrameConverter
    {
        public static List<string> ArtistList = new List<string> { "ARTIST" };
        public static List<string> TitleList = new List<string> { "TITLE" };
        public static List<string> IsrcList = new List<string> { "ISRC" };
        public static List<string> AlbumList = new List<string> { "ALBUM" };
        public static List<string> CommentList = new List<string> { "COMMENT" };
        public static List<string> GenreList = new List<string> { "GENRE" };
        public static List<string> LyricsList = new List<string> { "LYRICS" };
        /// <summary>
        /// "SUBTITLE" is not in IsKnownField, so a field keyed SUBTITLE counts as needing a copy,
        /// while one keyed PART does not.
        /// </summary>
        public static List<string> SubtitleList = new List<string> { "PART", "SUBTITLE" };
        /// <summary>
        /// "WM/ALBUMARTIST" is the only entry here that is missing from IsKnownField.
        /// </summary>
        public static List<string> AlbumArtistList = new List<string> { "ALBUM ARTIST", "ALBUMARTIST", "H2_ALBUM_ARTIST", "WM/ALBUMARTIST" };
        /// <summary>
        /// The second name holds spaces and commas. Key.Trim only strips the ends, so a loaded key
        /// keeps these inner characters and can still match this entry exactly.
        /// </summary>
        public static List<string> RemixList = new List<string> { "VERSION", "INTERPRETED, REMIXED, OR OTHERWISE MODIFIED BY" };
        public static List<string> AlbumSortOrderList = new List<string> { "ALBUMSORTORDER", "H2_ASO" };
        /// <summary>
        /// "ARTISTSORTORDER" is absent from IsKnownField, unlike the other two entries.
        /// </summary>
        public static List<string> ArtistSortOrderList = new List<string> { "ARTISTSORT", "ARTISTSORTORDER", "H2_ARSO" };
        public static List<string> TitleSortOrderList = new List<string> { "TITLESORTORDER", "H2_TSO" };
        public static List<string> BandOrchestraList = new List<string> { "ENSEMBLE" };
        public static List<string> BiographyList = new List<string> { "BIOGRAPHY", "H2_BIO" };
        public static List<string> BpmList = new List<string> { "BPM" };
        public static List<string> ComposerList = new List<string> { "COMPOSER" };
        public static List<string> ConductorList = new List<string> { "CONDUCTOR" };
        public static List<string> CopyrightList = new List<string> { "COPYRIGHT" };
        /// <summary>
        /// The second and third entries are the same string; a lookup finds the same match either
        /// way.
        /// </summary>
        public static List<string> EncodedByList = new List<string> { "ENCODED-BY", "ENCODED BY", "ENCODED BY" };
        public static List<string> LyricistList = new List<string> { "LYRICIST" };
        public static List<string> MoodList = new List<string> { "MOOD" };
        public static List<string> OriginalFilenameList = new List<string> { "ORIGINALFILENAME", "H2_ORIGINAL_FILENAME" };
        public static List<string> PreferenceList = new List<string> { "PREFERENCE", "H2_PREFERENCE" };
        public static List<string> PublisherList = new List<string> { "PUBLISHER", "ORGANIZATION" };
        public static List<string> SituationList = new List<string> { "SITUATION", "H2_SITUATION" };
        public static List<string> StudioList = new List<string> { "LOCATION" };
        public static List<string> TempoList = new List<string> { "TEMPO", "H2_TEMPO" };
        public static List<string> OriginalTitleList = new List<string> { "ORIGINALTITLE", "H2_ORIGINAL_TITLE" };
        public static List<string> OriginalArtistList = new List<string> { "ORIGINALARTIST", "H2_ORIGINAL_ARTIST" };
        public static List<string> ArtistUrlList = new List<string> { "AUTHORURL" };
        public static List<string> AudioFileUrlList = new List<string> { "AUDIOFILEURL" };
        public static List<string> OriginalLyricistList = new List<string> { "ORIGINALLYRICIST", "H2_ORIGINAL_LYRICIST" };
        public static List<string> LanguageList = new List<string> { "LANGUAGE", "H2_LANGUAGE" };
        /// <summary>
        /// "PART_OF_SERIES" is known to VorbisCommentField, but "H2_PART_OF_SERIES" is not.
        /// </summary>
        public static List<string> PartOfSeriesList = new List<string> { "PART_OF_SERIES", "H2_PART_OF_SERIES" };
        public static List<string> SubtracksList = new List<string> { "H2_SUBTRACKS" };
        public static List<string> AlbumSubtitleList = new List<string> { "ALBUMSUBTITLE", "H2_ALBUM_SUBTITLE" };
        public static List<string> AlbumVersionList = new List<string> { "ALBUMVERSION" };
        public static List<string> MediaList = new List<string> { "SOURCEMEDIA", "SOURCE" };
        public static List<string> SoftwareSettingsList = new List<string> { "ENCODING" };
        /// <summary>
        /// Only "ALBUMARTISTSORT" appears in IsKnownField, so the other two spellings report
        /// IsCopyNeeded as true.
        /// </summary>
        public static List<string> AlbumArtistSortOrderList = new List<string> { "ALBUMARTISTSORT", "ALBUMARTISTSORTORDER", "H2_ALBUM_ARTIST_SORT_ORDER" };
        /// <summary>
        /// None of the CUSTOM_n or H2_CUSTOM_n names appear in IsKnownField, so fields with these
        /// keys report IsCopyNeeded as true.
        /// </summary>
        public static List<string> Custom1List = new List<string> { "CUSTOM_1", "H2_CUSTOM_1" };
        public static List<string> Custom2List = new List<string> { "CUSTOM_2", "H2_CUSTOM_2" };
        public static List<string> Custom3List = new List<string> { "CUSTOM_3", "H2_CUSTOM_3" };
        public static List<string> Custom4List = new List<string> { "CUSTOM_4", "H2_CUSTOM_4" };
        public static List<string> Custom5List = new List<string> { "CUSTOM_5", "H2_CUSTOM_5" };
        public static List<string> Custom6List = new List<string> { "CUSTOM_6", "H2_CUSTOM_6" };
        public static List<string> Custom7List = new List<string> { "CUSTOM_7", "H2_CUSTOM_7" };
        public static List<string> Custom8List = new List<string> { "CUSTOM_8", "H2_CUSTOM_8" };
        public static List<string> Custom9List = new List<string> { "CUSTOM_9", "H2_CUSTOM_9" };
        public static List<string> Custom10List = new List<string> { "CUSTOM_10", "H2_CUSTOM_10" };
        public static List<string> InitialKeyList = new List<string> { "INITIALKEY" };
        public static List<string> PuidList = new List<string> { "MUSICIP_PUID" };
        /// <summary>
        /// The second spelling is kept exactly as written here and in IsKnownField, so keys read
        /// from a file in that form still match.
        /// </summary>
        public static List<string> ContentGroupDescriptionList = new List<string> { "CONTENTGROUPDESCRIPTION", "CONTENCTGROUPDESCRIPTION", "H2_CONTENTGROUPDESCRIPTION" };
        public static List<string> CommercialUrlList = new List<string> { "COMMERCIALURL", "H2_COMMERCIAL_URL" };
        public static List<string> RadioStationUrlList = new List<string> { "RADIOSTATIONURL" };
        public static List<string> PublisherUrlList = new List<string> { "PUBLISHERURL", "H2_PUBLISHERURL" };
        public static List<string> InvolvedPeoplesList = new List<string> { "INVOLVEDPEOPLES", "H2_TIPL" };
        public static List<string> MusicianCreditsList = new List<string> { "MUSICIANCREDITS", "H2_TMCL" };
        public static List<string> OwnerList = new List<string> { "FILEOWNER", "H2_FILEOWNER" };
        public static List<string> ProducedNoticeList = new List<string> { "PRODUCEDNOTICE", "H2_PRODUCEDNOTICE" };
        /// <summary>
        /// Both catalog-number spellings are in IsKnownField, but "H2_CATALOG_NUMBER", which
        /// IsKnownField also lists, is not grouped here.
        /// </summary>
        public static List<string> CatalogNumberList = new List<string> { "LABELNO", "CATALOG NUMBER" };
        public static List<string> MultipleArtistList = new List<string> { "H2_MULTIPLE_ARTISTS" };
        public static List<string> TrackNumberList = new List<string> { "TRACKNUMBER" };
        /// <summary>
        /// "DISC" is not in IsKnownField, while "DISCNUMBER" is.
        /// </summary>
        public static List<string> CdList = new List<string> { "DISCNUMBER", "DISC" };
        /// <summary>
        /// Fields keyed H2_RATING have numeric content passed through UpsizeSmallRating when
        /// VorbisCommentField loads them.
        /// </summary>
        public static List<string> RatingList = new List<string> { "H2_RATING" };
        /// <summary>
        /// VorbisCommentField treats "OBSCURE" as an integer field, so content "0" counts as
        /// absent, yet "OBSCURE" itself is not in IsKnownField.
        /// </summary>
        public static List<string> ObscureList = new List<string> { "OBSCURE", "H2_OBSCURE" };
        public static List<string> ReleaseTypeList = new List<string> { "RELEASE_TYPE", "H2_RELEASE_TYPE" };
        public static List<string> ReleaseDateList = new List<string> { "RELEASEYEAR", "H2_RELEASE_YEAR" };
        public static List<string> TaggingTimeList = new List<string> { "TAGGING_TIME", "H2_TAGGING_TIME" };
        /// <summary>
        /// Only "DATE" is listed; its content has no integer handling in VorbisCommentField.
        /// </summary>
        public static List<string> RecordingDateList = new List<string> { "DATE" };
        public static List<string> OriginalRecordingDateList = new List<string> { "ORIGYEAR", "H2_ORIGINAL_DATE" };
        public static List<string> QualityList = new List<string> { "QUALITY", "H2_QUALITY" };
        /// <summary>
        /// These identifier keys are all missing from IsKnownField, so fields carrying them report
        /// IsCopyNeeded as true.
        /// </summary>
        public static List<string> MbRecordingIdList = new List<string> { "MUSICBRAINZ_TRACKID" };
        public static List<string> MbArtistIdList = new List<string> { "MUSICBRAINZ_ARTISTID" };
        public static List<string> MbAlbumIdList = new List<string> { "MUSICBRAINZ_ALBUMID" };
        public static List<string> AcoustIdList = new List<string> { "ACOUSTID_ID" };
        public static List<string> AcoustIdFingerprintList = new List<string> { "ACOUSTID_FINGERPRINT" };
        public static List<string> AccurateRipIdList = new List<string> { "ACCURATERIPDISCID" };
    }
}
