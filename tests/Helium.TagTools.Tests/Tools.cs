/*
 * Builds the tag-to-string, tag-to-filename and word replacer/capitalizer objects from their
 * concrete parts, so tests get each one fully assembled. In both tag tools a single track parser
 * instance fills the track slot and is also given to the audio-file template parser. The trailing
 * constructor arguments are passed as null.
 */
using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;
using Helium.TagToString.TemplateStringParsers;
using WordReplacerCapitalizer.Helpers;
using Lv = Lornevik.Feature.TagToFilename;

namespace Helium.TagTools.Tests;

/// <summary>
/// The tools wired the way the web API's service registration and the desktop compose them.
/// </summary>
public static class Tools
{
    public static TagToString.TagToString TagToString()
    {
        // This instance is also handed to the audio-file template parser below, so track templates
        // there are read through the same parser.
        var trackParser = new NeonTrackTemplateStringParser();
        return new TagToString.TagToString(trackParser, new NeonAlbumTemplateStringParser(),
            new TagToString.AudioFileTemplateParser(new IMAudioFileTemplateStringParser(), trackParser),
            new NeonArtistTemplateStringParser(), null, null);
    }

    public static Lv.TagToFilename TagToFilename()
    {
        // As in TagToString, the one track parser serves both the track slot and the audio-file
        // template parser.
        var trackParser = new Lv.TemplateStringParsers.NeonTrackTemplateStringParser();
        return new Lv.TagToFilename(trackParser, new Lv.TemplateStringParsers.NeonAlbumTemplateStringParser(),
            new Lv.AudioFileTemplateParser(new Lv.TemplateStringParsers.IMAudioFileTemplateStringParser(), trackParser),
            new Lv.TemplateStringParsers.NeonArtistTemplateStringParser(), null);
    }

    public static IWordReplacerCapitalizer Capitalizer(IWordReplacerCapitalizerSettings settings)
    {
        // The word replacer and the custom capitalization step share this one pattern builder, and
        // every part gets the same settings object.
        var patterns = new RegExReplacePatternBuilder(settings);
        return new global::WordReplacerCapitalizer.WordReplacerCapitalizer(
            new global::WordReplacerCapitalizer.WordReplacer(settings, patterns),
            new global::WordReplacerCapitalizer.Capitalizer(settings),
            new global::WordReplacerCapitalizer.CustomCapitalization(settings, patterns));
    }
}
