/*
 * Holds one user's permission flags for managing users, changing the library, editing tags and
 * collections, and using each browse view; all default to false, granting nothing until set.
 */
namespace Helium.Api.Models.ViewModels
{
    public class UserPermissionsViewModel
    {
        public bool CanManageUsers { get; set; }
        public bool CanAddUpdateLibrary { get; set; }
        public bool CanEditTagsAndAlbumCollections { get; set; }
        public bool CanUseReleasesView { get; set; }
        public bool CanUseArtistsView { get; set; }
        public bool CanUseLabelsView { get; set; }
        public bool CanUseTracksView { get; set; }
        public bool CanUsePlaylistsView { get; set; }
        public bool CanUseGenresView { get; set; }
        public bool CanUseYearsView { get; set; }
        public bool CanUseStatisticsView { get; set; }
    }
}
