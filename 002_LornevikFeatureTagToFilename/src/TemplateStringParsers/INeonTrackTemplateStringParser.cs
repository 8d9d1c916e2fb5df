/*
 * Declares the contract for expanding a template string for a track; replaceFilenameChars is
 * optional and defaults to true.
 */
using Helium.Abstractions.Interfaces.Models;

namespace Lornevik.Feature.TagToFilename.TemplateStringParsers
{
    public interface INeonTrackTemplateStringParser
    {
        string Parse(string templateString, INeonTrack track, bool replaceFilenameChars = true);
    }
}
