/*
 * Shows a tree of library, artist, album, folder and playlist nodes next to an embedded track list
 * page, loading child nodes on demand and filling the track list with the tracks of whichever node
 * is selected. The view model supplies the roots, children and tracks and saves which nodes are
 * expanded or selected. This page turns tree events, context menu choices and broadcast events
 * into view model refreshes followed by a track reload. One track page instance is built and set
 * up in the constructor, shown in the frame when the page loads, and used as the source for the
 * selection, command and status bar members. The last selected tree container is kept in a field,
 * so a later selection handler call with no container can still reuse it.
 */
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Helpers;
namespace Helium.App.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Navigation;
    using Helium.App.Classes;
    using Helium.App.Helpers;
    using Helium.App.Interfaces;
    using Helium.App.Models.Types;
    using Helium.App.Types;
    using Helium.App.ViewModels;
    using Helium.Dal.Core.Helpers;
    using Helium.Models;
    using Helium.Models.Types;
    using Helium.Utils;
    using NeonScripting;
    using Telerik.Windows;
    using Telerik.Windows.Controls;


    /// <summary>
    /// Interaction logic for MusicExplorerPage.xaml
    /// </summary>
    public partial class MusicExplorerPage : Page, IEventListener, ISelectedFile, IStatusbar
    {
        #region Private

        /// <summary>
        /// Track list page owned by this page and hosted in TracklistFrame; all track selection,
        /// busy state and refresh calls go through it.
        /// </summary>
        private readonly TracksPage _tracksPage = new TracksPage("MusicExplorerPage ");
        /// <summary>
        /// Last tree container seen as selected; the selection handler falls back to it when the
        /// tree reports no selected container, as happens when the handler is called directly with
        /// null arguments.
        /// </summary>
        private RadTreeViewItem _expandedItem;

        #endregion

        #region Public

        /// <summary>
        /// Initializes a new instance of the MusicExplorerPage class
        /// </summary>
        public MusicExplorerPage()
        {
            InitializeComponent();
            var leftSidebarWidth = HeliumGlobal.Instance.MusicExplorerLeftSidebarWidth;
            // A stored width under 10 counts as unset, so for example a saved 0 becomes a 224
            // pixel sidebar.
            if (leftSidebarWidth < 10)
                leftSidebarWidth = 224;
            MELSB.Width = new GridLength(leftSidebarWidth);

            var business = ServiceLocator.Instance.MusicExplorerBusiness;
            this.ViewModel = new MusicExplorerViewModel(business);
            // Each of these handlers casts the tree's current selection to a node and assumes it
            // is not null. Library nodes rename the folder on disk; artist and album nodes are
            // renamed by name and id, and the track list is also cleared after a successful
            // rename.
            this.ViewModel.RenameFolderAction += async () =>
            {
                var node = MusicExplorer.SelectedItem as MusicExplorerNode;
                if (node.NodeType == NodeType.Library)
                {
                    if (GeneralAppHelpers.RenameFolder(node.Path))
                        this.performRefresh(true);
                }
                else if (node.NodeType == NodeType.Artist)
                {
                    if (await GeneralAppHelpers.RenameArtist(node.Name, node.Id))
                    {
                        this.performRefresh(true);
                        ClearTracklist();
                    }
                }
                else if (node.NodeType == NodeType.Album)
                {
                    if (await GeneralAppHelpers.RenameAlbum(node.Name, node.Id))
                    {
                        this.performRefresh(true);
                        ClearTracklist();
                    }
                }
            };
            // Copying applies only to library folder nodes; other node types do nothing.
            this.ViewModel.CopyFolderAction += () =>
            {
                var node = MusicExplorer.SelectedItem as MusicExplorerNode;
                if (node.NodeType == NodeType.Library)
                {
                    GeneralAppHelpers.CopyFolder(node.Path);
                }
            };
            // Deleting applies only to library folder nodes; after a successful removal the tree
            // is fully rebuilt and the track list emptied.
            this.ViewModel.DeleteFolderAction += async () =>
            {
                var node = MusicExplorer.SelectedItem as MusicExplorerNode;
                if (node.NodeType == NodeType.Library)
                {
                    if (await GeneralAppHelpers.RemoveFolder(node.Path))
                    {
                        this.performRefresh(true);
                        ClearTracklist();
                    }
                }
            };
            TracklistFrame.NavigationUIVisibility = NavigationUIVisibility.Hidden;
            // Sets the embedded page to run in Music Explorer mode before it is shown in the frame
            // during Page_Loaded.
            this._tracksPage.NoViewChangeEvent = true;
            this._tracksPage.SetMusicExplorerMode();
            // This tag is compared with the data of DropOperationCompleted events in OnEvent, so
            // only drops meant for this grid cause a rebind.
            this._tracksPage.RadGridView.Tag = "ME";
            this.DataContext = this.ViewModel;
        }

        public MusicExplorerViewModel ViewModel { get; private set; }

        /// <summary>
        /// The file currently selected. 
        /// </summary>
        public string SelectedFile
        {
            get { return _tracksPage.SelectedFile; }
        }
        public IMFileList SelectedFiles
        {
            get { return _tracksPage.SelectedFiles; }
        }
        public IEnumerable<INeonTrack> SelectedNeonTracks
        {
            get { return _tracksPage.SelectedNeonTracks; }
        }

        public IEnumerable<Helium.Abstractions.Interfaces.Models.INeonAlbum> SelectedNeonAlbums { get { return _tracksPage.SelectedNeonAlbums; } }
        /// <summary>
        /// Always returns a new empty list, so no artists are ever reported as selected from this
        /// page.
        /// </summary>
        public IEnumerable<Helium.Abstractions.Interfaces.Models.INeonArtist> SelectedNeonArtists { get { return new List<HeliumArtist>(); } }
        public Helium.Abstractions.Interfaces.Models.INeonAlbum SelectedAlbum { get { return this._tracksPage.SelectedAlbum; } }

        /// <summary>
        /// Runs when a tree item is expanded with load on demand enabled. It loads the node's
        /// children; a node that gets children is marked expanded and saved, and a node with no
        /// children is treated as a leaf whose tracks are shown instead.
        /// </summary>
        private async void MusicExplorer_OnLoadOnDemand(object sender, RadRoutedEventArgs e)
        {
            // Marks the event handled so it is not passed further up the tree.
            e.Handled = true;
            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();

            var expandedItem = e.OriginalSource as RadTreeViewItem;
            if (expandedItem == null) return;
            var node = expandedItem.Item as MusicExplorerNode;
            if (node == null) return;

            ViewModel.LoadChildren(node, expandedItem.Level, false);

            sw.Restart();
            if (node.Children != null && node.Children.Count > 0)
            {
                node.IsExpanded = true;
                ViewModel.SaveNodes();
                sw.Restart();
                return;
            }
            sw.Restart();
            await LoadTracks(expandedItem, node);
            sw.Restart();
        }

        public TrackViewModes TrackViewMode
        {
            get
            {
                return this._tracksPage.TrackViewMode;
            }
        }

        /// <summary>
        /// Fills the track page with the node's tracks while showing it as busy, then asks the main
        /// window to rebuild the status bar text, which reads StatusbarText below.
        /// </summary>
        private async Task LoadTracks(RadTreeViewItem expandedItem, MusicExplorerNode node)
        {
            // Turns load on demand off for this item so expanding it again does not raise the load
            // event again; callers that have no container pass null to skip this.
            if (expandedItem != null)
                expandedItem.IsLoadOnDemandEnabled = false;

            _tracksPage.SetIsBusy(true);
            var tracks = await this.ViewModel.GetTracksAsync(node);
            _tracksPage.UpdateItemSource(tracks);
            _tracksPage.SetIsBusy(false);
            GeneralAppHelpers.GetMainWindow.UpdateStatusBar(""); // force reevaluation of status bar
        }

        private void MusicExplorer_OnItemPrepared(object sender, RadTreeViewItemPreparedEventArgs e)
        {
            var tvi = e.PreparedItem;
            var node = e.PreparedItem.Item as MusicExplorerNode;
            // Load on demand stays on only for nodes that are expandable and not already expanded,
            // so restored expanded nodes are not loaded a second time.
            tvi.IsLoadOnDemandEnabled = node != null && !node.IsExpanded && node.Expandable;
        }

        /// <summary>
        /// Builds a context menu for the right-clicked node according to its type, using
        /// RadMenuItem_Click as the handler for every entry, and then selects that node so the
        /// track list follows the click.
        /// </summary>
        private void NodeContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            var tvi = (sender as RadContextMenu).GetClickedElement<RadTreeViewItem>();
            var node = tvi.Item as MusicExplorerNode;
            if (node != null)
            {
                if (node.NodeType == NodeType.Library)
                    MenuBuilder.BuildMELibraryMenu((RadContextMenu)sender, RadMenuItem_Click, tvi);
                else if (node.NodeType == NodeType.Artist)
                    MenuBuilder.BuildMEArtistMenu((RadContextMenu)sender, RadMenuItem_Click, tvi);
                else if (node.NodeType == NodeType.Album)
                    MenuBuilder.BuildMEAlbumMenu((RadContextMenu)sender, RadMenuItem_Click, tvi);
                MusicExplorer.SelectedItem = node;
            }
        }

        /// <summary>
        /// Runs a context menu command on the node the menu was opened on, not on the tree
        /// selection.
        /// </summary>
        private async void RadMenuItem_Click(object sender, RadRoutedEventArgs e)
        {
            var clickedMenuItem = sender as RadMenuItem;
            // The menu item Tag must hold a boxed int; the switch below maps 0 to 7 to the
            // actions, and any other value does nothing.
            var menuChoice = (int)(clickedMenuItem.Tag);
            var menu = clickedMenuItem.Menu as RadContextMenu;
            if (menu == null)
                return;
            var tvi = menu.GetClickedElement<RadTreeViewItem>();
            var node = tvi.Item as MusicExplorerNode;
            switch (menuChoice)
            {
                case 0: // Copy
                    GeneralAppHelpers.CopyFolder(node.Path);
                    break;
                case 1: // Move
                    if (GeneralAppHelpers.MoveFolder(node.Path))
                        this.performRefresh(true);
                    break;
                case 2: // Rename
                    if (GeneralAppHelpers.RenameFolder(node.Path))
                        this.performRefresh(true);
                    break;
                case 3: // Browse
                    // The short name with a trailing backslash is only written to the log;
                    // Explorer is opened with the node's full path.
                    var sp = FileSystemHelper.ShortFileName(node.Path);
                    sp = FileSystemHelper.IncludeTrailingBackslash(sp);
                    ServiceLocator.Instance.Log.Info("Browse folder: " + sp);
                    GeneralAppHelpers.OpenWindowsExplorer(node.Path, true);
                    break;
                case 4: // Delete
                    if (await GeneralAppHelpers.RemoveFolder(node.Path))
                    {
                        this.performRefresh(true);
                        ClearTracklist();
                    }
                    break;
                case 5: // Rename Artist
                    if (await GeneralAppHelpers.RenameArtist(node.Name, node.Id))
                    {
                        this.performRefresh(true);
                        ClearTracklist();
                    }
                    break;
                case 6: // Rename Album
                    if (await GeneralAppHelpers.RenameAlbum(node.Name, node.Id))
                    {
                        this.performRefresh(true);
                        ClearTracklist();
                    }
                    break;
                case 7: // Refresh
                    // Asks the main window to update just this folder instead of rebuilding the
                    // whole tree.
                    GeneralAppHelpers.GetMainWindow.UpdateSpecificFolder(node.Path);
                    break;

            }
        }
        /// <summary>
        /// Path to open when the page loads; Page_Loaded uses it once and then clears it.
        /// </summary>
        public string BrowseToPath { get; set; }
        /// <summary>
        /// Shows the track page in the frame, marks this as the active view and broadcasts the
        /// change, then binds the tree and restores the saved selection. After that any pending
        /// browse path is expanded, and tracks are loaded for whatever is selected at the end.
        /// </summary>
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel.IsBusy = true;

            TracklistFrame.NavigationService.Navigate(this._tracksPage);

            GeneralAppHelpers.ActiveViewType = ViewTypes.MusicExplorer;
            EventBroadcaster.Instance.BroadcastEvent(EventTypes.ViewChanged);

            MusicExplorer.ItemsSource = ViewModel.VisibleRoots;
            MusicExplorer.AutoScrollToSelectedItem = true;
            MusicExplorer.SelectedItem = MusicExplorerSettings.Instance.SelectedNode;  //body is in MusicExplorer_OnSelectionChanged
            // Forces layout so tree containers exist before ContainerFromItemRecursive looks one
            // up for the restored item.
            MusicExplorer.UpdateLayout();
            if (MusicExplorer.SelectedItem != null)
            {
                var tvi = MusicExplorer.ContainerFromItemRecursive(MusicExplorer.SelectedItem);
                if (tvi != null)
                {
                    tvi.BringIntoView();
                }
            }
            // Automatic scrolling is on only while the saved selection is restored.
            MusicExplorer.AutoScrollToSelectedItem = false;
            ViewModel.IsBusy = false;
            if (!string.IsNullOrEmpty(BrowseToPath))
            {
                // The trailing backslash is removed before the path is handed to the view model.
                var path = FileSystemHelper.ExcludeTrailingBackslash(BrowseToPath);
                ExpandLibrary(path);
                BrowseToPath = string.Empty;
            }
            if (MusicExplorer.SelectedItem != null)
                await LoadTracks(null, (MusicExplorerNode)MusicExplorer.SelectedItem);
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// A forced call, or one made with nothing selected, rebuilds the whole tree. Otherwise the
        /// selection is set again and only expanded roots are rebuilt. In both cases the node state
        /// is saved, the tree is bound again to the roots, and expanded roots have IsExpanded set
        /// again so they reopen.
        /// </summary>
        private void performRefresh(bool force = false)
        {
            var selectedItem = MusicExplorer.SelectedItem as MusicExplorerNode;
            if (selectedItem == null || force)
            {
                ViewModel.HardRefresh();
            }
            else
            {

                ViewModel.IsBusy = true;
                MusicExplorer.SelectedItem = selectedItem;
                foreach (var root in ViewModel.VisibleRoots)
                {
                    if (root.IsExpanded)
                        ViewModel.HardRefresh(root);
                }
                ViewModel.IsBusy = false;
            }
            ViewModel.SaveNodes();
            MusicExplorer.ItemsSource = ViewModel.VisibleRoots;
            foreach (var root in ViewModel.VisibleRoots.Where(root => root.IsExpanded))
            {
                root.IsExpanded = true;
            }
        }

        /// <summary>
        /// Call this whenever the database is being reloaded
        /// i.e. with the scanner
        /// </summary>
        public void ClearTracklist()
        {
            this._tracksPage.UpdateItemSource(null);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// F5 runs an unforced refresh, which keeps collapsed roots unchanged when a node is
        /// selected.
        /// </summary>
        private void Refresh_Pressed(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F5)
            {
                this.performRefresh();
            }
        }

        /// <summary>
        /// Saves the selected node and decides what to show: plain root nodes clear the list, while
        /// playlist roots and file system folders get a default query if they have none. Then the
        /// tracks are loaded.
        /// </summary>
        private async void MusicExplorer_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var expandedItem = (RadTreeViewItem)MusicExplorer.SelectedContainer;
            // With no current container and none remembered there is nothing to load; otherwise
            // the current container replaces the remembered one.
            if (expandedItem == null && _expandedItem == null)
                return;
            if (expandedItem == null)
                expandedItem = _expandedItem;
            else
            {
                _expandedItem = (RadTreeViewItem)MusicExplorer.SelectedContainer;
            }

            var node = MusicExplorer.SelectedItem as MusicExplorerNode;

            if (node == null) return;
            this.ViewModel.SaveSelectedNode(node);

            // A root other than the playlist root has no tracks of its own, so the list is emptied
            // and the status bar recomputed.
            if (node.IsRoot && !(node.NodeType == NodeType.Playlists))
            {
                this._tracksPage.UpdateItemSource(null);
                GeneralAppHelpers.GetMainWindow.UpdateStatusBar(""); // force reevaluation of status bar
                return;
            }

            if (node.IsRoot && node.NodeType == NodeType.Playlists)
            {   // this is a playlist root.
                // If the playlist root has no query yet, it gets one that keeps only rows whose
                // Detail_ID is not null; an existing query is kept.
                node.Sql = node.Sql ?? new Helium.Models.Helpers.SqlQueryBuilder() { _where = new System.Text.StringBuilder("tblDetail.Detail_ID  is not null") };
            }

            if (node.NodeType == NodeType.FileSystemFolder)
            {
                // Builds a path prefix filter from the node name with each single quote doubled,
                // so a name like O'Brien becomes O''Brien inside a LIKE 'O''Brien%' match; an
                // existing query is kept.
                node.Sql = node.Sql ?? new Helium.Models.Helpers.SqlQueryBuilder() { _where = new System.Text.StringBuilder(string.Format("tblDetail.path is not null AND tblDetail.path <> '' AND tblDetail.path like '{0}%'", (node.Name ?? string.Empty).Replace("'", "''"))) };
            }
            await LoadTracks(expandedItem, node);

            // For nodes with a structure, load on demand is turned back on unless the node is
            // already expanded.
            if (node.Structure != null && node.Structure.Count > 0)
                expandedItem.IsLoadOnDemandEnabled = !node.IsExpanded;
        }

        /// <summary>
        /// Collapsing marks the node as not expanded and saves it so it is restored collapsed; the
        /// node is assumed to be a MusicExplorerNode.
        /// </summary>
        private void MusicExplorer_OnCollapsed(object sender, RadRoutedEventArgs e)
        {
            var expandedItem = e.OriginalSource as RadTreeViewItem;
            if (expandedItem == null) return;
            var node = expandedItem.Item as MusicExplorerNode;
            node.IsExpanded = false;
            ViewModel.SaveNodes();
        }
        #endregion

        #region IEventListener

        public void Refresh()
        {
            performRefresh();
        }

        /// <summary>
        /// Rebuilds the whole tree and then reloads tracks by calling the selection handler
        /// directly, which depends on the remembered container.
        /// </summary>
        public void GlobalRefresh()
        {
            performRefresh(true);
            MusicExplorer_OnSelectionChanged(null, null);
        }

        /// <summary>
        /// Handles broadcast events. Most cases refresh the tree, reload the track list, or do
        /// both; several listed types are ignored on purpose, and unlisted types fail a debug
        /// assertion.
        /// </summary>
        public async void OnEvent(EventTypes eventType, int value = -1, string data = "", bool bdata = false, DateTime? date = null, object dataObject = null)
        {
            switch (eventType)
            {
                case EventTypes.FilesTagged:
                    // Tag changes run on this page's dispatcher before refreshing the tree, the
                    // selected node's tracks and the visible track items.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        this.performRefresh();
                        MusicExplorer_OnSelectionChanged(null, null);
                        this._tracksPage.RefreshItems();
                    }));
                    break;

                case EventTypes.DatabaseUpdated:
                case EventTypes.AlbumDeleted:
                case EventTypes.FilesAdded:
                    performRefresh();
                    MusicExplorer_OnSelectionChanged(null, null);
                    break;

                case EventTypes.RatingChanged:
                    this._tracksPage.Rebind();
                    break;

                case EventTypes.DropOperationCompleted:
                    // Uses the tag set in the constructor, for example "ME"; drops whose data does
                    // not match are ignored.
                    var thisTag = (string)this._tracksPage.RadGridView.Tag;
                    if (data == thisTag)
                    {
                        this._tracksPage.Rebind();
                    }
                    break;

                case EventTypes.FileUpdated:
                    // File updates are ignored unless Music Explorer is the active view; otherwise
                    // the refresh is sent to the application dispatcher.
                    if (GeneralAppHelpers.ActiveViewType != ViewTypes.MusicExplorer) return;
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => this._tracksPage.RefreshItems()));
                    break;
                case EventTypes.RedrawAlbumView:
                    this._tracksPage.AlbumsListBox.Items.Refresh();
                    break;

                // always look after the controls we are responsible for
                case EventTypes.QtResized:
                    // The stored quick tag column width is applied only while another view is
                    // active; when Music Explorer is active, nothing is changed here.
                    ViewTypes inVt = GeneralAppHelpers.ActiveViewType;
                    if (inVt == ViewTypes.MusicExplorer) break;
                    this._tracksPage.QtColumnDef.Width = new System.Windows.GridLength(HeliumGlobal.Instance.MyComputerQtWidth);

                    break;

                case EventTypes.QtTemplateChanged:
                    this._tracksPage.QuickTagUserControl.Populate();
                    break;
                case EventTypes.QuickTagEditorChanged:
                    // The change is ignored while this view is active; otherwise the page's quick
                    // tag editor is set without toggling by passing false.
                    if (GeneralAppHelpers.ActiveViewType == ViewTypes.MusicExplorer) break;
                    ToggleQuickTagEditor(false);
                    break;

                case EventTypes.OpenMusicExplorerPath:
                    var path = FileSystemHelper.ExcludeTrailingBackslash(data);
                    ExpandLibrary(path);
                    break;

                case EventTypes.FilesRenamed:
                    this._tracksPage.UpdateItemSource(null);
                    this.performRefresh(true);
                    MusicExplorer_OnSelectionChanged(null, null);
                    break;

                case EventTypes.OptionsUpdated:
                    // rebind to the tab control in case user has added a form of playlist or something
                    this.ViewModel = new MusicExplorerViewModel(ServiceLocator.Instance.MusicExplorerBusiness);
                    MusicExplorer.ItemsSource = ViewModel.VisibleRoots;
                    if (MusicExplorer.SelectedItem == null) break;
                    await LoadTracks(null, (MusicExplorerNode)MusicExplorer.SelectedItem);
                    break;



                case EventTypes.BrowsedPath:
                    ExpandLibrary(data);
                    break;

                case EventTypes.ArtistNameChanged:
                    ClearTracklist();
                    performRefresh(true);
                    break;

                case EventTypes.AlbumNameChanged:
                    ClearTracklist();
                    performRefresh(true);
                    break;
                case EventTypes.MusicExplorerNodesChanged:
                    // Root definitions are rebuilt before the forced refresh, so the refresh works
                    // on the new roots.
                    ViewModel.ReInitRoots();
                    performRefresh(true);
                    break;

                case EventTypes.GlobalFilterChanged:
                    break;

                case EventTypes.UpdatePlaycounterOnTags:
                    break;

                case EventTypes.BackgroundOptionsUpdated:
                    break;

                case EventTypes.RefreshPlayQueueIfActive:
                    break;

                case EventTypes.ScriptExecuted:
                    break;

                case EventTypes.StopMusic:
                    break;

                case EventTypes.FileNotInDatabaseChanged:
                    break;

                case EventTypes.RefreshMyComputer:
                    break;

                case EventTypes.SaveSelection:
                    break;

                case EventTypes.UpdateUserdefinedColumns:
                    break;


                default:
                    // Only fails in debug builds; release builds ignore unhandled event types.
                    System.Diagnostics.Debug.Assert(false, "notify not handled");
                    break;

            }
        }

        private void TracklistFrame_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Saves the sidebar column width whenever the frame is resized; the cast to int drops
            // any fraction.
            HeliumGlobal.Instance.MusicExplorerLeftSidebarWidth = (int)MELSB.Width.Value;
        }

        private void MusicExplorer_OnExpanded(object sender, RadRoutedEventArgs e)
        {

        }

        public RelayCommand ActiveExecScriptCommand
        {
            get { return this._tracksPage.ActiveExecScriptCommand; }
        }
        public RelayCommand ActiveSetReleaseTypeCommand
        {
            get { return this._tracksPage.ActiveSetReleaseTypeCommand; }
        }
        public IMFileList AllFilesInView
        {
            get { return this._tracksPage.AllFilesInView; }
        }
        public void InvokeSelectColumns()
        {
            this._tracksPage.InvokeSelectColumns();
        }
        public IEnumerable<HeliumAlbum> SelectedAlbums
        {
            get
            {
                return this._tracksPage.SelectedAlbums;
            }
        }
        public IEnumerable<HeliumArtist> SelectedArtists { get; }



        /// <summary>
        /// Expands the tree down to the node for a path, selects it, saves the tree state, rebinds
        /// and lays out the tree, shows the node's tracks and scrolls to it. Any exception is
        /// logged with its message only.
        /// </summary>
        public async void ExpandLibrary(string path)
        {
            try
            {
                this._tracksPage.SetIsBusy(true);

                // this forced expansion requires the ViewModel to support recursion within the
                // track view model!  The required views also have to be hard refreshed
                var p = ViewModel.ExpandLibraryPath(path);
                // The view model returns null when it cannot find the path; the busy state is then
                // cleared and nothing else changes.
                if (p == null)
                {
                    this._tracksPage.SetIsBusy(false);
                    return;

                }
                p.IsSelected = true;
                MusicExplorer.SelectedItem = p;
                ViewModel.SaveNodes();
                MusicExplorer.ItemsSource = ViewModel.VisibleRoots;
                MusicExplorer.UpdateLayout();

                var tracks = await this.ViewModel.GetTracksAsync(p);
                this._tracksPage.UpdateItemSource(tracks);
                this._tracksPage.SetIsBusy(false);
                // Builds the tree path by putting the text Library and a backslash in front and
                // doubling every backslash in the node path, so C:\Music\Rock becomes
                // Library\C:\\Music\\Rock.
                var bpath = "Library\\" + p.Path.Replace("\\", "\\\\");
                MusicExplorer.BringPathIntoView(bpath);
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.Log.Error("ExpandLibraryError: " + ex.Message);
            }


        }
        /// <summary>
        /// Lets the context menu open only for library, artist and album nodes; any other node type
        /// marks the event handled. If the clicked item is not a node, Handled is left unchanged.
        /// </summary>
        private void RadContextMenu_OnOpening(object sender, RadRoutedEventArgs e)
        {
            var tvi = (sender as RadContextMenu).GetClickedElement<RadTreeViewItem>();
            var node = tvi.Item as MusicExplorerNode;
            if (node != null)
            {
                if (node.NodeType == NodeType.Library)
                    e.Handled = false;
                else if (node.NodeType == NodeType.Artist)
                    e.Handled = false;
                else if (node.NodeType == NodeType.Album)
                    e.Handled = false;
                else
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Shows the album count in album view and the track count otherwise, for example 12
        /// followed by the translated words for tracks and shown; returns null only if there is no
        /// track page.
        /// </summary>
        public string StatusbarText
        {
            get
            {
                if (this._tracksPage != null)
                {
                    if (this.TrackViewMode == TrackViewModes.Albums)
                        return String.Format("{0} {1} {2}", this._tracksPage.NumberOfAlbums, TranslationHelper.GetString("albums"), TranslationHelper.GetString("shown"));
                    else
                        return String.Format("{0} {1} {2}", this._tracksPage.NumberOfTracks, TranslationHelper.GetString("tracks"), TranslationHelper.GetString("shown"));
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Passes straight through to the track page; the default true requests a toggle, and
        /// OnEvent passes false.
        /// </summary>
        public void ToggleQuickTagEditor(bool change = true)
        {
            this._tracksPage.ToggleQuickTagEditor(change);
        }

        #endregion

    }
}
