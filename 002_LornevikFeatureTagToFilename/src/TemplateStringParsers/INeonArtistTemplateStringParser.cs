/*
 * Declares the contract for expanding a template string into text for one artist.
 */
using Helium.Abstractions.Interfaces.Models;

namespace Lornevik.Feature.TagToFilename.TemplateStringParsers
{
    public interface INeonArtistTemplateStringParser
    {
        string Parse(string templateString, INeonArtist neonArtist);
    }
}
