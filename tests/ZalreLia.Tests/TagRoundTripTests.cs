using ZalreLia.Abstractions.Factories;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;
using ZalreLia.Factories;
using ZalreLia.Mocks;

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
    private void WriteTags(string path, Action<IMAudioFile> edit, bool writeId3V1 = false)
    {
        var audioFile = (IMAudioFile)_factory.Load(path);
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
        var fresh = (IMAudioFile)_factory.Load(path);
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

    [Theory]
    [InlineData(".mp3")]
    [InlineData(".flac")]
    [InlineData(".ogg")]
    [InlineData(".m4a")]
    [InlineData(".wav")]
    public void Tags_written_through_the_cache_read_back_from_the_file(string extension)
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
        Assert.Equal(ImPictureTypes.CoverArtFront, picture.PictureType);
        Assert.True(read.IsValid);
    }
}
