/*
 * Holds optional release details for a track: track and disc counts, disc number, catalog number
 * and external IDs keyed by PluginExternalIds.
 */
using System.Collections.Generic;
using BrateRix.Abstractions.Entities.Enums;

namespace Helium.App.Classes
{
    public class PluginExtraInfo
    {
        public int TrackCount { get; set; }

        public int DiscCount { get; set; }

        public int DiscNumber { get; set; }

        public string CatalogNumber { get; set; }

        public Dictionary<PluginExternalIds, string> ExternalIds { get; set; }
    }
}
