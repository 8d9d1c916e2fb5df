/*
 * Loads the separator command list and the exclude list, in the same shapes that DefaultData
 * provides.
 */
using System.Collections.Generic;
using Helium.Abstractions.Models;

namespace Helium.Abstractions.Interfaces
{
    public interface IExtractArtistSettings
    {
        List<ExtractArtistCommand> LoadExtractArtistsCommandList();

        List<string> LoadExtractArtistsExcludeList();
    }
}
