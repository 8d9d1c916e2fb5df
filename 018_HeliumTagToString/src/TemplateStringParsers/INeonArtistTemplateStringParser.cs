/*
 * Turns a template string into text for one artist, given only the artist.
 */
using Helium.Abstractions.Interfaces.Models;

namespace Helium.TagToString.TemplateStringParsers
{
    public interface INeonArtistTemplateStringParser
    {
        string Parse(string templateString, INeonArtist neonArtist);
    }
}
