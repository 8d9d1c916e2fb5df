/*
 * Declares a helper contract whose only member takes album information and returns nothing.
 */
using BrateRix.Abstractions.Entities;

namespace BrateRix.Abstractions.Interfaces
{
    public interface IPluginHelpers
    {
        void ExtractRemix(PluginAlbumInformation albumInformation);
    }
}
