/*
 * Keeps a WMA (ASF) tag in memory as a list of named descriptors plus a separate picture list, and
 * maps each tag property to one descriptor name. Every getter finds the first descriptor whose
 * name matches its key, ignoring case under the current culture, and turns it into text, a number,
 * a track pair or a date. Every setter goes through AddTextField, which overwrites the first
 * matching descriptor or appends a new one. Derived classes supply LoadFromStream and SaveTag,
 * which fill and persist the same Descriptors list. Clear resets both lists and the Exists flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Models;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;
using ZalreLia.Helpers;
using ZalreLia.Interfaces;

namespace ZalreLia.TagFormats.Wma
{
	/// <summary>
	/// Shared base for WMA tags: it holds all descriptor state and the name mapping, while reading
	/// and writing the container format is left to the abstract members.
	/// </summary>
	public abstract class WmaTagBase : IBaseTag, IAudioFile
	{
		/// <summary>
		/// The tag settings
		/// </summary>
		private readonly IIMTagSettings settings;


		protected WmaTagBase(IIMTagSettings iimTagSettings)
		{
			settings = iimTagSettings;
			// Both lists start empty so that getters, Clear and Frames can run before any load
			// without null checks.
			InternalPictures = [];
			Descriptors = [];
		}

		/// <summary>
		/// Holds whatever list SetPictures last assigned, by reference. Pictures returns that same
		/// list, so changes made through either one are seen by both.
		/// </summary>
		protected List<ImPictureFrame> InternalPictures { get; set; }
		/// <summary>
		/// The list itself is never replaced, only changed in place. It may hold several
		/// descriptors with the same name; lookups only ever use the first of them.
		/// </summary>
		protected List<AsfDescriptor> Descriptors { get; }

		/// <summary>
		/// 	The tag settings
		/// </summary>
		protected IIMTagSettings TagSettings => settings;

		#region IBaseTagsInterface

		public void Clear()
		{
			Exists = false;
			// If SetPictures was given a caller's list, the InternalPictures.Clear below empties
			// that caller's list too, because only the reference was stored.
			Descriptors.Clear();
			InternalPictures.Clear();
		}

		public void SaveToStream(Stream stream)
		{
			throw new NotImplementedException();
		}

		public long OffsetInStream { get; }

		public byte Channels { get; protected set; }

		public bool Exists { get; set; }

		public int BitsPerSample { get; protected set; }

		public long FileSize { get; protected set; }

		public int Bitrate { get; protected set; }

		public long Duration { get; protected set; }

		public int SampleRate { get; protected set; }

		public string ProfileName { get; protected set; }

		public long Filetime { get; protected set; }

		public string Filetype { get; protected set; }

		public string Filename { get; protected set; }

		public bool IsValid { get; protected set; }

		/// <summary>
		/// Abstract reader; by default it starts at the stream's current position with no extra
		/// offset.
		/// </summary>
		public abstract void LoadFromStream(Stream stream, string filename,
			SeekOrigin seekOrigin = SeekOrigin.Current, int offset = 0);

		public abstract void SaveTag(string filename, ITagPropertyGetter getter);

		void IAudioFile.LoadFromStream(Stream stream, string filename, int offset) =>
			throw new NotImplementedException();

		void IAudioFile.RecalculateBitrate(int id3V2Size, int apeSize, int id3V1Size) => throw new NotImplementedException();

		public string Name => "WMA";

		public string Version { get; protected set; }

		public bool IsVbr { get; protected set; }

		public long Size => -1;

		#endregion

		#region Functions

		/// <summary>
		/// 	This function is used for checking for text data
		/// </summary>
		private string GetTextFrame(string name)
		{
			// The match ignores case under the current culture, so "title" and "Title" count as
			// one key; only the first match is used.
			IEnumerable<AsfDescriptor> descriptors =
				Descriptors.Where(x => x.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase));
			AsfDescriptor descriptor = descriptors.FirstOrDefault();

			if (descriptor is not null)
				return descriptor.ToString();

			// An absent key gives string.Empty, so callers can test with string.IsNullOrEmpty
			// without a null check.
			return string.Empty;
		}

		/// <summary>
		/// 	This function is used for checking for numeric data
		/// </summary>
		private int GetIntFrame(string name)
		{
			IEnumerable<AsfDescriptor> descriptors =
				Descriptors.Where(x => x.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase));
			AsfDescriptor descriptor = descriptors.FirstOrDefault();

			// The first matching descriptor supplies the number through its own ToWord conversion.
			if (descriptor is not null)
				return descriptor.ToWord();

			// -1 marks an absent key. Callers treat it differently: Rating maps it to 0, and the
			// byte casts in ReleaseType and Quality turn it into 255 under the default unchecked
			// arithmetic.
			return -1;
		}

		private ImTrackNumber GetTrackField(string key)
		{
			string raw = GetTextFrame(key);
			// A missing or empty value gives -1 for both parts instead of parsing an empty string.
			if (string.IsNullOrEmpty(raw))
				return new() { Current = -1, Total = -1 };

			ImTrackNumber intField = new();
			// Populate splits the raw text into Current and Total. Each of CurrentTrack and
			// TotalTracks calls this method on its own, so the descriptor is searched and parsed
			// once per property read.
			intField.Populate(raw);
			return intField;
		}

		private ImDate GetImDate(string key)
		{
			string rawDate = GetTextFrame(key);

			ImDate date = new();
			// Unlike GetTrackField, this always calls Populate, even when the key is absent and
			// rawDate is empty.
			date.Populate(rawDate);
			return date;
		}

		private void AddTextField(string key, string data)
		{
			// Finds the first descriptor with the key, ignoring case, which is the same one
			// GetTextFrame would return.
			int index = Descriptors.FindIndex(x => x.Name.Equals(key, StringComparison.CurrentCultureIgnoreCase));

			if (index < 0)
			{
				// A new key is appended even when data is empty, so clearing a field that was
				// never set still adds a blank descriptor.
				Descriptors.Add(AsfDescriptor.FromText(key, data));
				return;
			}

			// The replacement is built from the given key, so an entry stored as "title" is
			// renamed to "Title" when SetTitle runs.
			Descriptors[index] = AsfDescriptor.FromText(key, data);

			// With real content the value is written and any later duplicates stay in the list;
			// GetTextFrame hides them because it reads only the first.
			if (!string.IsNullOrWhiteSpace(data))
				return;

			// When the value is empty or whitespace, later duplicates are removed, and the blank
			// first entry is kept. The loop runs backwards so each RemoveAt does not shift entries
			// it has not checked yet. For example, [Title "A", Author "B", Title "C"] with
			// SetTitle("") becomes [Title "", Author "B"].
			for (int i = Descriptors.Count - 1; i > index; i--)
				if (Descriptors[i].Name.Equals(key, StringComparison.CurrentCultureIgnoreCase))
					Descriptors.RemoveAt(i);
		}

		/// <summary>
		/// Numbers are stored as text descriptors made from int.ToString; GetIntFrame later reads
		/// them back through the descriptor's ToWord.
		/// </summary>
		private void AddIntegerField(string key, int data) => AddTextField(key, data.ToString());

		#endregion

		#region TagPropertyField

		/// <summary>
		/// Each getter in this run maps one property to one descriptor name, and an absent
		/// descriptor yields an empty string.
		/// </summary>
		public string Artist => GetTextFrame("Author");

		public string Title => GetTextFrame("Title");

		public string Album => GetTextFrame("WM/AlbumTitle");

		public string Comment => GetTextFrame("Description");

		public string Genre => GetTextFrame("WM/Genre");

		public string ISRC => GetTextFrame("WM/ISRC");

		public string Lyrics => GetTextFrame("WM/Lyrics");

		public string Subtitle => GetTextFrame("WM/SubTitle");

		public string AlbumArtist => GetTextFrame("WM/AlbumArtist");

		public string Remix => GetTextFrame("WM/ModifiedBy");

		public string ArtistSortOrder => GetTextFrame("WM/ArtistSortOrder");

		public string AlbumSortOrder => GetTextFrame("WM/AlbumSortOrder");

		public string TitleSortOrder => GetTextFrame("WM/TitleSortOrder");

		public string BandOrchestra => GetTextFrame("H2/BandOrchestra");

		public string Biography => GetTextFrame("H2/Biography");

		public string Bpm => GetTextFrame("WM/BeatsPerMinute");

		public string Composer => GetTextFrame("WM/Composer");

		public string Conductor => GetTextFrame("WM/Conductor");

		public string Copyright => GetTextFrame("Copyright");

		public string EncodedBy => GetTextFrame("WM/EncodedBy");

		public string Lyricist => GetTextFrame("WM/Writer");

		public string Mood => GetTextFrame("WM/Mood");

		public string OriginalFilename => GetTextFrame("WM/OriginalFilename");

		public string Preference => GetTextFrame("H2/Preference");

		public string Publisher => GetTextFrame("WM/Publisher");

		public string Situation => GetTextFrame("H2/Situation");

		public string Studio => GetTextFrame("H2/Studio");

		public string Tempo => GetTextFrame("H2/Tempo");

		public string OriginalTitle => GetTextFrame("WM/OriginalAlbumTitle");

		public string OriginalArtist => GetTextFrame("WM/OriginalArtist");

		public string ArtistUrl => GetTextFrame("WM/AuthorURL");

		public string AudioFileUrl => GetTextFrame("WM/AudioFileURL");

		public string OriginalLyricist => GetTextFrame("WM/OriginalLyricist");

		public string Language => GetTextFrame("WM/Language");

		public string PartOfSeries => GetTextFrame("H2/PartOfSeries");

		public string Subtracks => GetTextFrame("H2/Subtracks");

		/// <summary>
		/// WM/TrackNumber holds both numbers in one text value, and WM/PartOfSet does the same for
		/// disc numbers.
		/// </summary>
		public int CurrentTrack => GetTrackField("WM/TrackNumber").Current;

		public int TotalTracks => GetTrackField("WM/TrackNumber").Total;

		public int CurrentCd => GetTrackField("WM/PartOfSet").Current;

		public int TotalCds => GetTrackField("WM/PartOfSet").Total;

		public int Rating
		{
			get
			{
				// H2/Rating takes priority. A missing or non-numeric value parses to 0, which
				// falls through to the shared user rating.
				_ = int.TryParse(GetTextFrame("H2/Rating"), out int rating);

				if (rating > 0)
					return rating;

				// WM/SharedUserRating holds one of a few fixed steps, and each step maps onto the
				// 0–255 scale below. For example, a stored 50 gives 153, and 99 gives 255. Any
				// other value, including -1 for an absent key, gives 0.
				rating = GetIntFrame("WM/SharedUserRating");
				return rating switch
				{
					1 => 51,
					25 => 102,
					50 => 153,
					75 => 204,
					99 => 255,
					_ => 0
				};
			}
		}

		public IEnumerable<IId3V2POPMFrame> Ratings => null;

		public int Obscure => GetIntFrame("H2/Obscure");

		public float Temperature
		{
			get
			{
				// Parsed with the invariant culture so that "21.46" reads the same under any
				// locale; a missing or malformed value leaves temp at 0.
				_ = float.TryParse(GetTextFrame("H2/Temperature"), System.Globalization.NumberStyles.Float,
					System.Globalization.CultureInfo.InvariantCulture, out float temp);
				return temp;
			}
		}

		/// <summary>
		/// The value goes through a byte before the enum cast, so only its low eight bits survive;
		/// a stored 300 would become 44.
		/// </summary>
		public ReleaseTypes ReleaseType => (ReleaseTypes)(byte)GetIntFrame("H2/ReleaseType");

		public TrackQuality Quality => (TrackQuality)(byte)GetIntFrame("H2/Quality");

		public string AlbumSubtitle => GetTextFrame("WM/SetSubTitle");

		public string Media => GetTextFrame("WM/Media");

		public string SoftwareSettings => GetTextFrame("WM/EncodingSettings");

		public string AlbumArtistSortOrder => GetTextFrame("H2/AlbumArtistSo");

		public string CustomTagField1 => GetTextFrame("H2/Custom1");

		public string CustomTagField2 => GetTextFrame("H2/Custom2");

		public string CustomTagField3 => GetTextFrame("H2/Custom3");

		public string CustomTagField4 => GetTextFrame("H2/Custom4");

		public string CustomTagField5 => GetTextFrame("H2/Custom5");

		public string CustomTagField6 => GetTextFrame("H2/Custom6");

		public string CustomTagField7 => GetTextFrame("H2/Custom7");

		public string CustomTagField8 => GetTextFrame("H2/Custom8");

		public string CustomTagField9 => GetTextFrame("H2/Custom9");

		public string CustomTagField10 => GetTextFrame("H2/Custom10");

		public string InitialKey => GetTextFrame("WM/InitialKey");

		public string Albumversion => GetTextFrame("H2/AlbumVersion");

		public string ContentGroupDescription => GetTextFrame("WM/ContentGroupDescription");

		public string CommercialUrl => GetTextFrame("CopyrightURL");

		public string RadioStationUrl => GetTextFrame("H2/RadioStationURL");

		public string PublisherUrl => GetTextFrame("H2/PublisherURL");

		public string InvolvedPeoples
		{
			get
			{
				string value = GetTextFrame("H2/IPL");
				// When H2/IPL is absent, a credit string is built from WM/Producer instead. The
				// lookup gives the helper a value only for the PRODUCER key and null for every
				// other key.
				if (string.IsNullOrEmpty(value))
					return StandardCreditsHelper.BuildInvolvedPeople(key =>
					{
						return key == "PRODUCER" ? GetTextFrame("WM/Producer") : null;
					});

				return value;
			}
		}

		public string MusicianCreditsList => GetTextFrame("H2/MCL");

		public string Owner => GetTextFrame("H2/FileOwner");

		public string ProducedNotice => GetTextFrame("H2/ProducedNotice");

		public string CatalogNumber => GetTextFrame("H2/Catalog");

		public string MultipleArtists => GetTextFrame("H2/MultipleArtists");

		/// <summary>
		/// Each date property reads its descriptor as text and parses it through ImDate.Populate;
		/// the matching setters below format dates with ImTagHelpers.GetDateTimeStringForSave.
		/// </summary>
		public ImDate OriginalRecordingDate => GetImDate("WM/OriginalReleaseYear");

		public ImDate RecordingDate => GetImDate("H2/RecordingYear");

		public ImDate TaggingTime => GetImDate("H2/TaggingTime");

		public ImDate ReleaseDate => GetImDate("H2/ReleaseYear");

		public string Puid => GetTextFrame("MusicIP/PUID");

		public string MusicBrainzArtistId => GetTextFrame("MusicBrainz/Artist Id");

		public string MusicBrainzAlbumId => GetTextFrame("MusicBrainz/Album Id");

		public string MusicBrainzRecordingId => GetTextFrame("MusicBrainz/Track Id");

		public string AcoustIdFingerprint => GetTextFrame("Acoustid/Fingerprint");

		public string AcoustId => GetTextFrame("Acoustid/Id");

		public string AccurateRipId => GetTextFrame("AccurateRipDiscID");

		public List<ImPictureFrame> Pictures => InternalPictures;

		public string DiscogsReleaseId => GetTextFrame("Discogs/Release Id");

		public string DiscogsArtistId => GetTextFrame("Discogs/Artist Id");

		public string CdSubtitle => GetTextFrame("CD Subtitle");

		/// <summary>
		/// Every setter writes through AddTextField. An empty or whitespace value leaves one blank
		/// descriptor under the key and removes any later duplicates.
		/// </summary>
		public void SetArtist(string artist) => AddTextField("Author", artist);

		public void SetTitle(string title) => AddTextField("Title", title);

		public void SetAlbum(string album) => AddTextField("WM/AlbumTitle", album);

		public void SetComment(string comment) => AddTextField("Description", comment);

		public void SetGenre(string genre) => AddTextField("WM/Genre", genre);

		public void SetIsrc(string isrc) => AddTextField("WM/ISRC", isrc);

		public void SetLyrics(string lyrics) => AddTextField("WM/Lyrics", lyrics);

		public void SetSubtitle(string subtitle) => AddTextField("WM/SubTitle", subtitle);

		public void SetAlbumArtist(string albumArtist) => AddTextField("WM/AlbumArtist", albumArtist);

		public void SetRemix(string remix) => AddTextField("WM/ModifiedBy", remix);

		public void SetArtistSortOrder(string artistSortOrder) => AddTextField("WM/ArtistSortOrder", artistSortOrder);

		public void SetAlbumSortOrder(string albumSortOrder) => AddTextField("WM/AlbumSortOrder", albumSortOrder);

		public void SetTitleSortOrder(string titleSortOrder) => AddTextField("WM/TitleSortOrder", titleSortOrder);

		public void SetBandOrchestra(string bandOrchestra) => AddTextField("H2/BandOrchestra", bandOrchestra);

		public void SetBiography(string biography) => AddTextField("H2/Biography", biography);

		public void SetBpm(string bpm) => AddTextField("WM/BeatsPerMinute", bpm);

		public void SetComposer(string composer) => AddTextField("WM/Composer", composer);

		public void SetConductor(string conductor) => AddTextField("WM/Conductor", conductor);

		public void SetCopyright(string copyright) => AddTextField("Copyright", copyright);

		public void SetEncodedBy(string encodedBy) => AddTextField("WM/EncodedBy", encodedBy);

		public void SetLyricist(string lyricist) => AddTextField("WM/Writer", lyricist);

		public void SetMood(string mood) => AddTextField("WM/Mood", mood);

		public void SetOriginalFilename(string originalFilename) => AddTextField("WM/OriginalFilename", originalFilename);

		public void SetPreference(string preference) => AddTextField("H2/Preference", preference);

		public void SetPublisher(string publisher) => AddTextField("WM/Publisher", publisher);

		public void SetSituation(string situation) => AddTextField("H2/Situation", situation);

		public void SetStudio(string studio) => AddTextField("H2/Studio", studio);

		public void SetTempo(string tempo) => AddTextField("H2/Tempo", tempo);

		public void SetOriginalTitle(string originalTitle) => AddTextField("WM/OriginalAlbumTitle", originalTitle);

		public void SetOriginalArtist(string originalArtist) => AddTextField("WM/OriginalArtist", originalArtist);

		public void SetArtistUrl(string artistUrl) => AddTextField("WM/AuthorURL", artistUrl);

		public void SetAudioFileUrl(string audioFileUrl) => AddTextField("WM/AudioFileURL", audioFileUrl);

		public void SetOriginalLyricist(string originalLyricist) => AddTextField("WM/OriginalLyricist", originalLyricist);

		public void SetLanguage(string language) => AddTextField("WM/Language", language);

		public void SetPartOfSeries(string partOfSeries) => AddTextField("H2/PartOfSeries", partOfSeries);

		public void SetSubtracks(string subtracks) => AddTextField("H2/Subtracks", subtracks);

		/// <summary>
		/// The track pair is turned into one string using the stored tag settings, and
		/// GetTrackField splits it back into Current and Total.
		/// </summary>
		public void SetTrack(ImTrackNumber track) => AddTextField("WM/TrackNumber", track.ContentAsString(settings));

		public void SetCd(ImTrackNumber cd) => AddTextField("WM/PartOfSet", cd.ContentAsString(settings));

		public void SetRating(IEnumerable<IId3V2POPMFrame> ratings)
		{
			// Only the first rating frame is kept; a null or empty sequence stores 0.
			IId3V2POPMFrame rating = ratings?.FirstOrDefault();
			// Only H2/Rating is written and WM/SharedUserRating is left as it was. A stored 0
			// therefore makes the Rating getter fall back to the shared user rating.
			AddIntegerField("H2/Rating", rating?.Rating ?? 0);
		}

		public void SetObscure(int obscure) => AddIntegerField("H2/Obscure", obscure);

		/// <summary>
		/// "F2" with the invariant culture always writes two decimals and a dot separator; for
		/// example, 21.456 is stored as "21.46", which the Temperature getter reads back as 21.46.
		/// </summary>
		public void SetTemperature(float temperature) =>
			AddTextField("H2/Temperature", temperature.ToString("F2", System.Globalization.CultureInfo.InvariantCulture));

		/// <summary>
		/// Enum values are stored as their integer text, which GetIntFrame later reads back before
		/// the byte cast in ReleaseType.
		/// </summary>
		public void SetReleaseType(ReleaseTypes releaseType) => AddIntegerField("H2/ReleaseType", (int)releaseType);

		public void SetQuality(TrackQuality quality) => AddIntegerField("H2/Quality", (int)quality);

		public void SetAlbumSubtitle(string albumSubtitle) => AddTextField("WM/SetSubTitle", albumSubtitle);

		public void SetMedia(string media) => AddTextField("WM/Media", media);

		public void SetSoftwareSettings(string softwareSettings) => AddTextField("WM/EncodingSettings", softwareSettings);

		public void SetAlbumArtistSortOrder(string albumArtistSortOrder) => AddTextField("H2/AlbumArtistSo", albumArtistSortOrder);

		public void SetCustomTagField1(string customTagField1) => AddTextField("H2/Custom1", customTagField1);

		public void SetCustomTagField2(string customTagField2) => AddTextField("H2/Custom2", customTagField2);

		public void SetCustomTagField3(string customTagField3) => AddTextField("H2/Custom3", customTagField3);

		public void SetCustomTagField4(string customTagField4) => AddTextField("H2/Custom4", customTagField4);

		public void SetCustomTagField5(string customTagField5) => AddTextField("H2/Custom5", customTagField5);

		public void SetCustomTagField6(string customTagField6) => AddTextField("H2/Custom6", customTagField6);

		public void SetCustomTagField7(string customTagField7) => AddTextField("H2/Custom7", customTagField7);

		public void SetCustomTagField8(string customTagField8) => AddTextField("H2/Custom8", customTagField8);

		public void SetCustomTagField9(string customTagField9) => AddTextField("H2/Custom9", customTagField9);

		public void SetCustomTagField10(string customTagField10) => AddTextField("H2/Custom10", customTagField10);

		public void SetInitialKey(string initialKey) => AddTextField("WM/InitialKey", initialKey);

		public void SetAlbumversion(string albumversion) => AddTextField("H2/AlbumVersion", albumversion);

		public void SetContentGroupDescription(string contentGroupDescription) => AddTextField("WM/ContentGroupDescription", contentGroupDescription);

		public void SetCommercialUrl(string commercialUrl) => AddTextField("CopyrightURL", commercialUrl);

		public void SetRadioStationUrl(string radioStationUrl) => AddTextField("H2/RadioStationURL", radioStationUrl);

		public void SetPublisherUrl(string publisherUrl) => AddTextField("H2/PublisherURL", publisherUrl);

		/// <summary>
		/// Writes only H2/IPL. A value set here takes priority over the WM/Producer fallback in the
		/// InvolvedPeoples getter.
		/// </summary>
		public void SetInvolvedPeoples(string involvedPeoples) => AddTextField("H2/IPL", involvedPeoples);

		public void SetMusicianCreditsList(string musicianCreditsList) => AddTextField("H2/MCL", musicianCreditsList);

		public void SetOwner(string owner) => AddTextField("H2/FileOwner", owner);

		public void SetProducedNotice(string producedNotice) => AddTextField("H2/ProducedNotice", producedNotice);

		public void SetCatalogNumber(string catalogNumber) => AddTextField("H2/Catalog", catalogNumber);

		public void SetMultipleArtists(string multipleArtists) => AddTextField("H2/MultipleArtists", multipleArtists);

		/// <summary>
		/// Dates are stored as text made by ImTagHelpers.GetDateTimeStringForSave, in the same
		/// descriptors that GetImDate reads.
		/// </summary>
		public void SetOriginalRecordingDate(ImDate originalRecordingDate) => AddTextField("WM/OriginalReleaseYear", ImTagHelpers.GetDateTimeStringForSave(originalRecordingDate));

		public void SetRecordingDate(ImDate recordingDate) => AddTextField("H2/RecordingYear", ImTagHelpers.GetDateTimeStringForSave(recordingDate));

		public void SetTaggingTime(ImDate taggingTime) => AddTextField("H2/TaggingTime", ImTagHelpers.GetDateTimeStringForSave(taggingTime));

		public void SetReleaseDate(ImDate releaseDate) => AddTextField("H2/ReleaseYear", ImTagHelpers.GetDateTimeStringForSave(releaseDate));

		public void SetPuid(string puid) => AddTextField("MusicIP/PUID", puid);

		public void SetMusicBrainzArtistId(string musicBrainzArtistId) => AddTextField("MusicBrainz/Artist Id", musicBrainzArtistId);

		public void SetMusicBrainzAlbumId(string musicBrainzAlbumId) => AddTextField("MusicBrainz/Album Id", musicBrainzAlbumId);

		public void SetMusicBrainzRecordingId(string musicBrainzRecordingId) => AddTextField("MusicBrainz/Track Id", musicBrainzRecordingId);

		public void SetAcoustIdFingerprint(string acoustIdFingerprint) => AddTextField("Acoustid/Fingerprint", acoustIdFingerprint);

		public void SetAcoustId(string acoustId) => AddTextField("Acoustid/Id", acoustId);

		public void SetAccurateRipId(string accurateRipId) => AddTextField("AccurateRipDiscID", accurateRipId);

		/// <summary>
		/// Replaces the stored reference rather than copying the list, so the caller's list becomes
		/// the tag's picture list.
		/// </summary>
		public void SetPictures(List<ImPictureFrame> pictures) => InternalPictures = pictures;

		public void SetDiscogsReleaseId(string id) => AddTextField("Discogs/Release Id", id);

		public void SetDiscogsArtistId(string id) => AddTextField("Discogs/Artist Id", id);

		public void SetCdSubtitle(string id) => AddTextField("CD Subtitle", id);


		public List<PlainTagFrame> Frames
		{
			get
			{
				// A new list is built on every read, so adding to or removing from the result does
				// not change Descriptors.
				List<PlainTagFrame> smFrames = new();

				foreach (AsfDescriptor descriptor in Descriptors)
				{
					// Each descriptor gives one frame in stored order, duplicates included, with
					// its value turned to text through ToString.
					smFrames.Add(new(descriptor.Name, descriptor.ToString(), false));
				}

				return smFrames;
			}
		}

		#endregion
	}
}
