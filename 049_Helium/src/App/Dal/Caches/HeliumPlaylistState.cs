/*
 * Holds a single IsDirty flag, which starts true until some caller clears it.
 */
using Helium.App.Dal.Interfaces;

namespace Helium.App.Dal.Caches;

public class HeliumPlaylistState : IHeliumPlaylistState
{
    public bool IsDirty { get; set; } = true;
}
