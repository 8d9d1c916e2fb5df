/*
 * Maps each logical tag field to the Vorbis comment field names that stand for it, with one list
 * of strings per field. Every list starts empty when an instance is constructed. InitDefaults
 * fills the lists with fixed name sets, and Clear empties them again in place. Because the lists
 * are public fields, callers read them directly and can also add names or swap a list for another.
 * The two methods treat list identity differently: Clear keeps the existing list objects, while
 * InitDefaults replaces each field with a new list, so a reference taken before InitDefaults keeps
 * its old contents.
 */
using System.Collections.Generic;

namespace ZalreLia.TagFormats.Vorbis
{
	/// <summary>
	/// The two reset methods are its only logic; the mapping lives entirely in the list fields. A
	/// field's list is empty, and so names no Vorbis field, until InitDefaults runs or a caller
	/// puts names in it.
	/// </summary>
	public class VorbisFrameConverter
	{
		/// <summary>
		/// Each field in this block lists the names for one logical tag. The collection expression
		/// sets it to an empty list, so it is not null on a fresh instance, though callers can
		/// still assign null because it is a public field.
		/// </summary>
		public List<string> ArtistList = [];
		public List<string> TitleList = [];
		public List<string> IsrcList = [];
		public List<string> AlbumList = [];
		public List<string> CommentList = [];
		public List<string> GenreList = [];
		public List<string> LyricsList = [];
		public List<string> SubtitleList = [];
		public List<string> AlbumArtistList = [];
		public List<string> RemixList = [];
		public List<string> AlbumSortOrderList = [];
		public List<string> ArtistSortOrderList = [];
		public List<string> TitleSortOrderList = [];
		public List<string> BandOrchestraList = [];
		public List<string> BiographyList = [];
		public List<string> BpmList = [];
		public List<string> ComposerList = [];
		public List<string> ConductorList = [];
		public List<string> CopyrightList = [];
		public List<string> EncodedByList = [];
		public List<string> LyricistList = [];
		public List<string> MoodList = [];
		public List<string> OriginalFilenameList = [];
		public List<string> PreferenceList = [];
		public List<string> PublisherList = [];
		public List<string> SituationList = [];
		public List<string> StudioList = [];
		public List<string> TempoList = [];
		public List<string> OriginalTitleList = [];
		public List<string> OriginalArtistList = [];
		public List<string> ArtistUrlList = [];
		public List<string> AudioFileUrlList = [];
		public List<string> OriginalLyricistList = [];
		public List<string> LanguageList = [];
		public List<string> PartOfSeriesList = [];
		public List<string> SubtracksList = [];
		public List<string> AlbumSubtitleList = [];
		public List<string> AlbumVersionList = [];
		public List<string> MediaList = [];
		public List<string> SoftwareSettingsList = [];
		public List<string> AlbumArtistSortOrderList = [];
		public List<string> Custom1List = [];
		public List<string> Custom2List = [];
		public List<string> Custom3List = [];
		public List<string> Custom4List = [];
		public List<string> Custom5List = [];
		public List<string> Custom6List = [];
		public List<string> Custom7List = [];
		public List<string> Custom8List = [];
		public List<string> Custom9List = [];
		public List<string> Custom10List = [];
		public List<string> InitialKeyList = [];
		public List<string> PuidList = [];
		public List<string> ContentGroupDescriptionList = [];
		public List<string> CommercialUrlList = [];
		public List<string> RadioStationUrlList = [];
		public List<string> PublisherUrlList = [];
		public List<string> InvolvedPeoplesList = [];
		public List<string> MusicianCreditsList = [];
		public List<string> OwnerList = [];
		public List<string> ProducedNoticeList = [];
		public List<string> CatalogNumberList = [];
		public List<string> MultipleArtistList = [];
		public List<string> TrackNumberList = [];
		public List<string> CdList = [];
		public List<string> RatingList = [];
		public List<string> ObscureList = [];
		public List<string> ReleaseTypeList = [];
		public List<string> ReleaseDateList = [];
		public List<string> TaggingTimeList = [];
		public List<string> RecordingDateList = [];
		public List<string> OriginalRecordingDateList = [];
		public List<string> QualityList = [];
		public List<string> MbRecordingIdList = [];
		public List<string> MbArtistIdList = [];
		public List<string> MbAlbumIdList = [];
		public List<string> AcoustIdList = [];
		public List<string> AcoustIdFingerprintList = [];
		public List<string> AccurateRipIdList = [];
		public List<string> DiscogsReleaseIdList = [];
		public List<string> DiscogsArtistIdList = [];
		public List<string> CdSubtiteList = [];
		public List<string> TemperatureList = [];

		/// <summary>
		/// Empties each list in place rather than assigning new ones, so code holding a reference
		/// to one of these lists sees it become empty too. It covers the same fields, in the same
		/// order, as the declarations above. Calling it after InitDefaults leaves every field with
		/// no names, and calling it twice changes nothing more.
		/// </summary>
		public void Clear()
		{
			ArtistList.Clear();
			TitleList.Clear();
			IsrcList.Clear();
			AlbumList.Clear();
			CommentList.Clear();
			GenreList.Clear();
			LyricsList.Clear();
			SubtitleList.Clear();
			AlbumArtistList.Clear();
			RemixList.Clear();
			AlbumSortOrderList.Clear();
			ArtistSortOrderList.Clear();
			TitleSortOrderList.Clear();
			BandOrchestraList.Clear();
			BiographyList.Clear();
			BpmList.Clear();
			ComposerList.Clear();
			ConductorList.Clear();
			CopyrightList.Clear();
			EncodedByList.Clear();
			LyricistList.Clear();
			MoodList.Clear();
			OriginalFilenameList.Clear();
			PreferenceList.Clear();
			PublisherList.Clear();
			SituationList.Clear();
			StudioList.Clear();
			TempoList.Clear();
			OriginalTitleList.Clear();
			OriginalArtistList.Clear();
			ArtistUrlList.Clear();
			AudioFileUrlList.Clear();
			OriginalLyricistList.Clear();
			LanguageList.Clear();
			PartOfSeriesList.Clear();
			SubtracksList.Clear();
			AlbumSubtitleList.Clear();
			AlbumVersionList.Clear();
			MediaList.Clear();
			SoftwareSettingsList.Clear();
			AlbumArtistSortOrderList.Clear();
			Custom1List.Clear();
			Custom2List.Clear();
			Custom3List.Clear();
			Custom4List.Clear();
			Custom5List.Clear();
			Custom6List.Clear();
			Custom7List.Clear();
			Custom8List.Clear();
			Custom9List.Clear();
			Custom10List.Clear();
			InitialKeyList.Clear();
			PuidList.Clear();
			ContentGroupDescriptionList.Clear();
			CommercialUrlList.Clear();
			RadioStationUrlList.Clear();
			PublisherUrlList.Clear();
			InvolvedPeoplesList.Clear();
			MusicianCreditsList.Clear();
			OwnerList.Clear();
			ProducedNoticeList.Clear();
			CatalogNumberList.Clear();
			MultipleArtistList.Clear();
			TrackNumberList.Clear();
			CdList.Clear();
			RatingList.Clear();
			ObscureList.Clear();
			ReleaseTypeList.Clear();
			ReleaseDateList.Clear();
			TaggingTimeList.Clear();
			RecordingDateList.Clear();
			OriginalRecordingDateList.Clear();
			QualityList.Clear();
			MbRecordingIdList.Clear();
			MbArtistIdList.Clear();
			MbAlbumIdList.Clear();
			AcoustIdList.Clear();
			AcoustIdFingerprintList.Clear();
			AccurateRipIdList.Clear();
			DiscogsReleaseIdList.Clear();
			DiscogsArtistIdList.Clear();
			CdSubtiteList.Clear();
			TemperatureList.Clear();
		}

		/// <summary>
		/// Assigns a new list literal to each field, which overwrites anything a caller had added;
		/// the previous list objects are dropped from the instance, not cleared. Where a list holds
		/// several entries, each is another name for the same logical field.
		/// </summary>
		public void InitDefaults()
		{
			// The first seven fields each get a single name equal to the field's own name in upper
			// case, for example TitleList holds only "TITLE".
			ArtistList = ["ARTIST"];
			TitleList = ["TITLE"];
			IsrcList = ["ISRC"];
			AlbumList = ["ALBUM"];
			CommentList = ["COMMENT"];
			GenreList = ["GENRE"];
			LyricsList = ["LYRICS"];
			// vorbis comment spec mistakes to let define subtitle/version as part instead? so we have to support multiple tags the program itself defines as well as various shortcodes
			SubtitleList = ["PART", "SUBTITLE"];
			// Four names belong to the album artist field: a spaced form, an unspaced form, and
			// two forms with a prefix, one of which contains a slash.
			AlbumArtistList = ["ALBUM ARTIST", "ALBUMARTIST", "H2_ALBUM_ARTIST", "WM/ALBUMARTIST"];
			// "VERSION" is placed here in RemixList rather than in SubtitleList. The long phrase
			// containing commas and spaces counts as one name in this list.
			RemixList = ["VERSION", "INTERPRETED, REMIXED, OR OTHERWISE MODIFIED BY", "REMIXEDBY"];
			AlbumSortOrderList = ["ALBUMSORTORDER", "H2_ASO"];
			ArtistSortOrderList = ["ARTISTSORT", "ARTISTSORTORDER", "H2_ARSO"];
			TitleSortOrderList = ["TITLESORTORDER", "H2_TSO"];
			BandOrchestraList = ["ENSEMBLE"];
			BiographyList = ["BIOGRAPHY", "H2_BIO"];
			BpmList = ["BPM"];
			ComposerList = ["COMPOSER"];
			ConductorList = ["CONDUCTOR"];
			CopyrightList = ["COPYRIGHT"];
			EncodedByList = ["ENCODED-BY", "ENCODED BY", "ENCODED BY"];
			LyricistList = ["LYRICIST"];
			MoodList = ["MOOD"];
			OriginalFilenameList = ["ORIGINALFILENAME", "H2_ORIGINAL_FILENAME"];
			PreferenceList = ["PREFERENCE", "H2_PREFERENCE"];
			// ORGANIZATION is stored as a second name for the publisher field.
			PublisherList = ["PUBLISHER", "ORGANIZATION"];
			SituationList = ["SITUATION", "H2_SITUATION"];
			// The studio field is keyed by LOCATION, not by any name containing STUDIO, so
			// matching these lists against field names would not find it.
			StudioList = ["LOCATION"];
			TempoList = ["TEMPO", "H2_TEMPO"];
			OriginalTitleList = ["ORIGINALTITLE", "H2_ORIGINAL_TITLE"];
			OriginalArtistList = ["ORIGINALARTIST", "H2_ORIGINAL_ARTIST"];
			ArtistUrlList = ["AUTHORURL"];
			AudioFileUrlList = ["AUDIOFILEURL"];
			OriginalLyricistList = ["ORIGINALLYRICIST", "H2_ORIGINAL_LYRICIST"];
			LanguageList = ["LANGUAGE", "H2_LANGUAGE"];
			PartOfSeriesList = ["PART_OF_SERIES", "H2_PART_OF_SERIES"];
			SubtracksList = ["H2_SUBTRACKS"];
			AlbumSubtitleList = ["ALBUMSUBTITLE", "H2_ALBUM_SUBTITLE"];
			AlbumVersionList = ["ALBUMVERSION"];
			// The media field accepts both SOURCEMEDIA and the shorter SOURCE.
			MediaList = ["SOURCEMEDIA", "SOURCE"];
			SoftwareSettingsList = ["ENCODING"];
			AlbumArtistSortOrderList = ["ALBUMARTISTSORT", "ALBUMARTISTSORTORDER", "H2_ALBUM_ARTIST_SORT_ORDER"];
			// The ten custom fields follow one pattern: CUSTOM_n paired with H2_CUSTOM_n, for n
			// from 1 to 10.
			Custom1List = ["CUSTOM_1", "H2_CUSTOM_1"];
			Custom2List = ["CUSTOM_2", "H2_CUSTOM_2"];
			Custom3List = ["CUSTOM_3", "H2_CUSTOM_3"];
			Custom4List = ["CUSTOM_4", "H2_CUSTOM_4"];
			Custom5List = ["CUSTOM_5", "H2_CUSTOM_5"];
			Custom6List = ["CUSTOM_6", "H2_CUSTOM_6"];
			Custom7List = ["CUSTOM_7", "H2_CUSTOM_7"];
			Custom8List = ["CUSTOM_8", "H2_CUSTOM_8"];
			Custom9List = ["CUSTOM_9", "H2_CUSTOM_9"];
			Custom10List = ["CUSTOM_10", "H2_CUSTOM_10"];
			InitialKeyList = ["INITIALKEY"];
			PuidList = ["MUSICIP_PUID"];
			ContentGroupDescriptionList = ["CONTENTGROUPDESCRIPTION", "CONTENCTGROUPDESCRIPTION", "H2_CONTENTGROUPDESCRIPTION"];
			CommercialUrlList = ["COMMERCIALURL", "H2_COMMERCIAL_URL"];
			RadioStationUrlList = ["RADIOSTATIONURL"];
			PublisherUrlList = ["PUBLISHERURL", "H2_PUBLISHERURL"];
			InvolvedPeoplesList = ["INVOLVEDPEOPLES", "H2_TIPL"];
			MusicianCreditsList = ["MUSICIANCREDITS", "H2_TMCL"];
			OwnerList = ["FILEOWNER", "H2_FILEOWNER"];
			ProducedNoticeList = ["PRODUCEDNOTICE", "H2_PRODUCEDNOTICE"];
			// The catalog number is keyed by LABELNO and by "CATALOG NUMBER", the second one with
			// a space.
			CatalogNumberList = ["LABELNO", "CATALOG NUMBER"];
			MultipleArtistList = ["H2_MULTIPLE_ARTISTS"];
			TrackNumberList = ["TRACKNUMBER"];
			// The disc number accepts DISCNUMBER or DISC, while TrackNumberList above has only
			// TRACKNUMBER.
			CdList = ["DISCNUMBER", "DISC"];
			RatingList = ["H2_RATING"];
			ObscureList = ["OBSCURE", "H2_OBSCURE"];
			ReleaseTypeList = ["RELEASE_TYPE", "H2_RELEASE_TYPE"];
			ReleaseDateList = ["RELEASEYEAR", "H2_RELEASE_YEAR"];
			TaggingTimeList = ["TAGGING_TIME", "H2_TAGGING_TIME"];
			// The recording date is the only date field keyed by plain DATE. The original
			// recording date instead uses ORIGYEAR and H2_ORIGINAL_DATE.
			RecordingDateList = ["DATE"];
			OriginalRecordingDateList = ["ORIGYEAR", "H2_ORIGINAL_DATE"];
			QualityList = ["QUALITY", "H2_QUALITY"];
			// Each external identifier field from here on takes exactly one name, with no H2_
			// variant.
			MbRecordingIdList = ["MUSICBRAINZ_TRACKID"];
			MbArtistIdList = ["MUSICBRAINZ_ARTISTID"];
			MbAlbumIdList = ["MUSICBRAINZ_ALBUMID"];
			AcoustIdList = ["ACOUSTID_ID"];
			AcoustIdFingerprintList = ["ACOUSTID_FINGERPRINT"];
			AccurateRipIdList = ["ACCURATERIPDISCID"];
			DiscogsReleaseIdList = ["DISCOGS_RELEASEID"];
			DiscogsArtistIdList = ["DISCOGS_ARTISTID"];
			CdSubtiteList = ["CD_SUBTITLE"];
			// This is the last assignment, so every field declared above ends InitDefaults with at
			// least one name.
			TemperatureList = ["TEMPERATURE"];
		}
	}
}
