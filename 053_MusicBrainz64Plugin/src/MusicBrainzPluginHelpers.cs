/*
 * Implements the plugin helper interface; remix extraction leaves album information unchanged.
 */
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Interfaces;

namespace MusicBrainz64Plugin;

public class MusicBrainzPluginHelpers : IPluginHelpers
{
    public void ExtractRemix(PluginAlbumInformation albumInformation)
    {
    }
}
