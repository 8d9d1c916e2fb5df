/*
 * Reads, edits and writes a Lyrics3 v2 tag block, which ends in a six-digit size and a version
 * marker. LoadFromStream finds that footer by seeking backwards, steps back to the block start and
 * lets internalDecode split the fields into the frames list. The getters and setters map a few tag
 * properties onto fixed three-letter keys; all other properties return empty or -1 and their
 * setters discard the value. SaveToStream rebuilds the whole block in memory, including a fresh
 * indicator field, and then copies it to the target stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Models;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;
using ZalreLia.Interfaces;
using ZalreLia.TagFormats.ID3v2;

namespace ZalreLia.TagFormats.Lyrics3
{
    public class Lyrics3Tag : IBaseTag, ITagPropertyGetter, ITagPropertySetter, ITagDictionary
    {
        /// <summary>
        /// Set only by LoadFromStream when the footer holds the version marker, and cleared by
        /// Clear.
        /// </summary>
        bool exists;
        /// <summary>
        /// Total bytes of the block, footer included, once a size has been parsed.
        /// </summary>
        int tagSize;
        /// <summary>
        /// Stream position of the block's first byte, recorded during a successful load.
        /// </summary>
        int offsetInStream;

        /// <summary>
        /// Fields in file order. Lookups take the first frame with a matching key, and setString
        /// appends new keys at the end.
        /// </summary>
        List<Lyrics3Frame> frames = new List<Lyrics3Frame>();

        string getFrameName(Stream stream)
        {
            byte[] buffer = new byte[3];

            stream.Read(buffer, 0, buffer.Length);
            return Encoding.ASCII.GetString(buffer);
        }

        int getFrameSize(Stream stream)
        {
            var buffer = new byte[5];

            stream.Read(buffer, 0, buffer.Length);
            var value = Encoding.ASCII.GetString(buffer);

            int size = 0;
            // Unparseable digits give 0, and the decoder then skips the field's content.
            int.TryParse(value, out size);
            return size;
        }

        bool isValidFrame(string key)
        {
            // Only these keys are accepted. IND is parsed like the others but is never saved back,
            // because SaveToStream writes its own.
            List<string> validFrames = new List<string>() {"IND", "LYR", "INF", "AUT", "EAL", "EAR", "ETT", "IMG"};

            if (validFrames.IndexOf(key) != -1) return true;

            return false;
        }

        void internalDecode(Stream stream)
        {
            frames.Clear();
            // Skips the begin marker, assuming the stream is positioned at the block start as
            // LoadFromStream leaves it.
            stream.Seek("LYRICSBEGIN".Length, SeekOrigin.Current);

            // The bound is the end of the stream minus the footer, so the block is expected to end
            // at the stream end.
            while (stream.Position < (stream.Length - Lyrics3Constants.LYRICS3_FOOTER_SIZE))
            {
                var key = getFrameName(stream);


                // For an unknown key no size is read; the loop just tries the next three bytes as
                // a key.
                if (isValidFrame(key))
                {
                    var size = getFrameSize(stream);

                    if (size > 0)
                    {
                        byte[] buffer = new byte[size];
                        stream.Read(buffer, 0, buffer.Length);

                        var text = Encoding.ASCII.GetString(buffer);


                        var f = new Lyrics3Frame();
                        f.Key = key;
                        f.Content = text;

                        frames.Add(f);
                    }
                }
            }
        }

        public void LoadFromStream(Stream stream, string filename, SeekOrigin seekOrigin = SeekOrigin.Current,
            int offset = 0)
        {
            // The position after this seek is taken to be the end of the tag block, because the
            // footer is read from just before it.
            stream.Seek(offset, seekOrigin);
            stream.Seek(-Lyrics3Constants.LYRICS3_FOOTER_SIZE, SeekOrigin.Current);
            byte[] buffer = new byte[Lyrics3Constants.LYRICS3_FOOTER_SIZE];

            stream.Read(buffer, 0, buffer.Length);

            var footer = Encoding.ASCII.GetString(buffer);
            // The block counts as present when the version marker appears anywhere in the footer
            // bytes.
            exists = !(footer.IndexOf("LYRICS200") == -1);

            if (exists)
            {
                var tagSizeStr = footer.Substring(0, 6);

                // The size digits exclude the footer, so the footer length is added to get the
                // full block. If the digits do not parse, tagSize is 0 and the next seek does not
                // move.
                if (int.TryParse(tagSizeStr, out tagSize))
                {
                    tagSize += Lyrics3Constants.LYRICS3_FOOTER_SIZE;
                }

                // The footer read left the position at the block end, so going back the full block
                // size lands on the begin marker.
                stream.Seek(-tagSize, SeekOrigin.Current);

                offsetInStream = (int) stream.Position;
                internalDecode(stream);
            }
        }

        bool containsLyrics
        {
            get
            {
                // Only the first lyrics field counts, and it must be non-empty to set the flag
                // written after the indicator field.
                var lyrics = frames.FirstOrDefault(k => k.Key == "LYR");
                if (lyrics != null && !string.IsNullOrEmpty(lyrics.Content)) return true;

                return false;
            }
        }

        public void SaveToStream(Stream stream)
        {
            // With no fields at all, nothing is written, not even the markers or footer.
            if (frames.Count == 0) return;

            MemoryStream mem = new MemoryStream();
            byte[] buffer = new byte["LYRICSBEGININD00002".Length];

            // The begin marker and an indicator field of two bytes, whose two flag characters are
            // written next.
            buffer = Encoding.ASCII.GetBytes("LYRICSBEGININD00002");
            mem.Write(buffer, 0, buffer.Length);

            char c;
            if (containsLyrics) c = '1';
            else
                c = '0';

            mem.WriteByte((byte) c);

            // The second indicator flag is always written as '0'.
            c = '0';
            mem.WriteByte((byte) c);


            foreach (var frame in frames)
            {
                try
                {
                    // Existing IND frames are skipped so the block never holds two indicator
                    // fields.
                    if (frame.Key != "IND")
                    {
                        // An exception while writing one field is caught and writing goes on with
                        // the next. Bytes already written for that field stay in the buffer.
                        frame.SaveToStream(mem);
                    }
                }
                catch
                {
                }
            }

            // The size covers everything written so far, from the begin marker on. Marker,
            // indicator and one "abc" lyrics field give 21 + 11 = 32, written as "000032".
            string sizeString = ImTagHelpers.ZeroPadString((int) mem.Length, 6);
            buffer = Encoding.ASCII.GetBytes(sizeString);

            mem.Write(buffer, 0, buffer.Length);

            buffer = Encoding.ASCII.GetBytes("LYRICS200");
            mem.Write(buffer, 0, buffer.Length);

            // The buffer is rewound so the whole block can be read back and written to the target
            // in one call.
            mem.Position = 0;

            buffer = new byte[mem.Length];
            mem.Read(buffer, 0, buffer.Length);

            stream.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Meaningful only after a load that found the block.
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
            get { return "Lyrics3v2"; }
        }

        public string Version
        {
            get { return "2.0"; }
        }

        /// <summary>
        /// Includes the footer, unlike the six-digit size stored in the block itself.
        /// </summary>
        public long Size
        {
            get { return tagSize; }
        }


        /// <summary>
        /// Offset and size are kept, so they still describe the last block that was loaded.
        /// </summary>
        public void Clear()
        {
            frames.Clear();
            exists = false;
        }


        /// <summary>
        /// A missing key reads as an empty string, never null.
        /// </summary>
        string getString(string key)
        {
            var frame = frames.FirstOrDefault(k => k.Key == key);
            if (frame == null) return string.Empty;
            return frame.Content;
        }


        /// <summary>
        /// Artist, Title, Album, Comment, Lyrics and Lyricist are the only text properties backed
        /// by fields: EAR, ETT, EAL, INF, LYR and AUT.
        /// </summary>
        public string Artist
        {
            get { return getString("EAR"); }
        }


        public string Title
        {
            get { return getString("ETT"); }
        }


        public string Album
        {
            get { return getString("EAL"); }
        }


        public string Comment
        {
            get { return getString("INF"); }
        }


        /// <summary>
        /// Properties with no Lyrics3 field here always return an empty string, whatever the
        /// setters were given.
        /// </summary>
        public string Genre
        {
            get { return string.Empty; }
        }


        public string ISRC
        {
            get { return string.Empty; }
        }


        public string Lyrics
        {
            get { return getString("LYR"); }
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
            get { return getString("AUT"); }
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
        /// Numeric properties with no backing field report -1, not 0.
        /// </summary>
        public int CurrentTrack
        {
            get { return -1; }
        }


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
        /// Returns null, not an empty sequence, so callers must check for null before enumerating.
        /// </summary>
        public IEnumerable<IId3V2POPMFrame> Ratings
        {
            get { return null; }
        }


        public int Obscure
        {
            get { return -1; }
        }


        /// <summary>
        /// Enumerations report their Undefined member because the block has no matching field.
        /// </summary>
        public ReleaseTypes ReleaseType
        {
            get { return ReleaseTypes.Undefined; }
        }


        public TrackQuality Quality
        {
            get { return TrackQuality.Undefined; }
        }


        public string AlbumSubtitle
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


        /// <summary>
        /// Every read returns a new default ImDate; nothing is stored.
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
            get { return new ImDate(); }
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
        /// Returns null, not an empty list, so callers must check before using it.
        /// </summary>
        public List<ImPictureFrame> Pictures
        {
            get { return null; }
        }


        /// <summary>
        /// Updates the first frame with the key, or appends a new one so it is saved last. A null
        /// content is stored as given, and that frame's write then throws inside the catch in
        /// SaveToStream.
        /// </summary>
        void setString(string key, string content)
        {
            var frame = frames.FirstOrDefault(k => k.Key == key);
            if (frame != null)
            {
                frame.Content = content;
            }
            else
            {
                frame = new Lyrics3Frame();
                frame.Key = key;
                frame.Content = content;
                frames.Add(frame);
            }
        }

        public void SetArtist(string artist)
        {
            setString("EAR", artist);
        }


        public void SetTitle(string title)
        {
            setString("ETT", title);
        }


        public void SetAlbum(string album)
        {
            setString("EAL", album);
        }


        public void SetComment(string comment)
        {
            setString("INF", comment);
        }


        /// <summary>
        /// Setters with empty bodies accept and discard their value, matching getters that always
        /// return empty or -1.
        /// </summary>
        public void SetGenre(string genre)
        {
        }


        public void SetISRC(string isrc)
        {
        }


        public void SetLyrics(string lyrics)
        {
            setString("LYR", lyrics);
        }


        public void SetSubtitle(string subtitle)
        {
        }


        public void SetAlbumArtist(string albumArtist)
        {
        }


        public void SetRemix(string remix)
        {
        }


        public void SetArtistSortOrder(string artistSortOrder)
        {
        }


        public void SetAlbumSortOrder(string albumSortOrder)
        {
        }


        public void SetTitleSortOrder(string titleSortOrder)
        {
        }


        public void SetBandOrchestra(string bandOrchestra)
        {
        }


        public void SetBiography(string biography)
        {
        }


        public void SetBpm(string bpm)
        {
        }


        public void SetComposer(string composer)
        {
        }


        public void SetConductor(string conductor)
        {
        }


        public void SetCopyright(string copyright)
        {
        }


        public void SetEncodedBy(string encodedBy)
        {
        }


        public void SetLyricist(string lyricist)
        {
            setString("AUT", lyricist);
        }


        public void SetMood(string mood)
        {
        }


        public void SetOriginalFilename(string originalFilename)
        {
        }


        public void SetPreference(string preference)
        {
        }


        public void SetPublisher(string publisher)
        {
        }


        public void SetSituation(string situation)
        {
        }


        public void SetStudio(string studio)
        {
        }


        public void SetTempo(string tempo)
        {
        }


        public void SetOriginalTitle(string originalTitle)
        {
        }


        public void SetOriginalArtist(string originalArtist)
        {
        }


        public void SetArtistUrl(string artistUrl)
        {
        }


        public void SetAudioFileUrl(string audioFileUrl)
        {
        }


        public void SetOriginalLyricist(string originalLyricist)
        {
        }


        public void SetLanguage(string language)
        {
        }


        public void SetPartOfSeries(string partOfSeries)
        {
        }


        public void SetSubtracks(string subtracks)
        {
        }


        /// <summary>
        /// Track and CD numbers have no field in this block, so the value is dropped.
        /// </summary>
        public void SetTrack(ImTrackNumber track)
        {
        }


        public void SetCD(ImTrackNumber cd)
        {
        }


        /// <summary>
        /// Ratings are discarded here; the Ratings getter always returns null.
        /// </summary>
        public void SetRating(IEnumerable<IId3V2POPMFrame> ratings)
        {
        }


        public void SetObscure(int obscure)
        {
        }


        public void SetReleaseType(ReleaseTypes releaseType)
        {
        }


        public void SetQuality(TrackQuality quality)
        {
        }


        public void SetAlbumSubtitle(string albumSubtitle)
        {
        }


        public void SetMedia(string media)
        {
        }


        public void SetSoftwareSettings(string softwareSettings)
        {
        }


        public void SetAlbumArtistSortOrder(string albumArtistSortOrder)
        {
        }


        public void SetCustomTagField1(string customTagField1)
        {
        }


        public void SetCustomTagField2(string customTagField2)
        {
        }


        public void SetCustomTagField3(string customTagField3)
        {
        }


        public void SetCustomTagField4(string customTagField4)
        {
        }


        public void SetCustomTagField5(string customTagField5)
        {
        }


        public void SetCustomTagField6(string customTagField6)
        {
        }


        public void SetCustomTagField7(string customTagField7)
        {
        }


        public void SetCustomTagField8(string customTagField8)
        {
        }


        public void SetCustomTagField9(string customTagField9)
        {
        }


        public void SetCustomTagField10(string customTagField10)
        {
        }


        public void SetInitialKey(string initialKey)
        {
        }


        public void SetAlbumversion(string albumversion)
        {
        }


        public void SetContentGroupDescription(string contentGroupDescription)
        {
        }


        public void SetCommercialUrl(string commercialUrl)
        {
        }


        public void SetRadioStationUrl(string radioStationUrl)
        {
        }


        public void SetPublisherUrl(string publisherUrl)
        {
        }


        public void SetInvolvedPeoples(string involvedPeoples)
        {
        }


        public void SetMusicianCreditsList(string musicianCreditsList)
        {
        }


        public void SetOwner(string owner)
        {
        }


        public void SetProducedNotice(string producedNotice)
        {
        }


        public void SetCatalogNumber(string catalogNumber)
        {
        }


        public void SetMultipleArtists(string multipleArtists)
        {
        }


        /// <summary>
        /// Dates are not stored; the date getters keep returning a new default ImDate.
        /// </summary>
        public void SetOriginalRecordingDate(ImDate originalRecordingDate)
        {
        }


        public void SetRecordingDate(ImDate recordingDate)
        {
        }


        public void SetTaggingTime(ImDate taggingTime)
        {
        }


        public void SetReleaseDate(ImDate releaseDate)
        {
        }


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


        /// <summary>
        /// Pictures are not kept; the Pictures getter returns null whatever is passed here.
        /// </summary>
        public void SetPictures(List<ImPictureFrame> pictures)
        {
        }


        /// <summary>
        /// Builds a new list on every read, so changing the returned entries does not change the
        /// tag's frames.
        /// </summary>
        public List<PlainTagFrame> Frames
        {
            get
            {
                List<PlainTagFrame> ret = new List<PlainTagFrame>();
                foreach (var frame in frames)
                {
                    ret.Add(new PlainTagFrame(frame.Key, frame.Content, false));
                }

                return ret;
            }
        }
    }
}
