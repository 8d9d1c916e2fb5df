/*
 * Reads, holds and writes an APE tag block (version 2000) as a list of text frames and picture
 * frames, and exposes it through named getters and Set methods. LoadFromStream treats the given
 * position as the end of a 32-byte footer. It uses the footer's size and flags to step back to the
 * optional header and the items, loads each item into _frameList, and then parses the H2_Rating
 * text into ratingsList. Getters match keys case-insensitively and often fall back from a plain
 * key to an H2_-prefixed key, while setters overwrite or append a text frame by key. SaveToStream
 * writes the header, the existing frames and the footer, with sizes computed from _frameList. The
 * settings and custom-field mapper stay null until BindInterfaces supplies them.
 */
namespace ZalreLia.TagFormats.APEv2
{
	using Abstractions.Helpers;
	using Abstractions.Interfaces;
	using Abstractions.Models;
	using Abstractions.Structs;
	using Abstractions.Types;
	using Interfaces;
	using ID3v2;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Text;

	/// <summary>
	/// One instance holds one tag: LoadFromStream replaces the frames and ratings but keeps the
	/// bound settings and mapper.
	/// </summary>
	public class APEv2Tag : IBaseTag, ITagPropertyGetter, ITagPropertySetter, ITagDictionary
	{
		#region Constants

		/// <summary>
		/// The header and footer share this 32-byte layout: 8 magic bytes, four little-endian int32
		/// values (version, size, item count, flags) and 8 reserved bytes.
		/// </summary>
		private const int APE_FOOTER_SIZE = 32;

		/// <summary>
		/// A footer whose first 8 bytes differ from this magic means no tag is present at that
		/// position.
		/// </summary>
		private const string APE_HEADER_FOOTER_NAME = "APETAGEX";

		#endregion

		#region Private Fields

		/// <summary>
		/// Holds text and image frames in load or insertion order; SaveToStream writes them in this
		/// order, and lookups take the first match.
		/// </summary>
		private readonly List<BaseTagField> _frameList = new List<BaseTagField>();

		/// <summary>
		/// Set true only after the items have been read; ClearTag resets it, and Size reports 0
		/// while it is false.
		/// </summary>
		private bool _tagExists;

		/// <summary>
		/// Taken from bit 0 of the header flags; the footer read leaves it as it is.
		/// </summary>
		private bool _readOnly;

		/// <summary>
		/// Read from flag bit 31 of the footer first, then overwritten by the header's flags when a
		/// header is read.
		/// </summary>
		private bool _hasHeader;

		private bool _hasFooter;

		/// <summary>
		/// True when the footer magic matches and the size field fits the stream; LoadFromStream
		/// reads nothing while it is false.
		/// </summary>
		private bool _validFooter;

		private bool _validHeader;

		/// <summary>
		/// Size field from the footer, then from the header. It covers the items and the footer but
		/// not the header, which is why a header sits _tagSize + 32 bytes before footerEnd.
		/// </summary>
		private int _tagSize;

		/// <summary>
		/// Item count from the footer or header; it is only an upper bound, because the item loop
		/// also stops at _itemsEnd.
		/// </summary>
		private int _numberOfItems;

		/// <summary>
		/// Stream position where the tag begins, as worked out by LoadFromStream and ReadHeader.
		/// </summary>
		private long _offsetInStream;

		/// <summary>
		/// Start of the footer, which is where item data must end.
		/// </summary>
		private long _itemsEnd;

		/// <summary>
		/// Kept from LoadFromStream for the readers; they are opened with leaveOpen, so disposing
		/// them does not close it.
		/// </summary>
		private Stream _stream;

		#endregion

		/// <summary>
		/// Rebuilt from the H2_Rating text only by convertRatings during LoadFromStream. SetRating
		/// changes the text but not this list, so Rating and Ratings show the loaded values until
		/// the next load.
		/// </summary>
		private readonly List<Id3V2POPMFrame> ratingsList = new List<Id3V2POPMFrame>();

		/// <summary>
		/// Settings passed to the rating and track-number helpers; null until BindInterfaces runs.
		/// </summary>
		private IIMTagSettings iimTagSettings;

		/// <summary>
		/// Supplies the alternative keys for the ten custom fields; the custom getters and setters
		/// check it for null.
		/// </summary>
		private ICustomFieldMapper customFieldMapper;

		#region Public Methods

		/// <summary>
		/// Copies every text frame of source by key through setString, so same-key frames are
		/// overwritten and new keys are appended; image frames are not copied.
		/// </summary>
		public void CopyFrom(APEv2Tag source)
		{
			foreach (var tagField in source._frameList)
			{
				if (tagField is APEv2TextFrame)
				{
					var textFrame = (APEv2TextFrame)tagField;

					setString(textFrame.Key, textFrame.Content);
				}
			}
		}

		/// <summary>
		/// Same as CopyFrom but limited to the source frames whose IsCopyNeeded is set.
		/// </summary>
		public void CopyNeededFields(APEv2Tag source)
		{
			foreach (var tagField in source._frameList)
			{
				if (tagField is APEv2TextFrame)
				{
					var textFrame = (APEv2TextFrame)tagField;
					if (textFrame.IsCopyNeeded)
						setString(textFrame.Key, textFrame.Content);
				}
			}
		}

		/// <summary>
		/// Blanks the content of every frame whose key contains H2_ anywhere; the frames stay in
		/// the list and other keys are untouched. Getters that fall back to an H2_ key then find it
		/// empty.
		/// </summary>
		public void Clear()
		{
			foreach (BaseTagField tagField in _frameList)
			{
				if (tagField.Key.IndexOf("H2_") != -1)
				{
					((APEv2TextFrame)tagField).Content = string.Empty;
				}
			}
		}

		/// <summary>
		/// Reads any key case-insensitively and returns an empty string when the key is absent.
		/// </summary>
		public string GetNamedTag(string key)
		{
			return GetStringOrDefault(key);
		}

		/// <summary>
		/// Turns H2_Rating text into rating frames. Example: "user1=196;128" gives EMail "user1"
		/// with rating 196 and EMail "" with rating 128. In the default unchecked context the byte
		/// cast keeps the low 8 bits, so 300 becomes 44.
		/// </summary>
		private void convertRatings()
		{
			ratingsList.Clear();
			var val = this.GetStringOrDefault("H2_Rating");
			if (!string.IsNullOrEmpty(val))
			{
				var rates = val.Split(';').ToList();
				foreach (var rate in rates)
				{
					// Splits at the first '=' only, so any further '=' stays in the rating text;
					// that text then fails to parse and the rating is 0.
					var index = rate.IndexOf('=');
					if (index != -1)
					{
						var email = rate.Substring(0, index);
						var raterate = rate.Substring(index + 1);
						int irate;
						// A failed parse leaves irate at 0, so a non-numeric rating is still
						// added, with rating 0.
						int.TryParse(raterate, out irate);
						var newRate = new Id3V2POPMFrame("POPM");
						newRate.EMail = email;
						newRate.Rating = (byte)irate;
						ratingsList.Add(newRate);
					}
					else
					{
						int irate;
						// A part without '=' becomes a rating with an empty EMail. An empty part,
						// from ";;" or a trailing ';', parses as nothing and adds a rating of 0.
						int.TryParse(rate, out irate);
						var newRate = new Id3V2POPMFrame("POPM");
						newRate.EMail = string.Empty;
						newRate.Rating = (byte)irate;
						ratingsList.Add(newRate);
					}
				}
			}
		}

		#endregion

		#region IBaseTag Members

		/// <summary>
		/// Store these before calling Rating, SetTrack or SetCD, which pass iimTagSettings on as it
		/// is.
		/// </summary>
		public void BindInterfaces(IIMTagSettings iimTagSettings, ICustomFieldMapper customFieldMapper)
		{
			this.iimTagSettings = iimTagSettings;
			this.customFieldMapper = customFieldMapper;
		}

		/// <summary>
		/// Example: a 10,000-byte stream loaded with SeekOrigin.End and offset 0, a size field of
		/// 200 and the header flag set. This gives footerEnd 10000, _itemsEnd 9968 and
		/// tagStartDistance 232; the header is read at 9768 and the items run from 9800 to 9968.
		/// </summary>
		public void LoadFromStream(Stream stream, string filename, SeekOrigin seekOrigin = SeekOrigin.Current, int offset = 0)
		{
			// Clearing the frames first means a load that finds no valid footer leaves no frames.
			_frameList.Clear();
			_stream = stream;
			// The position reached by this seek is taken as the end of the footer.
			_stream.Seek(offset, seekOrigin);

			// Steps back over the footer so that ReadFooter reads all of it and ends back at
			// footerEnd.
			_stream.Seek(-APE_FOOTER_SIZE, SeekOrigin.Current);

			ReadFooter();

			if (_validFooter)
			{
				long footerEnd = _stream.Position;
				_itemsEnd = footerEnd - APE_FOOTER_SIZE;
				// Computed as a long so that a size near int.MaxValue cannot wrap around in the
				// comparison.
				long tagStartDistance = _hasHeader ? (long)_tagSize + APE_FOOTER_SIZE : _tagSize;
				// A size below 32 cannot hold its own footer, and this test also catches negative
				// sizes. A start before position 0 means the size does not fit the stream. Either
				// case marks the footer invalid.
				if (_tagSize < APE_FOOTER_SIZE || tagStartDistance > footerEnd)
				{
					_validFooter = false;
				}
			}

			if (_validFooter)
			{
				if (_hasHeader)
				{
					// From footerEnd, going back _tagSize bytes reaches the first item, and 32
					// more bytes reaches the header, because the size field excludes the header.
					stream.Seek(-(_tagSize + APE_FOOTER_SIZE), SeekOrigin.Current);
					ReadHeader();
				}
				else
				{
					stream.Seek(-_tagSize, SeekOrigin.Current);
					// With no header, the tag starts at the first item.
					_offsetInStream = stream.Position;
				}

				// A header flag combined with a bad header magic stops loading here; ReadHeader
				// has already set _tagExists to false in that case.
				if (!_hasHeader || _validHeader)
				{
					ReadIndividualFields();
					_tagExists = true;
				}

			}
			// Runs even when no tag was found; H2_Rating is then absent and ratingsList ends up
			// empty.
			convertRatings();
		}

		/// <summary>
		/// Expects _stream at the header start and always leaves it at the first item. After a good
		/// header it gets there by reading 32 bytes; after a bad magic it seeks 8 back and 32
		/// forward. A good header replaces the size, count and flags taken from the footer.
		/// </summary>
		private void ReadHeader()
		{
			// ASCII decoding reads one byte per char, so ReadChars(8) consumes exactly 8 bytes;
			// leaveOpen keeps _stream usable after the reader is disposed.
			using (BinaryReader binReader = new BinaryReader(_stream, Encoding.ASCII, true))
			{
				var tag = new string(binReader.ReadChars(APE_HEADER_FOOTER_NAME.Length));

				if (tag == APE_HEADER_FOOTER_NAME)
				{
					// Subtracting 8 gives the header start, since only the magic has been read so
					// far.
					_offsetInStream = _stream.Position - 8;
					var version = binReader.ReadInt32();
					_tagExists = version == 2000;
					_tagSize = binReader.ReadInt32();
					_numberOfItems = binReader.ReadInt32();
					var flag = (uint)binReader.ReadInt32();
					// Bit 31 is read as the has-header flag, bit 30 goes into _hasFooter, and bit
					// 0 into _readOnly.
					_hasHeader = ((flag & 0x80000000) >> 31) == 1;
					_hasFooter = ((flag & 0x40000000) >> 30) == 1;
					_readOnly = (flag & 0x1) == 1;
					// Read only to move past the 8 reserved bytes.
					var reserved = binReader.ReadChars(8);
					_validHeader = true;
				}
				else
				{
					// These two seeks leave the stream where a full header read would have ended,
					// at the first item.
					_stream.Seek(-APE_HEADER_FOOTER_NAME.Length, SeekOrigin.Current);
					_stream.Seek(APE_FOOTER_SIZE, SeekOrigin.Current);
					_offsetInStream = _stream.Position;
					_tagExists = false;
					_validHeader = false;
				}
			}
		}

		/// <summary>
		/// Reads all 32 footer bytes even when the magic does not match, so the stream always ends
		/// at footerEnd. The size, count and flags are stored either way, but LoadFromStream acts
		/// on them only when _validFooter holds.
		/// </summary>
		private void ReadFooter()
		{
			using (BinaryReader binReader = new BinaryReader(_stream, Encoding.ASCII, true))
			{
				var tag = new string(binReader.ReadChars(APE_HEADER_FOOTER_NAME.Length));

				_validFooter = tag == APE_HEADER_FOOTER_NAME;
				var version = binReader.ReadInt32();
				_tagSize = binReader.ReadInt32();
				_numberOfItems = binReader.ReadInt32();
				var flag = (uint)binReader.ReadInt32();
				_hasHeader = ((flag & 0x80000000) >> 31) == 1;
				_hasFooter = ((flag & 0x40000000) >> 30) == 1;
				var reserved = binReader.ReadChars(8);
			}
		}

		/// <summary>
		/// Reads up to _numberOfItems items and stops early once the position reaches _itemsEnd,
		/// the footer start, so an oversized count does not start an item inside the footer.
		/// </summary>
		private void ReadIndividualFields()
		{
			for (int i = 0; i < _numberOfItems && _stream.Position < _itemsEnd; i++)
			{
				// Saved so that a picture item can be read again from its first byte.
				long pos = _stream.Position;
				APEv2TextFrame item = new APEv2TextFrame();
				item.LoadFromStream(_stream, false);

				// Each item is parsed as text first. A picture item is then read again from the
				// same start as an image frame, and its key becomes IMAGE, the key that Pictures
				// and SetPictures match.
				if (item.IsPicture)
				{
					_stream.Position = pos;
					var itemImage = new APEv2ImageFrame();
					itemImage.LoadFromStream(_stream, false);
					itemImage.Key = "IMAGE";
					_frameList.Add(itemImage);
				}
				else
				{
					// Text items with an empty key are dropped; their bytes are already consumed,
					// so the next pass starts at the following item.
					if (!string.IsNullOrEmpty(item.Key))
					{
						_frameList.Add(item);
					}
				}
			}
		}

		/// <summary>
		/// Uses a case-insensitive first match, so "ARTIST" and "Artist" find the same frame here;
		/// a missing key gives an empty string.
		/// </summary>
		private string GetStringOrDefault(string key)
		{
			var frame = _frameList.FirstOrDefault(k => k.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase));

			if (frame != null) return ((APEv2TextFrame)frame).Content;
			return string.Empty;
		}

		/// <summary>
		/// Returns -1 for a missing key or for text that is not a plain int, so a stored "-1" reads
		/// the same as an absent key.
		/// </summary>
		private int GetIntOrDefault(string key)
		{
			string val = GetStringOrDefault(key);
			int result;

			if (int.TryParse(val, out result)) return result;

			return -1;
		}

		/// <summary>
		/// Return an ImDate for the supplied key, otherwise
		/// returns an empty ImDate if the tag does not exists.
		/// </summary>
		/// <param name="key">The APEv2 tag key</param>
		/// <returns>An ImDate object</returns>
		private ImDate GetIMDateOrDefault(string key)
		{
			var val = GetStringOrDefault(key);
			if (!string.IsNullOrEmpty(val))
			{
				ImDate imDate = new ImDate();
				imDate.Populate(val);
				return imDate;
			}

			return new ImDate();
		}

		/// <summary>
		/// Return an ImTrackNumber structure for the supplied key,
		/// otherwise returns an empty structure if the tag does not exists.
		/// </summary>
		/// <param name="key">The APEv2 tag key</param>
		/// <returns>An ImTrackNumber structure</returns>
		private ImTrackNumber GetIMTrackNumberOrDefault(string key)
		{
			var val = GetStringOrDefault(key);

			if (!string.IsNullOrEmpty(val))
			{
				ImTrackNumber imTrackNumber = new ImTrackNumber();
				imTrackNumber.Populate(val);

				return imTrackNumber;
			}
			// The -1 values are the signal CurrentCd and TotalCds use to move on to their next
			// key.
			return new ImTrackNumber { Current = -1, Total = -1 };
		}

		/// <summary>
		/// Counts the footer and every existing frame but not the header, matching what the size
		/// field means on load; numItems counts the same frames. The size is computed rather than
		/// measured, so it matches the output only while each frame's SaveToStream writes the bytes
		/// counted here.
		/// </summary>
		private int calculateTagSize(out int numItems)
		{
			numItems = 0;

			//  Footer
			var size = APE_FOOTER_SIZE;

			foreach (var item in _frameList)
			{
				if (item is APEv2TextFrame)
				{
					if (item.Exists)
					{
						// Example: key Artist with content Abba gives 8 + 6 + 1 + 4 = 19. The
						// content counts its UTF-8 bytes, as written: "é" counts 2.
						var itemText = (APEv2TextFrame)item;
						//  written size is, 8 bytes for the item size and item flags,
						//  as well as one null byte at the end
						size += 8 + itemText.Key.Length + 1 + Encoding.UTF8.GetByteCount(itemText.Content);
						// Key.Length counts chars, which equals the byte count for keys in ASCII.
						numItems++;
					}
				}
				else if (item is APEv2ImageFrame)
				{
					var itemImg = (APEv2ImageFrame)item;
					if (itemImg.Exists)
					{
						// Example: a type name of 10 chars, an empty description and 5,000 picture
						// bytes add 8 + 10 + 1 + 0 + 1 + 5000 = 5020.
						var pictureTypeName = TagHelpers.PictureTypeDisplayName(itemImg.PictureType);
						//  written size is, 8 bytes for the item size and item flags,
						//  as well as one null byte at the end
						size += 8 + pictureTypeName.Length + 1 + Encoding.UTF8.GetByteCount(itemImg.Description) + 1 + itemImg.PictureData.Length;
						numItems++;
					}
				}
			}

			return size;
		}

		/// <summary>
		/// Writes 32 bytes at the stream's current position: the magic, version 2000, the size and
		/// item count from calculateTagSize, the flags, and 8 zero bytes.
		/// </summary>
		private void writeHeader(Stream stream)
		{
			// leaveOpen keeps the caller's stream open, and BinaryWriter writes each int32
			// little-endian, the byte order the readers expect.
			using (BinaryWriter batch = new BinaryWriter(stream, Encoding.UTF8, true))
			{
				// The magic contains only ASCII characters, so its UTF-8 bytes are the same as the
				// ASCII bytes writeFooter uses.
				byte[] headerName = Encoding.UTF8.GetBytes(APE_HEADER_FOOTER_NAME);
				batch.Write(headerName, 0, headerName.Length);

				//  Write the version
				var version = 2000;
				batch.Write(version);

				//  Calculate tag size and reserved size
				var numItems = 0;
				var size = calculateTagSize(out numItems);
				batch.Write(size);
				batch.Write(numItems);

				var flag = 0u;
				flag = flag | (1u << 31);    //    Flag: This tag does have a header
				flag = flag | (1u << 29);    //    Flag: This tag is the header
				batch.Write(flag);

				//  Reserved
				var reserved = 0;
				// Two int32 zeros fill the 8 reserved bytes, keeping the header at 32 bytes.
				batch.Write(reserved);
				batch.Write(reserved);
			}
		}

		/// <summary>
		/// Skips frames whose Exists is false, the same filter calculateTagSize applies, so the
		/// written count and size agree with the items written.
		/// </summary>
		private void writeIndividualFields(Stream stream)
		{
			foreach (var item in _frameList)
			{
				if (item is APEv2TextFrame)
				{
					var itemText = (APEv2TextFrame)item;
					if (itemText.Exists)
						itemText.SaveToStream(stream);
				}
				else if (item is APEv2ImageFrame)
				{
					var itemImg = (APEv2ImageFrame)item;
					if (itemImg.Exists)
						itemImg.SaveToStream(stream);
				}
			}
		}

		/// <summary>
		/// Uses the same layout and values as writeHeader except that bit 29 is left clear, which
		/// is what tells the footer apart from the header. The size is computed again and gives the
		/// same result, since _frameList does not change between the two calls.
		/// </summary>
		private void writeFooter(Stream stream)
		{
			using (BinaryWriter batch = new BinaryWriter(stream, Encoding.UTF8, true))
			{
				byte[] headerName = Encoding.ASCII.GetBytes(APE_HEADER_FOOTER_NAME);
				batch.Write(headerName, 0, headerName.Length);

				//  Write the version
				var version = 2000;
				batch.Write(version);

				//  Calculate tag size and reserved size
				var numItems = 0;
				var size = calculateTagSize(out numItems);
				batch.Write(size);
				batch.Write(numItems);

				var flag = 0u;
				flag = flag | (1u << 31);    //    Flag: This tag does have a header

				batch.Write(flag);

				//  Reserved
				var reserved = 0;
				batch.Write(reserved);
				batch.Write(reserved);
			}
		}

		/// <summary>
		/// The order header, items, footer is the layout LoadFromStream expects to walk back
		/// through from the end. The stream is left just after the footer, and _tagSize,
		/// _offsetInStream and _tagExists are not updated here.
		/// </summary>
		public void SaveToStream(Stream stream)
		{
			writeHeader(stream);
			writeIndividualFields(stream);
			writeFooter(stream);
		}

		/// <summary>
		/// Marks the tag absent so Size reports 0; the size, offset and flag fields keep their last
		/// loaded values.
		/// </summary>
		public void ClearTag()
		{
			_frameList.Clear();
			ratingsList.Clear();
			_tagExists = false;
		}

		#endregion IDvTag Members

		#region IBaseTag Properties

		/// <summary>
		/// The header start when a valid header was read, otherwise the position of the first item;
		/// it stays unchanged when no valid footer is found.
		/// </summary>
		public long OffsetInStream
		{
			get { return _offsetInStream; }
		}

		public bool Exists
		{
			get { return _tagExists; }
		}

		#endregion

		#region IDvTag-properties

		public string Name
		{
			get { return "APE"; }
		}

		public string Version
		{
			get { return "2.0"; }
		}

		/// <summary>
		/// Returns the stored size field, which excludes the header's 32 bytes, or 0 while Exists
		/// is false.
		/// </summary>
		public long Size
		{
			get
			{
				if (Exists)
					return _tagSize;
				return 0;
			}
		}

		public string Artist
		{
			get { return GetStringOrDefault("Artist"); }
		}

		public string Title
		{
			get { return GetStringOrDefault("Title"); }
		}

		public string Album
		{
			get { return GetStringOrDefault("Album"); }
		}

		public string Comment
		{
			get { return GetStringOrDefault("Comment"); }
		}

		public string Genre
		{
			get { return GetStringOrDefault("Genre"); }
		}

		public string ISRC
		{
			get { return GetStringOrDefault("ISRC"); }
		}

		/// <summary>
		/// Tries the plain key first, then the H2_ key when the first is missing or empty;
		/// SetLyrics writes only the plain key. Many getters below follow this same pattern.
		/// </summary>
		public string Lyrics
		{
			get
			{
				var val = GetStringOrDefault("Lyrics");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_Lyrics");
				}
				return val;
			}
		}

		public string Subtitle
		{
			get { return GetStringOrDefault("Subtitle"); }
		}

		public string AlbumArtist
		{
			get
			{
				var val = GetStringOrDefault("AlbumArtist");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_AlbumArtist");
				}
				return val;
			}
		}

		public string Remix
		{
			get
			{
				var val = GetStringOrDefault("Remix");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_Remix");
				}
				return val;
			}
		}

		public string ArtistSortOrder
		{
			get
			{
				var val = GetStringOrDefault("ArtistSortOrder");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_ArtistSortOrder");
				}
				return val;
			}
		}

		public string AlbumSortOrder
		{
			get
			{
				var val = GetStringOrDefault("AlbumSortOrder");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_AlbumSortOrder");
				}
				return val;
			}
		}

		public string TitleSortOrder
		{
			get
			{
				var val = GetStringOrDefault("TitleSortOrder");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_TitleSortOrder");
				}
				return val;
			}
		}

		public string BandOrchestra
		{
			get
			{
				var val = GetStringOrDefault("BandOrchestra");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_BandOrchestra");
				}
				return val;
			}
		}

		/// <summary>
		/// Reads the Bibliography key, which is the key SetBiography writes.
		/// </summary>
		public string Biography
		{
			get { return GetStringOrDefault("Bibliography"); }
		}

		/// <summary>
		/// Tries BPM, then MM/BPM, then WM/BPM in that order; SetBpm writes only BPM.
		/// </summary>
		public string Bpm
		{
			get
			{
				var val = GetStringOrDefault("BPM");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("MM/BPM");
				}
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("WM/BPM");
				}
				return val;
			}
		}

		public string Composer
		{
			get { return GetStringOrDefault("Composer"); }
		}

		public string Conductor
		{
			get { return GetStringOrDefault("Conductor"); }
		}

		public string Copyright
		{
			get { return GetStringOrDefault("Copyright"); }
		}

		public string EncodedBy
		{
			get
			{
				var val = GetStringOrDefault("EncodedBy");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_EncodedBy");
				}
				return val;
			}
		}

		public string Lyricist
		{
			get
			{
				var val = GetStringOrDefault("Lyricist");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_Lyricist");
				}
				return val;
			}
		}

		public string Mood
		{
			get
			{
				var val = GetStringOrDefault("Mood");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_Mood");
				}
				return val;
			}
		}

		public string OriginalFilename
		{
			get
			{
				var val = GetStringOrDefault("OriginalFilename");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_OriginalFilename");
				}
				return val;
			}
		}

		public string Preference
		{
			get
			{
				var val = GetStringOrDefault("Preference");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_Preference");
				}
				return val;
			}
		}

		public string Publisher
		{
			get { return GetStringOrDefault("Publisher"); }
		}

		public string Situation
		{
			get
			{
				var val = GetStringOrDefault("Situation");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_Situation");
				}
				return val;
			}
		}

		/// <summary>
		/// Stored under the key "Record Location", the same key SetStudio uses.
		/// </summary>
		public string Studio
		{
			get { return GetStringOrDefault("Record Location"); }
		}

		public string Tempo
		{
			get
			{
				var val = GetStringOrDefault("Tempo");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_Tempo");
				}
				return val;
			}
		}

		public string OriginalTitle
		{
			get
			{
				var val = GetStringOrDefault("OriginalTitle");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_OriginalTitle");
				}
				return val;
			}
		}

		public string OriginalArtist
		{
			get
			{
				var val = GetStringOrDefault("OriginalArtist");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_OriginalArtist");
				}
				return val;
			}
		}

		public string ArtistUrl
		{
			get
			{
				var val = GetStringOrDefault("ArtistURL");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_ArtistURL");
				}
				return val;
			}
		}

		public string AudioFileUrl
		{
			get
			{
				var val = GetStringOrDefault("AudioFileURL");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_AudioFileURL");
				}
				return val;
			}
		}

		public string OriginalLyricist
		{
			get
			{
				var val = GetStringOrDefault("OriginalLyricist");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_OriginalLyricist");
				}
				return val;
			}
		}

		public string Language
		{
			get { return GetStringOrDefault("Language"); }
		}

		public string PartOfSeries
		{
			get
			{
				var val = GetStringOrDefault("PartOfSeries");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_PartOfSeries");
				}
				return val;
			}
		}

		public string Subtracks
		{
			get { return GetStringOrDefault("H2_Subtracks"); }
		}

		/// <summary>
		/// Returns -1 when no Track key exists; otherwise the value comes from the ImTrackNumber
		/// parse.
		/// </summary>
		public int CurrentTrack
		{
			get => GetIMTrackNumberOrDefault("Track").Current;
		}

		public int TotalTracks
		{
			get => GetIMTrackNumberOrDefault("Track").Total;
		}

		/// <summary>
		/// Tries CD, then DISCNUMBER, then H2_CD, moving on while Current is -1, and returns -1
		/// when none of them gives a number.
		/// </summary>
		public int CurrentCd
		{
			get
			{
				var track = GetIMTrackNumberOrDefault("CD");
				
				if (track.Current == -1)
				{
					track = GetIMTrackNumberOrDefault("DISCNUMBER");
				}

				if (track.Current == -1)
				{
					track = GetIMTrackNumberOrDefault("H2_CD");
				}

				return track.Current;
			}
		}

		/// <summary>
		/// Moves from CD to DISCNUMBER when Current is -1, but from there to H2_CD when Total is
		/// -1. So a CD value with a current number and no total goes straight on to H2_CD.
		/// </summary>
		public int TotalCds
		{
			get
			{
				var track = GetIMTrackNumberOrDefault("CD");

				if (track.Current == -1)
				{
					track = GetIMTrackNumberOrDefault("DISCNUMBER");
				}

			   	if (track.Total == -1)
				{
					track = GetIMTrackNumberOrDefault("H2_CD");
				}

				return track.Total;
			}
		}

		private Id3V2POPMFrame findRating(string name)
		{
			return ratingsList.FirstOrDefault(k => k.EMail == name);
		}

		/// <summary>
		/// Computed by the helper from ratingsList and the bound settings, so it reflects the
		/// ratings as last loaded.
		/// </summary>
		public int Rating
		{
			get
			{
				return ImTagHelpers.GetRatingFromList(iimTagSettings, ratingsList);
			}
		}

		/// <summary>
		/// Hands out the list itself rather than a copy, so its contents change on the next load.
		/// </summary>
		public IEnumerable<IId3V2POPMFrame> Ratings => ratingsList;

		/// <summary>
		/// Returns -1 when neither Obscure nor H2_Obscure holds a plain integer.
		/// </summary>
		public int Obscure
		{
			get
			{
				var val = GetIntOrDefault("Obscure");
				if (val == -1)
				{
					val = GetIntOrDefault("H2_Obscure");
				}
				return val;
			}
		}

		public string AlbumSubtitle
		{
			get
			{
				var val = GetStringOrDefault("SetSubtitle");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_SetSubtitle");
				}
				return val;
			}
		}

		public string Media
		{

			get
			{
				var val = GetStringOrDefault("Media");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_Media");
				}
				return val;
			}
		}

		public string SoftwareSettings
		{
			get
			{
				var val = GetStringOrDefault("SoftwareSettings");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_SoftwareSettings");
				}
				return val;
			}
		}

		public string AlbumArtistSortOrder
		{
			get
			{
				var val = GetStringOrDefault("AlbumArtistSort");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_AlbumArtistSO");
				}
				return val;
			}
		}

		/// <summary>
		/// Tries the mapped key when a mapper is bound, then Custom1, then H2_Custom1. The other
		/// nine custom getters repeat this with their own number.
		/// </summary>
		public string CustomTagField1
		{
			get
			{
				var val = string.Empty;
				if (customFieldMapper != null) val = GetStringOrDefault(customFieldMapper.CustomFieldMap1);
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("Custom1");
				}
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_Custom1");
				}
				return val;
			}
		}

		public string CustomTagField2
		{
			get
			{
				string val = string.Empty;
				if (customFieldMapper != null) val = GetStringOrDefault(customFieldMapper.CustomFieldMap2);
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("Custom2");
				}
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_Custom2");
				}
				return val;
			}
		}

		public string CustomTagField3
		{
			get
			{
				var val = string.Empty;
				if (customFieldMapper != null) val = GetStringOrDefault(customFieldMapper.CustomFieldMap3);
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("Custom3");
				}
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_Custom3");
				}
				return val;
			}
		}

		public string CustomTagField4
		{
			get
			{
				var val = string.Empty;
				if (customFieldMapper != null) val = GetStringOrDefault(customFieldMapper.CustomFieldMap4);
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("Custom4");
				}
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_Custom4");
				}
				return val;
			}
		}

		public string CustomTagField5
		{
			get
			{
				string val = string.Empty;
				if (customFieldMapper != null) val = GetStringOrDefault(customFieldMapper.CustomFieldMap5);
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("Custom5");
				}
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_Custom5");
				}
				return val;
			}
		}

		public string CustomTagField6
		{
			get
			{
				var val= string.Empty;
				if (customFieldMapper != null) val = GetStringOrDefault(customFieldMapper.CustomFieldMap6);
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("Custom6");
				}
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_Custom6");
				}
				return val;
			}
		}

		public string CustomTagField7
		{
			get
			{
				string val = string.Empty;
				if (customFieldMapper != null) val = GetStringOrDefault(customFieldMapper.CustomFieldMap7);
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("Custom7");
				}
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_Custom7");
				}
				return val;
			}
		}

		public string CustomTagField8
		{
			get
			{
				string val = string.Empty;
				if (customFieldMapper != null) val = GetStringOrDefault(customFieldMapper.CustomFieldMap8);
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("Custom8");
				}
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_Custom8");
				}
				return val;
			}
		}

		public string CustomTagField9
		{
			get
			{
				string val = string.Empty;
				if (customFieldMapper != null) val = GetStringOrDefault(customFieldMapper.CustomFieldMap9);
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("Custom9");
				}
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_Custom9");
				}
				return val;
			}
		}

		public string CustomTagField10
		{
			get
			{
				string val = string.Empty;
				if (customFieldMapper != null) val = GetStringOrDefault(customFieldMapper.CustomFieldMap10);
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("Custom10");
				}
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_Custom10");
				}
				return val;
			}
		}

		public string InitialKey
		{
			get { return GetStringOrDefault("InitialKey"); }
		}

		public string Albumversion
		{
			get { return GetStringOrDefault("AlbumVersion"); }
		}

		public string ContentGroupDescription
		{
			get
			{
				var val = GetStringOrDefault("ContentGroupDescription");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_ContentGroupDescription");

				}
				return val;
			}
		}

		public string CommercialUrl
		{
			get
			{
				var val = GetStringOrDefault("CommercialURL");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_CommercialURL");

				}
				return val;

			}
		}

		public string RadioStationUrl
		{
			get
			{
				var val = GetStringOrDefault("RadioStationURL");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_RadioStationURL");

				}
				return val;

			}
		}

		public string PublisherUrl
		{
			get
			{
				var val = GetStringOrDefault("PublisherURL");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_PublisherURL");
				}
				return val;
			}
		}

		public string InvolvedPeoples
		{
			get { return GetStringOrDefault("H2_TIPL"); }
		}

		public string MusicianCreditsList
		{
			get { return GetStringOrDefault("H2_TMCL"); }
		}

		public string Owner
		{
			get
			{
				var val = GetStringOrDefault("FileOwner");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_FileOwner");
				}
				return val;
			}
		}

		public string ProducedNotice
		{
			get
			{
				var val = GetStringOrDefault("ProducedNotice");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_ProducedNotice");
				}
				return val;
			}
		}

		public string CatalogNumber
		{
			get
			{
				var val = GetStringOrDefault("CatalogNumber");
				if (string.IsNullOrEmpty(val))
				{
					val = GetStringOrDefault("H2_CatalogNumber");
				}
				return val;
			}
		}

		public string MultipleArtists
		{
			get { return GetStringOrDefault("H2_MultipleArtists"); }
		}

		public string Puid
		{
			get { return GetStringOrDefault("Musicip_Puid"); }
		}

		public string MusicBrainzArtistId
		{
			get { return GetStringOrDefault("Musicbrainz_Artistid"); }
		}

		public string MusicBrainzAlbumId
		{
			get { return GetStringOrDefault("Musicbrainz_Albumid"); }
		}

		public string MusicBrainzRecordingId
		{
			get { return GetStringOrDefault("Musicbrainz_Trackid"); }

		}

		public string AcoustIdFingerprint
		{
			get { return GetStringOrDefault("Acoustid_Fingerprint"); }
		}

		public string AcoustId
		{
			get { return GetStringOrDefault("Acoustid"); }
		}

		public string AccurateRipId
		{
			get { return GetStringOrDefault("AccurateRipDiscID"); }
		}

		/// <summary>
		/// A missing or non-numeric value gives (ReleaseTypes)(-1).
		/// </summary>
		public ReleaseTypes ReleaseType
		{
			get { return (ReleaseTypes)GetIntOrDefault("ReleaseType"); }
		}

		/// <summary>
		/// Reads the stored text and lets the helper map it; SetQuality stores the enum's number as
		/// text.
		/// </summary>
		public TrackQuality Quality
		{
			get
			{
				var name = GetStringOrDefault("Quality");
				return ImTagHelpers.GetTrackQuality(name);
			}
		}

		/// <summary>
		/// Builds a new list on each call from the frames keyed exactly IMAGE, a case-sensitive
		/// match on the key that loading and SetPictures assign.
		/// </summary>
		public List<ImPictureFrame> Pictures
		{
			get
			{
				var imageFrames = _frameList.Where(k => k.Key == "IMAGE");
				List<ImPictureFrame> pictures = new List<ImPictureFrame>();
				foreach (var tag in imageFrames)
				{
					var newpic = ((APEv2ImageFrame)tag).MapToImPictureFrame();
					pictures.Add(newpic);
				}
				return pictures;
			}
		}

		/// <summary>
		/// Only Year is filled, from an integer parse, and it is -1 when the key is missing or not
		/// a plain number; the next two getters behave the same way.
		/// </summary>
		public ImDate OriginalRecordingDate
		{
			get
			{
				return new ImDate { Year = GetIntOrDefault("OriginalRecordingDate") };
			}
		}

		public ImDate RecordingDate
		{
			get
			{
				return new ImDate { Year = GetIntOrDefault("Record Date") };
			}
		}

		/// <summary>
		/// SetTaggingTime stores the helper's date-time string, and Year is read only if that whole
		/// string parses as an int; otherwise it is -1.
		/// </summary>
		public ImDate TaggingTime
		{
			get
			{
				return new ImDate { Year = GetIntOrDefault("H2_TaggingTime") };
			}
		}

		/// <summary>
		/// Unlike the three date getters above, this one passes the full text to ImDate.Populate.
		/// </summary>
		public ImDate ReleaseDate
		{
			get
			{
				return GetIMDateOrDefault("ReleaseYear");
			}
		}

		#endregion IDvTag-properties

		#region IDVTagWrite members

		/// <summary>
		/// Matches keys exactly and case-sensitively, unlike the case-insensitive reads. A frame
		/// whose key differs only in case is therefore not reused, and a new frame is appended at
		/// the end of _frameList.
		/// </summary>
		private void setString(string key, string content)
		{
			var existingFrame = _frameList.FirstOrDefault(k => k.Key == key);
			if (existingFrame != null)
			{
				((APEv2TextFrame)existingFrame).Content = content;
			}
			else
			{
				var newFrame = new APEv2TextFrame
				{
					Key = key,
					Content = content
				};

				_frameList.Add(newFrame);
			}
		}

		private void setInt(string key, int value)
		{
			// Stores the number as decimal text, which GetIntOrDefault parses back.
			setString(key, value.ToString());
		}

		/// <summary>
		/// Each Set method below writes one fixed key through setString, the key its getter reads
		/// first.
		/// </summary>
		public void SetArtist(string artist)
		{
			setString("Artist", artist);
		}

		public void SetTitle(string title)
		{
			setString("Title", title);
		}

		public void SetAlbum(string album)
		{
			setString("Album", album);
		}

		public void SetComment(string comment)
		{
			setString("Comment", comment);
		}

		public void SetGenre(string genre)
		{
			setString("Genre", genre);
		}

		public void SetISRC(string isrc)
		{
			setString("ISRC", isrc);
		}

		public void SetLyrics(string lyrics)
		{
			setString("Lyrics", lyrics);
		}

		public void SetSubtitle(string subtitle)
		{
			setString("Subtitle", subtitle);
		}

		public void SetAlbumArtist(string albumArtist)
		{
			setString("AlbumArtist", albumArtist);
		}

		public void SetRemix(string remix)
		{
			setString("Remix", remix);
		}

		public void SetArtistSortOrder(string artistSortOrder)
		{
			setString("ArtistSortOrder", artistSortOrder);
		}

		public void SetAlbumSortOrder(string albumSortOrder)
		{
			setString("AlbumSortOrder", albumSortOrder);
		}

		public void SetTitleSortOrder(string titleSortOrder)
		{
			setString("TitleSortOrder", titleSortOrder);
		}

		public void SetBandOrchestra(string bandOrchestra)
		{
			setString("BandOrchestra", bandOrchestra);
		}

		public void SetBiography(string biography)
		{
			setString("Bibliography", biography);
		}

		public void SetBpm(string bpm)
		{
			setString("BPM", bpm);
		}

		public void SetComposer(string composer)
		{
			setString("Composer", composer);
		}

		public void SetConductor(string conductor)
		{
			setString("Conductor", conductor);
		}

		public void SetCopyright(string copyright)
		{
			setString("Copyright", copyright);
		}

		public void SetEncodedBy(string encodedBy)
		{
			setString("EncodedBy", encodedBy);
		}

		public void SetLyricist(string lyricist)
		{
			setString("Lyricist", lyricist);
		}

		public void SetMood(string mood)
		{
			setString("Mood", mood);
		}

		public void SetOriginalFilename(string originalFilename)
		{
			setString("OriginalFilename", originalFilename);
		}

		public void SetPreference(string preference)
		{
			setString("Preference", preference);
		}

		public void SetPublisher(string publisher)
		{
			setString("Publisher", publisher);
		}

		public void SetSituation(string situation)
		{
			setString("Situation", situation);
		}

		public void SetStudio(string studio)
		{
			setString("Record Location", studio);
		}

		public void SetTempo(string tempo)
		{
			setString("Tempo", tempo);
		}

		public void SetOriginalTitle(string originalTitle)
		{
			setString("OriginalTitle", originalTitle);
		}

		public void SetOriginalArtist(string originalArtist)
		{
			setString("OriginalArtist", originalArtist);
		}

		public void SetArtistUrl(string artistUrl)
		{
			setString("ArtistURL", artistUrl);
		}

		public void SetAudioFileUrl(string audioFileUrl)
		{
			setString("AudioFileURL", audioFileUrl);
		}

		public void SetOriginalLyricist(string originalLyricist)
		{
			setString("OriginalLyricist", originalLyricist);
		}

		public void SetLanguage(string language)
		{
			setString("Language", language);
		}

		public void SetPartOfSeries(string partOfSeries)
		{
			setString("PartOfSeries", partOfSeries);
		}

		public void SetSubtracks(string subtracks)
		{
			setString("H2_Subtracks", subtracks);
		}

		public void SetTrack(ImTrackNumber track)
		{
			// Passes iimTagSettings as bound, which is null if BindInterfaces has not run; SetCD
			// does the same.
			setString("Track", track.ContentAsString(iimTagSettings));
		}

		public void SetCD(ImTrackNumber cd)
		{
			setString("CD", cd.ContentAsString(iimTagSettings));
		}

		/// <summary>
		/// Example: ratings (user1, 196) and (user2, 64) are stored as "user1=196;user2=64", and
		/// empty input stores an empty string. ratingsList is not changed here.
		/// </summary>
		public void SetRating(IEnumerable<IId3V2POPMFrame> ratings)
		{
			var content = string.Empty;
			foreach (var rate in ratings)
			{
				content += $"{rate.EMail}={rate.Rating}";
				content += ";";
			}
			// Removes the ';' that the loop adds after every entry, including the last one.
			if (!string.IsNullOrEmpty(content))
				content = content.Substring(0, content.Length - 1);
			setString("H2_Rating", content);
		}

		public void SetObscure(int obscure)
		{
			setInt("Obscure", obscure);
		}

		public void SetReleaseType(ReleaseTypes releaseType)
		{
			setInt("ReleaseType", (int)releaseType);
		}

		public void SetQuality(TrackQuality quality)
		{
			setInt("Quality", (int)quality);
		}

		public void SetAlbumSubtitle(string albumSubtitle)
		{
			setString("SetSubtitle", albumSubtitle);
		}

		public void SetMedia(string media)
		{
			setString("Media", media);
		}

		public void SetSoftwareSettings(string softwareSettings)
		{
			setString("SoftwareSettings", softwareSettings);
		}

		public void SetAlbumArtistSortOrder(string albumArtistSortOrder)
		{
			setString("AlbumArtistSort", albumArtistSortOrder);
		}



		/// <summary>
		/// Writes under the mapped key when the mapper gives a non-empty one, else under Custom1.
		/// The other nine custom setters repeat this with their own number.
		/// </summary>
		public void SetCustomTagField1(string customTagField1)
		{
			string newkey = "Custom1";
			if (customFieldMapper != null && !string.IsNullOrEmpty(customFieldMapper.CustomFieldMap1))
				newkey = customFieldMapper.CustomFieldMap1;

			setString(newkey, customTagField1);
		}

		public void SetCustomTagField2(string customTagField2)
		{
			var newkey = "Custom2";
			if (customFieldMapper != null && !string.IsNullOrEmpty(customFieldMapper.CustomFieldMap2))
				newkey = customFieldMapper.CustomFieldMap2;

			setString(newkey, customTagField2);
		}

		public void SetCustomTagField3(string customTagField3)
		{
			var newkey = "Custom3";
			if (customFieldMapper != null && !string.IsNullOrEmpty(customFieldMapper.CustomFieldMap3))
				newkey = customFieldMapper.CustomFieldMap3;

			setString(newkey, customTagField3);
		}

		public void SetCustomTagField4(string customTagField4)
		{
			var newkey = "Custom4";
			if (customFieldMapper != null && !string.IsNullOrEmpty(customFieldMapper.CustomFieldMap4))
				newkey = customFieldMapper.CustomFieldMap4;

			setString(newkey, customTagField4);
		}

		public void SetCustomTagField5(string customTagField5)
		{
			var newkey = "Custom5";
			if (customFieldMapper != null && !string.IsNullOrEmpty(customFieldMapper.CustomFieldMap5))
				newkey = customFieldMapper.CustomFieldMap5;

			setString(newkey, customTagField5);
		}

		public void SetCustomTagField6(string customTagField6)
		{
			var newkey = "Custom6";
			if (customFieldMapper != null && !string.IsNullOrEmpty(customFieldMapper.CustomFieldMap6))
				newkey = customFieldMapper.CustomFieldMap6;

			setString(newkey, customTagField6);
		}

		public void SetCustomTagField7(string customTagField7)
		{
			var newkey = "Custom7";
			if (customFieldMapper != null && !string.IsNullOrEmpty(customFieldMapper.CustomFieldMap7))
				newkey = customFieldMapper.CustomFieldMap7;

			setString(newkey, customTagField7);
		}

		public void SetCustomTagField8(string customTagField8)
		{
			var newkey = "Custom8";
			if (customFieldMapper != null && !string.IsNullOrEmpty(customFieldMapper.CustomFieldMap8))
				newkey = customFieldMapper.CustomFieldMap8;

			setString(newkey, customTagField8);
		}

		public void SetCustomTagField9(string customTagField9)
		{
			var newkey = "Custom9";
			if (customFieldMapper != null && !string.IsNullOrEmpty(customFieldMapper.CustomFieldMap9))
				newkey = customFieldMapper.CustomFieldMap9;

			setString(newkey, customTagField9);
		}

		public void SetCustomTagField10(string customTagField10)
		{
			var newkey = "Custom10";
			if (customFieldMapper != null && !string.IsNullOrEmpty(customFieldMapper.CustomFieldMap10))
				newkey = customFieldMapper.CustomFieldMap10;

			setString(newkey, customTagField10);
		}
		public void SetInitialKey(string initialKey)
		{
			setString("InitialKey", initialKey);
		}

		public void SetAlbumversion(string albumversion)
		{
			setString("AlbumVersion", albumversion);
		}

		public void SetContentGroupDescription(string contentGroupDescription)
		{
			setString("ContentGroupDescription", contentGroupDescription);
		}

		public void SetCommercialUrl(string commercialUrl)
		{
			setString("CommercialURL", commercialUrl);
		}

		public void SetRadioStationUrl(string radioStationUrl)
		{
			setString("RadioStationURL", radioStationUrl);
		}

		public void SetPublisherUrl(string publisherUrl)
		{
			setString("PublisherURL", publisherUrl);
		}

		public void SetInvolvedPeoples(string involvedPeoples)
		{
			setString("H2_TIPL", involvedPeoples);
		}

		public void SetMusicianCreditsList(string musicianCreditsList)
		{
			setString("H2_TMCL", musicianCreditsList);
		}

		public void SetOwner(string owner)
		{
			setString("FileOwner", owner);
		}

		public void SetProducedNotice(string producedNotice)
		{
			setString("ProducedNotice", producedNotice);
		}

		public void SetCatalogNumber(string catalogNumber)
		{
			setString("CatalogNumber", catalogNumber);
		}

		public void SetMultipleArtists(string multipleArtists)
		{
			setString("H2_MultipleArtists", multipleArtists);
		}

		public void SetOriginalRecordingDate(ImDate originalRecordingDate)
		{
			// Writes only the Year, as decimal text, which the matching getter reads back;
			// SetRecordingDate and SetReleaseDate do the same.
			setInt("OriginalRecordingDate", originalRecordingDate.Year);
		}

		public void SetRecordingDate(ImDate recordingDate)
		{
			setInt("Record Date", recordingDate.Year);
		}

		public void SetTaggingTime(ImDate taggingTime)
		{
			// Stores the helper's full date-time string, not just the year.
			setString("H2_TaggingTime", ImTagHelpers.GetDateTimeStringForSave(taggingTime, false));
		}

		public void SetReleaseDate(ImDate releaseDate)
		{
			setInt("ReleaseYear", releaseDate.Year);
		}

		public void SetPuid(string puid)
		{
			setString("Musicip_Puid", puid);
		}

		public void SetMusicBrainzArtistId(string musicBrainzArtistId)
		{
			setString("Musicbrainz_Artistid", musicBrainzArtistId);
		}

		public void SetMusicBrainzAlbumId(string musicBrainzAlbumId)
		{
			setString("Musicbrainz_Albumid", musicBrainzAlbumId);

		}

		public void SetMusicBrainzRecordingId(string musicBrainzRecordingId)
		{
			setString("Musicbrainz_Trackid", musicBrainzRecordingId);
		}

		public void SetAcoustIdFingerprint(string acoustIdFingerprint)
		{
			setString("Acoustid_Fingerprint", acoustIdFingerprint);
		}

		public void SetAcoustId(string acoustId)
		{
			setString("Acoustid", acoustId);
		}

		public void SetAccurateRipId(string accurateRipId)
		{
			setString("AccurateRipDiscID", accurateRipId);
		}

		/// <summary>
		/// Removes every IMAGE frame and appends one per picture at the end of _frameList, so
		/// pictures are written after the text frames added before. An empty list removes all
		/// pictures.
		/// </summary>
		public void SetPictures(List<ImPictureFrame> pictures)
		{
			_frameList.RemoveAll(k => k.Key == "IMAGE");
			foreach (var picture in pictures)
			{
				var newimage = new APEv2ImageFrame();
				newimage.Key = "IMAGE";
				newimage.MapFromIMPictureFrame(picture);
				_frameList.Add(newimage);
			}

		}

		#endregion IDVTagWrite members

		#region ITagDictionary Members

		/// <summary>
		/// Builds a new list of the text frames only, in _frameList order, leaving out image
		/// frames; the third argument passed is always false.
		/// </summary>
		public List<PlainTagFrame> Frames
		{
			get
			{
				var returned = new List<PlainTagFrame>();
				foreach (var tagField in _frameList)
				{
					if (tagField is APEv2TextFrame)
					{
						var textFrame = (APEv2TextFrame)tagField;

						returned.Add(new PlainTagFrame(tagField.Key, textFrame.Content, false));
					}
				}

				return returned;
			}
		}

		#endregion ITagDictionary Members

		/// <summary>
		/// True only after ReadHeader has found the magic at the header position.
		/// </summary>
		public bool ValidHeader => _validHeader;
	}
}
