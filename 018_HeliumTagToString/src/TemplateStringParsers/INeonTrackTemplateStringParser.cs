/*
 * Turns a template string into text for one track.
 */
using Helium.Abstractions.Interfaces.Models;

namespace Helium.TagToString.TemplateStringParsers
{
    public interface INeonTrackTemplateStringParser
    {
        /// <summary>
        /// Callers that omit replaceFilenameChars get true.
        /// </summary>
        string Parse(string templateString, INeonTrack track, bool replaceFilenameChars = true);
    }
}
