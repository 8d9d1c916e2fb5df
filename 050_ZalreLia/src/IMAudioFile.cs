using System.Buffers.Binary;
using System.Text;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Models;
using ZalreLia.Abstractions.Types;
using ZalreLia.AudioFormats;
using ZalreLia.AudioFormats.Flac;
using ZalreLia.AudioFormats.Mpeg;
using ZalreLia.AudioFormats.Ogg;
using ZalreLia.AudioFormats.Opus;
using ZalreLia.AudioFormats.WavPack;
using ZalreLia.Helpers;
using ZalreLia.TagFormats;
using ZalreLia.TagFormats.APEv2;
using ZalreLia.TagFormats.ID3v2;
using ZalreLia.TagFormats.Lyrics3;
using ZalreLia.TagFormats.M4A;
using ZalreLia.TagFormats.Wave;
using ZalreLia.TagFormats.Wma;

namespace ZalreLia
{
    /// <summary>
    /// An audio file with every tag it holds. Loading reads the tags of the file's format (ID3v2,
    /// ID3v1, APEv2 and Lyrics3 for MPEG; Vorbis comments for FLAC and Ogg; the ilst atoms for
    /// M4A; the INFO list for WAV; the ASF header for WMA) and the audio properties. The fields
    /// are read from the tag that rules for the format, falling back to the others.
    /// Edits go through an ID3v2 tag, the cache: CopyActiveTagTypeToId3V2 copies the fields into
    /// it, the setters change it, Save*CacheAsFile stores it, and WriteTagsToFile writes the cached
    /// tags into the file in the file's own tag format.
    /// </summary>
    public partial class IMAudioFile : IIMAudioFile, ITagPropertySetter
    {
        private readonly IIMTagSettings _tagSettings;
        private readonly ICustomFieldMapper _customFieldMapper;
        private readonly IImTagLogger _logger;
        private readonly bool _fastDecoding;
        private readonly IMTagFieldHelper _fieldHelper = new IMTagFieldHelper();

        /// <summary>
        /// True once the fields are read from and written to the ID3v2 cache tag only.
        /// </summary>
        private bool _cacheMode;

        private IAudioFile _audioProperties = new TagLibAudioFile();
        private OpusAudioFile _opusFile;

        public IMAudioFile(IIMTagSettings iimTagSettings, ICustomFieldMapper customFieldMapper,
            bool fastDecoding = false, IImTagLogger logger = null)
            : this(new Id3V2TagModes(), iimTagSettings, customFieldMapper, fastDecoding, logger)
        {
        }

        /// <param name="fastDecoding">True when only things like the length are needed: huge frames
        /// such as pictures are skipped.</param>
        public IMAudioFile(Id3V2TagModes tagModes, IIMTagSettings iimTagSettings, ICustomFieldMapper customFieldMapper,
            bool fastDecoding = false, IImTagLogger logger = null)
        {
            _tagSettings = iimTagSettings;
            _customFieldMapper = customFieldMapper;
            _fastDecoding = fastDecoding;
            _logger = logger;
            TagModes = tagModes;
            CreateTags();
        }

        public Id3V2TagModes TagModes { get; set; }

        public Id3V2Tag Id3V2Tag { get; private set; }
        public Id3V1Tag Id3V1Tag { get; private set; }
        public APEv2Tag APEv2Tag { get; private set; }
        public Lyrics3Tag Lyrics3Tag { get; private set; }

        /// <summary>
        /// Vorbis comments of a FLAC (or Opus) file.
        /// </summary>
        public VorbisTag VorbisTag { get; private set; }

        /// <summary>
        /// An Ogg Vorbis file with its comments.
        /// </summary>
        public OggVorbisAudioFile OggTag { get; private set; }

        public M4ATag M4ATag { get; private set; }
        public WaveTag WaveTag { get; private set; }

        /// <summary>
        /// WMA tags, read and written with TagLib#.
        /// </summary>
        public WmaTagNet WmaTag { get; private set; }

        /// <summary>
        /// The MPEG audio properties; Exists only for MPEG files.
        /// </summary>
        public MpegAudioFile MpegAudioFile { get; private set; } = new MpegAudioFile();

        public string ActiveFileName { get; private set; } = string.Empty;
        public AudioFileTypes ActiveFileType { get; private set; }
        public bool IsValid { get; private set; }
        public IAudioFile GetAudioProperties => _audioProperties;

        /// <summary>
        /// First byte of the audio data (after any leading ID3v2 tags).
        /// </summary>
        public long AudioStartPosition { get; private set; }

        /// <summary>
        /// First byte after the audio data (where APEv2, Lyrics3 and ID3v1 tags start).
        /// </summary>
        public long AudioEndPosition { get; private set; }

        /// <summary>
        /// True when a second ID3v2 tag follows the first.
        /// </summary>
        public bool HasDoubleId3v2Tags { get; private set; }

        public bool ValidApeHeader => APEv2Tag.ValidHeader;
        public bool HasIncorrectApicMime => Id3V2Tag.HasIncorrectApicMimeFrames;

        // FLAC and WAV layout found on load, used when writing.
        private long _flacStart = -1;
        private long _flacAudioStart;
        private readonly List<(long Offset, int Length, string Id)> _riffChunks = [];

        private void CreateTags()
        {
            Id3V2Tag = new Id3V2Tag(_tagSettings, _customFieldMapper) { TagModes = TagModes, FastDecoding = _fastDecoding };
            Id3V1Tag = new Id3V1Tag();
            APEv2Tag = new APEv2Tag();
            APEv2Tag.BindInterfaces(_tagSettings, _customFieldMapper);
            Lyrics3Tag = new Lyrics3Tag();
            VorbisTag = new VorbisTag(_tagSettings, _customFieldMapper);
            OggTag = new OggVorbisAudioFile(_tagSettings, _customFieldMapper);
            M4ATag = new M4ATag();
            M4ATag.BindInterfaces(_tagSettings, _customFieldMapper);
            WaveTag = new WaveTag(_tagSettings, _customFieldMapper);
            WmaTag = new WmaTagNet(_tagSettings);
            MpegAudioFile = new MpegAudioFile();
            _audioProperties = new TagLibAudioFile();
            _opusFile = null;
            _flacStart = -1;
            _riffChunks.Clear();
            _cacheMode = false;
            HasDoubleId3v2Tags = false;
            AudioStartPosition = 0;
            AudioEndPosition = 0;
        }

        /// <summary>
        /// Loads the tags and (unless fastLoad) the audio properties of a file. The format is taken
        /// from the extension; ".id32" files are ID3v2 caches and ".l32" files Lyrics3 caches.
        /// Throws when the file cannot be opened; a damaged tag is left out and IsValid is false
        /// when the audio could not be read.
        /// </summary>
        public void LoadFile(string filename, bool fastLoad = false)
        {
            CreateTags();
            ActiveFileName = filename;
            ActiveFileType = ImTagHelpers.ActiveFileTypeFromFilename(filename);
            IsValid = false;

            using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                switch (ActiveFileType)
                {
                    case AudioFileTypes.Id3v2Cache:
                        LoadId3V2(stream, filename, 0);
                        _cacheMode = true;
                        IsValid = Id3V2Tag.Exists || stream.Length == 0;
                        return;
                    case AudioFileTypes.Lyrics3Cache:
                        TryLoad(() => Lyrics3Tag.LoadFromStream(stream, filename, SeekOrigin.Begin, (int)stream.Length));
                        IsValid = Lyrics3Tag.Exists;
                        return;
                    case AudioFileTypes.MPEG:
                    case AudioFileTypes.MPEGPlus:
                    case AudioFileTypes.Monkey:
                    case AudioFileTypes.WavePack:
                    case AudioFileTypes.AAC:
                    case AudioFileTypes.Ac3:
                        LoadMpegLayout(stream, filename);
                        break;
                    case AudioFileTypes.FLAC:
                        LoadFlac(stream, filename);
                        break;
                    case AudioFileTypes.OGG:
                    case AudioFileTypes.Oga:
                        LoadOgg(stream, filename);
                        break;
                    case AudioFileTypes.M4A:
                        LoadM4A(stream, filename);
                        break;
                    case AudioFileTypes.WAVE:
                        LoadRiff(stream, filename);
                        break;
                    case AudioFileTypes.AIFF:
                        LoadAiff(stream, filename);
                        break;
                    case AudioFileTypes.DSF:
                        LoadDsf(stream, filename);
                        break;
                    case AudioFileTypes.WMA:
                        TryLoad(() => WmaTag.LoadFromStream(null, filename));
                        _audioProperties = WmaTag;
                        IsValid = WmaTag.Exists;
                        return;
                }
            }

            if (!fastLoad)
                LoadAudioProperties(filename);
        }

        private void LoadAudioProperties(string filename)
        {
            switch (ActiveFileType)
            {
                case AudioFileTypes.MPEG:
                    MpegAudioFile.LoadFromStream(null, filename);
                    _audioProperties = MpegAudioFile;
                    break;
                case AudioFileTypes.OGG:
                case AudioFileTypes.Oga:
                    if (_opusFile != null)
                        _audioProperties = _opusFile;
                    else
                        _audioProperties = OggTag;
                    IsValid = _audioProperties.IsValid;
                    return;
                case AudioFileTypes.WavePack:
                    var wavPack = new WavPackNetAudioFile();
                    TryLoad(() => wavPack.LoadFromStream(null, filename));
                    _audioProperties = wavPack;
                    break;
                default:
                    _audioProperties.LoadFromStream(null, filename);
                    break;
            }
            IsValid = _audioProperties.IsValid;
        }

        /// <summary>
        /// Loads an ID3v2 cache from a stream (see SaveId3V2Cache) for the named file. The audio
        /// properties are read from the named file unless fastLoad is set.
        /// </summary>
        public void LoadFromMemoryStream(Stream stream, string filename, bool fastLoad = false)
        {
            CreateTags();
            ActiveFileName = filename;
            ActiveFileType = ImTagHelpers.ActiveFileTypeFromFilename(filename);
            stream.Position = 0;
            LoadId3V2(stream, filename, 0);
            _cacheMode = true;
            IsValid = true;
            if (!fastLoad && File.Exists(filename))
                LoadAudioProperties(filename);
        }

        /// <summary>
        /// A damaged tag must not stop the file from loading: the tag is left empty.
        /// </summary>
        private void TryLoad(Action load)
        {
            try
            {
                load();
            }
            catch (Exception ex) when (ex is IOException or InvalidDataException or ArgumentException
                                           or IndexOutOfRangeException or OverflowException
                                           or TagLib.CorruptFileException or TagLib.UnsupportedFormatException)
            {
                _logger?.Error("Could not read tag of " + ActiveFileName, ex);
            }
        }

        /// <summary>
        /// The ID3v2 reader expects the tag at the start of its stream, so a tag inside a chunk
        /// (WAV, AIFF, DSF) is read from a copy of its bytes.
        /// </summary>
        private void LoadId3V2(Stream stream, string filename, long offset)
        {
            if (stream.Length - offset < 10)
                return;
            if (offset > 0)
            {
                var header = new byte[10];
                stream.Position = offset;
                stream.ReadExactly(header, 0, 10);
                long size = 10 + ((header[6] & 0x7F) << 21) + ((header[7] & 0x7F) << 14) + ((header[8] & 0x7F) << 7) + (header[9] & 0x7F);
                if ((header[5] & 0x10) != 0)
                    size += 10;
                var data = new byte[Math.Min(size, stream.Length - offset)];
                stream.Position = offset;
                stream.ReadExactly(data, 0, data.Length);
                stream = new MemoryStream(data);
                offset = 0;
            }
            var tagStream = stream;
            TryLoad(() => Id3V2Tag.LoadFromStream(tagStream, filename, SeekOrigin.Begin, 0));
            if (!Id3V2Tag.Exists)
                Id3V2Tag.Clear();
        }

        private static string ReadAscii(Stream stream, long offset, int count)
        {
            if (offset < 0 || offset + count > stream.Length)
                return string.Empty;
            var buffer = new byte[count];
            stream.Position = offset;
            stream.ReadExactly(buffer, 0, count);
            return Encoding.Latin1.GetString(buffer);
        }

        /// <summary>
        /// ID3v2 at the start, then the audio, then APEv2, Lyrics3 and ID3v1 at the end.
        /// </summary>
        private void LoadMpegLayout(Stream stream, string filename)
        {
            LoadId3V2(stream, filename, 0);
            AudioStartPosition = Id3V2Tag.Exists ? Id3V2Tag.Size : 0;
            HasDoubleId3v2Tags = Id3V2Tag.Exists && ReadAscii(stream, AudioStartPosition, 3) == "ID3";

            long end = stream.Length;
            if (stream.Length >= 128 && ReadAscii(stream, stream.Length - 128, 3) == "TAG")
            {
                TryLoad(() => Id3V1Tag.LoadFromStream(stream, filename));
                end -= 128;
            }
            if (end >= 15 && ReadAscii(stream, end - 9, 9) == "LYRICS200")
            {
                long lyricsEnd = end;
                TryLoad(() => Lyrics3Tag.LoadFromStream(stream, filename, SeekOrigin.Begin, (int)lyricsEnd));
                if (Lyrics3Tag.Exists)
                    end = Lyrics3Tag.OffsetInStream;
            }
            if (end >= 32 && ReadAscii(stream, end - 32, 8) == "APETAGEX")
            {
                long apeEnd = end;
                TryLoad(() => APEv2Tag.LoadFromStream(stream, filename, SeekOrigin.Begin, (int)apeEnd));
                if (APEv2Tag.Exists)
                    end = APEv2Tag.OffsetInStream;
            }
            AudioEndPosition = end;
        }

        private void LoadFlac(Stream stream, string filename)
        {
            long start = 0;
            if (ReadAscii(stream, 0, 3) == "ID3")
            {
                LoadId3V2(stream, filename, 0);
                start = Id3V2Tag.Exists ? Id3V2Tag.Size : 0;
            }
            if (ReadAscii(stream, start, 4) != FlacConstants.FLAC_TAG_MARKER)
                return;
            _flacStart = start;
            VorbisTag.IsFlac = true;
            var pictureOffsets = new List<long>();
            long pos = start + 4;
            while (pos + 4 <= stream.Length)
            {
                stream.Position = pos;
                int header = stream.ReadByte();
                int length = (stream.ReadByte() << 16) | (stream.ReadByte() << 8) | stream.ReadByte();
                long dataStart = pos + 4;
                if (dataStart + length > stream.Length)
                    break;
                int type = header & 0x7F;
                if (type == FlacConstants.HEADER_TYPE_VORBIS_COMMENT)
                    TryLoad(() => VorbisTag.LoadFromStream(stream, filename, SeekOrigin.Begin, (int)dataStart));
                else if (type == FlacConstants.HEADER_TYPE_PICTURE)
                    pictureOffsets.Add(dataStart);
                pos = dataStart + length;
                if ((header & 0x80) != 0)
                    break;
            }
            _flacAudioStart = pos;
            if (pictureOffsets.Count > 0 && !(_fastDecoding || (_tagSettings?.AvoidLoadingPictureData ?? false)))
                TryLoad(() => VorbisTag.LoadVorbisPictures(stream, pictureOffsets));
        }

        private void LoadOgg(Stream stream, string filename)
        {
            if (Path.GetExtension(filename).Equals(".opus", StringComparison.OrdinalIgnoreCase))
            {
                _opusFile = new OpusAudioFile(_tagSettings);
                TryLoad(() =>
                {
                    _opusFile.LoadFromStream(stream, filename, 0);
                    _opusFile.LoadTag(VorbisTag);
                });
                return;
            }
            TryLoad(() => OggTag.LoadFromStream(stream, filename, 0));
        }

        /// <summary>
        /// Finds the child atom with this name between start and end; returns its offset or -1.
        /// </summary>
        private static long FindAtom(Stream stream, long start, long end, string name, out long size)
        {
            long pos = start;
            size = 0;
            while (pos + 8 <= end)
            {
                stream.Position = pos;
                var header = new byte[8];
                stream.ReadExactly(header, 0, 8);
                long atomSize = BinaryPrimitives.ReadUInt32BigEndian(header);
                string atomName = Encoding.Latin1.GetString(header, 4, 4);
                if (atomSize == 1 && pos + 16 <= end)
                {
                    var large = new byte[8];
                    stream.ReadExactly(large, 0, 8);
                    atomSize = (long)BinaryPrimitives.ReadUInt64BigEndian(large);
                }
                else if (atomSize == 0)
                {
                    atomSize = end - pos;
                }
                if (atomSize < 8 || pos + atomSize > end)
                    return -1;
                if (atomName == name)
                {
                    size = atomSize;
                    return pos;
                }
                pos += atomSize;
            }
            return -1;
        }

        private void LoadM4A(Stream stream, string filename)
        {
            long moov = FindAtom(stream, 0, stream.Length, "moov", out long moovSize);
            if (moov < 0) return;
            long udta = FindAtom(stream, moov + 8, moov + moovSize, "udta", out long udtaSize);
            if (udta < 0) return;
            long meta = FindAtom(stream, udta + 8, udta + udtaSize, "meta", out _);
            if (meta < 0) return;
            TryLoad(() => M4ATag.LoadFromStream(stream, filename, SeekOrigin.Begin, (int)meta + 8));
        }

        /// <summary>
        /// WAV: RIFF chunks; the INFO list holds the WAV tag and an "id3 " chunk an ID3v2 tag.
        /// </summary>
        private void LoadRiff(Stream stream, string filename)
        {
            if (ReadAscii(stream, 0, 4) != "RIFF" || ReadAscii(stream, 8, 4) != "WAVE")
                return;
            long pos = 12;
            while (pos + 8 <= stream.Length)
            {
                string id = ReadAscii(stream, pos, 4);
                var sizeBytes = new byte[4];
                stream.ReadExactly(sizeBytes, 0, 4);
                long size = BinaryPrimitives.ReadUInt32LittleEndian(sizeBytes);
                long dataStart = pos + 8;
                if (dataStart + size > stream.Length)
                    size = stream.Length - dataStart;
                _riffChunks.Add((pos, (int)size, id));
                if (id == "LIST" && ReadAscii(stream, dataStart, 4) == "INFO")
                {
                    WaveTag.LISTSize = size;
                    TryLoad(() => WaveTag.LoadFromStream(stream, filename, SeekOrigin.Begin, (int)dataStart + 4));
                }
                else if (id == "id3 " || id == "ID3 ")
                {
                    LoadId3V2(stream, filename, dataStart);
                }
                pos = dataStart + size + (size & 1);
            }
        }

        /// <summary>
        /// AIFF: big-endian chunks; an "ID3 " chunk holds an ID3v2 tag.
        /// </summary>
        private void LoadAiff(Stream stream, string filename)
        {
            if (ReadAscii(stream, 0, 4) != "FORM")
                return;
            long pos = 12;
            while (pos + 8 <= stream.Length)
            {
                string id = ReadAscii(stream, pos, 4);
                var sizeBytes = new byte[4];
                stream.ReadExactly(sizeBytes, 0, 4);
                long size = BinaryPrimitives.ReadUInt32BigEndian(sizeBytes);
                if (id == "ID3 " || id == "id3 ")
                    LoadId3V2(stream, filename, pos + 8);
                pos += 8 + size + (size & 1);
            }
        }

        /// <summary>
        /// DSF: the DSD chunk points at an ID3v2 tag at the end of the file.
        /// </summary>
        private void LoadDsf(Stream stream, string filename)
        {
            if (ReadAscii(stream, 0, 4) != "DSD " || stream.Length < 28)
                return;
            var pointer = new byte[8];
            stream.Position = 20;
            stream.ReadExactly(pointer, 0, 8);
            long metadata = (long)BinaryPrimitives.ReadUInt64LittleEndian(pointer);
            if (metadata > 0 && metadata < stream.Length)
                LoadId3V2(stream, filename, metadata);
        }

        /// <summary>
        /// Which tag types the file holds.
        /// </summary>
        public ContainedTags GetTags()
        {
            return new ContainedTags
            {
                Id3V2 = Id3V2Tag.Exists,
                Id3V1 = Id3V1Tag.Exists,
                Vorbis = VorbisTag.Exists || OggTag.Frames.Count > 0,
                ApeV2 = APEv2Tag.Exists,
                Lyrics3V2 = Lyrics3Tag.Exists,
                WMA = WmaTag.Exists,
                M4A = M4ATag.Exists,
                Wave = WaveTag.Exists
            };
        }

        /// <summary>
        /// One bit per tag type, in the order of ContainedTags: ID3v2 = 1, ID3v1 = 2, Vorbis = 4,
        /// APEv2 = 8, Lyrics3 = 16, WMA = 32, M4A = 64, WAV = 128.
        /// </summary>
        public byte PresentTagsAsByte
        {
            get
            {
                var tags = GetTags();
                int result = (tags.Id3V2 ? 1 : 0) | (tags.Id3V1 ? 2 : 0) | (tags.Vorbis ? 4 : 0) | (tags.ApeV2 ? 8 : 0) |
                             (tags.Lyrics3V2 ? 16 : 0) | (tags.WMA ? 32 : 0) | (tags.M4A ? 64 : 0) | (tags.Wave ? 128 : 0);
                return (byte)result;
            }
        }
    }
}
