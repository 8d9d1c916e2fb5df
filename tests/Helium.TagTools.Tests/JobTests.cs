/*
 * End-to-end checks of the four jobs on real MP3 files in a temp folder: renaming files from a tag
 * template, expanding templates into text and into tags, parsing file names into tags, and
 * replacing and capitalising words. TestFiles creates and tags the files, and each test reloads
 * them through _files.Factory to check what was actually saved.
 */
using Helium.Abstractions.Models;
using Helium.Abstractions.Types;
using Helium.FilenameToTag;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Structs;

namespace Helium.TagTools.Tests;

/// <summary>
/// The four jobs, each on tagged MP3 files in a temp folder.
/// </summary>
public class JobTests : IDisposable
{
    /// <summary>
    /// One per test instance; Dispose removes its files.
    /// </summary>
    private readonly TestFiles _files = new();

    public void Dispose() => _files.Dispose();

    [Fact]
    public void FilenameTemplateRenamesTaggedFiles()
    {
        _files.MakeTaggedMp3("a.mp3", f => { f.SetArtist("Daft Punk"); f.SetAlbum("Homework"); f.SetTitle("Around the World"); f.SetTrack(ImTrackNumber.Create(7, 16)); });
        _files.MakeTaggedMp3("b.mp3", f => { f.SetArtist("AC/DC"); f.SetAlbum("Back in Black"); f.SetTitle("Hells Bells"); f.SetTrack(ImTrackNumber.Create(1, 10)); });
        _files.MakeTaggedMp3("c.mp3", f => { f.SetArtist("Unknown"); f.SetTitle("Demo?"); });
        // The template holds ARTIST, ALBUM with a "No Album" placeholder, a "/" that makes a
        // subfolder, a two-digit TRACK block with a " - " suffix, and TITLE.
        const string template = "{{ARTIST}} - {{ALBUM|No Album}}/{{TRACK(2)} - }{{TITLE}}";
        var tagToString = Tools.TagToString();

        var renamed = new List<string>();
        // Sorting makes a, b and c run in the same order as the expected list.
        foreach (var source in Directory.GetFiles(_files.Folder).Order())
        {
            var track = FileTrack.FromFile(_files.Factory.Load(source));
            var destination = tagToString.ApplyFilenameTemplate(track, template);
            // The destination may name a new subfolder, so it is created before the move.
            Directory.CreateDirectory(Path.GetDirectoryName(destination));
            File.Move(source, destination);
            renamed.Add(Path.GetRelativePath(_files.Folder, destination));
        }

        // The "/" in AC/DC and the "?" are removed from the path, a missing track becomes "00" and
        // a missing album becomes the placeholder. The moved file's tag still reads "AC/DC".
        Assert.Equal(["Daft Punk - Homework/07 - Around the World.mp3", "ACDC - Back in Black/01 - Hells Bells.mp3", "Unknown - No Album/00 - Demo.mp3"], renamed);
        IIMAudioFile moved = _files.Factory.Load(Path.Combine(_files.Folder, renamed[1]));
        Assert.Equal("AC/DC", moved.Artist);
        Assert.Equal(1, moved.CurrentTrack);
        // An empty template is answered with text rather than a path.
        var first = FileTrack.FromFile(_files.Factory.Load(Path.Combine(_files.Folder, renamed[0])));
        Assert.Equal("no template defined", tagToString.ApplyFilenameTemplate(first, ""));
    }

    [Fact]
    public void TagTemplatesRenderToStringsAndExpandInsideTags()
    {
        var path = _files.MakeTaggedMp3("a.mp3", f =>
        {
            f.SetArtist("Moby"); f.SetTitle("Porcelain"); f.SetAlbum("Play"); f.SetTrack(ImTrackNumber.Create(4, 18));
            // Comment and Composer hold templates that ProcessAudioFile expands. REMIX is empty,
            // so the parenthesised block drops out of the result.
            f.SetComment("{{ARTIST} - }{{TITLE}}{ ({REMIX})}");
            f.SetComposer("{{ALBUMARTIST}}");
        });
        var track = FileTrack.FromFile(_files.Factory.Load(path));

        var tagToString = Tools.TagToString();
        // Passing false keeps the ":" and "/" in the output.
        Assert.Equal("Moby: Porcelain [04/18]", tagToString.ApplyStringTemplate(track, "{{ARTIST}}: {{TITLE}} [{{TRACK(2)}}/{{TOTALTRACKS}}]", false));
        // With no album artist, the comma list falls back to ARTIST.
        Assert.Equal("Moby - Play", tagToString.ApplyStringTemplate(track, "{{ALBUMARTIST,ARTIST}} - {{ALBUM}}"));

        // The tag editor expands the templates held in the tags and saves the file.
        var tagToFilename = Tools.TagToFilename();
        // Running inside WriteTags saves the file after the templates are expanded.
        _files.WriteTags(path, f => { IIMAudioFile file = f; tagToFilename.ProcessAudioFile(ref file); });
        var saved = _files.Factory.Load(path);
        Assert.Equal("Moby - Porcelain", saved.Comment);
        // The composer template expands to nothing because there is no album artist; a null value
        // is read as empty.
        Assert.Equal("", saved.Composer ?? "");
        Assert.Equal("Porcelain", saved.Title);
        // An empty template makes this tool throw, while TagToString answered an empty filename
        // template with text.
        Assert.Throws<ArgumentException>(() => tagToFilename.ApplyStringTemplate(track, ""));
    }

    [Fact]
    public void FileNamesAreParsedIntoTagsAndWritten()
    {
        // The third name has no separator, so the template does not match it and its file is
        // skipped.
        var names = new[] { "01 - Daft Punk - Around The World (Radio Edit).mp3", "02_-_Moby_-_Porcelain.mp3", "Just a title.mp3" };
        foreach (var name in names)
            _files.MakeMp3(name);
        var settingsService = new FilenameToTagSettingsService(new FilesProvider(Path.Combine(_files.Folder, "fn2t.json")));
        var stringToTag = new StringToTag(settingsService, null, ParseMode.Normal);
        const string template = "{{track}} - {{artist}} - {{title}}";

        var written = new List<string>();
        foreach (var name in names)
        {
            var path = Path.Combine(_files.Folder, name);
            var result = stringToTag.GetResultSet(template, path);
            if (!result.Match)
                continue;
            _files.WriteTags(path, f =>
            {
                f.SetArtist(result.Artist);
                f.SetTitle(result.Title);
                f.SetRemix(result.Remix);
                // int.Parse needs the track text to be digits; "01" becomes 1. The total track
                // count is set to 0.
                f.SetTrack(ImTrackNumber.Create(int.Parse(result.CurrentTrack), 0));
            });
            written.Add(name);
        }

        Assert.Equal(names[..2], written);
        var first = _files.Factory.Load(Path.Combine(_files.Folder, names[0]));
        // "(Radio Edit)" went to Remix, not to the title.
        Assert.Equal(("Daft Punk", "Around The World", "Radio Edit", 1), (first.Artist, first.Title, first.Remix, first.CurrentTrack));
        var second = _files.Factory.Load(Path.Combine(_files.Folder, names[1]));
        Assert.Equal(("Moby", "Porcelain", 2), (second.Artist, second.Title, second.CurrentTrack));
        Assert.True(string.IsNullOrEmpty(_files.Factory.Load(Path.Combine(_files.Folder, names[2])).Title));
        // Once the underscores are cleaned, the three-field system template fits the second name.
        Assert.Equal("{{track}} - {{artist}} - {{title}}", stringToTag.GetTemplateUsingSystemTemplates(Path.Combine(_files.Folder, names[1])));
    }

    [Fact]
    public void WordReplacerAndCapitalizerChangeNames()
    {
        // Delimiters mark where a word starts. Replacements apply to whole words, and the custom
        // list fixes how those words are written.
        var settings = new WordSettings
        {
            Delimiters = [' ', '-', '('],
            WordReplacements = [new WordReplacement { Original = "feat", Replacement = "feat." }, new WordReplacement { Original = "&", Replacement = "and" }],
            CustomCapitalizationList = ["DJ", "feat."]
        };
        var capitalizer = Tools.Capitalizer(settings);
        var names = new[] { "dj shadow feat keziah jones", "SIMON & GARFUNKEL", "jean-michel jarre (live)", "" };

        var processed = names.Select(n => capitalizer.Process(n, CapitalizationType.UserDefined)).ToList();

        // "feat" becomes "feat." as the list writes it, "&" becomes "And", and "-" and "(" give
        // "Jean-Michel" and "(Live)". An empty name stays empty.
        Assert.Equal(["DJ Shadow feat. Keziah Jones", "Simon And Garfunkel", "Jean-Michel Jarre (Live)", ""], processed);
    }
}
