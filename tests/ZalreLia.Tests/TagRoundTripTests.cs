using ZalreLia.Abstractions.Factories;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;
using ZalreLia.Factories;
using ZalreLia.Helpers;
using ZalreLia.Mocks;
using ZalreLia.TagFormats.Vorbis;

namespace ZalreLia.Tests;

/// <summary>
/// Tags written through IMAudioFileFactory the way the program writes them (load, copy the active
/// tag into the ID3v2 cache, set the fields, save the caches, write them into the file) and read
/// back from the file.
/// </summary>
public class TagRoundTripTests : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "zalrelia-tests-" + Guid.NewGuid().ToString("N"));
    private readonly IIMAudioFileFactory _factory = new IMAudioFileFactory(new TestTagSettings(), new CustomFieldMapper(), null);

    public TagRoundTripTests()
    {
        Directory.CreateDirectory(_folder);
    }

    public void Dispose()
    {
        Directory.Delete(_folder, true);
    }

    private string MakeFile(string extension)
    {
        var data = extension switch
        {
            ".mp3" => AudioFiles.Mp3(),
            ".flac" => AudioFiles.Flac(),
            ".ogg" => AudioFiles.OggVorbis(),
            ".m4a" => AudioFiles.M4A(),
            ".wav" => AudioFiles.Wav(),
            _ => throw new ArgumentException(extension)
        };
        var path = Path.Combine(_folder, "track" + extension);
        File.WriteAllBytes(path, data);
        return path;
    }

    /// <summary>
    /// The steps of the web API's tag write (TagFileWriteService) and the desktop's saves.
    /// </summary>
    private void WriteTags(string path, Action<IMAudioFile> edit, bool writeId3V1 = false, IIMAudioFileFactory factory = null)
    {
        factory ??= _factory;
        var audioFile = (IMAudioFile)factory.Load(path);
        audioFile.CopyActiveTagTypeToId3V2();
        edit(audioFile);
        var id32 = Path.Combine(_folder, "cache.id32");
        var id31 = string.Empty;
        audioFile.SaveId3V2CacheAsFile(id32, true);
        if (writeId3V1)
        {
            id31 = Path.Combine(_folder, "cache.id31");
            audioFile.CopyToId3V1();
            audioFile.SaveId3V1CacheAsFile(id31, true);
        }
        var fresh = (IMAudioFile)factory.Load(path);
        fresh.WriteTagsToFile(path, id32, id31, string.Empty, false);
    }

    private static void SetCommonFields(IMAudioFile audioFile)
    {
        audioFile.SetTitle("Title é");
        audioFile.SetArtist("The Artist");
        audioFile.SetAlbum("The Album");
        audioFile.SetTrack(ImTrackNumber.Create(3, 12));
        audioFile.SetRecordingDate(new ImDate(1999));
        audioFile.SetGenre("Jazz");
        audioFile.SetCustomTagField1("custom value");
        audioFile.SetPictures([
            new ImPictureFrame
            {
                Data = AudioFiles.Png(), MIMEType = "image/png", Description = "cover", PictureType = ImPictureTypes.CoverArtFront
            }
        ]);
    }

    /// <summary>
    /// M4A cover atoms carry no picture type, so a cover reads back as Other.
    /// </summary>
    [Theory]
    [InlineData(".mp3", ImPictureTypes.CoverArtFront)]
    [InlineData(".flac", ImPictureTypes.CoverArtFront)]
    [InlineData(".ogg", ImPictureTypes.CoverArtFront)]
    [InlineData(".m4a", ImPictureTypes.Other)]
    [InlineData(".wav", ImPictureTypes.CoverArtFront)]
    public void Tags_written_through_the_cache_read_back_from_the_file(string extension, ImPictureTypes pictureType)
    {
        var path = MakeFile(extension);

        WriteTags(path, SetCommonFields);

        IIMAudioFile read = _factory.Load(path);
        Assert.Equal("Title é", read.Title);
        Assert.Equal("The Artist", read.Artist);
        Assert.Equal("The Album", read.Album);
        Assert.Equal(3, read.CurrentTrack);
        Assert.Equal(1999, read.RecordingDate.Year);
        Assert.Equal("Jazz", read.Genre);
        Assert.Equal("custom value", read.CustomTagField1);
        var picture = Assert.Single(read.Pictures);
        Assert.Equal(AudioFiles.Png(), picture.Data);
        Assert.Equal(pictureType, picture.PictureType);
        Assert.True(read.IsValid);
    }

    [Fact]
    public void Id3V1_is_written_from_the_cache_and_read_when_it_is_the_only_tag()
    {
        var path = MakeFile(".mp3");
        var audioFile = (IMAudioFile)_factory.Load(path);
        audioFile.CopyActiveTagTypeToId3V2();
        audioFile.SetTitle("A title that is longer than thirty characters");
        audioFile.SetArtist("Artist");
        audioFile.SetTrack(ImTrackNumber.Create(7, 9));
        audioFile.SetRecordingDate(new ImDate(2004));
        audioFile.SetGenre("Rock");
        audioFile.CopyToId3V1();
        var id31 = Path.Combine(_folder, "only.id31");
        audioFile.SaveId3V1CacheAsFile(id31, true);

        // No ID3v2 cache: the file keeps no ID3v2 tag and gets the ID3v1 tag.
        ((IMAudioFile)_factory.Load(path)).WriteTagsToFile(path, string.Empty, id31, string.Empty, false);

        var read = (IMAudioFile)_factory.Load(path);
        Assert.False(read.Id3V2Tag.Exists);
        Assert.True(read.Id3V1Tag.Exists);
        Assert.Equal("A title that is longer than th", read.Title);
        Assert.Equal("Artist", read.Artist);
        Assert.Equal(7, read.CurrentTrack);
        // ID3v1 has one year, which reads back as the release date.
        Assert.Equal(2004, read.ReleaseDate.Year);
        Assert.Equal("Rock", read.Genre);
        Assert.Equal(AudioFiles.Mp3(), File.ReadAllBytes(path)[..^128]);
    }

    /// <summary>
    /// The desktop's default saves ID3v2 as UTF-16; a TXXX frame must not take a byte of the frame after it.
    /// </summary>
    [Fact]
    public void A_utf16_txxx_frame_keeps_the_text_frame_after_it()
    {
        var path = MakeFile(".mp3");
        var audioFile = (IMAudioFile)_factory.CreateWithID3v2TagModes();
        audioFile.LoadFile(path);
        audioFile.CopyActiveTagTypeToId3V2();
        audioFile.SetCustomTagField1("custom value");
        audioFile.SetGenre("Rock");
        var id32 = Path.Combine(_folder, "utf16.id32");
        audioFile.SaveId3V2CacheAsFile(id32, true);
        ((IMAudioFile)_factory.Load(path)).WriteTagsToFile(path, id32, string.Empty, string.Empty, false);

        var read = _factory.Load(path);
        Assert.Equal("custom value", read.CustomTagField1);
        Assert.Equal("Rock", read.Genre);
    }

    /// <summary>
    /// A picture description that ISO-8859-1 cannot hold is written as UTF-16 also when the tag is
    /// not saved in Unicode; the frame size must count it so, or the frames after it are lost.
    /// </summary>
    [Fact]
    public void A_picture_description_beyond_latin1_keeps_the_frames_after_it()
    {
        var path = MakeFile(".mp3");

        WriteTags(path, a =>
        {
            a.SetPictures([new ImPictureFrame { Data = AudioFiles.Png(), MIMEType = "image/png", Description = "cover \u2605", PictureType = ImPictureTypes.CoverArtFront }]);
            a.SetTitle("Title");
        });

        var read = _factory.Load(path);
        Assert.Equal("Title", read.Title);
        Assert.Equal(AudioFiles.Png(), Assert.Single(read.Pictures).Data);
    }

    /// <summary>
    /// An APEv2 tag counts the UTF-8 bytes of its text in its size, so accented text does not
    /// make the tag unreadable.
    /// </summary>
    [Fact]
    public void An_ape_tag_with_accented_text_reads_back()
    {
        var path = Path.Combine(_folder, "track.ape");
        File.WriteAllBytes(path, [.. "MAC "u8, .. new byte[4096]]);

        WriteTags(path, a =>
        {
            a.SetTitle("Title \u00e9");
            a.SetAlbum("The Album");
        });

        var read = _factory.Load(path);
        Assert.Equal("Title \u00e9", read.Title);
        Assert.Equal("The Album", read.Album);
    }

    [Fact]
    public void Writing_an_mp3_replaces_the_id3v2_tag_and_keeps_the_audio_and_id3v1()
    {
        var path = MakeFile(".mp3");
        WriteTags(path, a => a.SetTitle("First"), writeId3V1: true);
        WriteTags(path, a => a.SetTitle("Second"));

        var read = (IMAudioFile)_factory.Load(path);
        Assert.Equal("Second", read.Title);
        Assert.Equal("First", read.Id3V1Tag.Title);
        Assert.False(read.HasDoubleId3v2Tags);
        var bytes = File.ReadAllBytes(path);
        Assert.Equal(AudioFiles.Mp3(), bytes[(int)read.AudioStartPosition..(int)read.AudioEndPosition]);
    }

    [Fact]
    public void Writing_an_m4a_moves_the_chunk_offsets_to_the_audio_after_the_grown_moov()
    {
        var path = MakeFile(".m4a");
        int before = ChunkOffset(File.ReadAllBytes(path));

        WriteTags(path, a => a.SetTitle("A title"));

        var bytes = File.ReadAllBytes(path);
        int after = ChunkOffset(bytes);
        Assert.True(after > before);
        Assert.Equal(AudioFiles.AudioMarker, bytes[after]);
        Assert.Equal(1, _factory.Load(path).GetAudioProperties.Duration);
    }

    private static int ChunkOffset(byte[] file)
    {
        int stco = file.AsSpan().IndexOf("stco"u8);
        return System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(file.AsSpan(stco + 12));
    }

    [Theory]
    [InlineData(".mp3", 128, 0)]
    [InlineData(".flac", -1, 2)]
    [InlineData(".ogg", -1, 2)]
    [InlineData(".m4a", 128, 2)]
    [InlineData(".wav", 1411, 2)]
    public void Audio_properties_are_read_for_each_format(string extension, int bitrate, int channels)
    {
        var path = MakeFile(extension);

        var properties = _factory.Load(path).GetAudioProperties;

        Assert.True(properties.IsValid);
        Assert.Equal(1, properties.Duration);
        Assert.Equal(AudioFiles.SampleRate, properties.SampleRate);
        // MPEG reports the channel mode; 0 is stereo.
        Assert.Equal(channels, properties.Channels);
        if (bitrate > 0)
            Assert.Equal(bitrate, properties.Bitrate);
        else
            Assert.True(properties.Bitrate > 0);
        Assert.Equal(new FileInfo(path).Length, properties.FileSize);
    }

    [Theory]
    [InlineData(".mp3")]
    [InlineData(".flac")]
    [InlineData(".ogg")]
    [InlineData(".m4a")]
    [InlineData(".wav")]
    public void A_file_without_tags_reads_empty_fields(string extension)
    {
        var path = MakeFile(extension);

        var read = _factory.Load(path);

        Assert.Equal(0, read.PresentTagsAsByte);
        Assert.Equal(string.Empty, read.Title);
        Assert.Equal(string.Empty, read.Artist);
        Assert.True(read.CurrentTrack <= 0);
        Assert.Empty(read.Pictures);
        Assert.True(read.IsValid);
    }

    /// <summary>
    /// A damaged file loads without tags and is not valid; writing to it is refused and leaves it
    /// as it was.
    /// </summary>
    [Theory]
    [InlineData(".flac", typeof(InvalidDataException))]
    [InlineData(".ogg", typeof(IOException))]
    [InlineData(".m4a", typeof(InvalidDataException))]
    [InlineData(".wav", typeof(InvalidDataException))]
    public void A_damaged_file_loads_without_tags_and_is_not_written(string extension, Type exception)
    {
        var path = Path.Combine(_folder, "damaged" + extension);
        var data = new byte[600];
        data[0] = 0x42;
        File.WriteAllBytes(path, data);
        var id32 = Path.Combine(_folder, "title.id32");
        var cache = (IMAudioFile)_factory.Create();
        cache.SetTitle("Title");
        cache.SaveId3V2CacheAsFile(id32, true);

        var read = _factory.Load(path);
        Assert.False(read.IsValid);
        Assert.Equal(0, read.PresentTagsAsByte);
        Assert.Equal(string.Empty, read.Title);

        Assert.Throws(exception, () => ((IMAudioFile)read).WriteTagsToFile(path, id32, string.Empty, string.Empty, false));
        Assert.Equal(data, File.ReadAllBytes(path));
    }

    [Fact]
    public void An_id3v2_header_claiming_more_than_the_file_holds_loads_without_tags()
    {
        var path = Path.Combine(_folder, "damaged.mp3");
        byte[] header = [.. "ID3"u8, 3, 0, 0, 0x7F, 0x7F, 0x7F, 0x7F, .. "TIT2"u8, 0, 0, 0, 0x7F, 0, 0];
        File.WriteAllBytes(path, [.. header, .. AudioFiles.Mp3()]);

        var read = _factory.Load(path);

        Assert.Equal(string.Empty, read.Title);
        Assert.False(read.IsValid);
    }

    [Fact]
    public void A_read_only_file_is_not_written_unless_the_settings_allow_it()
    {
        var path = MakeFile(".mp3");
        var id32 = Path.Combine(_folder, "title.id32");
        var cache = (IMAudioFile)_factory.Create();
        cache.SetTitle("Title");
        cache.SaveId3V2CacheAsFile(id32, true);
        new FileInfo(path).IsReadOnly = true;

        Assert.Throws<IOException>(() => ((IMAudioFile)_factory.Load(path)).WriteTagsToFile(path, id32, string.Empty, string.Empty, false));
        Assert.Equal(AudioFiles.Mp3(), File.ReadAllBytes(path));

        var allowing = new IMAudioFileFactory(new TestTagSettings { OverrideReadOnlyAttributeOnSave = true }, new CustomFieldMapper(), null);
        ((IMAudioFile)allowing.Load(path)).WriteTagsToFile(path, id32, string.Empty, string.Empty, false);
        Assert.Equal("Title", allowing.Load(path).Title);
    }

    [Fact]
    public void Writing_an_m4a_keeps_the_items_it_does_not_map_and_adds_itunes_items()
    {
        var path = Path.Combine(_folder, "items.m4a");
        File.WriteAllBytes(path, AudioFiles.M4A(withItems: true));
        Assert.Equal("Old title", _factory.Load(path).Title);

        WriteTags(path, a =>
        {
            a.SetTitle("New title");
            a.SetMusicBrainzArtistId("Bj\u00f6rk");
        });

        var read = (IMAudioFile)_factory.Load(path);
        Assert.Equal("New title", read.Title);
        Assert.Equal("Bj\u00f6rk", read.MusicBrainzArtistId);
        Assert.Contains(read.M4ATag.Frames, f => f.Key == "stik");
        Assert.Contains(read.M4ATag.Frames, f => f.Key == "----" && f.Value == "smpb value");
        Assert.True(read.IsValid);
    }

    /// <summary>
    /// Only the first of two title items is kept; the second one's body is passed over, so it
    /// is not read as an item of its own and the items after it still load.
    /// </summary>
    [Fact]
    public void An_m4a_second_title_item_is_passed_over_and_the_items_after_it_load()
    {
        var path = Path.Combine(_folder, "two-titles.m4a");
        File.WriteAllBytes(path, AudioFiles.M4A(withItems: true, secondTitle: true));

        var read = (IMAudioFile)_factory.Load(path);

        Assert.Equal("Old title", read.Title);
        Assert.Equal(["©nam", "stik", "----"], read.M4ATag.Frames.Select(f => f.Key));
    }

    /// <summary>
    /// With custom field 1 mapped to another item, the value written goes to that item and is
    /// the one read back, also when the file still holds an earlier value under "hcf1".
    /// </summary>
    [Theory]
    [InlineData(".m4a", "surl")]
    [InlineData(".wav", "ISRL")]
    public void A_mapped_custom_field_reads_back_the_value_written_after_the_mapping(string extension, string mappedKey)
    {
        var path = MakeFile(extension);
        WriteTags(path, a => a.SetCustomTagField1("before the mapping"));
        var mapped = new IMAudioFileFactory(new TestTagSettings(), new CustomFieldMapper { CustomFieldMap1 = mappedKey }, null);

        WriteTags(path, a => a.SetCustomTagField1("after the mapping"), factory: mapped);

        Assert.Equal("after the mapping", mapped.Load(path).CustomTagField1);
    }

    /// <summary>
    /// ID3v2.3 marks a compressed frame with bit 7 of its second flag byte (v2.4 uses bit 3);
    /// compressed frames are passed over, and the frame after it still reads.
    /// </summary>
    [Fact]
    public void An_id3v23_compressed_frame_is_passed_over()
    {
        var path = Path.Combine(_folder, "compressed.mp3");
        var zlib = new MemoryStream();
        using (var z = new System.IO.Compression.ZLibStream(zlib, System.IO.Compression.CompressionLevel.Optimal, true))
            z.Write([0, .. "Compressed title"u8]);
        byte[] body = [0, 0, 0, 17, .. zlib.ToArray()];
        byte[] frames = [.. "TIT2"u8, 0, 0, 0, (byte)body.Length, 0, 0x80, .. body, .. "TPE1"u8, 0, 0, 0, 7, 0, 0, 0, .. "Artist"u8];
        File.WriteAllBytes(path, [.. "ID3"u8, 3, 0, 0, 0, 0, 0, (byte)frames.Length, .. frames, .. AudioFiles.Mp3()]);

        var read = _factory.Load(path);

        Assert.Equal(string.Empty, read.Title);
        Assert.Equal("Artist", read.Artist);
    }

    /// <summary>
    /// An ID3v2.4 tag may end in a 10-byte footer (flag bit 4); the footer belongs to the tag, so a
    /// write replaces it with the tag and keeps the audio as it was.
    /// </summary>
    [Fact]
    public void An_id3v24_footer_is_replaced_with_the_tag_and_not_kept_before_the_audio()
    {
        var path = Path.Combine(_folder, "footer.mp3");
        byte[] frame = [.. "TIT2"u8, 0, 0, 0, 6, 0, 0, 0, .. "Title"u8];
        File.WriteAllBytes(path, [.. "ID3"u8, 4, 0, 0x10, 0, 0, 0, 16, .. frame, .. "3DI"u8, 4, 0, 0x10, 0, 0, 0, 16, .. AudioFiles.Mp3()]);
        Assert.Equal("Title", _factory.Load(path).Title);

        WriteTags(path, a => a.SetTitle("New title"));

        var read = (IMAudioFile)_factory.Load(path);
        Assert.Equal("New title", read.Title);
        Assert.Equal(AudioFiles.Mp3(), File.ReadAllBytes(path)[(int)read.AudioStartPosition..(int)read.AudioEndPosition]);
    }

    [Fact]
    public void An_m4a_audio_file_url_reads_back()
    {
        var path = MakeFile(".m4a");

        WriteTags(path, a => a.SetAudioFileUrl("https://example.com/track.m4a"));

        Assert.Equal("https://example.com/track.m4a", _factory.Load(path).AudioFileUrl);
    }

    /// <summary>
    /// The Vorbis field mapping as Options › Tags saves it on OK and the program's start loads it.
    /// The mapping is shared, so the test sits with the tests that read Vorbis tags and restores it.
    /// </summary>
    [Fact]
    public void The_saved_vorbis_field_mapping_is_loaded_at_the_next_start()
    {
        var file = Path.Combine(_folder, "vorbis_frames.json");
        var manager = new VorbisFrameManager();
        try
        {
            VorbisFrameMapper.FrameConverter.ArtistList = ["ARTIST", "PERFORMER", "MYARTIST"];
            manager.Save(file);
            VorbisFrameMapper.FrameConverter.InitDefaults();

            manager.Init(file);

            Assert.Equal(["ARTIST", "PERFORMER", "MYARTIST"], VorbisFrameMapper.FrameConverter.ArtistList);
            Assert.Equal(["TITLE"], VorbisFrameMapper.FrameConverter.TitleList);
        }
        finally
        {
            VorbisFrameMapper.FrameConverter.InitDefaults();
        }
    }
}
