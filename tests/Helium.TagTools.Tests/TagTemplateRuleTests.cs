/*
 * Runs templates through the tag-to-string and tag-to-filename tools and their field parsers, and
 * checks the expanded text or the ArgumentException that bad input gives. Each test builds a fresh
 * track from Track(), so a change made in one test never reaches another. The cases cover field
 * groups, maximum lengths, placeholders, fallback lists, parent track numbers, album data and
 * read-only files.
 */
using System.Reflection;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Interfaces.TagToFilename;
using Helium.Abstractions.Models;
using Helium.App.Models.Types;
using ZalreLia.Abstractions.Interfaces;

namespace Helium.TagTools.Tests;

/// <summary>
/// The template rules tag to filename and tag to string rest on: {prefix{FIELD(n)|placeholder}suffix}.
/// </summary>
public class TagTemplateRuleTests
{
    /// <summary>
    /// Album artist, remix and the other unset fields stay empty for the cases that drop groups.
    /// The comment holds a colon, a slash, quotes and a question mark for the file-name filtering
    /// cases.
    /// </summary>
    private static HeliumTrack Track() => new()
    {
        Artist = "Moby", Title = "Porcelain", Album = "Play", CurrentTrack = 4, TotalTracks = 18,
        Comment = "live: at/the \"Roxy\"?", Path = "/music", Filename = "a.mp3"
    };

    /// <summary>
    /// A number cuts a text field (Porcelain to Por) but pads a number field (4 to 004). An empty
    /// field drops its whole group, so the brackets go with the missing remix. Text after | fills
    /// an empty field, a comma list takes the first filled field, characters barred from file names
    /// leave the comment, and an unknown field gives nothing.
    /// </summary>
    [Theory]
    [InlineData("{{TITLE(3)}}", "Por")]
    [InlineData("{{TRACK(3)}}/{{TOTALTRACKS}}", "004/18")]
    [InlineData("{[{REMIX}] }{{TITLE}}", "Porcelain")]
    [InlineData("{[{ARTIST}] }{{TITLE}}", "[Moby] Porcelain")]
    [InlineData("{({REMIX|Original Mix})}", "(Original Mix)")]
    [InlineData("{{ALBUMARTIST,ARTIST}}", "Moby")]
    [InlineData("{{COMMENT}}", "live atthe Roxy")]
    [InlineData("{{NOSUCHFIELD}}x", "x")]
    public void FieldsExpandByTheirSettings(string template, string expected)
    {
        Assert.Equal(expected, Tools.TagToString().ApplyStringTemplate(Track(), template));
    }

    /// <summary>The scan stores VbrCbr as 1 for a VBR file and 0 for a CBR one.</summary>
    [Theory]
    [InlineData(0, "CBR")]
    [InlineData(1, "VBR")]
    public void EncodingTypeOfALibraryTrackFollowsTheScan(int vbrCbr, string expected)
    {
        // The same track goes through both tools, so both must map VbrCbr the same way.
        var track = Track();
        track.VbrCbr = vbrCbr;
        Assert.Equal(expected, Tools.TagToString().ApplyStringTemplate(track, "{{ENCODINGTYPE}}"));
        Assert.Equal(expected, Tools.TagToFilename().ApplyStringTemplate(track, "{{ENCODINGTYPE}}"));
    }

    [Fact]
    public void AnUntaggedFieldWithAMaximumLengthGivesItsPlaceholder()
    {
        // Through a template the placeholder gets the group's brackets. The bare parser returns it
        // alone, and the maximum length of 5 does not shorten the 12-character placeholder.
        Assert.Equal("(Original Mix)", Tools.TagToString().ApplyStringTemplate(Track(), "{({REMIX(5)|Original Mix})}"));
        var field = new Lornevik.Feature.TagToFilename.Models.Field { Name = "REMIX", MaxLength = 5, PlaceHolderText = "Original Mix" };
        Assert.Equal("Original Mix", new Lornevik.Feature.TagToFilename.FieldParser().ParseField(field, Track()));
    }

    /// <summary>A fallback list parsed for one track stays a fallback list for the next.</summary>
    [Fact]
    public void AFallbackListFieldKeepsItsListForTheNextTrack()
    {
        var compilation = Track();
        compilation.AlbumArtist = "Various Artists";
        var field = new Lornevik.Feature.TagToFilename.Models.Field { Name = "ALBUMARTIST,ARTIST" };
        var parser = new Lornevik.Feature.TagToFilename.FieldParser();
        // Track() has no album artist, so the list falls through to ARTIST, while the compilation
        // fills the first entry. Reusing one Field for both tracks and both parsers holds only
        // while parsing leaves its Name as it was, which the last line checks.
        Assert.Equal("Moby", parser.ParseField(field, Track()));
        Assert.Equal("Various Artists", parser.ParseField(field, compilation));
        var trackParser = new Lornevik.Feature.TagToFilename.FieldParsers.NeonTrackFieldParser();
        Assert.Equal("Moby", trackParser.ParseField(field, Track()));
        Assert.Equal("Various Artists", trackParser.ParseField(field, compilation));
        Assert.Equal("ALBUMARTIST,ARTIST", field.Name);
    }

    [Fact]
    public void CharactersIllegalInFileNamesAreKeptForPlainText()
    {
        // Passing false turns off the file-name filtering that the default call applies to this
        // same comment.
        Assert.Equal("live: at/the \"Roxy\"?", Tools.TagToString().ApplyStringTemplate(Track(), "{{COMMENT}}", false));
    }

    [Fact]
    public void SubtrackNumbersCarryTheParentNumber()
    {
        var track = Track();
        // A parent id makes this a subtrack, so TRACK(2) pads the parent number 2 and the track's
        // own 4 and joins them as 02-04.
        track.ParentDetailId = 9;
        track.ParentCurrentTrack = 2;
        Assert.Equal("02-04", Tools.TagToString().ApplyStringTemplate(track, "{{TRACK(2)}}"));
    }

    [Fact]
    public void AnUntaggedTrackNumberIsPaddedAsZero()
    {
        // The tag library reports a missing track number as -1.
        var track = Track();
        track.CurrentTrack = -1;
        // The value -1 comes out as 00. In the file-name template the space is the group's suffix,
        // and it stays because 00 does not count as empty.
        Assert.Equal("00 Porcelain", Tools.TagToString().ApplyStringTemplate(track, "{{TRACK(2)}} {{TITLE}}"));
        Assert.Equal("00 Porcelain", Tools.TagToFilename().ApplyStringTemplate(track, "{{TRACK(2)} }{{TITLE}}"));
    }

    [Fact]
    public void MissingTrackOrTemplateIsRejected()
    {
        var tagToString = Tools.TagToString();
        Assert.Throws<ArgumentException>(() => tagToString.ApplyStringTemplate((INeonTrack)null, "{{TITLE}}"));
        Assert.Throws<ArgumentException>(() => tagToString.ApplyStringTemplate(Track(), ""));
        Assert.Throws<ArgumentException>(() => Tools.TagToFilename().ApplyStringTemplate(Track(), null));
    }

    [Fact]
    public void AlbumTemplatesUseTheAlbumAndTheAudioDetails()
    {
        // TotalLength 3725 seconds renders as 01:02:05 (3600 + 120 + 5). YEAR reads ReleaseYear,
        // the RECORDINGYEAR group drops because the album has none, and BITRATE comes from the
        // extra data.
        var album = new HelperAlbum { AlbumArtist = "Moby", AlbumName = "Play: Deluxe", ReleaseYear = 1999, TotalLength = 3725 };
        var extra = new TagToStringExtraData { Bitrate = 320 };
        Assert.Equal("Moby - Play: Deluxe (1999) [01:02:05, 320 kbps]",
            Tools.TagToString().ApplyStringTemplate(album, "{{ALBUMARTIST}} - {{ALBUM}}{ ({YEAR})}{ [{RECORDINGYEAR}]} [{{TOTALLENGTH}}, {{BITRATE}} kbps]", extra));
    }

    [Fact]
    public void TheArtistOfAnAlbumTemplateIsTheAlbumArtistsName()
    {
        // ArtistSortOrder differs from AlbumArtist, so the expected text shows that ARTIST reads
        // AlbumArtist in both tools.
        var album = new HelperAlbum { AlbumArtist = "The Beatles", ArtistSortOrder = "Beatles, The", AlbumName = "Abbey Road" };
        Assert.Equal("The Beatles - Abbey Road", Tools.TagToString().ApplyStringTemplate(album, "{{ARTIST}} - {{ALBUM}}", new TagToStringExtraData()));
        Assert.Equal("The Beatles - Abbey Road", Tools.TagToFilename().ApplyStringTemplate(album, "{{ARTIST}} - {{ALBUM}}"));
    }

    [Fact]
    public void AFileWithoutTagSettersIsRefusedBeforeAnyChange()
    {
        // The proxy implements IIMAudioFile and nothing more, so both tools must throw for it;
        // every member call on it returns null.
        IIMAudioFile readOnly = DispatchProxy.Create<IIMAudioFile, ReadOnlyAudioFile>();
        Assert.Throws<ArgumentException>(() => Tools.TagToString().ProcessAudioFile(ref readOnly));
        Assert.Throws<ArgumentException>(() => Tools.TagToFilename().ProcessAudioFile(ref readOnly));
    }

    /// <summary>
    /// An audio file that can only be read (no ITagPropertySetter).
    /// </summary>
    public class ReadOnlyAudioFile : DispatchProxy
    {
        protected override object Invoke(MethodInfo targetMethod, object[] args) => null;
    }
}
