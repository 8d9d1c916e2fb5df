/*
 * Declares the contract for expanding a template string against an album, with an album
 * collections helper passed in.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;

namespace Lornevik.Feature.TagToFilename.TemplateStringParsers
{
    public interface INeonAlbumTemplateStringParser
    {
        string Parse(string templateString, INeonAlbum neonAlbum, IAlbumCollectionsHelper albumCollectionsHelper);
    }
}
