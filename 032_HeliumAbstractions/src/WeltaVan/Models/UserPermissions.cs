/*
 * Holds one settable flag per permission, covering management and editing actions plus access to
 * each view. A freshly constructed instance has every flag false until set.
 */
namespace WeltaVan.Models
{
    /// <summary>
    /// A list of permissions.
    /// </summary>
    public class UserPermissions
    {
        public bool CanManageUsers { get; set; }

        public bool CanEditTags { get; set; }

        public bool CanMoveRenameAndDelete { get; set; }

        public bool CanEditPictures { get; set; }

        public bool CanAddUpdateLibrary { get; set; }

        public bool CanBackupRestore { get; set; }

        public bool CanAnalyseConvert { get; set; }

        public bool CanRunScripts { get; set; }

        /// <summary>
        /// The flags from here to the end each govern access to one view; those above govern
        /// actions.
        /// </summary>
        public bool CanUseMusicExplorerView { get; set; }

        public bool CanUseReleasesView { get; set; }

        public bool CanUseArtistsView { get; set; }

        public bool CanUseLabelsView { get; set; }

        public bool CanUseMyComputerView { get; set; }

        public bool CanUseTracksView { get; set; }

        public bool CanUsePlaylistsView { get; set; }

        public bool CanUseGenresView { get; set; }

        public bool CanUseYearsView { get; set; }

        public bool CanUseStatisticsView { get; set; }

        public bool CanUseSearchView { get; set; }
    }
}
