/*
 * Lists the tools and views that access can be limited to; NoLimit comes first, so it is value
 * zero and the enum's default.
 */
namespace Helium.App.Models.Types
{
	/// <summary>
	/// Protectable Tools
	/// </summary>
	public enum AccessToolTypes
	{
		NoLimit,
		ManageUsersOptions,
		BackupRestore,
		EditTags,
		MoveRenameDelete,
		ChangePicures,
		AddUpdateLibrary,
		AnalyseConvertDuplicates,
		RunScripts,
		MusicExplorer,
		ReleasesView,
		ArtistsView,
		LabelsView,
		MyComputerView,
		TracksView,
		PlaylistsView,
		GenresView,
		YearsView,
		StatisticsView,
		SearchView,
	}
}
