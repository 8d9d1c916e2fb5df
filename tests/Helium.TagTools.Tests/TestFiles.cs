using ZalreLia;
using ZalreLia.Abstractions.Factories;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Factories;
using ZalreLia.Mocks;

namespace Helium.TagTools.Tests;

/// <summary>
/// A temp folder with small untagged MP3 files, tagged the way the program saves tags: load, copy
/// the active tag into the ID3v2 cache, set the fields, save the cache, write it into the file.
/// </summary>
public sealed class TestFiles : IDisposable
{
    public string Folder { get; } = Path.Combine(Path.GetTempPath(), "tagtools-tests-" + Guid.NewGuid().ToString("N"));
    public IIMAudioFileFactory Factory { get; } = new IMAudioFileFactory(new TestTagSettings(), new CustomFieldMapper(), null);

    public TestFiles()
    {
        Directory.CreateDirectory(Folder);
    }

    public void Dispose()
    {
        Directory.Delete(Folder, true);
    }

    /// <summary>
    /// About one second of silent MPEG-1 Layer III frames (128 kbit/s, 44.1 kHz, 417 bytes each).
    /// </summary>
    public string MakeMp3(string name)
    {
        var frame = new byte[417];
        frame[0] = 0xFF;
        frame[1] = 0xFB;
        frame[2] = 0x90;
        frame[3] = 0x04;
        var path = Path.Combine(Folder, name);
        using var stream = File.Create(path);
        for (int i = 0; i < 40; i++)
            stream.Write(frame);
        return path;
    }

    public string MakeTaggedMp3(string name, Action<IMAudioFile> edit)
    {
        var path = MakeMp3(name);
        WriteTags(path, edit);
        return path;
    }

    public void WriteTags(string path, Action<IMAudioFile> edit)
    {
        var audioFile = (IMAudioFile)Factory.Load(path);
        audioFile.CopyActiveTagTypeToId3V2();
        edit(audioFile);
        var cache = Path.Combine(Folder, "cache.id32");
        audioFile.SaveId3V2CacheAsFile(cache, true);
        var target = (IMAudioFile)Factory.Load(path);
        target.WriteTagsToFile(path, cache, string.Empty, string.Empty, false);
        File.Delete(cache);
    }
}
