/*
 * Turns a template string into text for one album, given also an album collections helper and
 * extra tag-to-string data.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Interfaces.TagToFilename;

namespace Helium.TagToString.TemplateStringParsers
{
    public interface INeonAlbumTemplateStringParser
    {
        string Parse(string templateString, INeonAlbum neonAlbum, IAlbumCollectionsHelper albumCollectionsHelper, TagToStringExtraData extraData);
    }
}
