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
        Renamed,
        /// <summary>
        /// An album already in the library that files of this add join.
        /// </summary>
        Trailing,
        /// <summary>
        /// A new album of this add that turned out to be one already in the library (same path).
        /// </summary>
        Updated
    }
}
