using Helium.Abstractions.Interfaces.Models;

namespace Lornevik.Feature.TagToFilename.TemplateStringParsers;

/// <summary>
/// INeonArtistTemplateStringParser
/// </summary>
public interface INeonArtistTemplateStringParser
{
    /// <summary>
    /// Parse
    /// </summary>
    string Parse(string templateString, INeonArtist neonArtist);
}
