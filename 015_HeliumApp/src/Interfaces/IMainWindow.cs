using Helium.App.Infrastructure.Commands;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Shell;
using Helium.Abstractions.Types;
using Helium.App.ViewModels;
using Helium.App.Types;
using Helium.Models.Types;
using Helium.App.Helpers;
using Helium.Dal.Core.Types;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using NeonScripting;
using Helium.Abstractions.Interfaces.Models;

namespace Helium.App.Interfaces
{
	/// <summary>
	/// Contract of the main window used by views and view models. It covers navigation, selection,
	/// play queue, visualization and status. Most Show* methods take addToHistory, which defaults
	/// to true, so back navigation records them unless false is passed.
	/// </summary>
	public interface IMainWindow
	{
		/// <summary>
		/// Set Databse Icon visible/collapsed
		/// </summary>
		/// <param name="isVisible"></param>
		void DatabaseIconVisible(bool isVisible);

		/// <summary>
		/// Rate a Selected Track
		/// </summary>
		/// <remarks>when the player is active, the rating should update the player-UI</remarks>
		/// <param name="newRating"></param>
		/// <param name="updatePlayerUi"></param>
		System.Threading.Tasks.Task RateTrack(int newRating, bool updatePlayerUi = false);

		/// <summary>
		/// Make SetReleaseType Submenu visible depending on the AlbumView supporting the quickeditor
		/// </summary>
		bool AlbumViewSupportsQuickEditor { get; }
		/// <summary>
		/// Make SetReleasetype Submenu visible depending if the ArtistView supports the quick editor
		/// </summary>
		bool ArtistViewSupportsQuickEditor { get; }

		/// <summary>
		/// Opens the editor for artists.
		/// </summary>
		void InvokeArtistEditor();

		/// <summary>
		/// Set Busy State for the MainWindow
		/// </summary>
		/// <param name="state"></param>
		void SetBusy(bool state);

		/// <summary>
		/// Update Text in statusbar
		/// </summary>
		/// <param name="data"></param>
		void UpdateStatusbarStatus(string data);

		/// <summary>
		/// update status bar
		/// </summary>
		/// <param name="extraData"></param>
		void UpdateStatusBar(string extraData = "");

		/// <summary>
		/// Show selected Track in Details View
		/// </summary>
		/// <param name="detailId"></param>
		/// <param name="addToHistory"></param>
		void ShowTrackDetails(int detailId, bool addToHistory = true);

		/// <summary>
		/// Show Music Explorer
		/// </summary>
		/// <param name="browseToPath"></param>
		/// <param name="addToHistory"></param>
		void ShowMusicExplorer(string browseToPath = "", bool addToHistory = true);

		/// <summary>
		/// Show all Albums
		/// </summary>
		void ShowAlbumsView(NavFilterArguments filterArgs, bool addToHistory = true);
		/// <summary>
		/// Show selected Album
		/// </summary>
		void ShowAlbumsDetails(int albumId, bool addToHistory = true);

		/// <summary>
		/// Show Artisits View
		/// </summary>
		void ShowArtistsView(NavFilterArguments filterArgs, bool addToHistory = true);
		/// <summary>
		/// Show Artist Details View
		/// </summary>
		/// <param name="artistId"></param>
		void ShowArtistDetails(int artistId, bool addToHistory = true);

		/// <summary>
		/// Show Labels View
		/// </summary>
		void ShowLabelsView(bool addToHistory = true);
		/// <summary>
		/// Show Selected Label
		/// </summary>
		/// <param name="labelId"></param>
		void ShowLabelDetails(int labelId, bool addToHistory = true);

		/// <summary>
		/// Show tracks View
		/// </summary>
		void ShowTracksView(NavFilterArguments filterArgs, bool addToHistory = true);

		/// <summary>
		/// Show Statistics View
		/// </summary>
		void ShowStatisticsView(bool addToHistory = true);

		/// <summary>
		/// Show Statistics View
		/// </summary>
		void ShowTopStatisticsView(TopStatisticsTypes statisticTypes, bool addToHistory = true);

		/// <summary>
		/// Show Played This day
		/// </summary>
		/// <param name="date"></param>
		void ShowPlayedThisDay(DateTime date, bool addToHistory = true);

		/// <summary>
		/// Show Similar Artists
		/// </summary>
		/// <param name="artistId"></param>
		/// <param name="relationType"></param>
		void ShowSimilarArtists(int artistId, string artist, HeliumRelationTypes relationType, bool addToHistory = true);

		/// <summary>
		/// Show Similar Albums
		/// </summary>
		/// <param name="albumId"></param>
		void ShowSimilarAlbums(int albumId, bool addToHistory = true);

		/// <summary>
		/// Show Search Results view
		/// </summary>
		void ShowSearchResultsView(bool addToHistory = true);

		/// <summary>
		/// Show Search Results view with search argument
		/// </summary>
		void ShowSearchResultsViewWithSearch(string searchArg, bool addToHistory = true, int tab = -1);
		/// <summary>
		/// Shows search results for a raw SQL expression. The tab parameter defaults to -1, like
		/// ShowSearchResultsViewWithSearch.
		/// </summary>
		void ShowAdvancedSearchResult(string sql, bool addToHistory = true, int tab = -1);

		/// <summary>
		/// Show Play Queue
		/// </summary>
		void ShowPlayQueueView(bool addToHistory = true);

		/// <summary>
		/// Show All Playlists
		/// </summary>
		void ShowPlaylistsView(bool addToHistory = true);

		/// <summary>
		/// Show Genres
		/// </summary>
		/// <param name="genre"></param>
		/// <param name="addToHistory"></param>
		void ShowGenresView(string genre, bool addToHistory = true);

		/// <summary>
		/// Show Years
		/// </summary>
		/// <param name="year"></param>
		/// <param name="addToHistory"></param>
		void ShowYearsView(int year, bool addToHistory = true);
		/// <summary>
		/// Shows the file system view at path.
		/// </summary>
		void ShowMyComputerView(string path, bool addToHistory = true);

		/// <summary>
		/// Selected Files CurrentView
		/// </summary>
		IMFileList SelectedFiles { get; }

		/// <summary>
		/// File where the mouse pointer is located in the listview
		/// </summary>
		string SelectedFile { get; }

		/// <summary>
		/// Stops playback.
		/// </summary>
		void ForceStopPlayback();

		/// <summary>
		/// Refreshes the auto-enqueue state shown by the window.
		/// </summary>
		void UpdateAutoEnqueueState();
		/// <summary>
		/// Enables or disables the back/forward navigation buttons together.
		/// </summary>
		void EnableNavigationButtons(bool isEnabled);

		/// <summary>
		/// Selection of the active view as script-facing abstractions.
		/// </summary>
		IEnumerable<INeonTrack> SelectedNeonTracks { get; }
		IEnumerable<INeonAlbum> SelectedNeonAlbums { get; }
		IEnumerable<INeonArtist> SelectedNeonArtists { get; }
		
		RelayCommand ActiveExecScriptCommand { get; }
		RelayCommand ActiveSetReleaseTypeCommand { get; }

		IEnumerable<Helium.Models.HeliumAlbum> SelectedAlbums { get; }
		/// <summary>
		/// The next two flags tell whether the active view has album or artist lists.
		/// </summary>
		bool SupportAlbumsList { get; }
		bool SupportArtistList { get; }
		IEnumerable<HeliumArtist> SelectedArtists { get; }
		/// <summary>
		/// Native handle of the window, for Windows Forms or interop callers that need an IntPtr
		/// owner.
		/// </summary>
		IntPtr WindowHandle { get; }
		/// <summary>
		/// The WPF Window itself, for use as a dialog owner.
		/// </summary>
		Window GetWindow { get; }

		void SetFocusToFilterButton();
		void ShowVisualizationsView(bool addToHistory = true);
		void UpdateSelectedVisualizationMenuItem();
		void SetVisualizationActive(bool isActive);

		/// <summary>
		/// Position in the play queue, paired with PlayQueueLength.
		/// </summary>
		int ActivePlayQueuePosition { get; }
		void PlayNextTrack();
		void PlayPreviousTrack();
		int PlayQueueLength { get; }
		void StartVisualization();
		void MusicStopped();
		void DockVisualizationInNowPlaying();
		void ShowVisualizationInFullView();
		/// <summary>
		/// avoidFree defaults to false. It is passed through to the stop or toggle and changes how
		/// visualization resources are released.
		/// </summary>
		void StopVisualization(bool avoidFree = false);
		void ToggleVisualizations(bool avoidFree = false);
		void ToggleNowPlaying();
		void StartVisualizationDelayed();

		/// <summary>
		/// Starts playback at a queue index.
		/// </summary>
		void PlaySpecificIndex(int index);
		/// <summary>
		/// Changes the current view by a string tag.
		/// </summary>
		void ChangeViewByTag(string tag);
		/// <summary>
		/// setValue defaults to true.
		/// </summary>
		void ToggleNavigationPaneWidth(bool setValue = true);
		void ToggleGraphicPositionBar();
		void ClearPlayQueue();
		void EnqueueLast(string filename);
		void GoBackOrDefault(bool artistView = false);
		/// <summary>
		/// WPF taskbar integration of the main window.
		/// </summary>
		TaskbarItemInfo TaskbarItemInfo { get; }
		void CloseApp();

		INeonAlbum SelectedAlbum { get; }
		/// <summary>
		/// Inserts tracks into the play queue at position, keeping their order.
		/// </summary>
		void AddFilesToPlayQueueAtPosition(int position, IEnumerable<HeliumTrack> tracks);
		/// <summary>
		/// Re-reads a single folder instead of the whole library.
		/// </summary>
		void UpdateSpecificFolder(string path);
		IMFileList AllFilesInView { get; }


		void InvokeSelectColumns();
		/// <summary>
		/// Check this before InvokeSelectColumns, because not every view supports column selection.
		/// </summary>
		bool CanSelectColumns();

		/// <summary>
		/// Check this before ToggleQuickTagEditor.
		/// </summary>
		bool SupportsQuickTagEditor();
		void ToggleQuickTagEditor();

		/// <summary>
		/// Shows the play queue; the name marks it as forced.
		/// </summary>
		void ForceShowPlayQueueView();
		void GoNext();


		/// <summary>
		/// Starts a search with the given expression.
		/// </summary>
		void InvokeSearch(string expr);

		int SelectedFilesCount { get; }
		/// <summary>
		/// The next two open the management of volumes and album collections.
		/// </summary>
		void ManageCollectionVolumes();
		void ManageAlbumCollections();
		/// <summary>
		/// Main view model of the window.
		/// </summary>
		MainVm ViewModel { get; }

		/// <summary>
		/// Playlist currently selected, if a playlist view is active.
		/// </summary>
		HeliumPlaylist SelectedPlaylist { get; }

		bool ViewHasFiles { get; }

		/// <summary>
		/// Same purpose as IActiveView.SelectAllFilesIfNoneSelected, under a shorter name.
		/// </summary>
		void SelectAllIfNoneSelected();

		/// <summary>
		/// Stops background jobs still running.
		/// </summary>
		void StopPendingJobs();

		/// <summary>
		/// Search fields used by the active view's search.
		/// </summary>
		List<SimpleSearchField> ActiveSearchFields { get; }
	}
}
