/*
 * Contract for loading artist-extraction commands and a list of exclusion strings from settings.
 */
using Helium.Models.Helpers;
using System.Collections.Generic;

namespace Helium.Models.Interfaces
{
    public interface IExtractArtistSettings
    {
        List<ExtractArtistCommand> LoadExtractArtistsCommandList();
        List<string> LoadExtractArtistsExcludeList();
    }
}
