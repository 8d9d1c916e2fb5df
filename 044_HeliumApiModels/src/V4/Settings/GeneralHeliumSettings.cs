/*
 * Settings object implementing IGeneralSettings, covering thumbnail and thumbnail-cache sizes,
 * picture handling, image folders, library update options, sort order and tagging flags. Members
 * with setters are filled in by callers. Get-only members have no initializer or constructor here,
 * so they read as their type defaults. No method ties the members together, and each one is read
 * on its own.
 */
using Helium.Abstractions.Interfaces;

namespace Helium.Api.Models.V4.Settings
{
    public class GeneralHeliumSettings : IGeneralSettings
    {
        private string _variousArtists;

        /// <summary>
        /// Like the other get-only members here, this reads 0. The get-only bools read false, the
        /// get-only strings read null and MultipleGenreSplitChar reads '\0'.
        /// </summary>
        public int ThumbnailWidth { get; }

        public int ThumbnailHeightAlbums { get; }

        public int ThumbnailHeightArtists { get; }

        public int ThumbnailHeightLabels { get; }

        public int ThumbnailCacheHeightAlbums { get; }

        public int ThumbnailCacheHeightArtists { get; }

        public int ThumbnailCacheHeightLabels { get; }

        public int ThumbnailCacheWidth { get; }

        public bool CropThumbnails { get; }

        public bool ForceCopyAlbumPicturesDuringAdd { get; }

        public string CustomAlbumPictureTemplate { get; }

        public bool AddPicturesFromTags { get; set; }

        public bool PictureSupportMode { get; }

        public string ImageCacheRootFolder { get; set; }

        /// <summary>
        /// Has no storage of its own: it returns whatever ImageCacheRootFolder holds at the moment
        /// it is read, including null.
        /// </summary>
        public string ImageCacheFolder => ImageCacheRootFolder;
        
        public string VariousArtists
        {
            get { return "Various Artists"; }
            set { _variousArtists = value; }
        }

        public string CurrentFile { get; set; }

        /// <summary>
        /// Fixed at false, and it has no setter, so extended logging cannot be switched on through
        /// this object.
        /// </summary>
        public bool ExtendedLogging => false;

        public bool UpdateLibraryForceSync { get; set; }

        public bool UpdateLibraryRemoveUnavailable { get; set; }

        public bool UpdateLibraryRemoveUnavailableRoots { get; }

        public string AddLogFile { get; set; }

        public bool OverwriteLabelImages { get; set; }

        public bool OverwriteArtistImages { get; set; }

        public bool OverwriteAlbumImages { get; set; }

        public string LabelImageFolder { get; set; }

        public string ArtistImageFolder { get; set; }

        public string AlbumImageFolder { get; set; }

        public bool AvoidSortOrderUpdate { get; set; }

        public string StoredArtistSortOrder { get; set; }

        public bool CopyPicturesToAlbumFolder { get; set; }

        public bool UseSortOrder { get; }

        public bool UseLightTheme { get; }

        public bool PriorotizePicturesFromTags { get; set; }

        public char MultipleGenreSplitChar { get; }

        public bool DisableTrackTelemetry { get; set; }

        public bool ApplyRatingToAllUsers { get; set; }
    }
}
