/*
 * Traces an artist tag through ExtractArtistHelper and then through MultipleArtists.
 * ExtractArtistHelper splits the tag on the commands from DefaultData.ExtractArtistCommands,
 * unless the whole tag is excluded. MultipleArtists reads the saved pipe string back into artists
 * and joining words. The saved form alternates command and artist between pipes, so a round trip
 * must give the same artists. The other tests pass hand-written stored strings to Populate to pin
 * how it reads short or odd input.
 */
using System.Collections.Generic;
using Helium.Abstractions.Helpers;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Models;
using Helium.Core.Utils;

namespace Helium.Abstractions.Tests;

/// <summary>
/// Splitting an artist tag into artists (ExtractArtistHelper), storing the split as the pipe string
/// and reading it back (MultipleArtists), as adding files to the library does.
/// </summary>
public class MultipleArtistsTests
{
    /// <summary>
    /// Settings gives the list handler the default separator commands and a single exclusion, so a
    /// tag equal to that band name is never split.
    /// </summary>
    private sealed class Settings : IExtractArtistSettings
    {
        public List<ExtractArtistCommand> LoadExtractArtistsCommandList() => DefaultData.ExtractArtistCommands;
        public List<string> LoadExtractArtistsExcludeList() => new List<string> { "Earth, Wind & Fire" };
    }

    private static ExtractArtistHelper Extract(string tag)
    {
        var helper = new ExtractArtistHelper(new ExtractArtistListHandler(new Settings()));
        helper.PerformExtraction(tag);
        return helper;
    }

    [Fact]
    public void Tag_is_split_saved_and_read_back_as_the_same_artists()
    {
        // "ft" is recognised and saved as "feat.", and the comma becomes a command of its own. The
        // first artist's command is empty.
        var helper = Extract("Alpha ft Beta, Gamma");

        Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, helper.ArtistList);
        Assert.Equal(new[] { "", "feat.", "," }, helper.CommandList);
        // FullString puts a space before every command, giving "Beta , Gamma". ContentString below
        // joins the comma without that space.
        Assert.Equal("Alpha feat. Beta , Gamma", helper.FullString);
        Assert.Equal("|Alpha|feat.|Beta|,|Gamma|", helper.FullStringForSave);

        var artists = new MultipleArtists();
        // Populate takes the main artist, its sort name and the stored pipe string, in that order.
        artists.Populate("Alpha", "Alpha, The", helper.FullStringForSave);

        Assert.Equal(3, artists.Count);
        Assert.True(artists.HasMultipleArtists);
        Assert.Equal("Alpha feat. Beta, Gamma", artists.ContentString(false));
        // With true, everything after the first artist is wrapped in parentheses.
        Assert.Equal("Alpha (feat. Beta, Gamma)", artists.ContentString(true));
        Assert.Equal("|Alpha|feat.|Beta|,|Gamma|", artists.GetContentStringForSave);
        // The null-separated form holds only the artist names, without the commands.
        Assert.Equal("Alpha\0Beta\0Gamma", artists.NullSeparatedStringForSave);
        Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, artists.Items.ConvertAll(x => x.Artist));
    }

    [Theory]
    [InlineData("AC/DC", new[] { "AC/DC" })]                          // always excluded: the slash is no separator
    [InlineData("Earth, Wind & Fire", new[] { "Earth, Wind & Fire" })] // excluded by the settings
    [InlineData("Alpha / Beta", new[] { "Alpha", "Beta" })]
    [InlineData("Alpha vs Beta feat. Gamma", new[] { "Alpha", "Beta", "Gamma" })]
    [InlineData("Alpha", new[] { "Alpha" })]
    public void Separators_and_exclusions_decide_the_split(string tag, string[] expected)
    {
        var helper = Extract(tag);

        Assert.Equal(expected, helper.ArtistList);
        Assert.Equal(expected.Length > 1, helper.HasMultipleArtists);
    }

    [Fact]
    public void Single_artist_keeps_the_tag_text_as_it_was()
    {
        // When a tag yields a single artist, FullString keeps the tag's surrounding spaces.
        Assert.Equal("  Alpha  ", Extract("  Alpha  ").FullString);
    }

    [Theory]
    [InlineData("", new[] { "Main" }, "Main")]                                    // nothing stored: the main artist only
    [InlineData("Beta", new[] { "Main", "Beta" }, "Main feat. Beta")]              // a lone name is a featured artist
    [InlineData("|Alpha|", new[] { "Main" }, "Main")]                             // one pair keeps the passed main artist
    [InlineData("|Alpha|vs.|Beta|Gamma", new[] { "Alpha", "Beta", "Gamma" }, "Alpha vs. Beta feat. Gamma")] // odd last part
    public void Stored_string_is_read_as_the_code_says(string stored, string[] artists, string content)
    {
        var multipleArtists = new MultipleArtists();
        multipleArtists.Populate("Main", "Main", stored);

        // Items hold only the artists. ContentString rebuilds the joining words and writes "feat."
        // where no command was stored, as with the trailing Gamma.
        Assert.Equal(artists, multipleArtists.Items.ConvertAll(x => x.Artist));
        Assert.Equal(content, multipleArtists.ContentString(false));
    }

    [Fact]
    public void Sort_order_string_puts_the_main_sort_name_first()
    {
        var multipleArtists = new MultipleArtists();
        multipleArtists.Populate("The Alpha", "Alpha, The", "|The Alpha|&|Beta|");

        // The main artist "The Alpha" is replaced by the sort name passed in, while the other
        // artist and the "&" stay as stored.
        Assert.Equal("Alpha, The & Beta", multipleArtists.GetSortOrderString("Alpha, The"));
    }
}
