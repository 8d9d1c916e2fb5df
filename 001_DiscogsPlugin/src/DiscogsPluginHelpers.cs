/*
 * Implements the plugin helper interface that the helper factory hands out to callers.
 */
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Interfaces;

namespace DiscogsPlugin
{
    public class DiscogsPluginHelpers : IPluginHelpers
    {
        public void ExtractRemix(PluginAlbumInformation albumInformation)
        {
        }
    }
}
