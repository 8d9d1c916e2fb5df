using NeonScripting;

namespace Lornevik.Feature.TagToFilename.TemplateStringParsers;

/// <summary>
/// INeonTrackTemplateStringParser
/// </summary>
public interface INeonTrackTemplateStringParser
{
    /// <summary>
    /// Parse
    /// </summary>
    string Parse(string templateString, INeonTrack track, bool replaceFilenameChars = true);
}
