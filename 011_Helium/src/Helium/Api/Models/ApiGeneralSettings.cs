/*
 * Exposes general application settings through IGeneralSettings by reading almost every property
 * from the static SettingsProvider.GeneralSettings object on each access. Nothing is cached here,
 * so each value matches whatever that shared object holds at the moment of the call. Each
 * forwarding property dereferences SettingsProvider.GeneralSettings, so if that is null at call
 * time every such property throws NullReferenceException. PriorotizePicturesFromTags is the
 * exception: it is a plain auto-property stored per instance, so setting it affects only that
 * instance and never reaches the shared settings object. CurrentFile is the only forwarded
 * property that can also be written.
 */
using Helium.Abstractions.Interfaces;
using Helium.Api.Providers;

namespace Helium.Api.Models
{
    /// <summary>
    /// Class ApiGeneralSettings.
    /// </summary>
    public class ApiGeneralSettings : IGeneralSettings
    {
        #region properties

        /// <summary>
        /// Gets or sets a value indicating whether [priorotize pictures from tags].
        /// </summary>
        /// <value><c>true</c> if [priorotize pictures from tags]; otherwise, <c>false</c>.</value>
        public bool PriorotizePicturesFromTags { get; set; }

        /// <summary>
        /// Gets the add log file.
        /// </summary>
        /// <value>The add log file.</value>
        public string AddLogFile => SettingsProvider.GeneralSettings.AddLogFile;

        /// <summary>
        /// Gets the width of the thumbnail.
        /// </summary>
        /// <value>The width of the thumbnail.</value>
        public int ThumbnailWidth => SettingsProvider.GeneralSettings.ThumbnailWidth;

        /// <summary>
        /// Gets the height of the thumbnail.
        /// </summary>
        /// <value>The height of the thumbnail.</value>
        public int ThumbnailHeightAlbums => SettingsProvider.GeneralSettings.ThumbnailHeightAlbums;

        /// <summary>
        /// Gets the height of the thumbnail artists.
        /// </summary>
        /// <value>The height of the thumbnail artists.</value>
        public int ThumbnailHeightArtists => SettingsProvider.GeneralSettings.ThumbnailHeightArtists;

        /// <summary>
        /// Gets the height of the thumbnail labels.
        /// </summary>
        /// <value>The height of the thumbnail labels.</value>
        public int ThumbnailHeightLabels => SettingsProvider.GeneralSettings.ThumbnailHeightLabels;

        /// <summary>
        /// Gets the height of the thumbnail cache.
        /// </summary>
        /// <value>The height of the thumbnail cache.</value>
        public int ThumbnailCacheHeightAlbums => SettingsProvider.GeneralSettings.ThumbnailCacheHeightAlbums;

        /// <summary>
        /// Gets the height of the thumbnail cache artists.
        /// </summary>
        /// <value>The height of the thumbnail cache artists.</value>
        public int ThumbnailCacheHeightArtists => SettingsProvider.GeneralSettings.ThumbnailCacheHeightArtists;

        /// <summary>
        /// Gets the height of the thumbnail cache labels.
        /// </summary>
        /// <value>The height of the thumbnail cache labels.</value>
        public int ThumbnailCacheHeightLabels => SettingsProvider.GeneralSettings.ThumbnailCacheHeightLabels;

        /// <summary>
        /// Gets the width of the thumbnail cache.
        /// </summary>
        /// <value>The width of the thumbnail cache.</value>
        public int ThumbnailCacheWidth => SettingsProvider.GeneralSettings.ThumbnailCacheWidth;

        /// <summary>
        /// Gets a value indicating whether [crop thumbnails].
        /// </summary>
        /// <value><c>true</c> if [crop thumbnails]; otherwise, <c>false</c>.</value>
        public bool CropThumbnails => SettingsProvider.GeneralSettings.CropThumbnails;

        /// <summary>
        /// Gets a value indicating whether [force copy album pictures during add].
        /// </summary>
        /// <value><c>true</c> if [force copy album pictures during add]; otherwise, <c>false</c>.</value>
        public bool ForceCopyAlbumPicturesDuringAdd { get; }

        /// <summary>
        /// Gets the custom album picture template.
        /// </summary>
        /// <value>The custom album picture template.</value>
        public string CustomAlbumPictureTemplate { get; }

        /// <summary>
        /// Gets a value indicating whether [add pictures from tags].
        /// </summary>
        /// <value><c>true</c> if [add pictures from tags]; otherwise, <c>false</c>.</value>
        public bool AddPicturesFromTags => SettingsProvider.GeneralSettings.AddPicturesFromTags;

        /// <summary>
        /// Gets the album image folder.
        /// </summary>
        /// <value>The album image folder.</value>
        public string AlbumImageFolder => SettingsProvider.GeneralSettings.AlbumImageFolder;

        /// <summary>
        /// Gets the artist image folder.
        /// </summary>
        /// <value>The artist image folder.</value>
        public string ArtistImageFolder => SettingsProvider.GeneralSettings.ArtistImageFolder;

        /// <summary>
        /// Gets a value indicating whether [avoid sort order update].
        /// </summary>
        /// <value><c>true</c> if [avoid sort order update]; otherwise, <c>false</c>.</value>
        public bool AvoidSortOrderUpdate => SettingsProvider.GeneralSettings.AvoidSortOrderUpdate;

        /// <summary>
        /// Gets a value indicating whether [copy pictures to album folder].
        /// </summary>
        /// <value><c>true</c> if [copy pictures to album folder]; otherwise, <c>false</c>.</value>
        public bool CopyPicturesToAlbumFolder => SettingsProvider.GeneralSettings.CopyPicturesToAlbumFolder;

        /// <summary>
        /// Gets or sets the current file.
        /// </summary>
        /// <value>The current file.</value>
        public string CurrentFile {
            // Reads the shared value afresh each time, so a change made through another
            // ApiGeneralSettings instance, or by any other code holding
            // SettingsProvider.GeneralSettings, is visible here at once.
            get { return SettingsProvider.GeneralSettings.CurrentFile; }
            // Assigns into the shared SettingsProvider.GeneralSettings object rather than into a
            // field of this instance, so the new value becomes visible to every reader of those
            // settings. The value is passed through unchanged, null included.
            set { SettingsProvider.GeneralSettings.CurrentFile = value; }
        }

        /// <summary>
        /// Gets a value indicating whether [extended logging].
        /// </summary>
        /// <value><c>true</c> if [extended logging]; otherwise, <c>false</c>.</value>
        public bool ExtendedLogging => SettingsProvider.GeneralSettings.ExtendedLogging;

        /// <summary>
        /// Gets the image cache folder.
        /// </summary>
        /// <value>The image cache folder.</value>
        public string ImageCacheFolder => SettingsProvider.GeneralSettings.ImageCacheFolder;

        /// <summary>
        /// Gets the label image folder.
        /// </summary>
        /// <value>The label image folder.</value>
        public string LabelImageFolder => SettingsProvider.GeneralSettings.LabelImageFolder;

        /// <summary>
        /// Gets a value indicating whether [overwrite album images].
        /// </summary>
        /// <value><c>true</c> if [overwrite album images]; otherwise, <c>false</c>.</value>
        public bool OverwriteAlbumImages => SettingsProvider.GeneralSettings.OverwriteAlbumImages;

        /// <summary>
        /// Gets a value indicating whether [overwrite artist images].
        /// </summary>
        /// <value><c>true</c> if [overwrite artist images]; otherwise, <c>false</c>.</value>
        public bool OverwriteArtistImages => SettingsProvider.GeneralSettings.OverwriteArtistImages;

        /// <summary>
        /// Gets a value indicating whether [overwrite label images].
        /// </summary>
        /// <value><c>true</c> if [overwrite label images]; otherwise, <c>false</c>.</value>
        public bool OverwriteLabelImages => SettingsProvider.GeneralSettings.OverwriteLabelImages;

        /// <summary>
        /// Gets the stored artist sort order.
        /// </summary>
        /// <value>The stored artist sort order.</value>
        public string StoredArtistSortOrder => SettingsProvider.GeneralSettings.StoredArtistSortOrder;

        /// <summary>
        /// Gets a value indicating whether [update library force sync].
        /// </summary>
        /// <value><c>true</c> if [update library force sync]; otherwise, <c>false</c>.</value>
        public bool UpdateLibraryForceSync => SettingsProvider.GeneralSettings.UpdateLibraryForceSync;

        /// <summary>
        /// Gets a value indicating whether [update library remove unavailable].
        /// </summary>
        /// <value><c>true</c> if [update library remove unavailable]; otherwise, <c>false</c>.</value>
        public bool UpdateLibraryRemoveUnavailable => SettingsProvider.GeneralSettings.UpdateLibraryRemoveUnavailable;

        /// <summary>
        /// Gets a value indicating whether [update library remove unavailable roots].
        /// </summary>
        /// <value><c>true</c> if [update library remove unavailable roots]; otherwise, <c>false</c>.</value>
        public bool UpdateLibraryRemoveUnavailableRoots => SettingsProvider.GeneralSettings.UpdateLibraryRemoveUnavailableRoots;

        /// <summary>
        /// Gets a value indicating whether [use sort order].
        /// </summary>
        /// <value><c>true</c> if [use sort order]; otherwise, <c>false</c>.</value>
        public bool UseSortOrder => SettingsProvider.GeneralSettings.UseSortOrder;

        /// <summary>
        /// Gets a value indicating whether [use light theme].
        /// </summary>
        /// <value><c>true</c> if [use light theme]; otherwise, <c>false</c>.</value>
        public bool UseLightTheme => SettingsProvider.GeneralSettings.UseLightTheme;

        /// <summary>
        /// Gets the various artists.
        /// </summary>
        /// <value>The various artists.</value>
        public string VariousArtists => SettingsProvider.GeneralSettings.VariousArtists;

        #endregion
    }
}
