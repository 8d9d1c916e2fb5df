using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Types;
using ZalreLia.AudioFormats.Opus;
using ZalreLia.Helpers;
using System;
using System.Buffers.Binary;
using System.IO;
using System.Linq;
using System.Text;

namespace ZalreLia.AudioFormats.Ogg
{
    /// <summary>
    /// Represents an Ogg Vorbis audio file and provides read/write access to its tags.
    /// </summary>
    /// <param name="iimTagSettings">The tagging settings shared with the concrete audio file.</param>
    /// <param name="customFieldMapper">The custom field mapper.</param>
    public class OggVorbisAudioFile(IIMTagSettings iimTagSettings, ICustomFieldMapper customFieldMapper) : OggVorbisTagBase(iimTagSettings, customFieldMapper), IOggVorbisAudioFile
    {
        /// <summary>
        /// The Vorbis comment field carrying embedded METADATA_BLOCK_PICTURE pictures.
        /// </summary>
        public const string PICTURE_FIELD = "METADATA_BLOCK_PICTURE";

        /// <summary>
        /// The Vorbis comment field used for the obsolete COVERART picture format.
        /// </summary>
        public const string LEGACY_PICTURE_FIELD = "COVERART";

        private static readonly byte[] VorbisMagic = "vorbis"u8.ToArray();

        private const byte IDENTIFICATION_HEADER = 1;
        private const byte COMMENT_HEADER = 3;
        private const byte SETUP_HEADER = 5;
        private const int MIN_IDENTIFICATION_SIZE = 30;
        private const int COMMENT_LENGTH_HEADER_SIZE = 8;
        private const int MAX_PACKET_SIZE = 128 * 1024 * 1024;

        private byte[] _setupPacket = [];
        private string _vendor = string.Empty;
        private readonly System.Collections.Generic.List<OggPageHeader> _headerPages = [];
        private readonly System.Collections.Generic.List<OggPageHeader> _interleavedPages = [];

        /// <summary>
        /// The Ogg bitstream codecs described by the first page of each logical bitstream.
        /// </summary>
        public string ProfileName { get; private set; } = string.Empty;

        /// <summary>
        /// The file name of the described Ogg Vorbis file.
        /// </summary>
        public string Filename { get; private set; } = string.Empty;

        /// <summary>
        /// The version; always an empty string.
        /// </summary>
        public string Version => string.Empty;

        /// <summary>
        /// Always <c>True</c>; Ogg Vorbis is encoded in VBR mode.
        /// </summary>
        public bool IsVbr => true;

        /// <summary>
        /// The number of audio channels from the Vorbis identification header.
        /// </summary>
        public byte Channels { get; private set; }

        /// <summary>
        /// A Boolean expressing whether or not the file exists.
        /// </summary>
        public bool Exists { get; set; }

        /// <summary>
        /// The bits per sample; always 16 for standard Ogg Vorbis.
        /// </summary>
        public int BitsPerSample => 16;

        /// <summary>
        /// The size of the described Ogg Vorbis file on disk.
        /// </summary>
        public long FileSize { get; private set; }

        /// <summary>
        /// The bitrate of the described Ogg Vorbis file in kb/s.
        /// </summary>
        public int Bitrate { get; private set; }

        /// <summary>
        /// The length of the described Ogg Vorbis file in seconds.
        /// </summary>
        public long Duration { get; private set; }

        /// <summary>
        /// The audio sampling rate of the described Ogg Vorbis file in hertz.
        /// </summary>
        public int SampleRate { get; private set; }

        /// <summary>
        /// The timestamp of the file when the file was loaded.
        /// </summary>
        public long Filetime { get; private set; }

        /// <summary>
        /// A string indicating what derived class type this is.
        /// </summary>
        public string Filetype => ProfileName;

        /// <summary>
        /// A boolean value indicating whether or not the loaded file is valid and safe to use.
        /// </summary>
        public bool IsValid => Exists;

        /// <summary>
        /// The serial number of the first Vorbis bitstream in the physical Ogg stream.
        /// </summary>
        public uint SerialNumber { get; private set; }

        /// <summary>
        /// The vendor string from the Vorbis comment header.
        /// </summary>
        public string VendorName => _vendor;

        /// <summary>
        /// Whether the Ogg page layout permits rewriting the comment header.
        /// </summary>
        public bool CanWriteTags { get; private set; }

        /// <summary>
        /// Loads the Ogg Vorbis tag and file data from a specified path or stream.
        /// </summary>
        /// <param name="stream">The stream containing the file's data; null if the specified file can be accessed properly.</param>
        /// <param name="filename">The file name of the file to load tags and data from.</param>
        /// <param name="offset">Not used.</param>
        public void LoadFromStream(Stream? stream, string filename, int offset = 0)
        {
            if (stream is not null)
            {
                Load(stream, filename);
            }
            else
            {
                using var fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                Load(fileStream, filename);
            }
        }

        /// <summary>
        /// Has no effect for Ogg Vorbis files.
        /// </summary>
        /// <param name="id3V2Size">The size of any ID3v2 tag in bytes when rewriting the file; 0 when no ID3v2 tag exists.</param>
        /// <param name="apeSize">The size of any APE tag in bytes when rewriting the file; 0 when no APE tag exists.</param>
        /// <param name="id3V1Size">The size of any ID3v1 tag in bytes when rewriting the file; 0 when no ID3v1 tag exists.</param>
        public void RecalculateBitrate(int id3V2Size, int apeSize, int id3V1Size)
        {
        }

        /// <summary>
        /// Clears the information currently stored in the audio file in memory.
        /// </summary>
        public void Clear()
        {
            Exists = false;
            _commentFields.Clear();
            InternalPictures.Clear();
        }

        /// <summary>
        /// Saves the metadata found in a specified tag getter to a specified file.
        /// </summary>
        /// <param name="filename">The file name of the file to save metadata to.</param>
        /// <param name="getter">The tag property getter to use to get the metadata.</param>
        public void SaveTag(string filename, ITagPropertyGetter getter)
        {
            var isReadOnly = ImTagHelpers.FileIsReadOnly(filename);
            var madeWriteable = false;
            if (isReadOnly)
            {
                // Clearing the read-only attribute is tried only when the settings permit it;
                // otherwise saving fails.
                if (TagSettings is not null && TagSettings.OverrideReadOnlyAttributeOnSave)
                {
                    madeWriteable = ImTagHelpers.RemoveReadOnlyAttribute(filename);
                }
                if (!madeWriteable)
                    throw new IOException("File is read only");
            }
            // Reloads from disk so the page layout used for the rewrite matches the file as it is
            // now.
            LoadFromStream(null, filename, 0);
            ImTagHelpers.SetTagFieldsFromGetter(getter, this);
            WriteCommentPacket(filename, BuildCommentPacket(_commentFields, InternalPictures));
        }

        /// <summary>
        /// Clears all metadata from a specified file.
        /// </summary>
        /// <param name="filename">The file path and name of the file to remove metadata from.</param>
        public void RemoveAllTags(string filename)
        {
            LoadFromStream(null, filename, 0);
            // Empty field and picture lists produce a comment header with only the vendor string.
            WriteCommentPacket(filename, BuildCommentPacket([], []));
        }

        private void Load(Stream stream, string filename)
        {
            Exists = false;
            CanWriteTags = false;
            Filename = filename;
            Filetime = File.GetLastWriteTime(filename).ToFileTime();
            FileSize = stream.Length;
            Channels = 0;
            SampleRate = 0;
            Bitrate = 0;
            Duration = 0;
            ProfileName = string.Empty;
            _vendor = string.Empty;
            _setupPacket = [];
            _headerPages.Clear();
            _interleavedPages.Clear();
            // Clear also resets Exists and drops fields and pictures from any earlier load, so a
            // reload never merges old tags.
            Clear();
            _ratingsList.Clear();
            stream.Position = 0;
            var packets = ReadHeaderPackets(stream, out var descriptions);
            ProfileName = string.Join("; ", descriptions);
            // Stops with Exists false when the headers are missing or the identification packet is
            // invalid; tags cannot be saved in that state.
            if (packets is null || !TryParseIdentification(packets[0], out var nominalBitrate))
                return;

            var commentPacket = packets[1];
            _setupPacket = packets[2];
            ParseComments(commentPacket);

            var first = _headerPages[0];
            var last = _headerPages[^1];
            // Rewriting is allowed only when the identification packet fills the first page alone,
            // the header pages end on a packet boundary (no final 255 lacing), and the pages after
            // the first hold exactly the comment and setup packets. Otherwise audio data would
            // share a page with the rewritten headers.
            CanWriteTags = first.LacingValues.Length == 1 && _headerPages.Count > 1 &&
                           last.LacingValues[^1] != 255 && CountPacketEnds(_headerPages.Skip(1)) == 2;
            // Length is the last granule position of this stream minus the granule of the first
            // header page, divided by the sample rate; e.g. 2,646,000 samples at 44,100 Hz gives
            // 60 seconds.
            var endPosition = OggPageHeader.FindLastGranulePosition(stream, SerialNumber);
            Duration = SampleRate == 0 ? 0 : (long)TimeSpan.FromSeconds((double)(endPosition - first.GranulePosition) / SampleRate).TotalSeconds;
            // Bitrate in kb/s from the file size less the comment payload; e.g. 480,000 bytes over
            // 60 s gives 64. With no known length the nominal bitrate from the identification
            // header is rounded to kb/s instead.
            Bitrate = Duration > 0
                ? (int)(((FileSize - (commentPacket.Length - COMMENT_LENGTH_HEADER_SIZE)) * 8d) / (Duration * 1000d))
                : (int)((nominalBitrate / 1000f) + 0.5);
            Exists = true;
            ConvertRatings();
        }

        private System.Collections.Generic.List<byte[]>? ReadHeaderPackets(Stream stream, out System.Collections.Generic.List<string> descriptions)
        {
            descriptions = [];
            var packets = new System.Collections.Generic.List<byte[]>();
            var partial = new MemoryStream();
            var haveVorbis = false;
            // Vorbis puts exactly three header packets first: identification, comment and setup.
            while (packets.Count < 3)
            {
                var page = OggPageHeader.Read(stream);
                if (page is null)
                    return null;
                var data = new byte[page.DataSize];
                if (stream.ReadAtLeast(data, data.Length, false) < data.Length)
                    return null;
                // Beginning-of-stream pages name each logical stream; the first one whose packet
                // is a Vorbis identification header picks the stream whose tags are handled.
                if (page.Flags.HasFlag(OggPageFlags.FirstPage))
                {
                    var description = DescribeCodec(data, page.LacingValues);
                    if (description is not null) descriptions.Add(description);
                    if (!haveVorbis && IsVorbisHeader(data, IDENTIFICATION_HEADER))
                    {
                        haveVorbis = true;
                        SerialNumber = page.SerialNumber;
                    }
                }
                // Pages before the Vorbis stream starts are skipped; pages of other streams after
                // it are remembered so a rewrite can keep them.
                if (!haveVorbis || page.SerialNumber != SerialNumber)
                {
                    if (haveVorbis)
                        _interleavedPages.Add(page);
                    continue;
                }
                _headerPages.Add(page);
                var offset = 0;
                foreach (var lacing in page.LacingValues)
                {
                    // A lacing value of 255 means the packet goes on in the next segment; any
                    // smaller value ends it. A packet that ends exactly on 255 is followed by a
                    // zero-length segment.
                    partial.Write(data, offset, lacing);
                    offset += lacing;
                    // Caps how much a damaged file can make this method buffer.
                    if (partial.Length > MAX_PACKET_SIZE)
                        return null;
                    if (lacing == 255)
                        continue;
                    packets.Add(partial.ToArray());
                    partial.SetLength(0);
                    if (packets.Count == 3) break;
                }
            }
            // Other streams of a grouped file can start after the Vorbis headers; their codec
            // names are still added to the profile.
            ReadRemainingDescriptions(stream, descriptions);
            return IsVorbisHeader(packets[1], COMMENT_HEADER) && IsVorbisHeader(packets[2], SETUP_HEADER)
                ? packets : null;
        }

        private static void ReadRemainingDescriptions(Stream stream, System.Collections.Generic.List<string> descriptions)
        {
            while (true)
            {
                var page = OggPageHeader.Read(stream);
                if (page is null || !page.Flags.HasFlag(OggPageFlags.FirstPage))
                    break;
                var data = new byte[page.DataSize];
                if (stream.ReadAtLeast(data, data.Length, false) < data.Length)
                    return;
                var description = DescribeCodec(data, page.LacingValues);
                if (description is not null) descriptions.Add(description);
            }
        }

        private static int CountPacketEnds(System.Collections.Generic.IEnumerable<OggPageHeader> pages) =>
            pages.Sum(p => p.LacingValues.Count(v => v < 255));

        private static bool IsVorbisHeader(byte[] packet, byte type) =>
            packet.Length > VorbisMagic.Length && packet[0] == type &&
            packet.AsSpan(1).StartsWith(VorbisMagic);

        private static string? DescribeCodec(byte[] data, byte[] lacing)
        {
            // Only the first packet on a beginning-of-stream page is inspected; a page with no
            // lacing values gives an empty span.
            var length = lacing.Length == 0 ? 0 : lacing[0];
            var span = data.AsSpan(0, Math.Min(length, data.Length));
            if (span.Length >= MIN_IDENTIFICATION_SIZE && span[0] == IDENTIFICATION_HEADER &&
                span[1..].StartsWith(VorbisMagic))
                return $"Vorbis Version {BinaryPrimitives.ReadUInt32LittleEndian(span[7..])} Audio";
            if (span.Length > 9 && span.StartsWith("OpusHead"u8))
                return $"Opus Version {span[8]} Audio";
            if (span.Length > 9 && span[0] == 0x80 && span[1..].StartsWith("theora"u8))
                return $"Theora Version {span[7]}.{span[8]} Video";
            return null;
        }

        private bool TryParseIdentification(byte[] packet, out uint nominalBitrate)
        {
            nominalBitrate = 0;
            if (packet.Length < MIN_IDENTIFICATION_SIZE)
                return false;
            // Fixed offsets in the Vorbis identification header: the channel count follows the
            // 7-byte type and magic plus the 4-byte version.
            Channels = packet[11];
            SampleRate = (int)BinaryPrimitives.ReadUInt32LittleEndian(packet.AsSpan(12));
            nominalBitrate = BinaryPrimitives.ReadUInt32LittleEndian(packet.AsSpan(20));
            // A channel count of zero marks the header as invalid.
            return Channels > 0;
        }

        private void ParseComments(byte[] packet)
        {
            // Skips the packet type byte and the "vorbis" magic.
            var pos = 1 + VorbisMagic.Length;
            if (!TryReadString(packet, ref pos, out var vendor))
                return;
            _vendor = vendor;
            if (!TryReadUInt32(packet, ref pos, out var count))
                return;
            var values = new System.Collections.Generic.Dictionary<string, VorbisMetaField>();
            var covers = new System.Collections.Generic.List<string>();
            // Base64-encoded METADATA_BLOCK_PICTURE values; decoded after all comments are read.
            var pictures = new System.Collections.Generic.List<string>();
            // Reading stops at the first string that overruns the packet, keeping the fields read
            // so far.
            for (uint i = 0; i < count; i++)
            {
                if (!TryReadString(packet, ref pos, out var comment))
                    break;
                var split = comment.IndexOf('=');
                if (split < 0) continue;
                var key = comment[..split].ToUpperInvariant();
                var value = comment[(split + 1)..];
                // A blank value is ignored unless the key has already been seen.
                if (!values.TryGetValue(key, out var field) && value.Trim().Length == 0)
                    continue;
                if (key == LEGACY_PICTURE_FIELD) covers.Add(value);
                else if (key == PICTURE_FIELD) pictures.Add(value);
                if (field is not null)
                {
                    // Repeated keys are joined with ";" into one field; picture values are kept
                    // separately in their own lists instead.
                    if (key != PICTURE_FIELD && key != LEGACY_PICTURE_FIELD && value.Trim().Length != 0)
                        field.Content += ";" + value;
                }
                else
                {
                    // Keys are case-insensitive, but write them uppercase per the Vorbis comment spec.
                    field = new VorbisMetaField { Key = key, Content = value };
                    values.Add(key, field);
                    _commentFields.Add(field);
                }
            }
            foreach (var legacyCover in covers)
            {
                if (TryDecodeBase64(legacyCover, out var data))
                    InternalPictures.Add(CreateLegacyPicture(data));
            }
            foreach (var picture in pictures)
            {
                if (TryDecodeBase64(picture, out var data) && TryParsePictureBlock(data, out var frame))
                    InternalPictures.Add(frame);
            }
        }

        private static bool TryReadUInt32(byte[] data, ref int pos, out uint value)
        {
            value = 0;
            if (pos + 4 > data.Length) return false;
            value = BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(pos));
            pos += 4;
            return true;
        }

        private static bool TryReadString(byte[] data, ref int pos, out string value)
        {
            value = string.Empty;
            // Checking the length against the bytes left stops a declared length from running past
            // the packet end.
            if (!TryReadUInt32(data, ref pos, out var length) || length > (uint)data.Length - pos) return false;
            value = Encoding.UTF8.GetString(data, pos, (int)length);
            pos += (int)length;
            return true;
        }

        private static bool TryDecodeBase64(string encoded, out byte[] data)
        {
            // Base64 decodes to at most three bytes per four characters, so this buffer is always
            // large enough.
            data = new byte[encoded.Length * 3 / 4];
            if (Convert.TryFromBase64String(encoded, data, out var written))
            {
                data = data[..written];
                return true;
            }
            return false;
        }

        private static ImPictureFrame CreateLegacyPicture(byte[] data)
        {
            // Picks the image type from its leading signature bytes; JPEG also requires the end
            // marker.
            var (extension, mimeType) = data switch
            {
                [_, (byte)'P', (byte)'N', (byte)'G', ..] => (".png", "image/png"),
                [(byte)'G', (byte)'I', (byte)'F', _, ..] => (".gif", "image/gif"),
                [(byte)'B', (byte)'M', _, _, ..] => (".bmp", "image/bmp"),
                [0xFF, 0xD8, .., 0xFF, 0xD9] => (".jpg", "image/jpeg"),
                _ => (null, "application/octet-stream"),
            };
            return new ImPictureFrame
            {
                Data = data,
                MIMEType = mimeType,
                Description = extension is null ? null : "cover" + extension,
                PictureType = extension is null ? ImPictureTypes.Undefined : ImPictureTypes.CoverArtFront,
            };
        }

        private static bool TryParsePictureBlock(byte[] block, out ImPictureFrame picture)
        {
            picture = new ImPictureFrame();
            var pos = 0;
            if (!TryReadBigEndian(block, ref pos, out var type)
                || !TryReadBigEndianBytes(block, ref pos, out var mimeType)
                || !TryReadBigEndianBytes(block, ref pos, out var description))
            {
                return false;
            }
            // Skip width, height, depth, and color counts; consumers read only the type, MIME type,
            // description, and data.
            pos += 16;
            if (!TryReadBigEndianBytes(block, ref pos, out var data))
                return false;
            picture = new ImPictureFrame
            {
                PictureType = (ImPictureTypes)(byte)type,
                MIMEType = Encoding.Latin1.GetString(mimeType),
                Description = Encoding.UTF8.GetString(description),
                Data = data,
            };
            return true;
        }

        private static bool TryReadBigEndian(byte[] data, ref int pos, out uint value)
        {
            value = 0;
            if (pos < 0 || pos + 4 > data.Length) return false;
            value = BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(pos));
            pos += 4;
            return true;
        }

        private static bool TryReadBigEndianBytes(byte[] data, ref int pos, out byte[] value)
        {
            value = [];
            if (!TryReadBigEndian(data, ref pos, out var length) || length > (uint)data.Length - pos)
                return false;
            value = data.AsSpan(pos, (int)length).ToArray();
            pos += (int)length;
            return true;
        }

        private static byte[] BuildPictureBlock(ImPictureFrame picture)
        {
            using var stream = new MemoryStream();
            WriteBigEndian(stream, (uint)picture.PictureType);
            WriteBigEndianBytes(stream, Encoding.Latin1.GetBytes(picture.MIMEType ?? string.Empty));
            WriteBigEndianBytes(stream, Encoding.UTF8.GetBytes(picture.Description ?? string.Empty));
            // Width, height, depth and color count are written as zero.
            stream.Write(new byte[16]);
            WriteBigEndianBytes(stream, picture.Data ?? []);
            return stream.ToArray();
        }

        private static void WriteBigEndian(Stream stream, uint value)
        {
            Span<byte> bytes = stackalloc byte[4];
            BinaryPrimitives.WriteUInt32BigEndian(bytes, value);
            stream.Write(bytes);
        }

        private static void WriteBigEndianBytes(Stream stream, byte[] data)
        {
            WriteBigEndian(stream, (uint)data.Length);
            stream.Write(data);
        }

        private byte[] BuildCommentPacket(System.Collections.Generic.IEnumerable<VorbisMetaField> fields, System.Collections.Generic.IReadOnlyCollection<ImPictureFrame> pictures)
        {
            var map = new System.Collections.Generic.Dictionary<string, string[]>();
            foreach (var field in fields)
            {
                var key = field.Key.ToUpperInvariant();
                // An empty value removes the field.
                if (field.Content is null || field.Content.Trim().Length == 0)
                    map.Remove(key);
                else
                    map[key] = [field.Content];
            }
            // Pictures are always written as METADATA_BLOCK_PICTURE values; legacy COVERART fields are dropped.
            map.Remove(LEGACY_PICTURE_FIELD);
            map.Remove(PICTURE_FIELD);
            if (pictures.Count > 0)
            {
                map.Add(PICTURE_FIELD, pictures.Select(p => Convert.ToBase64String(BuildPictureBlock(p))).ToArray());
            }
            var comments = map
                .SelectMany(kv => kv.Value.Select(value => kv.Key + "=" + value))
                .ToList();
            using var stream = new MemoryStream();
            stream.WriteByte(COMMENT_HEADER);
            stream.Write(VorbisMagic);
            WriteLittleEndianString(stream, _vendor);
            WriteLittleEndian(stream, (uint)comments.Count);
            foreach (var comment in comments)
            {
                WriteLittleEndianString(stream, comment);
            }
            // The framing bit that a Vorbis comment header ends with.
            stream.WriteByte(0x01);
            return stream.ToArray();
        }

        private static void WriteLittleEndian(Stream stream, uint value)
        {
            Span<byte> bytes = stackalloc byte[4];
            BinaryPrimitives.WriteUInt32LittleEndian(bytes, value);
            stream.Write(bytes);
        }

        private static void WriteLittleEndianString(Stream stream, string value)
        {
            var bytes = Encoding.UTF8.GetBytes(value);
            WriteLittleEndian(stream, (uint)bytes.Length);
            stream.Write(bytes);
        }

        private void WriteCommentPacket(string filename, byte[] commentPacket)
        {
            if (!Exists) throw new IOException($"File {filename} is not a valid Ogg Vorbis file");
            if (!CanWriteTags) throw new IOException($"File {filename} has an Ogg page layout that cannot be tagged");
            // Capture the original creation time; it is restored after the write.
            var originalCreation = File.GetCreationTime(filename);
            // The comment and setup packets are repaginated together starting at page sequence 1;
            // the identification page keeps sequence 0 and is copied unchanged.
            var packets = OggPageHeader.Paginate([commentPacket, _setupPacket], SerialNumber, 1, 0);
            // Difference between the new and old number of header pages after the first; e.g. 3
            // new pages replacing 2 old ones gives a shift of 1 for every later page of this
            // stream.
            var shift = packets.Count - (_headerPages.Count - 1);
            var commentPagesOffset = _headerPages[1].Offset;
            // Byte position just past the last original header page; audio pages are copied from
            // here on.
            var afterOriginalHeaders = _headerPages[^1].Offset + _headerPages[^1].TotalSize;
            var temp = Path.GetTempFileName();
            try
            {
                using (var source = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (var dest = new FileStream(temp, FileMode.Create, FileAccess.Write))
                {
                    // Copies the identification page and anything before the comment page byte for
                    // byte.
                    ImTagHelpers.CopyStream(source, dest, commentPagesOffset);
                    // Pages of other logical streams that sat among the original header pages are
                    // kept, ahead of the new header pages.
                    foreach (var page in _interleavedPages.Where(p => p.Offset > commentPagesOffset))
                    {
                        // Replay the original byte range so CRCs remain valid for the unchanged pages.
                        source.Position = page.Offset;
                        ImTagHelpers.CopyStream(source, dest, page.TotalSize);
                    }
                    foreach (var packet in packets) dest.Write(packet);
                    // Later pages of this stream carry sequence numbers that must stay contiguous
                    // after the header pages, so they are renumbered by the shift.
                    CopyRemainingPages(source, dest, afterOriginalHeaders, shift);
                }
                // The original is overwritten only after the temporary file has been fully
                // written, so a failure part way through leaves the original untouched.
                File.Copy(temp, filename, true);
            }
            finally
            {
                File.Delete(temp);
            }
            File.SetCreationTime(filename, originalCreation);
        }

        private void CopyRemainingPages(Stream source, Stream dest, long offset, int sequenceShift)
        {
            source.Position = offset;
            // Largest possible Ogg page: 27-byte fixed header, up to 255 lacing bytes and up to
            // 255 segments of 255 bytes each.
            var header = new byte[OggPageHeader.FIXED_SIZE + OggPageHeader.MAX_SEGMENTS + OggPageHeader.MAX_SEGMENTS * 255];
            // With no shift the remaining bytes are copied unchanged in one block.
            var shiftPages = sequenceShift != 0;
            while (source.Position < source.Length)
            {
                var pageOffset = source.Position;
                var page = OggPageHeader.Read(source);
                // Stops parsing at a page that cannot be read, runs past the end of the file, or
                // needs no renumbering.
                if (page is null || pageOffset + page.TotalSize > source.Length || !shiftPages)
                {
                    // Preserve an unknown or malformed tail exactly rather than risking data loss.
                    source.Position = pageOffset;
                    ImTagHelpers.CopyStream(source, dest, source.Length - pageOffset);
                    return;
                }
                source.Position = pageOffset;
                var data = header.AsSpan(0, page.TotalSize);
                source.ReadExactly(data);
                // Pages of other streams are written unchanged; only this stream's sequence
                // numbers move.
                if (page.SerialNumber == SerialNumber)
                {
                    OggPageHeader.Renumber(data, (uint)(page.SequenceNumber + sequenceShift));
                    // Renumbering stops after this stream's last page, and the rest of the file is
                    // copied byte for byte.
                    shiftPages = !page.Flags.HasFlag(OggPageFlags.LastPage);
                }
                dest.Write(data);
            }
        }
    }
}
