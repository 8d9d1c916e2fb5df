/*
 * Keeps the keyed text entries read from a WAVE file's tag list and exposes them as typed
 * properties and setters. LoadFromStream walks the stream field by field with WaveCommentField and
 * stops at the list bound, at a failed field, or at a cue or LIST key. SaveToStream writes back
 * only fields that exist. Getters take the first field with a key and return its text as a string,
 * number, track pair or date. Setters go through setStringContent, which adds, updates or removes
 * that first match. Custom fields 1 to 10 can be redirected to other keys by the mapper, which is
 * passed to the constructor or bound later.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Models;
using ZalreLia.Abstractions.Types;

namespace ZalreLia.TagFormats.Wave
{
	/// <summary>
	/// Every lookup in this class is by exact, case-sensitive key, and the first matching field in
	/// list order wins.
	/// </summary>
	public class WaveTag : Interfaces.IBaseTag, ITagPropertyGetter, ITagPropertySetter, ITagDictionary
	{
		#region Member Variables

		/// <summary>
		/// Set by LoadFromStream when a field header has a bad size; fields read before that one
		/// stay in the list.
		/// </summary>
		public bool Error { get; set; }

		public long OffsetInStream
		{
			get { return this.offsetInStream; }
		}
		private IIMTagSettings iimTagSettings;
		private ICustomFieldMapper customFieldMapper;
		
		/// <summary>
		/// Byte length of the tag list, used by LoadFromStream as its bound, so it has to be set
		/// before loading. With SeekOrigin.Begin, a value of 0 or 1 lets no field be read.
		/// </summary>
		public long LISTSize { get; set; }

		/// <summary>
		/// Position where the last LoadFromStream stopped, cut to int.
		/// </summary>
		private int endPosition;
		/// <summary>
		/// Returns the live list, so changes made through it affect saving and every getter.
		/// </summary>
		public List<WaveCommentField> Fields
		{
			get { return this.fields; }
		}
		private List<WaveCommentField> fields = new List<WaveCommentField>();

		/// <summary>
		/// Holds the offset as passed to LoadFromStream, which is an absolute position only when
		/// the seek origin is Begin.
		/// </summary>
		private int offsetInStream;

		#endregion

		/// <summary>
		/// Leaves settings and mapper null until BindInterfaces is called; until then the custom
		/// getters and setters use only the HCF keys.
		/// </summary>
		public WaveTag()
		{
		
		}

		public WaveTag(IIMTagSettings iimTagSettings, ICustomFieldMapper customFieldMapper)
		{
			this.iimTagSettings = iimTagSettings;
			this.customFieldMapper = customFieldMapper;
		}

		/// <summary>
		/// Replaces both references, for a tag built with the parameterless constructor.
		/// </summary>
		public void BindInterfaces(IIMTagSettings iimTagSettings, ICustomFieldMapper customFieldMapper)
		{
			this.iimTagSettings = iimTagSettings;
			this.customFieldMapper = customFieldMapper;
		}

		public void LoadFromStream(Stream stream, string filename, SeekOrigin seekOrigin = SeekOrigin.Current, int offset=0)
		{
			// Clearing first means a reload replaces earlier results instead of appending to them.
			this.fields.Clear();
            this.offsetInStream = offset;
			// Starting at -1 lets the first pass run; after that the loop stops as soon as a pass
			// leaves the position unchanged.
			int lastStreamPos = -1;
			stream.Seek(offset, seekOrigin);
			Error = false;
			// The loop also needs at least two bytes left in the stream, and it stops one byte
			// before offset + LISTSize.
			while (stream.Position < (stream.Length - 1) && lastStreamPos != stream.Position 
				&& stream.Position < (offset + LISTSize - 1))
			{
				lastStreamPos = (int)stream.Position;
				WaveCommentField waveCommentField = new WaveCommentField();
				waveCommentField.LoadFromStream(stream);
				// A failed field ends the walk and is not added.
				if (waveCommentField.Error)
				{
					Error = true;
					break;
				}
				if (waveCommentField.Key == "cue " || waveCommentField.Key == "LIST")
				{
					// A cue or LIST key means the walk has reached another chunk. The stream is
					// stepped back by this field's FrameSize plus seven, and loading stops without
					// adding the field.
					stream.Position = stream.Position - waveCommentField.FrameSize - 7;
					break;
				}
				string lowerValue = waveCommentField.Key.ToLower();
				// Any key containing smp, in any letter case, moves the stream to offset +
				// LISTSize, the end of the list area. The field itself is still added and the pad
				// check below still runs.
				if (lowerValue.IndexOf("smp") > -1 || lowerValue == "smpl")
				{
					stream.Position = (offset + LISTSize);
				}
				// Fields with an empty key are dropped.
				if (!string.IsNullOrEmpty(waveCommentField.Key))
					fields.Add(waveCommentField);
				// At most one zero byte is consumed per pass; a non-zero byte is put back to be
				// read as the start of the next key.
				int nextByte = stream.ReadByte();
                // -----------------------------------
                // some Wave files have extra zero bytes before the LIST field with an uneven number
                // of characters in the last field. Check, and if present, step to the next byte
                // that is not zero.
                // ----------------------------------
                if (nextByte != 0)
                    stream.Position = stream.Position - 1;
			}
			this.endPosition = (int)stream.Position;
		}

		public void SaveToStream(Stream stream)
		{
			// Fields are written in list order, and those whose Exists is false are skipped.
			foreach (WaveCommentField waveCommentField in this.fields)
			{
				if (waveCommentField.Exists)
					waveCommentField.SaveToStream(stream);
			}
		}

		public bool Exists
		{
			// True as soon as the list holds any field, even one with empty content.
			get { return this.fields.Count > 0; }
		}

		public string Name
		{
			get { return "WAVE"; }
		}

		public string Version
		{
			get { return "N/A"; }
		}
		
		public long Size
		{
			get {
				// Starts at 4 bytes before any field, then adds the FrameSize of each existing
				// field.
				int size = 4;
				foreach (WaveCommentField waveCommentField in this.fields)
				{
					if (waveCommentField.Exists)
						size += (int)waveCommentField.FrameSize;
				}
				return size;
			}
		}

		public void CopyFrom(WaveTag source)
		{
			// Appends copies of every source field, empty ones included, without clearing this
			// list. A key present in both lists ends up twice, and the getters return the earlier
			// copy.
			foreach (WaveCommentField waveCommentField in source.Fields)
			{
				WaveCommentField newField = new WaveCommentField();
				newField.Key = waveCommentField.Key;
				newField.Content = waveCommentField.Content;
				this.fields.Add(newField);
			}
		}

		public void CopyNeededFields(WaveTag source)
		{
			// Appends only fields whose IsCopyNeeded is true: SBTR and keys outside the known
			// list, such as the HCF custom keys.
			foreach (WaveCommentField waveCommentField in source.Fields)
			{
				if (waveCommentField.IsCopyNeeded)
				{
					WaveCommentField newField = new WaveCommentField{Key= waveCommentField.Key, Content=waveCommentField.Content};
					this.fields.Add(newField);
				}
			}
		}

		public void Clear()
		{
			this.fields.Clear();
		}

		/// <summary>
		/// Removes only the first field with the key; a duplicate further down the list stays.
		/// </summary>
		void deleteField(string key)
		{
			WaveCommentField waveCommentField = this.fields.FirstOrDefault(k => k.Key == key);
			if (waveCommentField != null)
				this.fields.Remove(waveCommentField);
		}

		/// <summary>
		/// Removes the first field for each key that the getters read as a number, date or track
		/// pair.
		/// </summary>
		public void ClearWaveIntegerTags()
		{
			deleteField("ICRD");
			deleteField("IRTD");
			deleteField("RELT");
            deleteField("QUAL");
            deleteField("RECY");
            deleteField("TRKN");
            deleteField("DISC");
			deleteField("OBSC");
		}

		string getString(string key)
		{
			// Returns the first match's content, or an empty string when the key is absent.
			WaveCommentField waveCommentField = this.fields.FirstOrDefault(k => k.Key == key);
			if (waveCommentField != null)
				return waveCommentField.Content;
			return string.Empty;
		}

		int getInt(string key)
		{
			WaveCommentField waveCommentField = this.fields.FirstOrDefault(k => k.Key == key);
			if (waveCommentField != null)
			{
				// A missing key gives -1, but a present key whose text does not parse gives 0,
				// because TryParse sets val to 0 on failure. For example, "0007" gives 7.
				int val = -1;
				int.TryParse(waveCommentField.Content, out val);
				return val;
			}
			return -1;
		}

		/// <summary>
		/// The second key, a user-mapped key, is read first, as the setters write there; the
		/// default key is read when it is missing or empty.
		/// </summary>
		string getCustom(string key, string key2 = "")
		{
			// An empty mapped key goes straight to the default key. For example, a mapped key
			// holding "" falls back to the HCF content.
			WaveCommentField waveCommentField = string.IsNullOrEmpty(key2) ? null : this.fields.FirstOrDefault(k => k.Key == key2);
			string val = string.Empty;
			if (waveCommentField != null)
				val = waveCommentField.Content;
			if (string.IsNullOrEmpty(val))
			{
				waveCommentField = this.fields.FirstOrDefault(k => k.Key == key);
				val = waveCommentField == null ? string.Empty : waveCommentField.Content;
			}
			return val;
		}

		ImTrackNumber getTrack(string key)
		{
			// A missing key gives -1 for both Current and Total; otherwise ImTrackNumber.Populate
			// parses the text.
			WaveCommentField waveCommentField = this.fields.FirstOrDefault(k => k.Key == key);
			if (waveCommentField != null)
			{
				ImTrackNumber val = new ImTrackNumber();
				val.Populate(waveCommentField.Content);
				return val;
			}
			return new ImTrackNumber{Current=-1, Total=-1};
		}

		ImDate getDate(string key)
		{
			WaveCommentField waveCommentField = this.fields.FirstOrDefault(k => k.Key == key);
			if (waveCommentField != null)
			{
				ImDate val = new ImDate();
				val.Populate(waveCommentField.Content);
				return val;
			}
			// A missing key gives a fresh default ImDate rather than null.
			return new ImDate();
		}

#region Properties

		public string Artist
		{
			get { return this.getString("IART"); }
		}

		public string Title
		{
			get { return this.getString("INAM"); }
		}

		public string Album
		{
			get { return this.getString("IPRD"); }
		}

		public string Comment
		{
			get { return this.getString("ICMT"); }
		}

		public string Genre
		{
			get { return this.getString("IGNR"); }
		}

		public string ISRC
		{
			get { return this.getString("ISRC"); }
		}

		public string Lyrics
		{
			get { return this.getString("LYRI"); }
		}

		public string Subtitle
		{
			get { return this.getString("SUBT"); }
		}

		public string AlbumArtist
		{
			get { return this.getString("IAAR"); }
		}

		public string Remix
		{
			get { return this.getString("REMX"); }
		}

		public string ArtistSortOrder
		{
			get { return this.getString("ARTS"); }
		}

		public string AlbumSortOrder
		{
			get { return this.getString("ALBS"); }
		}

		public string TitleSortOrder
		{
			get { return this.getString("TITS"); }
		}

		public string BandOrchestra
		{
			get { return this.getString("BAOR"); }
		}

		public string Biography
		{
			get { return this.getString("BIOG"); }
		}

		public string Bpm
		{
			get { return this.getString("IBPM"); }
		}

		public string Composer
		{
			get { return this.getString("IMUS"); }
		}

		public string Conductor
		{
			get { return this.getString("COND"); }
		}

		public string Copyright
		{
			get { return this.getString("ICOP"); }
		}

		public string EncodedBy
		{
			get { return this.getString("ITCH"); }
		}

		public string Lyricist
		{
			get { return this.getString("IWRI"); }
		}

		public string Mood
		{
			get { return this.getString("MOOD"); }
		}

		public string OriginalFilename
		{
			get { return this.getString("ORFN"); }
		}

		public string Preference
		{
			get { return this.getString("PREF"); }
		}

		public string Publisher
		{
			get { return this.getString("ICMS"); }
		}

		public string Situation
		{
			get { return this.getString("SITU"); }
		}

		public string Studio
		{
			get { return this.getString("ISTD"); }
		}

		public string Tempo
		{
			get { return this.getString("TMPO"); }
		}

		public string OriginalTitle
		{
			get { return this.getString("ORTI"); }
		}

		public string OriginalArtist
		{
			get { return this.getString("ORAR"); }
		}

		public string ArtistUrl
		{
			get { return this.getString("WART"); }
		}

		public string AudioFileUrl
		{
			get { return this.getString("WAFL"); }
		}

		public string OriginalLyricist
		{
			get { return this.getString("OLYR"); }
		}

		public string Language
		{
			get { return this.getString("ILNG"); }
		}

		public string PartOfSeries
		{
			get { return this.getString("PAOS"); }
		}

		public string Subtracks
		{
			get { return this.getString("SBTR"); }
		}

		public int CurrentTrack
		{
			get
			{
				// Reads TRKN first and falls back to ITRK when TRKN gives 0 or less, which
				// includes the -1 of a missing field; TotalTracks does the same.
				int val = this.getTrack("TRKN").Current;
				if (val <= 0)
					val = this.getTrack("ITRK").Current;
				return val;
			}
		}

		public int TotalTracks
		{
			get
			{
				int val = this.getTrack("TRKN").Total;
				if (val <= 0)
					val = this.getTrack("ITRK").Total;
				return val;
			}
		}

		public int CurrentCd
		{
			get
			{
				// DISC has no fallback key, so a missing field gives -1 here and in TotalCds.
				return this.getTrack("DISC").Current;
			}
		}

		public int TotalCds
		{
			get
			{
				return this.getTrack("DISC").Total;
			}
		}

		public int Rating
		{
			get { return this.getInt("IRTD"); }
		}

		public IEnumerable<IId3V2POPMFrame> Ratings
		{
			// Returns null rather than an empty sequence.
			get { return null; }
		}

		public int Obscure
		{
			get { return this.getInt("OBSC"); }
		}

		public ReleaseTypes ReleaseType
		{
			// A missing field gives -1, which the byte cast turns into 255 in an unchecked context
			// before the enum cast. Unparsable text gives 0. Quality works the same way.
			get { return (ReleaseTypes)(byte)this.getInt("RELT"); }
		}

		public TrackQuality Quality
		{
			get { return (TrackQuality)(byte)this.getInt("QUAL"); }
		}

		public string AlbumSubtitle
		{
			get { return this.getString("ALSU"); }
		}

		public string Media
		{
			get { return this.getString("IMED"); }
		}

		public string SoftwareSettings
		{
			get { return this.getString("ISFT"); }
		}

		public string AlbumArtistSortOrder
		{
			get { return this.getString("AARS"); }
		}

		public string CustomTagField1
		{
			get 
			{
				// Reads the mapped key first when a mapper exists, then HCF1. The other nine
				// custom getters follow the same pattern, with HCFX for the tenth.
				if (this.customFieldMapper != null)
					return this.getCustom("HCF1", this.customFieldMapper.CustomFieldMap1);
				return this.getCustom("HCF1", "");
			}
		}

		public string CustomTagField2
		{
			get 
			{
				if (this.customFieldMapper != null)
					return this.getCustom("HCF2", this.customFieldMapper.CustomFieldMap2);
				return this.getCustom("HCF2", "");
			}
		}

		public string CustomTagField3
		{
			get 
			{
				if (this.customFieldMapper != null)
					return this.getCustom("HCF3", this.customFieldMapper.CustomFieldMap3);
				return this.getCustom("HCF3", "");
			}
		}

		public string CustomTagField4
		{
			get 
			{
				if (this.customFieldMapper != null)
					return this.getCustom("HCF4", this.customFieldMapper.CustomFieldMap4);
				return this.getCustom("HCF4", "");
			}
		}

		public string CustomTagField5
		{
			get 
			{
				if (this.customFieldMapper != null)
					return this.getCustom("HCF5", this.customFieldMapper.CustomFieldMap5);
				return this.getCustom("HCF5", "");
			}
		}

		public string CustomTagField6
		{
			get 
			{
				if (this.customFieldMapper != null)
					return this.getCustom("HCF6", this.customFieldMapper.CustomFieldMap6);
				return this.getCustom("HCF6", "");
			}
		}

		public string CustomTagField7
		{
			get 
			{
				if (this.customFieldMapper != null)
					return this.getCustom("HCF7", this.customFieldMapper.CustomFieldMap7);
				return this.getCustom("HCF7", "");
			}
		}

		public string CustomTagField8
		{
			get 
			{
				if (this.customFieldMapper != null)
					return this.getCustom("HCF8", this.customFieldMapper.CustomFieldMap8);
				return this.getCustom("HCF8", "");
			}
		}

		public string CustomTagField9
		{
			get 
			{
				if (this.customFieldMapper != null)
					return this.getCustom("HCF9", this.customFieldMapper.CustomFieldMap9);
				return this.getCustom("HCF9", "");
			}
		}

		public string CustomTagField10
		{
			get 
			{
				if (this.customFieldMapper != null)
					return this.getCustom("HCFX", this.customFieldMapper.CustomFieldMap10);
				return this.getCustom("HCFX", "");
			}
		}

		public string InitialKey
		{
			get { return this.getString("TKEY"); }
		}

		public string Albumversion
		{
			get { return this.getString("ALVE"); }
		}

		public string ContentGroupDescription
		{
			get { return this.getString("CGDE"); }
		}

		public string CommercialUrl
		{
			get { return this.getString("WCOM"); }
		}

		public string RadioStationUrl
		{
			get { return this.getString("WRST"); }
		}

		public string PublisherUrl
		{
			get { return this.getString("WPUB"); }
		}

		public string InvolvedPeoples
		{
			get { return this.getString("TIPL"); }
		}

		public string MusicianCreditsList
		{
			get { return this.getString("TMCL"); }
		}

		public string Owner
		{
			get { return this.getString("OWNE"); }
		}

		public string ProducedNotice
		{
			get { return this.getString("IPRO"); }
		}

		public string CatalogNumber
		{
			get { return this.getString("CATN"); }
		}

		public string MultipleArtists
		{
			get { return this.getString("MART"); }
		}

		public ImDate OriginalRecordingDate
		{
			get { return this.getDate("ORGY"); }
		}

		public ImDate RecordingDate
		{
			get { return this.getDate("RECY"); }
		}

		public ImDate TaggingTime
		{
			get { return this.getDate("TDTG"); }
		}

		public ImDate ReleaseDate
		{
			get { return this.getDate("ICRD"); }
		}

		public string Puid
		{
			get { return this.getString("PUID"); }
		}

		public string MusicBrainzArtistId
		{
			// These identifiers are not stored in this tag and always read as empty.
			get { return string.Empty; }
		}
		
		public string MusicBrainzAlbumId
		{
			get { return string.Empty; }
		}
		
		public string MusicBrainzRecordingId
		{
			get { return string.Empty; }
		}

		public string AcoustIdFingerprint
		{
			get { return string.Empty; }
		}

		public string AcoustId
		{
			get { return string.Empty; }
		}
		
		public string AccurateRipId
		{
			get { return string.Empty; }
		}
		
		public List<ImPictureFrame> Pictures
		{
			// Returns a new empty list on each call, so items added to it are not kept.
			get { return new List<ImPictureFrame>(); }
		}

#endregion

		void setStringContent(string key, string content)
		{
			// Null or empty content removes the first field with the key. Otherwise the first
			// match is updated in place, or a new field is appended at the end.
			WaveCommentField waveCommentField = this.fields.FirstOrDefault(k => k.Key == key);
			if (string.IsNullOrEmpty(content))
			{
				if (waveCommentField != null)
					this.fields.Remove(waveCommentField);
			}
			else
			{
				if (waveCommentField != null)
					waveCommentField.Content = content;
				else
				{
					waveCommentField = new WaveCommentField{Key=key, Content=content};
					fields.Add(waveCommentField);
				}
			}
		}

		void setIntContent(string key, int content)
		{
			// Pads to at least four digits: 7 becomes "0007", 2023 stays "2023", -5 becomes
			// "-0005". The text is never empty, so an int setter always keeps or creates the
			// field, even for 0.
			setStringContent(key, string.Format("{0:0000}", content));
		}

		public void SetArtist(string artist)
		{
			this.setStringContent("IART", artist);
		}

		public void SetTitle(string title)
		{
			this.setStringContent("INAM", title);
		}

		public void SetAlbum(string album)
		{
			this.setStringContent("IPRD", album);
		}

		public void SetComment(string comment)
		{
			this.setStringContent("ICMT", comment);
		}

		public void SetGenre(string genre)
		{
			this.setStringContent("IGNR", genre);
		}

		public void SetISRC(string isrc)
		{
			this.setStringContent("ISRC", isrc);
		}

		public void SetLyrics(string lyrics)
		{
			this.setStringContent("LYRI", lyrics);
		}

		public void SetSubtitle(string subtitle)
		{
			this.setStringContent("SUBT", subtitle);
		}

		public void SetAlbumArtist(string albumArtist)
		{
			this.setStringContent("IAAR", albumArtist);
		}

		public void SetRemix(string remix)
		{
			this.setStringContent("REMX", remix);
		}

		public void SetArtistSortOrder(string artistSortOrder)
		{
			this.setStringContent("ARTS", artistSortOrder);
		}

		public void SetAlbumSortOrder(string albumSortOrder)
		{
			this.setStringContent("ALBS", albumSortOrder);
		}

		public void SetTitleSortOrder(string titleSortOrder)
		{
			this.setStringContent("TITS", titleSortOrder);
		}

		public void SetBandOrchestra(string bandOrchestra)
		{
			this.setStringContent("BAOR", bandOrchestra);
		}

		public void SetBiography(string biography)
		{
			this.setStringContent("BIOG", biography);
		}

		public void SetBpm(string bpm)
		{
			this.setStringContent("IBPM", bpm);
		}

		public void SetComposer(string composer)
		{
			this.setStringContent("IMUS", composer);
		}

		public void SetConductor(string conductor)
		{
			this.setStringContent("COND", conductor);
		}

		public void SetCopyright(string copyright)
		{
			this.setStringContent("ICOP", copyright);
		}

		public void SetEncodedBy(string encodedBy)
		{
			this.setStringContent("ITCH", encodedBy);
		}

		public void SetLyricist(string lyricist)
		{
			this.setStringContent("IWRI", lyricist);
		}

		public void SetMood(string mood)
		{
			this.setStringContent("MOOD", mood);
		}

		public void SetOriginalFilename(string originalFilename)
		{
			this.setStringContent("ORFN", originalFilename);
		}

		public void SetPreference(string preference)
		{
			this.setStringContent("PREF", preference);
		}

		public void SetPublisher(string publisher)
		{
			this.setStringContent("ICMS", publisher);
		}

		public void SetSituation(string situation)
		{
			this.setStringContent("SITU", situation);
		}

		public void SetStudio(string studio)
		{
			this.setStringContent("ISTD", studio);
		}

		public void SetTempo(string tempo)
		{
			this.setStringContent("TMPO", tempo);
		}

		public void SetOriginalTitle(string originalTitle)
		{
			this.setStringContent("ORTI", originalTitle);
		}

		public void SetOriginalArtist(string originalArtist)
		{
			this.setStringContent("ORAR", originalArtist);
		}

		public void SetArtistUrl(string artistUrl)
		{
			this.setStringContent("WART", artistUrl);
		}

		public void SetAudioFileUrl(string audioFileUrl)
		{
			this.setStringContent("WAFL", audioFileUrl);
		}

		public void SetOriginalLyricist(string originalLyricist)
		{
			this.setStringContent("OLYR", originalLyricist);
		}

		public void SetLanguage(string language)
		{
			this.setStringContent("ILNG", language);
		}

		public void SetPartOfSeries(string partOfSeries)
		{
			this.setStringContent("PAOS", partOfSeries);
		}

		public void SetSubtracks(string subtracks)
		{
			this.setStringContent("SBTR", subtracks);
		}

		public void SetTrack(ImTrackNumber track)
		{
			// The text comes from ContentAsString with the bound settings, which are null when
			// none were given. An empty result removes TRKN.
			this.setStringContent("TRKN", track.ContentAsString(this.iimTagSettings));
		}

		public void SetCD(ImTrackNumber cd)
		{
			this.setStringContent("DISC", cd.ContentAsString(this.iimTagSettings));
		}

		public void SetRating(IEnumerable<IId3V2POPMFrame> ratings)
		{
			// Only the first rating is stored, as a four-digit number; an empty sequence removes
			// IRTD.
			if (ratings.Any())
			{
				this.setIntContent("IRTD", ratings.First().Rating);
			}
			else
			{
				this.setStringContent("IRTD", string.Empty);
			}
		}

		public void SetObscure(int obscure)
		{
			this.setIntContent("OBSC", obscure);
		}

		public void SetReleaseType(ReleaseTypes releaseType)
		{
			this.setIntContent("RELT", (int)releaseType);
		}

		public void SetQuality(TrackQuality quality)
		{
			this.setIntContent("QUAL", (int)quality);
		}

		public void SetAlbumSubtitle(string albumSubtitle)
		{
			this.setStringContent("ALSU", albumSubtitle);
		}

		public void SetMedia(string media)
		{
			this.setStringContent("IMED", media);
		}

		public void SetSoftwareSettings(string softwareSettings)
		{
			this.setStringContent("ISFT", softwareSettings);
		}

		public void SetAlbumArtistSortOrder(string albumArtistSortOrder)
		{
			this.setStringContent("AARS", albumArtistSortOrder);
		}

		/// <summary>
		/// When a mapped key is set, the value is written only under that key, not under HCF1. The
		/// getter reads the mapped key first and only then HCF1.
		/// </summary>
		public void SetCustomTagField1(string customTagField1)
		{
			string fieldName = "HCF1";
			if (this.customFieldMapper != null && !string.IsNullOrEmpty(this.customFieldMapper.CustomFieldMap1))
				fieldName = this.customFieldMapper.CustomFieldMap1;
			this.setStringContent(fieldName, customTagField1);
		}

		public void SetCustomTagField2(string customTagField2)
		{
			string fieldName = "HCF2";
			if (this.customFieldMapper != null && !string.IsNullOrEmpty(this.customFieldMapper.CustomFieldMap2))
				fieldName = this.customFieldMapper.CustomFieldMap2;
			this.setStringContent(fieldName, customTagField2);
		}

		public void SetCustomTagField3(string customTagField3)
		{
			string fieldName = "HCF3";
			if (this.customFieldMapper != null && !string.IsNullOrEmpty(this.customFieldMapper.CustomFieldMap3))
				fieldName = this.customFieldMapper.CustomFieldMap3;
			this.setStringContent(fieldName, customTagField3);
		}

		public void SetCustomTagField4(string customTagField4)
		{
			string fieldName = "HCF4";
			if (this.customFieldMapper != null && !string.IsNullOrEmpty(this.customFieldMapper.CustomFieldMap4))
				fieldName = this.customFieldMapper.CustomFieldMap4;
			this.setStringContent(fieldName, customTagField4);
		}

		public void SetCustomTagField5(string customTagField5)
		{
			string fieldName = "HCF5";
			if (this.customFieldMapper != null && !string.IsNullOrEmpty(this.customFieldMapper.CustomFieldMap5))
				fieldName = this.customFieldMapper.CustomFieldMap5;
			this.setStringContent(fieldName, customTagField5);
		}

		public void SetCustomTagField6(string customTagField6)
		{
			string fieldName = "HCF6";
			if (this.customFieldMapper != null && !string.IsNullOrEmpty(this.customFieldMapper.CustomFieldMap6))
				fieldName = this.customFieldMapper.CustomFieldMap6;
			this.setStringContent(fieldName, customTagField6);
		}

		public void SetCustomTagField7(string customTagField7)
		{
			string fieldName = "HCF7";
			if (this.customFieldMapper != null && !string.IsNullOrEmpty(this.customFieldMapper.CustomFieldMap7))
				fieldName = this.customFieldMapper.CustomFieldMap7;
			this.setStringContent(fieldName, customTagField7);
		}

		public void SetCustomTagField8(string customTagField8)
		{
			string fieldName = "HCF8";
			if (this.customFieldMapper != null && !string.IsNullOrEmpty(this.customFieldMapper.CustomFieldMap8))
				fieldName = this.customFieldMapper.CustomFieldMap8;
			this.setStringContent(fieldName, customTagField8);
		}

		public void SetCustomTagField9(string customTagField9)
		{
			string fieldName = "HCF9";
			if (this.customFieldMapper != null && !string.IsNullOrEmpty(this.customFieldMapper.CustomFieldMap9))
				fieldName = this.customFieldMapper.CustomFieldMap9;
			this.setStringContent(fieldName, customTagField9);
		}

		public void SetCustomTagField10(string customTagField10)
		{
			string fieldName = "HCFX";
			if (this.customFieldMapper != null && !string.IsNullOrEmpty(this.customFieldMapper.CustomFieldMap10))
				fieldName = this.customFieldMapper.CustomFieldMap10;
			this.setStringContent(fieldName, customTagField10);
		}

		public void SetInitialKey(string initialKey)
		{
			this.setStringContent("TKEY", initialKey);
		}

		public void SetAlbumversion(string albumversion)
		{
			this.setStringContent("ALVE", albumversion);
		}

		public void SetContentGroupDescription(string contentGroupDescription)
		{
			this.setStringContent("CGDE", contentGroupDescription);
		}

		public void SetCommercialUrl(string commercialUrl)
		{
			this.setStringContent("WCOM", commercialUrl);
		}

		public void SetRadioStationUrl(string radioStationUrl)
		{
			this.setStringContent("WRST", radioStationUrl);
		}

		public void SetPublisherUrl(string publisherUrl)
		{
			this.setStringContent("WPUB", publisherUrl);
		}

		public void SetInvolvedPeoples(string involvedPeoples)
		{
			this.setStringContent("TIPL", involvedPeoples);
		}

		public void SetMusicianCreditsList(string musicianCreditsList)
		{
			this.setStringContent("TMCL", musicianCreditsList);
		}

		public void SetOwner(string owner)
		{
			this.setStringContent("OWNE", owner);
		}

		public void SetProducedNotice(string producedNotice)
		{
			this.setStringContent("IPRO", producedNotice);
		}

		public void SetCatalogNumber(string catalogNumber)
		{
			this.setStringContent("CATN", catalogNumber);
		}

		public void SetMultipleArtists(string multipleArtists)
		{
			this.setStringContent("MART", multipleArtists);
		}

		public void SetOriginalRecordingDate(ImDate originalRecordingDate)
		{
			// Only the year is stored, padded to four digits, and getDate later reads it back
			// through ImDate.Populate; RECY and ICRD are set the same way.
			this.setIntContent("ORGY", originalRecordingDate.Year);
		}

		public void SetRecordingDate(ImDate recordingDate)
		{
			this.setIntContent("RECY", recordingDate.Year);
		}

		public void SetTaggingTime(ImDate taggingTime)
		{
			if (this.iimTagSettings != null && this.iimTagSettings.SaveTaggingTime)
				this.setStringContent("TDTG", ImTagHelpers.GetDateTimeStringForSave(taggingTime));
			else
				this.setStringContent("TDTG", ImTagHelpers.GetDateTimeStringForSave(taggingTime));
		}

		public void SetReleaseDate(ImDate releaseDate)
		{
			this.setIntContent("ICRD", releaseDate.Year);
		}

		/// <summary>
		/// This and the following setters do nothing, so those values are never written. The Puid
		/// getter can still return a PUID field loaded from a file.
		/// </summary>
		public void SetPuid(string puid)
		{
		}

		public void SetMusicBrainzArtistId(string musicBrainzArtistId)
		{
		}

		public void SetMusicBrainzAlbumId(string musicBrainzAlbumId)
		{
		}
		
		public void SetMusicBrainzRecordingId(string musicBrainzRecordingId)
		{
		}
		
		public void SetAcoustIdFingerprint(string acoustIdFingerprint)
		{
		}

		public void SetAcoustId(string acoustId)
		{
		}
		
		public void SetAccurateRipId(string accurateRipId)
		{
		}
		
		public void SetPictures(List<ImPictureFrame> pictures)
		{
		}

		public List<PlainTagFrame> Frames
		{
			get 
			{
				// Lists every field, empty content included, as key and text pairs in list order;
				// a new list is built on each read.
				List<PlainTagFrame> frames = new List<PlainTagFrame>();
				foreach (WaveCommentField waveCommentField in this.Fields)
				{
					frames.Add(new PlainTagFrame(waveCommentField.Key, waveCommentField.Content));
				}
				return frames;
			}
		}
	}
}
