using Helium.TagToString;
using Helium.TagToString.TemplateStringParsers;
using ZalreLia.Abstractions.Structs;

namespace Helium.TagTools.Tests;

public class ScratchTests
{
    [Fact]
    public void Scratch()
    {
        using var files = new TestFiles();
        var path = files.MakeTaggedMp3("a.mp3", f => { f.SetArtist("Daft Punk"); f.SetAlbum("Homework"); f.SetTitle("Around the World"); f.SetTrack(ImTrackNumber.Create(3, 12)); });
        var read = files.Factory.Load(path);
        var track = FileTrack.FromFile(read);
        var neonTrack = new NeonTrackTemplateStringParser();
        var t2s = new TagToString.TagToString(neonTrack, new NeonAlbumTemplateStringParser(), new AudioFileTemplateParser(new IMAudioFileTemplateStringParser(), neonTrack), new NeonArtistTemplateStringParser(), null, null);
        var result = t2s.ApplyFilenameTemplate(track, "{{ARTIST}} - {{ALBUM}}/{{TRACK(2)}} - {{TITLE}}");
        File.WriteAllText("/tmp/tt_out.txt", result + "|" + read.ActiveFileName + "|" + read.CurrentTrack);
    }
}
