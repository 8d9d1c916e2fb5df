using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;

namespace Lornevik.Feature.TagToFilename.TemplateStringParsers;

/// <summary>
/// INeonAlbumTemplateStringParser
/// </summary>
public interface INeonAlbumTemplateStringParser
{
    /// <summary>
    /// Parse
    /// </summary>
    string Parse(string templateString, INeonAlbum neonAlbum,
        IAlbumCollectionsHelper albumCollectionsHelper);
}
