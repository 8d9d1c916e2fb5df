namespace Helium.Abstractions.Types
{
    /// <summary>
    /// Change status of an album found during a scan.
    /// </summary>
    public enum AlbumState
    {
        Unchanged,
        New,
        Modified,
        Renamed
    }
}
