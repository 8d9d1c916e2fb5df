/*
 * Hosts the music explorer view: a Telerik tree of library, artist, album, folder and
 * smart-playlist nodes, with a shared TracksPageUserControl beside it that lists the tracks of the
 * selected node. Tree events (load on demand, selection, collapse, context menu) call
 * MusicExplorerViewModel to load children or tracks, push the results into the tracks page, and
 * persist expansion and selection through SaveNodes and SaveSelectedNode. performRefresh rebuilds
 * the roots, either completely or only the expanded ones, and then rebinds the tree. Callers
 * follow it with ClearTracklist, or re-run the selection handler, when the shown tracks may no
 * longer match. Application events arrive through OnEvent and are routed to these same refresh,
 * expand and tracks-page calls, while selection, file and status-bar queries are forwarded to the
 * tracks page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Classes;
using Helium.App.Helpers;
using ISelectedFile = Helium.App.Interfaces.ISelectedFile;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Helium.Models;
using Helium.Models.Types;
using Helium.Utils;
using NeonScripting;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Helium.App.Types;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Helpers;

namespace Helium.App.UserControls
{
	public partial class MusicExplorerUserControl : UserControl, IEventListener, ISelectedFile, IStatusbar, IContentUnloader
	{
		/// <summary>
		/// Replaced by a new instance on OptionsUpdated; after that, the tree gets the new roots
		/// through ItemsSource, which OnEvent reassigns.
		/// </summary>
		public Helium.App.ViewModels.MusicExplorerViewModel ViewModel { get; private set; }

		/// <summary>
		/// Last non-null selected container, kept for calls to the selection handler made while the
		/// tree reports no selected container, such as the calls with null arguments after a
		/// refresh.
		/// </summary>
		private RadTreeViewItem _expandedItem;

		/// <summary>
		/// One tracks page per explorer; Page_Loaded places it in TracklistContentPresenter.
		/// </summary>
		readonly TracksPageUserControl _tracksPage = new TracksPageUserControl("MusicExplorerPage");

		public MusicExplorerUserControl()
		{
			InitializeComponent();
			// A saved width below 10, such as 0, falls back to 224 pixels so the tree column is
			// not shrunk to nothing.
			int w = HeliumGlobal.Instance.MusicExplorerLeftSidebarWidth;
			if (w < 10)
				w = 224;
			MELSB.Width = new GridLength(w);

			ViewModel = new MusicExplorerViewModel(ServiceLocator.Instance.MusicExplorerBusiness);

			// Dispatches on node type. Library nodes are renamed as folders on disk, while artists
			// and albums are renamed by name and id; those two also clear the tracklist, whose
			// rows still show the old name. Other node types do nothing.
			ViewModel.RenameFolderAction += async () => {
				var node = (MusicExplorerNode)MusicExplorer.SelectedItem;
				if (node.NodeType == NodeType.Library) {
					bool success = GeneralAppHelpers.RenameFolder(node.Path);
					if (success)
						performRefresh(true);
				}
				else if (node.NodeType == NodeType.Artist) {
					bool success = await GeneralAppHelpers.RenameArtist(node.Name, node.Id);
					if (success) {
						performRefresh(true);
						ClearTracklist();
					}
				}
				else if (node.NodeType == NodeType.Album) {
					bool success = await GeneralAppHelpers.RenameAlbum(node.Name, node.Id);
					if (success) {
						performRefresh(true);
						ClearTracklist();
					}
				}
			};

			// Copy acts only on library nodes; any other selected type is ignored.
			ViewModel.CopyFolderAction += () => {
				var node = (MusicExplorerNode)MusicExplorer.SelectedItem;
				if (node.NodeType == NodeType.Library) {
					GeneralAppHelpers.CopyFolder(node.Path);
				}
			};

			// Delete acts only on library nodes; after a successful removal the tree is rebuilt in
			// full and the tracklist emptied, since its files may no longer exist.
			ViewModel.DeleteFolderAction += async () => {
				var node = (MusicExplorerNode)MusicExplorer.SelectedItem;
				if (node.NodeType == NodeType.Library) {
					bool success = await GeneralAppHelpers.RemoveFolder(node.Path);
					if (success) {
						performRefresh(true);
						ClearTracklist();
					}
				}
			};

			// The tag is replaced by "ME" after SetMusicExplorerMode; that final value is what
			// DropOperationCompleted compares with the event data.
			_tracksPage.RadGridView.Tag = "MusicExplorer";
			_tracksPage.NoViewChangeEvent = true;
			_tracksPage.SetMusicExplorerMode();
			_tracksPage.RadGridView.Tag = "ME";
			DataContext = ViewModel;
		}


		public string SelectedFile { get { return _tracksPage.SelectedFile; } }
		public IMFileList SelectedFiles { get { return _tracksPage.SelectedFiles; } }
		public IEnumerable<INeonTrack> SelectedNeonTracks { get { return _tracksPage.SelectedNeonTracks; } }
		public IEnumerable<INeonAlbum> SelectedNeonAlbums { get { return _tracksPage.SelectedNeonAlbums; } }
		/// <summary>
		/// Always an empty list, so this view reports no artist selection.
		/// </summary>
		public IEnumerable<INeonArtist> SelectedNeonArtists { get { return new List<HeliumArtist>(); } }
		public INeonAlbum SelectedAlbum { get { return _tracksPage.SelectedAlbum; } }

		/// <summary>
		/// Children are loaded using the container's depth. If the node gets children, it is marked
		/// expanded and the expansion state is saved. If it gets none, it is treated as a leaf and
		/// its tracks are shown instead.
		/// </summary>
		private async void MusicExplorer_OnLoadOnDemand(object sender, RadRoutedEventArgs e)
		{
			e.Handled = true;
			var expandedItem = e.OriginalSource as RadTreeViewItem;
			if (expandedItem == null) return;
			var node = expandedItem.Item as MusicExplorerNode;
			if (node == null) return;

			ViewModel.LoadChildren(node, expandedItem.Level, false);


			if (node.Children != null && node.Children.Count > 0) {
				node.IsExpanded = true;
				ViewModel.SaveNodes();
				return;
			}

			await LoadTracks(expandedItem, node);
		}

		public TrackViewModes TrackViewMode { get { return _tracksPage.TrackViewMode; } }

		/// <summary>
		/// Turning off load on demand first stops the tree from requesting children for this item
		/// again. Callers without a container pass null. The busy flag covers only the fetch and
		/// the grid update.
		/// </summary>
		private async Task LoadTracks(RadTreeViewItem expandedItem, MusicExplorerNode node)
		{
			if (expandedItem != null)
				expandedItem.IsLoadOnDemandEnabled = false;

			_tracksPage.SetIsBusy(true);
			var tracks = await ViewModel.GetTracksAsync(node);
			_tracksPage.UpdateItemSource(tracks);
			_tracksPage.SetIsBusy(false);

			GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
		}

		private void MusicExplorer_OnItemPrepared(object sender, RadTreeViewItemPreparedEventArgs e)
		{
			RadTreeViewItem tvi = e.PreparedItem;
			MusicExplorerNode node = e.PreparedItem.Item as MusicExplorerNode;

			// Only expandable nodes that are not yet expanded load on demand; expanded nodes
			// already have their children.
			tvi.IsLoadOnDemandEnabled = (node != null && !node.IsExpanded && node.Expandable);
		}

		/// <summary>
		/// Builds items for library, artist and album nodes only. Selecting the clicked node
		/// matters because the view model's rename, copy and delete actions read
		/// MusicExplorer.SelectedItem.
		/// </summary>
		private void NodeContextMenu_Opened(object sender, RoutedEventArgs e)
		{
			var tvi = (sender as Telerik.Windows.Controls.RadContextMenu).GetClickedElement<RadTreeViewItem>();
			var node = tvi.Item as MusicExplorerNode;
			if (node != null) {
				if (node.NodeType == NodeType.Library)
					MenuBuilder.BuildMELibraryMenu(sender as Telerik.Windows.Controls.RadContextMenu, RadMenuItem_Click, tvi);
				else if (node.NodeType == NodeType.Artist)
					MenuBuilder.BuildMEArtistMenu(sender as Telerik.Windows.Controls.RadContextMenu, RadMenuItem_Click, tvi);
				else if (node.NodeType == NodeType.Album)
					MenuBuilder.BuildMEAlbumMenu(sender as Telerik.Windows.Controls.RadContextMenu, RadMenuItem_Click, tvi);
				MusicExplorer.SelectedItem = node;
			}
		}


		private async void RadMenuItem_Click(object sender, RadRoutedEventArgs e)
		{
			var clickedMenuItem = sender as RadMenuItem;
			// The menu item Tag holds the int choice that MenuBuilder sets. 0 copies, 1 moves, 2
			// renames the folder, 3 opens it in Windows Explorer, 4 deletes, 5 renames the artist,
			// 6 renames the album, 7 asks the main window to update the folder, and 8 opens a tag
			// editor.
			int menuChoice = (int)clickedMenuItem.Tag;
			var menu = clickedMenuItem.Menu as RadContextMenu;
			if (menu == null) return;
			var tvi = menu.GetClickedElement<RadTreeViewItem>();
			var node = tvi.Item as MusicExplorerNode;
			switch (menuChoice) {
				case 0: { // copy
					GeneralAppHelpers.CopyFolder(node.Path);
					break;
				}

				case 1: { // move
					bool success = GeneralAppHelpers.MoveFolder(node.Path);
					if (success)
						performRefresh(true);
					break;
				}

				case 2: { // rename
					bool success = GeneralAppHelpers.RenameFolder(node.Path);
					if (success)
						performRefresh(true);
					break;
				}

				case 3: {
					// The short path with a trailing backslash is only logged; Explorer is opened
					// with the full node path.
					string sp = FileSystemHelper.ShortFileName(node.Path);
					sp = FileSystemHelper.IncludeTrailingBackslash(sp);
					ServiceLocator.Instance.Log.Info("Browse folder: " + sp);
					GeneralAppHelpers.OpenWindowsExplorer(node.Path, true);
					break;
				}

				case 4: { 
					bool success = await GeneralAppHelpers.RemoveFolder(node.Path);
					if (success) {
						performRefresh(true);
						ClearTracklist();
					}
					break;
				}

				case 5: {
					bool success = await GeneralAppHelpers.RenameArtist(node.Name, node.Id);
					if (success) {
						performRefresh(true);
						ClearTracklist();
					}
					break;
				}

				case 6: {
					bool success = await GeneralAppHelpers.RenameAlbum(node.Name, node.Id);
					if (success) {
						performRefresh(true);
						ClearTracklist();
					}
					break;
				}

				case 7: {
					GeneralAppHelpers.GetMainWindow.UpdateSpecificFolder(node.Path);
					break;
				}

				case 8: {
					// The editor receives the files selected in the tracks page, not the clicked
					// node.
					if (HeliumGlobal.Instance.UseAdvancedTagEditor)
						GeneralAppHelpers.StartAte(_tracksPage.SelectedFiles);
					else
						GeneralAppHelpers.StartTagEditor(_tracksPage.SelectedFiles);
					break;
				}
			}
		}

		/// <summary>
		/// Set before the control loads; Page_Loaded expands to it once and then clears it, so
		/// later loads do not navigate again.
		/// </summary>
		public string BrowseToPath { get; set; }

		/// <summary>
		/// The steps run in order. The tracks page is attached and the view change broadcast, then
		/// the tree is bound and the saved selection restored with auto-scroll briefly on. After
		/// that, any pending BrowseToPath is expanded, and finally the tracks of the resulting
		/// selection are loaded.
		/// </summary>
		private async void Page_Loaded(object sender, RoutedEventArgs e)
		{
			ViewModel.IsBusy = true;
			TracklistContentPresenter.Content = _tracksPage;
			GeneralAppHelpers.ActiveViewType = ViewTypes.MusicExplorer;
			EventBroadcaster.Instance.BroadcastEvent(Types.EventTypes.ViewChanged, -1);
			MusicExplorer.ItemsSource = ViewModel.VisibleRoots;

			MusicExplorer.AutoScrollToSelectedItem = true;
			MusicExplorer.SelectedItem = MusicExplorerSettings.Instance.SelectedNode;
			// Forces container generation so ContainerFromItemRecursive can find the restored
			// selection.
			MusicExplorer.UpdateLayout();

			if (MusicExplorer.SelectedItem != null) {
				var tvi = MusicExplorer.ContainerFromItemRecursive(MusicExplorer.SelectedItem);
				tvi?.BringIntoView();
			}

			MusicExplorer.AutoScrollToSelectedItem = false;
			ViewModel.IsBusy = false;

			if (!string.IsNullOrEmpty(BrowseToPath)) {
				string bp = FileSystemHelper.ExcludeTrailingBackslash(BrowseToPath);
				ExpandLibrary(bp);
				BrowseToPath = string.Empty;
			}

			if (MusicExplorer.SelectedItem != null) {
				await LoadTracks(null, (MusicExplorerNode)MusicExplorer.SelectedItem);
			}
		}


		/// <summary>
		/// With force, or with no selection, every root is rebuilt. Otherwise only expanded roots
		/// are refreshed, and the selection is reassigned first. F5 uses the partial path, while
		/// renames, moves and deletes pass true. In both cases the state is saved and the tree
		/// rebound to VisibleRoots.
		/// </summary>
		private void performRefresh(bool force = false)
		{
			var selectedNode = MusicExplorer.SelectedItem as MusicExplorerNode;
			if (selectedNode == null || force) {
				ViewModel.HardRefresh();
			}
			else {
				ViewModel.IsBusy = true;
				MusicExplorer.SelectedItem = selectedNode;
				foreach (MusicExplorerNode root in ViewModel.VisibleRoots) {
					if (root.IsExpanded)
						ViewModel.HardRefresh(root);
				}
				ViewModel.IsBusy = false;
			}
			ViewModel.SaveNodes();
			MusicExplorer.ItemsSource = ViewModel.VisibleRoots;

			// After rebinding, IsExpanded is assigned true again on each root that was expanded.
			foreach (var root in ViewModel.VisibleRoots.Where(root => root.IsExpanded)) {
				root.IsExpanded = true;
			}
		}


		public void ClearTracklist()
		{
			_tracksPage.UpdateItemSource(null);
		}

		private void Refresh_Pressed(object sender, KeyEventArgs e)
		{
			if(e.Key == Key.F5) {
				performRefresh();
			}
		}

		/// <summary>
		/// Also invoked with null arguments after refreshes, so it reads the selection from the
		/// tree itself and falls back to _expandedItem. Plain roots show an empty list,
		/// smart-playlist roots and folder nodes get a default query, and any Sql already present
		/// on a node is kept.
		/// </summary>
		private async void MusicExplorer_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			RadTreeViewItem expandedItem = MusicExplorer.SelectedContainer;

			if (expandedItem == null && _expandedItem == null) return;
			if (expandedItem == null)
				expandedItem = _expandedItem;
			else {
				_expandedItem = MusicExplorer.SelectedContainer;
			}

			MusicExplorerNode node = MusicExplorer.SelectedItem as MusicExplorerNode;
			if (node == null) return;


			ViewModel.SaveSelectedNode(node);

			if (node.IsRoot && node.NodeType != NodeType.SmartPlaylist) {
				_tracksPage.UpdateItemSource(null);
				GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
				return;
			}

			if (node.IsRoot && node.NodeType == NodeType.SmartPlaylist) {
				// The default smart-playlist query matches every row whose tblDetail.Detail_ID is
				// not null.
				node.Sql = node.Sql ?? new SqlQueryBuilder { _where = new System.Text.StringBuilder("tblDetail.Detail_ID  is not null") };
			}

			if (node.NodeType == NodeType.Folder) {
				// Single quotes are doubled so the name stays inside the SQL literal: O'Brien
				// becomes O''Brien. The trailing % makes the LIKE a prefix match on the path.
				string folderName = (node.Name ?? string.Empty).Replace("'", "''");
				node.Sql = node.Sql ?? new SqlQueryBuilder { _where = new System.Text.StringBuilder($"tblDetail.path is not null AND tblDetail.path <> '' AND tblDetail.path like '{folderName}%'") };
			}

			await LoadTracks(expandedItem, node);


			// Nodes that have a structure keep load on demand only while collapsed, so expanding
			// them later still fetches children.
			if (node.Structure != null && node.Structure.Count > 0)
				expandedItem.IsLoadOnDemandEnabled = !node.IsExpanded;
		}

		private void MusicExplorer_OnCollapsed(object sender, RadRoutedEventArgs e)
		{
			RadTreeViewItem expandedItem = e.OriginalSource as RadTreeViewItem;
			if (expandedItem == null) return;
			var node = expandedItem.Item as MusicExplorerNode;
			// Recording the collapse lets the saved tree reopen in the same shape.
			node.IsExpanded = false;
			ViewModel.SaveNodes();
		}

		public void Refresh()
		{
			performRefresh();
		}

		/// <summary>
		/// Rebuilds every root, then re-runs the selection handler to reload the tracks of the
		/// selected node.
		/// </summary>
		public void GlobalRefresh()
		{
			performRefresh(true);
			MusicExplorer_OnSelectionChanged(null, null);
		}


		/// <summary>
		/// The Dispatcher.Invoke calls run tracks-page and tree updates on the UI thread. Events
		/// that can change files, names or structure end in a refresh, often followed by a
		/// selection reload or a cleared tracklist.
		/// </summary>
		public async void OnEvent(Types.EventTypes eventType, int value = -1, string data = "", bool bdata = false, DateTime? date = null, object dataObject = null)
		{
			switch (eventType) {
				case Types.EventTypes.FileUpdated: {
					// File updates refresh the grid only while the explorer is the active view.
					if (GeneralAppHelpers.ActiveViewType != ViewTypes.MusicExplorer) break;
					Application.Current.Dispatcher.Invoke(() => _tracksPage.RefreshItems());
					break;
				}

				case Types.EventTypes.RatingChanged:
					_tracksPage.Rebind();
					break;

				case Types.EventTypes.FilesTagged: {
					Dispatcher.Invoke(() => {
						performRefresh();
						MusicExplorer_OnSelectionChanged(null, null);
						_tracksPage.RefreshItems();
					});
					break;
				}

				case Types.EventTypes.DatabaseUpdated:
				case Types.EventTypes.AlbumDeleted:
				case Types.EventTypes.FilesAdded: {
					performRefresh();
					MusicExplorer_OnSelectionChanged(null, null);
					break;
				}

				case Types.EventTypes.RedrawAlbumView: {
					_tracksPage.AlbumsListBox.Items.Refresh();
					break;
				}

				case Types.EventTypes.QtResized: {
					if (GeneralAppHelpers.ActiveViewType != ViewTypes.MusicExplorer)
						_tracksPage.QtColumnDef.Width = new GridLength(HeliumGlobal.Instance.MyComputerQtWidth);
					break;
				}

				case Types.EventTypes.QtTemplateChanged:
					_tracksPage.QuickTagUserControl.Populate();
					break;

				case Types.EventTypes.QuickTagEditorChanged: {
					if (GeneralAppHelpers.ActiveViewType != ViewTypes.MusicExplorer)
						ToggleQuickTagEditor(false);
					break;
				}

				case Types.EventTypes.OpenMusicExplorerPath: {
					string exPath = FileSystemHelper.ExcludeTrailingBackslash(data);
					ExpandLibrary(exPath);
					break;
				}

				case Types.EventTypes.FilesRenamed: {
					_tracksPage.UpdateItemSource(null);
					performRefresh(true);
					MusicExplorer_OnSelectionChanged(null, null);
					break;
				}

				case Types.EventTypes.OptionsUpdated: {
					// The new view model rebuilds the roots from current options. The tree is
					// rebound and the tracks of the still-selected item reloaded.
					ViewModel = new MusicExplorerViewModel(ServiceLocator.Instance.MusicExplorerBusiness);
					MusicExplorer.ItemsSource = ViewModel.VisibleRoots;
					if (MusicExplorer.SelectedItem != null) {
						await LoadTracks(null, (MusicExplorerNode)MusicExplorer.SelectedItem);
					}
					break;
				}

				case Types.EventTypes.BrowsedPath:
					ExpandLibrary(data);
					break;

				case Types.EventTypes.ArtistNameChanged:
					ClearTracklist();
					performRefresh(true);
					break;

				case Types.EventTypes.AlbumNameChanged:
					ClearTracklist();
					performRefresh(true);
					break;

				case Types.EventTypes.MusicExplorerNodesChanged:
					ViewModel.ReInitRoots();
					performRefresh(true);
					break;

				case Types.EventTypes.DropOperationCompleted: {
					// Drop events carry the tag of the target grid; only drops tagged "ME", set in
					// the constructor, rebind this page.
					var thisTag = (string)_tracksPage.RadGridView.Tag;
					if (data != thisTag)
						break;
					_tracksPage.Rebind();
					break;
				}


				case Types.EventTypes.AlbumCollectionChanged:
					_tracksPage.AlbumCollectionChanged(value);
					break;


				case Types.EventTypes.AlbumCollectionChangedUpdateIdOnly:
					_tracksPage.AlbumCollectionChangedUpdateIdOnly(value);
					break;


				case Types.EventTypes.AlbumCollectionsChanged:
					_tracksPage.AlbumCollectionsChanged();
					break;

				case Types.EventTypes.TracksMoved:
					ClearTracklist();
					performRefresh(true);
					break;
			}
		}

		private void TracklistFrame_OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Stores the sidebar width so the constructor can restore it next time.
			HeliumGlobal.Instance.MusicExplorerLeftSidebarWidth = (int)MELSB.Width.Value;
		}

		private void MusicExplorer_OnExpanded(object sender, RadRoutedEventArgs e)
		{

		}

		public RelayCommand ActiveExecScriptCommand { get { return _tracksPage.ActiveExecScriptCommand; } }
		public RelayCommand ActiveSetReleaseTypeCommand { get { return _tracksPage.ActiveSetReleaseTypeCommand; } }

		public IMFileList AllFilesInView => _tracksPage.AllFilesInView;

		public void InvokeSelectColumns()
		{
			_tracksPage.InvokeSelectColumns();
		}

		public IEnumerable<HeliumAlbum> SelectedAlbums
		{
			get
			{
				return _tracksPage.SelectedAlbums;
			}
		}

		public IEnumerable<HeliumArtist> SelectedArtists { get; }

		/// <summary>
		/// The view model resolves the path to a node, and null means no match, so only the busy
		/// flag is cleared. A found node is selected, saved, rebound and laid out before its tracks
		/// load. Backslashes in its path are doubled and prefixed with "Library\" for
		/// BringPathIntoView: D:\Music becomes Library\D:\\Music. Any exception is logged, not
		/// thrown.
		/// </summary>
		public async void ExpandLibrary(string path)
		{
			try {
				_tracksPage.SetIsBusy(true);
				MusicExplorerNode mNode = ViewModel.ExpandLibraryPath(path);
				if (mNode == null) {
					_tracksPage.SetIsBusy(false);
					return;
				}

				mNode.IsSelected = true;
				MusicExplorer.SelectedItem = mNode;
				ViewModel.SaveNodes();
				MusicExplorer.ItemsSource = ViewModel.VisibleRoots;
				MusicExplorer.UpdateLayout();
				var files = await ViewModel.GetTracksAsync(mNode);
				_tracksPage.UpdateItemSource(files);
				_tracksPage.SetIsBusy(false);

				string bpath = $"Library\\{mNode.Path.Replace("\\", "\\\\")}";
				MusicExplorer.BringPathIntoView(bpath);
				return;
			}
			catch (Exception ex) {
				ServiceLocator.Instance.Log.Error("ExpandLibraryError: " + ex.Message, false);
			}
		}

		/// <summary>
		/// Marking the event handled keeps the menu closed for node types that have no menu;
		/// library, artist and album nodes let it open.
		/// </summary>
		private void RadContextMenu_OnOpening(object sender, RadRoutedEventArgs e)
		{
			var tvi = (sender as Telerik.Windows.Controls.RadContextMenu).GetClickedElement<RadTreeViewItem>();
			var node = tvi.Item as MusicExplorerNode;
			if (node != null) {
				if (node.NodeType == NodeType.Library) {
					e.Handled = false;
				}

				else if (node.NodeType == NodeType.Artist) {
					e.Handled = false;
				}

				else if (node.NodeType == NodeType.Album) {
					e.Handled = false;
				}
				else {
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Counts albums in album view, or tracks otherwise, with translated words, for example "12
		/// albums shown"; it returns null only when there is no tracks page.
		/// </summary>
		public string StatusbarText
		{
			get
			{
				if (this._tracksPage != null) {
					if (this.TrackViewMode == TrackViewModes.Albums) {
						return string.Format("{0} {1} {2}", this._tracksPage.NumberOfAlbums, TranslationHelper.GetString("albums"), TranslationHelper.GetString("shown"));
					}
					else {
						return string.Format("{0} {1} {2}", this._tracksPage.NumberOfTracks, TranslationHelper.GetString("tracks"), TranslationHelper.GetString("shown"));
					}
				}
				else {
					return null;
				}
			}
		}

		public void ToggleQuickTagEditor(bool change = true)
		{
			_tracksPage.ToggleQuickTagEditor(change);
		}

		public void SetFocusToListView()
		{
			_tracksPage.SetFocusToListView();
		}

		/// <summary>
		/// Unloading is left entirely to the tracks page.
		/// </summary>
		public void UnloadContent()
		{
			_tracksPage.UnloadContent();
		}
	}
}
