/*
 * Writes tags from cache files back into an audio file. WriteTagsToFile reloads the file into a
 * fresh IMAudioFile so that offsets match the disk, and loads the ID3v2 cache. It converts the
 * cache to the file's native tag where needed and dispatches to a format writer. Each writer runs
 * inside Rewrite, which streams the old file into a temporary copy and moves it over the original;
 * the writers rely on the layout recorded at load time (audio bounds, tag offsets, FLAC block
 * range, RIFF chunk list). The M4A writer also patches atom sizes and chunk offsets, and the RIFF
 * writer patches the RIFF size last.
 */
using System.Buffers.Binary;
using System.Text;
using ZalreLia.Abstractions.Types;
using ZalreLia.AudioFormats.Flac;
using ZalreLia.TagFormats;

namespace ZalreLia
{
    public partial class IMAudioFile
    {
        /// <summary>
        /// Writes cached tags into a file, in the file's own tag format. The ID3v2 cache is
        /// converted for formats that do not use ID3v2 (Vorbis comments, M4A atoms, the WAV INFO
        /// list, APEv2, WMA); an empty cache filename leaves that tag kind as it is in the file.
        /// The file is rewritten through a temporary file next to it. Errors are thrown; with
        /// displayError they are also logged.
        /// </summary>
        public void WriteTagsToFile(string filename, string id3V2CacheFilename, string id3V1CacheFilename,
            string lyrics3CacheFilename, bool displayError = true)
        {
            try
            {
                // A read-only file is written only when the settings allow overriding the
                // attribute and removing it succeeds. Otherwise an IOException is thrown, which
                // the catch below logs and rethrows.
                if (ImTagHelpers.FileIsReadOnly(filename))
                {
                    if (_tagSettings == null || !_tagSettings.OverrideReadOnlyAttributeOnSave ||
                        !ImTagHelpers.RemoveReadOnlyAttribute(filename))
                        throw new IOException("File is read only");
                }

                // The file is read again, so its layout is the one on disk now.
                var target = new IMAudioFile(TagModes, _tagSettings, _customFieldMapper, true, _logger);
                // All writers below run on target, so they use its offsets and tags, not this
                // instance's.
                target.LoadFile(filename, true);
                // Null when no ID3v2 cache file is named or the file does not exist; the FLAC,
                // Ogg, M4A, WAV and WMA cases then write nothing.
                var cache = LoadCacheTag(id3V2CacheFilename);

                switch (target.ActiveFileType)
                {
                    case AudioFileTypes.MPEG:
                    case AudioFileTypes.AAC:
                    case AudioFileTypes.Ac3:
                        // MPEG-like files take the cache bytes verbatim. A null array keeps the
                        // existing ID3v2, Lyrics3 or ID3v1 region, and keepApe keeps the existing
                        // APEv2 tag.
                        target.WriteMpeg(filename, ReadCacheBytes(id3V2CacheFilename), ReadCacheBytes(lyrics3CacheFilename),
                            ReadCacheBytes(id3V1CacheFilename), true);
                        break;
                    case AudioFileTypes.MPEGPlus:
                    case AudioFileTypes.Monkey:
                    case AudioFileTypes.WavePack:
                        byte[] ape = null;
                        if (cache != null)
                        {
                            // APEv2 is rebuilt from the cached ID3v2 fields and serialized to
                            // bytes for WriteMpeg. ID3v2 is passed as null, so the region before
                            // the audio is copied as it is.
                            target.APEv2Tag.ClearTag();
                            ImTagHelpers.SetTagFieldsFromGetter(cache, target.APEv2Tag);
                            using var apeStream = new MemoryStream();
                            target.APEv2Tag.SaveToStream(apeStream);
                            ape = apeStream.ToArray();
                        }
                        target.WriteMpeg(filename, null, ReadCacheBytes(lyrics3CacheFilename), ReadCacheBytes(id3V1CacheFilename), false, ape);
                        break;
                    case AudioFileTypes.FLAC:
                        if (cache == null) break;
                        // The target's Vorbis tag is cleared and filled from the cache before
                        // WriteFlac serializes it.
                        target.VorbisTag.ClearTag(true);
                        ImTagHelpers.SetTagFieldsFromGetter(cache, target.VorbisTag);
                        target.WriteFlac(filename);
                        break;
                    case AudioFileTypes.OGG:
                    case AudioFileTypes.Oga:
                        if (cache == null) break;
                        // Opus files keep their comments in VorbisTag and save through _opusFile.
                        // Plain Ogg saves the cache directly through OggTag, which must exist and
                        // be writable.
                        if (target._opusFile != null)
                        {
                            ImTagHelpers.SetTagFieldsFromGetter(cache, target.VorbisTag);
                            target._opusFile.SaveTag(filename, target.VorbisTag, false, false, _logger);
                        }
                        else
                        {
                            if (!target.OggTag.Exists || !target.OggTag.CanWriteTags)
                                throw new IOException("The Ogg file " + filename + " cannot be tagged");
                            target.OggTag.SaveTag(filename, cache);
                        }
                        break;
                    case AudioFileTypes.M4A:
                        if (cache == null) break;
                        ImTagHelpers.SetTagFieldsFromGetter(cache, target.M4ATag);
                        target.WriteM4A(filename);
                        break;
                    case AudioFileTypes.WAVE:
                        if (cache == null) break;
                        ImTagHelpers.SetTagFieldsFromGetter(cache, target.WaveTag);
                        // WAV gets both an INFO list from the converted fields and the raw ID3v2
                        // cache bytes as an id3 chunk.
                        target.WriteRiff(filename, ReadCacheBytes(id3V2CacheFilename));
                        break;
                    case AudioFileTypes.WMA:
                        if (cache == null) break;
                        target.WmaTag.SaveTag(filename, cache);
                        break;
                    default:
                        throw new NotSupportedException("Tags cannot be written to " + filename);
                }
            }
            catch (Exception ex)
            {
                if (displayError)
                    _logger?.Error("Could not write tags to " + filename, ex);
                // The bare throw keeps the original stack trace; logging happens only when
                // displayError is set.
                throw;
            }
        }

        private static byte[] ReadCacheBytes(string filename)
        {
            // A missing name or missing file yields null, which callers read as keeping what the
            // file already has.
            if (string.IsNullOrEmpty(filename) || !File.Exists(filename))
                return null;
            return File.ReadAllBytes(filename);
        }

        /// <summary>
        /// The ID3v2 tag of a cache file; null when no cache file is named.
        /// </summary>
        private Id3V2Tag LoadCacheTag(string filename)
        {
            var data = ReadCacheBytes(filename);
            if (data == null)
                return null;
            var tag = new Id3V2Tag(_tagSettings, _customFieldMapper) { TagModes = TagModes };
            // Ten bytes is the size of an ID3v2 header, so a shorter cache file yields an empty,
            // unloaded tag instead of a parse.
            if (data.Length >= 10)
            {
                using var stream = new MemoryStream(data);
                tag.LoadFromStream(stream, filename, SeekOrigin.Begin, 0);
            }
            return tag;
        }

        /// <summary>
        /// Writes the file through a temporary file that then replaces it.
        /// </summary>
        private static void Rewrite(string filename, Action<Stream, Stream> write)
        {
            // The temp file sits beside the original. The GUID makes its name unique, and
            // CreateNew refuses to reuse an existing file.
            var temp = filename + "." + Guid.NewGuid().ToString("N") + ".tmp";
            try
            {
                using (var source = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (var destination = new FileStream(temp, FileMode.CreateNew, FileAccess.Write))
                {
                    // The using blocks close both streams before the move, since the original is
                    // still open for reading until then.
                    write(source, destination);
                }
                // Replaces the original. If anything before this throws, the finally deletes the
                // half-written temp file and the original stays as it was.
                File.Move(temp, filename, true);
            }
            finally
            {
                if (File.Exists(temp))
                    File.Delete(temp);
            }
        }

        private static void Copy(Stream source, Stream destination, long from, long count)
        {
            // Zero or negative counts write nothing, so callers can pass empty regions without
            // checks.
            if (count <= 0)
                return;
            source.Position = from;
            ImTagHelpers.CopyStream(source, destination, count);
        }

        /// <summary>
        /// ID3v2 (given or as it is), the audio, APEv2 (given, or as it is when keepApe), Lyrics3
        /// and ID3v1 (given or as they are).
        /// </summary>
        private void WriteMpeg(string filename, byte[] id3V2, byte[] lyrics3, byte[] id3V1, bool keepApe, byte[] ape = null)
        {
            Rewrite(filename, (source, destination) =>
            {
                // Offsets come from the load, and -1 marks a missing tag. ID3v1 is taken as the
                // fixed 128 bytes at the end of the file.
                long lyricsStart = Lyrics3Tag.Exists ? Lyrics3Tag.OffsetInStream : -1;
                long id3V1Start = Id3V1Tag.Exists ? source.Length - 128 : source.Length;
                long apeStart = APEv2Tag.Exists ? APEv2Tag.OffsetInStream : -1;
                // APEv2 is taken to run up to Lyrics3 if present, else up to ID3v1 or the end of
                // the file. Example: a 10,000-byte file with ID3v1, APEv2 at 9,000 and no Lyrics3
                // gives id3V1Start 9,872, so 872 APE bytes are copied.
                long apeEnd = lyricsStart >= 0 ? lyricsStart : id3V1Start;

                // The output order is fixed: ID3v2, audio, APEv2, Lyrics3, ID3v1. Each part is
                // either the given bytes or the old region.
                if (id3V2 != null)
                    destination.Write(id3V2);
                else
                    Copy(source, destination, 0, AudioStartPosition);

                // The audio frames are copied unchanged between the loaded start and end
                // positions.
                Copy(source, destination, AudioStartPosition, AudioEndPosition - AudioStartPosition);

                if (ape != null)
                    destination.Write(ape);
                else if (keepApe && apeStart >= 0)
                    Copy(source, destination, apeStart, apeEnd - apeStart);

                if (lyrics3 != null)
                    destination.Write(lyrics3);
                else if (lyricsStart >= 0)
                    Copy(source, destination, lyricsStart, id3V1Start - lyricsStart);

                if (id3V1 != null)
                    destination.Write(id3V1);
                else if (Id3V1Tag.Exists)
                    Copy(source, destination, id3V1Start, 128);
            });
        }

        /// <summary>
        /// The first byte holds the last-block flag in bit 7 and the type in the low seven bits,
        /// followed by the length as 24-bit big-endian. Example: type 4, length 300, not last gives
        /// 04 00 01 2C.
        /// </summary>
        private static void WriteFlacBlockHeader(Stream stream, int type, int length, bool last)
        {
            stream.WriteByte((byte)(type | (last ? 0x80 : 0)));
            stream.WriteByte((byte)(length >> 16));
            stream.WriteByte((byte)(length >> 8));
            stream.WriteByte((byte)length);
        }

        /// <summary>
        /// "fLaC", the blocks other than comments, pictures and padding, the new comment and picture
        /// blocks, a padding block, then the audio frames.
        /// </summary>
        private void WriteFlac(string filename)
        {
            // A negative _flacStart means the load found no FLAC stream.
            if (_flacStart < 0)
                throw new InvalidDataException(filename + " is not a FLAC file");
            Rewrite(filename, (source, destination) =>
            {
                // Copies everything up to and including the 4-byte "fLaC" marker.
                Copy(source, destination, 0, _flacStart + 4);
                long pos = _flacStart + 4;
                int padding = 0;
                // Walks each metadata block header (1 type byte, 3 length bytes) up to the audio.
                // Comment and picture blocks are dropped and padding lengths are summed. Other
                // blocks are copied with the last flag cleared, since new blocks follow them.
                while (pos < _flacAudioStart)
                {
                    source.Position = pos;
                    int header = source.ReadByte();
                    int length = (source.ReadByte() << 16) | (source.ReadByte() << 8) | source.ReadByte();
                    int type = header & 0x7F;
                    if (type == FlacConstants.HEADER_TYPE_PADDING)
                        padding += length;
                    else if (type != FlacConstants.HEADER_TYPE_VORBIS_COMMENT && type != FlacConstants.HEADER_TYPE_PICTURE)
                    {
                        WriteFlacBlockHeader(destination, type, length, false);
                        Copy(source, destination, pos + 4, length);
                    }
                    pos += 4 + length;
                }

                // The comments are serialized to memory first because their block header needs the
                // length.
                VorbisTag.IsFlac = true;
                VorbisTag.VendorName ??= string.Empty;
                using (var comments = new MemoryStream())
                {
                    VorbisTag.SaveToStream(comments);
                    WriteFlacBlockHeader(destination, FlacConstants.HEADER_TYPE_VORBIS_COMMENT, (int)comments.Length, false);
                    comments.WriteTo(destination);
                }
                VorbisTag.SavePicturesToStream(destination);

                // One padding block closes the metadata and carries the last flag. It reuses the
                // total old padding, or 4096 bytes when there was none. Example: old padding
                // blocks of 1,024 and 512 bytes give one 1,536-byte block.
                WriteFlacBlockHeader(destination, FlacConstants.HEADER_TYPE_PADDING, padding > 0 ? padding : 4096, true);
                destination.Write(new byte[padding > 0 ? padding : 4096]);

                // The audio frames follow unchanged, from _flacAudioStart to the end.
                Copy(source, destination, _flacAudioStart, source.Length - _flacAudioStart);
            });
        }

        /// <summary>
        /// Atom types that only hold child atoms; ShiftChunkOffsets descends into these to reach
        /// stco and co64.
        /// </summary>
        private static readonly string[] M4AContainers = ["moov", "trak", "mdia", "minf", "stbl", "edts", "dinf"];

        /// <summary>
        /// Replaces the meta atom in moov/udta (adding udta or meta when missing), fixes the sizes of
        /// the parents, and moves the chunk offsets (stco, co64) when the audio data follows moov.
        /// </summary>
        private void WriteM4A(string filename)
        {
            Rewrite(filename, (source, destination) =>
            {
                // Only top-level atoms are searched, and a negative offset means not found. moov
                // is read whole and rebuilt in memory.
                long moov = FindAtom(source, 0, source.Length, "moov", out long moovSize);
                long mdat = FindAtom(source, 0, source.Length, "mdat", out _);
                if (moov < 0)
                    throw new InvalidDataException(filename + " has no moov atom");
                var oldMoov = new byte[moovSize];
                source.Position = moov;
                source.ReadExactly(oldMoov, 0, oldMoov.Length);

                byte[] meta;
                using (var metaStream = new MemoryStream())
                {
                    M4ATag.SaveToStream(metaStream);
                    meta = metaStream.ToArray();
                }

                byte[] newMoov;
                // udta is searched inside moov's payload, after its 8-byte header.
                long udta = FindAtom(source, moov + 8, moov + moovSize, "udta", out long udtaSize);
                if (udta < 0)
                {
                    // Without udta, a new one (4-byte big-endian size, type, then the meta atom)
                    // is appended at the end of moov.
                    var udtaAtom = new byte[8 + meta.Length];
                    BinaryPrimitives.WriteUInt32BigEndian(udtaAtom, (uint)udtaAtom.Length);
                    Encoding.Latin1.GetBytes("udta").CopyTo(udtaAtom, 4);
                    meta.CopyTo(udtaAtom, 8);
                    newMoov = [.. oldMoov, .. udtaAtom];
                }
                else
                {
                    long oldMeta = FindAtom(source, udta + 8, udta + udtaSize, "meta", out long oldMetaSize);
                    int udtaRel = (int)(udta - moov);
                    // Offsets are relative to moov. A missing meta is inserted at the end of udta
                    // with nothing replaced.
                    int metaRel = oldMeta < 0 ? (int)(udtaRel + udtaSize) : (int)(oldMeta - moov);
                    int metaLength = oldMeta < 0 ? 0 : (int)oldMetaSize;
                    // The splice keeps the moov bytes before meta, inserts the new meta, then
                    // keeps the bytes after the old meta; udta's size then changes by the
                    // difference. Example: old meta 500 bytes and new 800 gives udta size +300.
                    newMoov = [.. oldMoov.AsSpan(0, metaRel), .. meta, .. oldMoov.AsSpan(metaRel + metaLength)];
                    int udtaDelta = meta.Length - metaLength;
                    BinaryPrimitives.WriteUInt32BigEndian(newMoov.AsSpan(udtaRel),
                        (uint)(BinaryPrimitives.ReadUInt32BigEndian(newMoov.AsSpan(udtaRel)) + udtaDelta));
                }
                // delta is how much moov grew, and moov's own size field is rewritten after the
                // splice.
                long delta = newMoov.Length - oldMoov.Length;
                BinaryPrimitives.WriteUInt32BigEndian(newMoov, (uint)newMoov.Length);
                // Chunk offsets are absolute file positions, so they move only when mdat lies
                // after moov. Example: delta +300 adds 300 to every stco or co64 entry.
                if (mdat > moov && delta != 0)
                    ShiftChunkOffsets(newMoov, 8, newMoov.Length, delta);

                // The file is rebuilt as the bytes before moov, the new moov, then the bytes after
                // the old moov.
                Copy(source, destination, 0, moov);
                destination.Write(newMoov);
                Copy(source, destination, moov + moovSize, source.Length - moov - moovSize);
            });
        }

        private static void ShiftChunkOffsets(byte[] data, int start, int end, long delta)
        {
            // Walks sibling atoms in [start, end) by their 32-bit sizes. A size under 8, or one
            // that overruns the range, stops the walk.
            int pos = start;
            while (pos + 8 <= end)
            {
                int size = (int)BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(pos));
                if (size < 8 || pos + size > end)
                    return;
                string name = Encoding.Latin1.GetString(data, pos + 4, 4);
                if (M4AContainers.Contains(name))
                {
                    ShiftChunkOffsets(data, pos + 8, pos + size, delta);
                }
                else if (name == "stco" || name == "co64")
                {
                    // Full-atom layout: an 8-byte header, 1 version byte and 3 flag bytes, the
                    // entry count at +12 and entries from +16. stco entries are 32-bit and co64
                    // entries 64-bit, and the loop also stops at the atom's end.
                    int count = (int)BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(pos + 12));
                    int entry = pos + 16;
                    for (int i = 0; i < count && entry < pos + size; i++)
                    {
                        if (name == "stco")
                        {
                            var value = BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(entry));
                            BinaryPrimitives.WriteUInt32BigEndian(data.AsSpan(entry), (uint)(value + delta));
                            entry += 4;
                        }
                        else
                        {
                            var value = BinaryPrimitives.ReadUInt64BigEndian(data.AsSpan(entry));
                            BinaryPrimitives.WriteUInt64BigEndian(data.AsSpan(entry), (ulong)((long)value + delta));
                            entry += 8;
                        }
                    }
                }
                pos += size;
            }
        }

        /// <summary>
        /// The RIFF chunks other than the INFO list and the ID3v2 chunk, then a new INFO list, then
        /// the ID3v2 cache as an "id3 " chunk.
        /// </summary>
        private void WriteRiff(string filename, byte[] id3V2)
        {
            // _riffChunks comes from the load; an empty list means no RIFF structure was found.
            if (_riffChunks.Count == 0)
                throw new InvalidDataException(filename + " is not a WAV file");
            Rewrite(filename, (source, destination) =>
            {
                // RIFF header with a zero size placeholder, patched once the total length is
                // known.
                destination.Write("RIFF\0\0\0\0WAVE"u8);
                foreach (var chunk in _riffChunks)
                {
                    // Old ID3v2 and INFO chunks are skipped, because fresh ones are appended after
                    // the kept chunks.
                    if (chunk.Id is "id3 " or "ID3 ")
                        continue;
                    // ReadAscii reads the list type at offset + 8 to tell INFO lists from other
                    // LIST chunks.
                    if (chunk.Id == "LIST" && ReadAscii(source, chunk.Offset + 8, 4) == "INFO")
                        continue;
                    // Copies the 8-byte chunk header plus data. RIFF pads odd-sized chunks to an
                    // even length, so the pad byte is written here.
                    Copy(source, destination, chunk.Offset, 8 + chunk.Length);
                    if ((chunk.Length & 1) == 1)
                        destination.WriteByte(0);
                }

                using (var fields = new MemoryStream())
                {
                    WaveTag.SaveToStream(fields);
                    // An empty INFO list is left out entirely.
                    if (fields.Length > 0)
                        WriteRiffChunk(destination, "LIST", [.. "INFO"u8, .. fields.ToArray()]);
                }
                if (id3V2 != null && id3V2.Length > 0)
                    WriteRiffChunk(destination, "id3 ", id3V2);

                var size = new byte[4];
                // The RIFF size counts everything after the first 8 bytes. Example: a
                // 1,000,000-byte output stores 999,992 little-endian at offset 4, after which the
                // position returns to the end.
                BinaryPrimitives.WriteUInt32LittleEndian(size, (uint)(destination.Length - 8));
                destination.Position = 4;
                destination.Write(size);
                destination.Position = destination.Length;
            });
        }

        /// <summary>
        /// Writes the chunk id in ASCII, the data length little-endian without the pad byte, the
        /// data, and a zero pad when the length is odd. Example: 7 data bytes write size 7 and 16
        /// bytes in all.
        /// </summary>
        private static void WriteRiffChunk(Stream stream, string id, byte[] data)
        {
            stream.Write(Encoding.ASCII.GetBytes(id));
            var size = new byte[4];
            BinaryPrimitives.WriteUInt32LittleEndian(size, (uint)data.Length);
            stream.Write(size);
            stream.Write(data);
            if ((data.Length & 1) == 1)
                stream.WriteByte(0);
        }
    }
}
