/*
 * Checks the capitalizer built by Tools.Capitalizer against a fixed base of settings: space,
 * hyphen and closing bracket as delimiters, and "feat" replaced by "ft.". Each test calls Process
 * with one capitalization type and compares the whole output string. Tests that need other
 * settings change the object Settings returns before they build the capitalizer.
 */
using Helium.Abstractions.Models;
using Helium.Abstractions.Types;

namespace Helium.TagTools.Tests;

/// <summary>
/// The rules the word replacer and capitalizer rest on: word boundaries from the delimiters, the
/// capitalization styles and the custom spellings applied last.
/// </summary>
public class WordReplacerCapitalizerRuleTests
{
    /// <summary>
    /// Any custom words go into CustomCapitalizationList. Every call returns a new object, so a
    /// test can change its copy without affecting the others.
    /// </summary>
    private static WordSettings Settings(params string[] customWords) => new()
    {
        Delimiters = [' ', '-', ']'],
        WordReplacements = [new WordReplacement { Original = "feat", Replacement = "ft." }],
        CustomCapitalizationList = [.. customWords]
    };

    [Theory]
    [InlineData(CapitalizationType.None, "the DJ-mix ft. jAy")]
    [InlineData(CapitalizationType.Uppercase, "THE DJ-MIX FT. JAY")]
    [InlineData(CapitalizationType.Lowercase, "the dj-mix ft. jay")]
    [InlineData(CapitalizationType.Sentence, "The dj-mix ft. jay")]
    [InlineData(CapitalizationType.UserDefined, "The Dj-Mix Ft. Jay")]
    public void EachStyleCapitalizesAsItSays(CapitalizationType type, string expected)
    {
        var capitalizer = Tools.Capitalizer(Settings());
        // In every row "feat" has already become "ft." when the style is applied. That is why
        // Uppercase gives "FT." and UserDefined gives "Ft.".
        Assert.Equal(expected, capitalizer.Process("the DJ-mix feat jAy", type));
    }

    [Fact]
    public void ARunOfDelimitersAtTheEndIsKeptAsItIs()
    {
        var capitalizer = Tools.Capitalizer(Settings());
        // A trailing "--" is kept as it is and the word before it is still capitalized. The same
        // run between two words still lets "On" start a new word.
        Assert.Equal("Hold On--", capitalizer.Process("hold on--", CapitalizationType.UserDefined));
        Assert.Equal("Hold-- On", capitalizer.Process("hold-- on", CapitalizationType.UserDefined));
    }

    [Fact]
    public void WordsAreReplacedOnlyWhenWholeAndInAnyCase()
    {
        var capitalizer = Tools.Capitalizer(Settings());
        // "Features" is left alone because "feat" only matches a whole word. Matching ignores
        // case, so "FEAT" and "Feat" are both replaced, and "x]Feat" shows that the bracket splits
        // words.
        Assert.Equal("ft. Features x]ft.", capitalizer.Process("FEAT Features x]Feat", CapitalizationType.None));
    }

    [Fact]
    public void AnEmptyReplacementDeletesTheWordAndKeepsItsDelimiters()
    {
        var settings = Settings();
        settings.WordReplacements = [new WordReplacement { Original = "remastered", Replacement = "" }];
        // The hyphen before the deleted word stays in the output, giving "Night Harbour-".
        Assert.Equal("Night Harbour-", Tools.Capitalizer(settings).Process("Night Harbour-remastered", CapitalizationType.None));
    }

    [Fact]
    public void CustomSpellingsWinOverTheStyleAtWordBoundaries()
    {
        var capitalizer = Tools.Capitalizer(Settings("DJ", "McCartney"));
        // "Djembe" keeps the style's spelling because "DJ" only matches a whole word. Under
        // Uppercase, "McCartney" still overrides the style's "MCCARTNEY".
        Assert.Equal("DJ Djembe-DJ Paul McCartney", capitalizer.Process("dj djembe-dj paul mccartney", CapitalizationType.UserDefined));
        Assert.Equal("DJ DJEMBE-DJ PAUL McCartney", capitalizer.Process("dj djembe-dj paul mccartney", CapitalizationType.Uppercase));
    }

    [Fact]
    public void WithoutDelimitersNoCustomSpellingIsApplied()
    {
        var settings = Settings("DJ");
        // With an empty delimiter list and no replacements, "dj" stays lowercase even though "DJ"
        // is on the custom list.
        settings.Delimiters = [];
        settings.WordReplacements = [];
        Assert.Equal("dj shadow", Tools.Capitalizer(settings).Process("dj shadow", CapitalizationType.None));
    }
}
