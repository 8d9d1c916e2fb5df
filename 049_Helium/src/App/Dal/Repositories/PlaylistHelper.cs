namespace Helium.App.Dal.Repositories;

/// <summary>
/// Helper class to fetch playlist detail order information.
/// </summary>
internal class PlaylistHelper
{
    /// <summary>
    /// Identifier of the playlist entry this position belongs to.
    /// </summary>
    public int DetailId { get; set; }
    /// <summary>
    /// Position of the entry within its playlist; defaults to zero.
    /// </summary>
    public int OrderId { get; set; }
}
