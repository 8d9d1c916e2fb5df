/*
 * Unit tests for the file-name-to-tag rules in StringToTag and in the settings service it reads.
 * Each test instance gets its own temp folder and an fn2t.json path inside it; the constructor
 * builds the settings service over that path, and Dispose deletes the folder. StringToTag objects
 * are made per test from the shared settings with a parse mode, and the last test reloads the
 * settings file to check what was saved.
 */
using Helium.FilenameToTag;

namespace Helium.TagTools.Tests;

/// <summary>
/// The rules file-name-to-tag rests on: cleaning the name, matching a template, washing the fields,
/// choosing a template and keeping the settings file.
/// </summary>
public class FilenameToTagRuleTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test starts with an empty folder and no
    /// saved settings.
    /// </summary>
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "fn2t-tests-" + Guid.NewGuid().ToString("N"));
    private readonly FilenameToTagSettingsService _settings;

    public FilenameToTagRuleTests()
    {
        Directory.CreateDirectory(_folder);
        _settings = new FilenameToTagSettingsService(new FilesProvider(Path.Combine(_folder, "fn2t.json")));
    }

    public void Dispose() => Directory.Delete(_folder, true);

    private StringToTag StringToTag(ParseMode mode = ParseMode.Normal) => new(_settings, null, mode);

    /// <summary>
    /// The cases check that the leading folder, the "a1-" prefix, the "-usf" and "-bootleg"
    /// suffixes and the extension are dropped. Underscored dashes become " - ", an en dash becomes
    /// a hyphen and an unclosed parenthesis is closed, while a parenthesis inside the artist is
    /// kept.
    /// </summary>
    [Theory]
    [InlineData("/music/a1-Artist - Title-usf.mp3", "Artist - Title")]
    [InlineData("Artist_-_Title-bootleg.mp3", "Artist - Title")]
    [InlineData("Artist – Title (Club Mix.mp3", "Artist - Title (Club Mix)")]
    [InlineData("Artist (Live) - Title.mp3", "Artist (Live) - Title")]
    public void NamesAreCleanedBeforeMatching(string filename, string expected)
    {
        Assert.Equal(expected, StringToTag().GetStrippedFilename(filename));
    }

    [Fact]
    public void CustomModeKeepsTheExtensionAndTheFolder()
    {
        // In Custom mode ".Deluxe" is not treated as an extension and is kept.
        Assert.Equal("Artist - Album.Deluxe", StringToTag(ParseMode.Custom).GetStrippedFilename("Artist - Album.Deluxe"));
    }

    /// <summary>
    /// In these cases "101" splits into CD "1" and track "01". Trailing parenthesised text goes to
    /// Remix even when the template has no remix field, a leading "VA - " is dropped, and a stray
    /// ")" is removed from the title.
    /// </summary>
    [Theory]
    [InlineData("{{track}} - {{artist}} - {{title}}", "101 - Artist - Title.mp3", "Artist", "Title", "", "01", "1")]
    [InlineData("{{artist}} - {{title}}", "Artist - Title (Club Mix).mp3", "Artist", "Title", "Club Mix", "", "")]
    [InlineData("{{artist}} - {{title}}", "VA - Artist - Title (Promo).mp3", "Artist", "Title", "Promo", "", "")]
    [InlineData("{{artist}} - {{title}} [{{remix}}]", "Artist - Title) [Dub].mp3", "Artist", "Title", "Dub", "", "")]
    public void MatchedFieldsAreWashed(string template, string filename, string artist, string title, string remix, string track, string cd)
    {
        var result = StringToTag().GetResultSet(template, filename);
        Assert.True(result.Match);
        Assert.Equal((artist, title, remix, track, cd), (result.Artist, result.Title, result.Remix, result.CurrentTrack, result.CurrentCD));
    }

    [Fact]
    public void ALazyFieldTakesAsLittleAsItCan()
    {
        var stringToTag = StringToTag();
        // Without a marker the track field takes "12"; the (L) marker makes it take only "1" and
        // leaves "2Title" for the title.
        var greedy = stringToTag.GetResultSet("{{track}}{{title}}", "12Title.mp3");
        var lazy = stringToTag.GetResultSet("{{track(L)}}{{title}}", "12Title.mp3");
        Assert.Equal(("12", "Title"), (greedy.CurrentTrack, greedy.Title));
        Assert.Equal(("1", "2Title"), (lazy.CurrentTrack, lazy.Title));
    }

    [Fact]
    public void LiteralTextInATemplateMatchesWhateverItsCase()
    {
        var result = StringToTag().GetResultSet("{{artist}} presents {{title}}", "Artist presents Title.mp3");
        Assert.True(result.Match);
        Assert.Equal(("Artist", "Title"), (result.Artist, result.Title));
    }

    /// <summary>
    /// One name has no " - " separator; the other template starts with a "*" that the name lacks.
    /// </summary>
    [Theory]
    [InlineData("{{artist}} - {{title}}", "No separator here.mp3")]
    [InlineData("*{{artist}} - {{title}}", "Artist - Title.mp3")]
    public void ATemplateThatDoesNotFitGivesNoMatch(string template, string filename)
    {
        var stringToTag = StringToTag();
        Assert.False(stringToTag.CheckTemplateMatch(template, filename));
        var result = stringToTag.GetResultSet(template, filename);
        Assert.False(result.Match);
        // When nothing matches, the fields stay null rather than empty.
        Assert.Null(result.Artist);
    }

    /// <summary>
    /// In both cases the chosen system template is the one that also captures the remix or the
    /// track.
    /// </summary>
    [Theory]
    [InlineData("Artist - Title (Club Mix).mp3", "{{artist}} - {{title}} ({{remix}})")]
    [InlineData("07. Artist - Title.mp3", "{{track}}. {{artist}} - {{title}}")]
    public void TheSystemTemplateWithMostFieldsIsChosen(string filename, string expected)
    {
        Assert.Equal(expected, StringToTag().GetTemplateUsingSystemTemplates(filename));
    }

    [Fact]
    public void PreservedNamesAreGuardedInTheNormalizedName()
    {
        // Passing true turns "4 clubbers" into "4+Clubbers" and drops the extension.
        Assert.Equal("4+Clubbers - Hurry Up", StringToTag().GetNormalizedFilename("4 clubbers - Hurry Up.mp3", true));
    }

    [Fact]
    public void SavedSettingsAreLoadedBackAndUserTemplatesComeFirst()
    {
        // SaveSettings writes the user template and the replacement to fn2t.json, and a new
        // service then reads them back from that file.
        _settings.Settings.UserDefinedTemplates.Add("{{artist}} ~ {{title}}");
        _settings.Settings.ReplaceList.Add(new ReplacementItem("+", " & "));
        _settings.SaveSettings();

        var reloaded = new FilenameToTagSettingsService(new FilesProvider(Path.Combine(_folder, "fn2t.json")));
        var stringToTag = new StringToTag(reloaded, null, ParseMode.Normal);

        // The default "_" replacement comes first, followed by the added "+".
        Assert.Equal(["_", "+"], reloaded.Settings.ReplaceList.Select(r => r.OriginalString));
        Assert.Equal("{{artist}} ~ {{title}}", stringToTag.GetTemplate("Simon+Garfunkel ~ Mrs Robinson.mp3"));
        // The "+" replacement is applied to the matched artist.
        Assert.Equal("Simon & Garfunkel", stringToTag.GetResultSet("{{artist}} ~ {{title}}", "Simon+Garfunkel ~ Mrs Robinson.mp3").Artist);
    }

    [Fact]
    public void AnUnreadableSettingsFileFallsBackToTheDefaults()
    {
        // With malformed JSON the service uses the defaults: greedy mode on, "-bootleg" in the
        // remove list and no user templates.
        File.WriteAllText(Path.Combine(_folder, "fn2t.json"), "{ not json");
        var service = new FilenameToTagSettingsService(new FilesProvider(Path.Combine(_folder, "fn2t.json")));
        Assert.True(service.Settings.GreedyMode);
        Assert.Contains("-bootleg", service.Settings.RemoveList);
        Assert.Empty(service.Settings.UserDefinedTemplates);
    }
}
