/*
 * Reads and writes the fixed 128-byte ID3v1 record at the very end of an audio stream, keeping
 * each field in its own frame object. LoadFromStream resets every frame, seeks 128 bytes back from
 * the end, checks for the "TAG" marker and decodes the fields in record order, choosing between
 * the 1.0 and 1.1 comment layouts. The getters and the few working setters read or replace frame
 * contents. SaveToStream serialises the frames back into exactly 128 bytes at the stream's current
 * position. Setters for most fields that ID3v1 cannot hold throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Models;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;
using ZalreLia.Interfaces;


namespace ZalreLia.TagFormats
{
    public class Id3V1Tag : IBaseTag, ITagPropertyGetter, ITagPropertySetter, ITagDictionary
    {
        /// <summary>
        /// One frame per ID3v1 field; the text frames strip NUL padding and trailing whitespace in
        /// SetContent, so they store only the visible value.
        /// </summary>
        private readonly Id3V1TextFrame titleFrame = new Id3V1TextFrame();
        private readonly Id3V1TextFrame artistFrame = new Id3V1TextFrame();
        private readonly Id3V1TextFrame albumFrame = new Id3V1TextFrame();
        /// <summary>
        /// Year and track hold integers, with -1 meaning no value, as set by LoadFromStream and
        /// Clear.
        /// </summary>
        private readonly Id3V1ValueFrame yearFrame = new Id3V1ValueFrame();
        private readonly Id3V1TextFrame commentFrame = new Id3V1TextFrame();
        private readonly Id3V1ValueFrame trackFrame = new Id3V1ValueFrame();
        /// <summary>
        /// Keeps the genre byte and the genre name together; the byte is what SaveToStream writes.
        /// </summary>
        private readonly Id3V1GenreFrame genreFrame = new Id3V1GenreFrame();
        
        /// <summary>
        /// Record length: 3 marker bytes + 3 × 30 text bytes + 4 year bytes + 30 comment bytes + 1
        /// genre byte = 128. The reader seeks this far back from the end, and the writer emits
        /// exactly this many bytes.
        /// </summary>
        private const int TAG_SIZE = 128;
        /// <summary>
        /// Compared against the first three bytes on load and written first on save.
        /// </summary>
        private const string TAG_ID = "TAG";

        /// <summary>
        /// A load that finds the marker sets these to 1 and to 0 or 1, and Version formats them.
        /// </summary>
        private int majorVersion;
        private int minorVersion;
        /// <summary>
        /// True only after LoadFromStream finds the marker; Clear resets it and SaveToStream leaves
        /// it unchanged.
        /// </summary>
        private bool exists;
        /// <summary>
        /// Stream position of the marker's first byte, which is the stream length minus 128; it is
        /// set only when the marker is found.
        /// </summary>
        private long offsetInStream;

        /// <summary>
        /// Returns exactly `length` characters: the start of the source, right-padded with NULs.
        /// With length 30, "Abba" becomes "Abba" plus 26 NULs, and a 35-character title keeps only
        /// its first 30. Each character then encodes to one byte, so every field fills its fixed
        /// width.
        /// </summary>
        private string TrimToLength(string source, int length)
        {
            var builder = new StringBuilder();
            // Starting from all NULs makes short values come out padded without a second pass.
            for (var i = 0; i < length; i++)
                builder.Append("\0");
            for (var i = 0; i < source.Length; i++)
            {
                builder[i] = source[i];
                // Stops once the last slot is filled, so a longer source is cut at `length`
                // instead of indexing past the end of the builder.
                if (i == length - 1) break;
            }
            return builder.ToString();
        }
        /// <summary>
        /// Fills the frames from the final 128 bytes of the stream, which must be seekable. The
        /// read position is taken from the stream's end. If the marker is absent, the frames keep
        /// their reset values and Exists stays false.
        /// </summary>
        public void LoadFromStream(Stream stream, string filename,
            SeekOrigin seekOrigin = System.IO.SeekOrigin.Current,
            int offset = 0)
        {
            /*
              -------------------------------------------------------------------------
              | Field   | Length | Description                                        |
              ---------------------------------------------------------------------------
              | Header  | 3      | A string "TAG" indicating a valid tag.             |
              | Title   | 30     | The audio file's title.                            |
              | Artist  | 30     | The name of the artist of the audio file.          |
              | Album   | 30     | The name of the album the audio file belongs to.   |
              | Year    | 4      | The release year of the album.                     |
              | Comment | 30/28  | Any additional comment related to the audio file.  |
              | Track*  | 1      | The audio track number.                            |
              | Genre   | 1      | The audio genre.                                   |
              | Total   | 128    | Total size of the tag.                             |
              ---------------------------------------------------------------------------
             */

            artistFrame.Content = string.Empty;
            titleFrame.Content = string.Empty;
            albumFrame.Content = string.Empty;
            // -1 marks an absent year or track, the same values Clear uses and the getters expose.
            yearFrame.Content = -1;
            commentFrame.Content = string.Empty;
            trackFrame.Content = -1;
            genreFrame.Content = string.Empty;

            // Resetting first means a stream without a tag keeps no values or flag from an earlier
            // load.
            exists = false;
            
            // An ID3v1 record occupies the last 128 bytes, so the read position is measured from
            // the end.
            stream.Seek(-TAG_SIZE, SeekOrigin.End);

            // ISO-8859-1 maps each byte to the code point of the same value, so ReadChars(3)
            // consumes exactly three bytes and later casts recover raw byte values. leaveOpen true
            // keeps disposal of the reader from closing the caller's stream.
            using (var reader = new BinaryReader(stream, Encoding.GetEncoding("iso-8859-1"), true))
            {
                var tagIdentifier = new string(reader.ReadChars(TAG_ID.Length));

                if (tagIdentifier == TAG_ID)
                {
                    majorVersion = 1;
                    // The position is now just past the 3-byte marker, so subtracting 3 gives the
                    // record start: 3872 for a 4000-byte stream (4000 − 128).
                    offsetInStream = reader.BaseStream.Position - TAG_ID.Length;
                    exists = true;
                   
                    const int len = 30;
                    var arr = new byte[len];

                    // Title.
                    arr = reader.ReadBytes(len);
                    var line = Encoding.GetEncoding("iso-8859-1").GetString(arr);
                    // The text frame drops the NUL padding, so "Song" followed by 26 NULs is
                    // stored as "Song".
                    titleFrame.SetContent(line);

                    // Artist.
                    arr = reader.ReadBytes(len);
                    line = Encoding.GetEncoding("iso-8859-1").GetString(arr);
                    artistFrame.SetContent(line);

                    // Album.
                    arr = reader.ReadBytes(len);
                    line = Encoding.GetEncoding("iso-8859-1").GetString(arr);
                    albumFrame.SetContent(line);

                    // Year:
                    var year = new string(reader.ReadChars(4));
                    // Four characters are taken from the record, and the conversion to a number is
                    // left to the frame's SetByString.
                    yearFrame.SetByString(year);


                    // 1.0v/1.1v Comment.
                    arr = reader.ReadBytes(len);
                    line = Encoding.GetEncoding("iso-8859-1").GetString(arr);

                    // In ID3v1.1, comment byte 28 is a zero separator and byte 29 holds the track.
                    // For example, "Live" + 24 NULs + 0 + 7 gives comment "Live", track 7 and
                    // version 1.1. A 1.0 comment shorter than 29 characters is NUL-padded, so it
                    // also passes this test, ends with track byte 0 and is read as having no
                    // track.
                    if (line[28] == 0)
                    {
                        // In this layout only the first 28 characters belong to the comment; the
                        // frame then strips their NUL padding.
                        var comment = line.Substring(0, 28);
                        commentFrame.SetContent(comment);

                        minorVersion = 1;

                        var trackBits = line[29];
                        // Latin-1 decoding keeps the byte value as the character code, so this
                        // cast returns the raw track byte (0 to 255).
                        var b = (byte)trackBits;
                        // A zero track byte means no track and is stored as -1, like the reset
                        // value.
                        if (b>0)
                        {
                            trackFrame.Content = b;
                        }
                        else
                        {
                            trackFrame.Content = -1;
                        }
                    }
                    else
                    {
                        // Without the separator, all 30 bytes are comment text and the record
                        // carries no track number.
                        minorVersion = 0;
                        trackFrame.Content = -1;
                        commentFrame.SetContent(line);
                    }
                    
                    // The last byte of the record; the GenreIndex setter also stores the matching
                    // genre name as the frame content.
                    genreFrame.GenreIndex = reader.ReadByte();
                }
                else
                {
                    // Without the marker nothing more is read, and the frames keep the empty
                    // values set above.
                    exists = false;
                }

            }
        }

        /// <summary>
        /// Writes `length` zero bytes for an absent field, so every field keeps its fixed width and
        /// the record stays 128 bytes long.
        /// </summary>
        private void writeEmptyData(BinaryWriter writer, int length)
        {
            byte[] buff = new byte[length];

            for (int i = 0; i < length; i++)
            {
                buff[i] = 0;
            }
            writer.Write(buff);
        }

        /// <summary>
        /// Writes a full 128-byte record at the stream's current position, so the caller must
        /// position the stream first. Positioning at OffsetInStream replaces a loaded record, and
        /// positioning at the end appends one. Exists, the offset and the version numbers are not
        /// changed.
        /// </summary>
        public void SaveToStream(Stream stream)
        {
            // Text fields are encoded as ISO-8859-1, matching how they are read. The writer leaves
            // the stream open.
            using (var writer = new BinaryWriter(stream, Encoding.ASCII, true))
            {
                // All three marker characters are ASCII, so these bytes match what LoadFromStream
                // compares against.
                writer.Write(Encoding.ASCII.GetBytes(TAG_ID)); // Header.

                // Title.
                if (titleFrame.Exists)
                    writer.Write(Encoding.GetEncoding("iso-8859-1").GetBytes(TrimToLength(titleFrame.Content, 30)));
                else
                {
                    // An absent title becomes 30 zero bytes, which LoadFromStream reads back as an
                    // empty title.
                    writeEmptyData(writer, 30);
                }

                // Artist.
                if (artistFrame.Exists)
                    writer.Write(Encoding.GetEncoding("iso-8859-1").GetBytes(TrimToLength(artistFrame.Content, 30)));
                else
                {
                    writeEmptyData(writer, 30);
                }



                // Album.
                if (albumFrame.Exists)
                    writer.Write(Encoding.GetEncoding("iso-8859-1").GetBytes(TrimToLength(albumFrame.Content, 30)));
                else
                {
                    writeEmptyData(writer, 30);
                }


                // Year:
                if (yearFrame.Exists)
                    writer.Write(Encoding.ASCII.GetBytes(TrimToLength(yearFrame.Content.ToString(), 4)));
                else
                {
                    // The year is written as decimal digits through TrimToLength: 1999 gives
                    // "1999", 99 gives "99" plus two zero bytes, and an absent year gives four
                    // zero bytes.
                    writeEmptyData(writer, 4);
                }

                // 1.0v/1.1v Comment.
                if (trackFrame.Exists)
                {
                    // A stored track number selects the 1.1 layout: 28 comment bytes, a zero
                    // separator, then the track byte. This matches the test LoadFromStream applies
                    // to comment byte 28.
                    if (commentFrame.Exists)
                        writer.Write(Encoding.GetEncoding("iso-8859-1").GetBytes(TrimToLength(commentFrame.Content, 28)));
                    else
                    {
                        writeEmptyData(writer, 28);
                    }

                    // This separator makes LoadFromStream treat the comment as 1.1; without it,
                    // the track byte would be read back as comment text.
                    writer.Write((byte)0);
                    // The track takes a single byte, and LoadFromStream reads a 0 here as no
                    // track.
                    writer.Write((byte)trackFrame.Content);
                }
                else
                {
                    // Without a track, the 1.0 layout gives the comment all 30 bytes. Because
                    // TrimToLength NUL-pads, a comment of 28 characters or fewer leaves byte 28
                    // zero. On reload, LoadFromStream reports such a tag as 1.1 with no track.
                    if (commentFrame.Exists)
                        writer.Write(Encoding.GetEncoding("iso-8859-1").GetBytes(TrimToLength(commentFrame.Content, 30)));
                    else
                    {
                        writeEmptyData(writer, 30);
                    }
                }
                // The genre byte is written whether or not the frame counts as existing; 0xFF is
                // the value the genre frame treats as absent.
                writer.Write(genreFrame.GenreIndex);
            }
        }

        /// <summary>
        /// Start of the record found by a load that saw the marker; a fresh instance reports 0.
        /// </summary>
        public long OffsetInStream
        {
            get { return offsetInStream; }
        }

        public bool Exists
        {
            get { return exists; }
        }

        public string Name
        {
            get { return "ID3v1"; }
        }

        public string Version
        {
            // Gives "1.0" or "1.1" after a load that found the marker; both numbers start at 0, so
            // a fresh instance reports "0.0".
            get { return string.Format("{0}.{1}", majorVersion, minorVersion); }
        }

        public long Size
        {
            // For a 4000-byte stream with a tag this is 128, leaving 3872 bytes before the record;
            // without a tag it is 0.
            get { return exists ? TAG_SIZE : 0; }
        }

        /// <summary>
        /// Empties every field and clears Exists with the same reset values as LoadFromStream; the
        /// version numbers and offsetInStream keep their last values.
        /// </summary>
        public void Clear()
        {
            exists = false;
            titleFrame.Content = string.Empty;
            artistFrame.Content = string.Empty;
            albumFrame.Content = string.Empty;
            yearFrame.Content = -1;
            commentFrame.Content = string.Empty;
            trackFrame.Content = -1;
            genreFrame.Content = string.Empty;
        }

        public string Artist
        {
            get { return artistFrame.Content; }
        }

        public string Title
        {
            get { return titleFrame.Content; }
        }

        public string Album
        {
            get { return albumFrame.Content; }
        }

        public string Comment
        {
            get { return commentFrame.Content; }
        }

        public int CurrentTrack
        {
            // Returns -1 when there is no track number.
            get { return trackFrame.Content; }
        }

        public string Genre
        {
            // Null frame content is turned into an empty string, so this getter never returns
            // null.
            get
            {
                var str = genreFrame.Content;
                if (string.IsNullOrEmpty(str)) str = string.Empty;
                return str;
            }
        }

        /// <summary>
        /// ID3v1 has no place for this or the fields that follow, so these string getters return an
        /// empty string and the numeric ones return -1.
        /// </summary>
        public string ISRC
        {
            get { return string.Empty; }
        }

        public string Lyrics
        {
            get { return string.Empty; }
        }

        public string Subtitle
        {
            get { return string.Empty; }
        }

        public string AlbumArtist
        {
            get { return string.Empty; }
        }

        public string Remix
        {
            get { return string.Empty; }
        }

        public string ArtistSortOrder
        {
            get { return string.Empty; }
        }

        public string AlbumSortOrder
        {
            get { return string.Empty; }
        }

        public string TitleSortOrder
        {
            get { return string.Empty; }
        }

        public string BandOrchestra
        {
            get { return string.Empty; }
        }

        public string Biography
        {
            get { return string.Empty; }
        }

        public string Bpm
        {
            get { return string.Empty; }
        }

        public string Composer
        {
            get { return string.Empty; }
        }

        public string Conductor
        {
            get { return string.Empty; }
        }

        public string Copyright
        {
            get { return string.Empty; }
        }

        public string EncodedBy
        {
            get { return string.Empty; }
        }

        public string Lyricist
        {
            get { return string.Empty; }
        }

        public string Mood
        {
            get { return string.Empty; }
        }

        public string OriginalFilename
        {
            get { return string.Empty; }
        }

        public string Preference
        {
            get { return string.Empty; }
        }

        public string Publisher
        {
            get { return string.Empty; }
        }

        public string Situation
        {
            get { return string.Empty; }
        }

        public string Studio
        {
            get { return string.Empty; }
        }

        public string Tempo
        {
            get { return string.Empty; }
        }

        public string OriginalTitle
        {
            get { return string.Empty; }
        }

        public string OriginalArtist
        {
            get { return string.Empty; }
        }

        public string ArtistUrl
        {
            get { return string.Empty; }
        }

        public string AudioFileUrl
        {
            get { return string.Empty; }
        }

        public string OriginalLyricist
        {
            get { return string.Empty; }
        }

        public string Language
        {
            get { return string.Empty; }
        }

        public string PartOfSeries
        {
            get { return string.Empty; }
        }

        public string Subtracks
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// -1 is the same no-value marker used for year and track.
        /// </summary>
        public int TotalTracks
        {
            get { return -1; }
        }

        public int CurrentCd
        {
            get { return -1; }
        }

        public int TotalCds
        {
            get { return -1; }
        }

        public int Rating
        {
            get { return -1; }
        }

        /// <summary>
        /// Returns null rather than an empty sequence, so callers must check for null before
        /// enumerating.
        /// </summary>
        public IEnumerable<IId3V2POPMFrame> Ratings
        {
            get { return null; }
        }

        public int Obscure
        {
            get { return -1; }
        }

        public string AlbumSubtitle
        {
            get { return string.Empty; }
        }

        public string AlbumId
        {
            get { return string.Empty; }
        }

        public string Media
        {
            get { return string.Empty; }
        }

        public string SoftwareSettings
        {
            get { return string.Empty; }
        }

        public string AlbumArtistSortOrder
        {
            get { return string.Empty; }
        }

        public string CustomTagField1
        {
            get { return string.Empty; }
        }

        public string CustomTagField2
        {
            get { return string.Empty; }
        }

        public string CustomTagField3
        {
            get { return string.Empty; }
        }

        public string CustomTagField4
        {
            get { return string.Empty; }
        }

        public string CustomTagField5
        {
            get { return string.Empty; }
        }

        public string CustomTagField6
        {
            get { return string.Empty; }
        }

        public string CustomTagField7
        {
            get { return string.Empty; }
        }

        public string CustomTagField8
        {
            get { return string.Empty; }
        }

        public string CustomTagField9
        {
            get { return string.Empty; }
        }

        public string CustomTagField10
        {
            get { return string.Empty; }
        }

        public string InitialKey
        {
            get { return string.Empty; }
        }

        public string Albumversion
        {
            get { return string.Empty; }
        }

        public string ContentGroupDescription
        {
            get { return string.Empty; }
        }

        public string CommercialUrl
        {
            get { return string.Empty; }
        }

        public string RadioStationUrl
        {
            get { return string.Empty; }
        }

        public string PublisherUrl
        {
            get { return string.Empty; }
        }

        public string InvolvedPeoples
        {
            get { return string.Empty; }
        }

        public string MusicianCreditsList
        {
            get { return string.Empty; }
        }

        public string Owner
        {
            get { return string.Empty; }
        }

        public string ProducedNotice
        {
            get { return string.Empty; }
        }

        public string CatalogNumber
        {
            get { return string.Empty; }
        }

        public string MultipleArtists
        {
            get { return string.Empty; }
        }

        public string Puid
        {
            get { return string.Empty; }
        }

        public string MusicBrainzArtistId
        {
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

        /// <summary>
        /// Enum-typed fields report Undefined because the record cannot hold them.
        /// </summary>
        public ReleaseTypes ReleaseType
        {
            get { return ReleaseTypes.Undefined; }
        }

        public TrackQuality Quality
        {
            get { return TrackQuality.Undefined; }
        }

        /// <summary>
        /// Returns null, like Ratings, rather than an empty list.
        /// </summary>
        public List<ImPictureFrame> Pictures
        {
            get { return null; }
        }


        /// <summary>
        /// Date getters return a default ImDate, except ReleaseDate, which carries the year field.
        /// </summary>
        public ImDate OriginalRecordingDate
        {
            get { return new ImDate(); }
        }

        public ImDate RecordingDate
        {
            get { return new ImDate(); }
        }

        public ImDate TaggingTime
        {
            get { return new ImDate(); }
        }

        public ImDate ReleaseDate
        {
            // The year is -1 when none was read or set.
            get { return new ImDate() { Year = yearFrame.Content }; }
        }

        /// <summary>
        /// Goes through the text frame, so null becomes empty and NUL padding and trailing
        /// whitespace are removed; over-long values are cut to 30 bytes only when saved.
        /// </summary>
        public void SetArtist(string artist)
        {
              artistFrame.SetContent(artist);
        }

        public void SetTitle(string title)
        {
              titleFrame.SetContent(title);
        }

        public void SetAlbum(string album)
        {
              albumFrame.SetContent(album);
        }

        public void SetComment(string comment)
        {
              // Up to 30 characters survive a save, or 28 when a track number is present.
              commentFrame.SetContent(comment);
        }

        public void SetReleaseYear(int year)
        {
        }

        /// <summary>
        /// Only the current number is kept, because ID3v1 has no total-track field; a save writes
        /// it as one byte in the 1.1 comment layout.
        /// </summary>
        public void SetTrack(ImTrackNumber track)
        {
              trackFrame.Content = track.Current;
        }

        /// <summary>
        /// This and the other unsupported setters throw NotSupportedException, so generic code that
        /// copies tags into this class must skip these fields or catch the exception.
        /// </summary>
        public void SetCD(ImTrackNumber cd)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The genre frame stores the name and replaces its byte index with the lookup result for
        /// that name; that byte is what a save writes.
        /// </summary>
        public void SetGenre(string genre)
        {
              genreFrame.SetContent(genre);
        }

        public void SetISRC(string isrc)
        {
            throw new NotSupportedException();
        }

        public void SetLyrics(string lyrics)
        {
            throw new NotSupportedException();
        }

        public void SetSubtitle(string subtitle)
        {
            throw new NotSupportedException();
        }

        public void SetAlbumArtist(string albumArtist)
        {
            throw new NotSupportedException();
        }

        public void SetRemix(string remix)
        {
            throw new NotSupportedException();
        }

        public void SetArtistSortOrder(string artistSortOrder)
        {
            throw new NotSupportedException();
        }

        public void SetAlbumSortOrder(string albumSortOrder)
        {
            throw new NotSupportedException();
        }

        public void SetTitleSortOrder(string titleSortOrder)
        {
            throw new NotSupportedException();
        }

        public void SetBandOrchestra(string bandOrchestra)
        {
            throw new NotSupportedException();
        }

        public void SetBiography(string biography)
        {
            throw new NotSupportedException();
        }

        public void SetBpm(string bpm)
        {
            throw new NotSupportedException();
        }

        public void SetComposer(string composer)
        {
            throw new NotSupportedException();
        }

        public void SetConductor(string conductor)
        {
            throw new NotSupportedException();
        }

        public void SetCopyright(string copyright)
        {
            throw new NotSupportedException();
        }

        public void SetEncodedBy(string encodedBy)
        {
            throw new NotSupportedException();
        }

        public void SetLyricist(string lyricist)
        {
            throw new NotSupportedException();
        }

        public void SetMood(string mood)
        {
            throw new NotSupportedException();
        }

        public void SetOriginalFilename(string originalFilename)
        {
            throw new NotSupportedException();
        }

        public void SetPreference(string preference)
        {
            throw new NotSupportedException();
        }

        public void SetPublisher(string publisher)
        {
            throw new NotSupportedException();
        }

        public void SetSituation(string situation)
        {
            throw new NotSupportedException();
        }

        public void SetStudio(string studio)
        {
            throw new NotSupportedException();
        }

        public void SetTempo(string tempo)
        {
            throw new NotSupportedException();
        }

        public void SetOriginalTitle(string originalTitle)
        {
            throw new NotSupportedException();
        }

        public void SetOriginalArtist(string originalArtist)
        {
            throw new NotSupportedException();
        }

        public void SetArtistUrl(string artistUrl)
        {
            throw new NotSupportedException();
        }

        public void SetAudioFileUrl(string audioFileUrl)
        {
            throw new NotSupportedException();
        }

        public void SetOriginalLyricist(string originalLyricist)
        {
            throw new NotSupportedException();
        }

        public void SetLanguage(string language)
        {
            throw new NotSupportedException();
        }

        public void SetPartOfSeries(string partOfSeries)
        {
            throw new NotSupportedException();
        }

        public void SetSubtracks(string subtracks)
        {
            throw new NotSupportedException();
        }

        public void SetRating(IEnumerable<IId3V2POPMFrame> ratings)
        {
            throw new NotSupportedException();
        }

        public void SetObscure(int obscure)
        {
            throw new NotSupportedException();
        }

        public void SetReleaseType(ReleaseTypes releaseType)
        {
            throw new NotSupportedException();
        }

        public void SetQuality(TrackQuality quality)
        {
            throw new NotSupportedException();
        }

        public void SetAlbumSubtitle(string albumSubtitle)
        {
            throw new NotSupportedException();
        }

        public void SetMedia(string media)
        {
            throw new NotSupportedException();
        }

        public void SetSoftwareSettings(string softwareSettings)
        {
            throw new NotSupportedException();
        }

        public void SetAlbumArtistSortOrder(string albumArtistSortOrder)
        {
            throw new NotSupportedException();
        }

        public void SetCustomTagField1(string customTagField1)
        {
            throw new NotSupportedException();
        }

        public void SetCustomTagField2(string customTagField2)
        {
            throw new NotSupportedException();
        }

        public void SetCustomTagField3(string customTagField3)
        {
            throw new NotSupportedException();
        }

        public void SetCustomTagField4(string customTagField4)
        {
            throw new NotSupportedException();
        }

        public void SetCustomTagField5(string customTagField5)
        {
            throw new NotSupportedException();
        }

        public void SetCustomTagField6(string customTagField6)
        {
            throw new NotSupportedException();
        }

        public void SetCustomTagField7(string customTagField7)
        {
            throw new NotSupportedException();
        }

        public void SetCustomTagField8(string customTagField8)
        {
            throw new NotSupportedException();
        }

        public void SetCustomTagField9(string customTagField9)
        {
            throw new NotSupportedException();
        }

        public void SetCustomTagField10(string customTagField10)
        {
            throw new NotSupportedException();
        }

        public void SetInitialKey(string initialKey)
        {
            throw new NotSupportedException();
        }

        public void SetAlbumversion(string albumversion)
        {
            throw new NotSupportedException();
        }

        public void SetContentGroupDescription(string contentGroupDescription)
        {
            throw new NotSupportedException();
        }

        public void SetCommercialUrl(string commercialUrl)
        {
            throw new NotSupportedException();
        }

        public void SetRadioStationUrl(string radioStationUrl)
        {
            throw new NotSupportedException();
        }

        public void SetPublisherUrl(string publisherUrl)
        {
            throw new NotSupportedException();
        }

        public void SetInvolvedPeoples(string involvedPeoples)
        {
            throw new NotSupportedException();
        }

        public void SetMusicianCreditsList(string musicianCreditsList)
        {
            throw new NotSupportedException();
        }

        public void SetOwner(string owner)
        {
            throw new NotSupportedException();
        }

        public void SetProducedNotice(string producedNotice)
        {
            throw new NotSupportedException();
        }

        public void SetCatalogNumber(string catalogNumber)
        {
            throw new NotSupportedException();
        }

        public void SetMultipleArtists(string multipleArtists)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only SetRecordingDate can change the single year field; the other date setters throw.
        /// </summary>
        public void SetOriginalRecordingDate(ImDate originalRecordingDate)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The year field takes the recording date's year, and ReleaseDate reads that same field
        /// back, so a date set here appears there.
        /// </summary>
        public void SetRecordingDate(ImDate recordingDate)
        {
              yearFrame.Content = recordingDate.Year;
        }

        public void SetTaggingTime(ImDate taggingTime)
        {
            throw new NotSupportedException();
        }

        public void SetReleaseDate(ImDate releaseDate)
        {
            throw new NotSupportedException();
        }

        public void SetPuid(string puid)
        {
            throw new NotSupportedException();
        }

        public void SetMusicBrainzArtistId(string musicBrainzArtistId)
        {
            throw new NotSupportedException();
        }

        public void SetMusicBrainzAlbumId(string musicBrainzAlbumId)
        {
            throw new NotSupportedException();
        }

        public void SetMusicBrainzRecordingId(string musicBrainzRecordingId)
        {
            throw new NotSupportedException();
        }

        public void SetAcoustIdFingerprint(string acoustIdFingerprint)
        {
            throw new NotSupportedException();
        }

        public void SetAcoustId(string acoustId)
        {
            throw new NotSupportedException();
        }

        public void SetAccurateRipId(string accurateRipId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// ID3v1 has no picture storage, which is also why Pictures returns null.
        /// </summary>
        public void SetPictures(List<ImPictureFrame> pictures)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds a new list on each call holding title, artist, album, year, comment and genre, in
        /// that order. The year is rendered as its number text, so an absent year appears as "-1".
        /// </summary>
        public List<PlainTagFrame> Frames
        {
            get
            {
                var result = new List<PlainTagFrame>();
                result.Add(  new PlainTagFrame("Title", titleFrame.Content, false));
                result.Add(new PlainTagFrame("Artist", artistFrame.Content,false));
                result.Add( new PlainTagFrame("Album",albumFrame.Content,false));
                result.Add( new PlainTagFrame("Year",  yearFrame.Content.ToString(), false));
                result.Add( new PlainTagFrame("Comment",commentFrame.Content, false));
                result.Add(new PlainTagFrame("Genre", genreFrame.Content, false));

                
                return result;
            }
        }
    }
}
