/*
 * Read-only view of application settings for library code: image and cache folders, thumbnail
 * sizes, sort-order handling and library update switches. Only getters are declared, so code
 * holding this interface can read the settings but not change them.
 */
namespace Helium.Abstractions.Interfaces
{
    /// <summary>
    /// The application settings the library code reads: picture folders, thumbnail cache sizes and
    /// library update options.
    /// </summary>
    public interface IGeneralSettings
    {
        string VariousArtists { get; }
        string AlbumImageFolder { get; }
        string ArtistImageFolder { get; }
        string ImageCacheFolder { get; }
        /// <summary>
        /// One cache width serves all thumbnails, while album, artist and label thumbnails each
        /// have their own height.
        /// </summary>
        int ThumbnailCacheWidth { get; }
        int ThumbnailCacheHeightAlbums { get; }
        int ThumbnailCacheHeightArtists { get; }
        int ThumbnailCacheHeightLabels { get; }
        bool CropThumbnails { get; }
        bool UseSortOrder { get; }
        bool AvoidSortOrderUpdate { get; }
        string StoredArtistSortOrder { get; }
        bool ExtendedLogging { get; }
        bool ForceCopyAlbumPicturesDuringAdd { get; }
        bool CopyPicturesToAlbumFolder { get; }
        bool UpdateLibraryForceSync { get; }
        bool UpdateLibraryRemoveUnavailable { get; }
        bool UpdateLibraryRemoveUnavailableRoots { get; }
        bool UseLightTheme { get; }
        bool DisableTrackTelemetry { get; }
    }
}
