namespace Helium.App.Models.Types
{
    /// <summary>
    /// One playlist entry: which playlist holds which track.
    /// </summary>
    public record PlaylistLookup(int PlaylistId, int DetailId);
}
