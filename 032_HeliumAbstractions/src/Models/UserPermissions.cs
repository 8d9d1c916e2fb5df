/*
 * Per-user permission flags in two groups. Action flags cover managing users, editing tags and
 * pictures, moving, renaming and deleting, library updates, backup and restore, analysis and
 * conversion, and running scripts. CanUse flags cover each view, from the music explorer to
 * search. Every flag is a bool that defaults to false, so a new instance has all of them off.
 */
namespace Helium.Abstractions.Models
{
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
