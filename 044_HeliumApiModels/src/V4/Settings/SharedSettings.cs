/*
 * ISharedSettings implementation that holds a single AutoSplitMultipleAlbumArtists flag set by
 * callers.
 */
using Helium.Abstractions.Interfaces;

namespace Helium.Api.Models.V4.Settings
{
    public class SharedSettings : ISharedSettings
    {
        public bool AutoSplitMultipleAlbumArtists { get; set; }
    }
}
