/*
 * Process-wide static view state: the active view type and pending artist-to-Discogs mappings.
 */
using System.Collections.Generic;
using Helium.App.Models.Types;

namespace Helium.App.Helpers;

public static class GlobalViewStates
{
    public static ViewTypes ActiveViewType { get; set; }
    public static Dictionary<string, string> CachedArtistDiscogsMapper = new();
}
