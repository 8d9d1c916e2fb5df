/*
 * A WPF page showing two browsable lists, regular playlists and smart playlists, that share one
 * embedded TracksPage listing the tracks of whichever playlist is selected. Each list has its own
 * view model. Both view models receive the same track view, so they write into the same track
 * grid. Two selector buttons swap the visible panel, the DataContext and the _playlistsActive
 * flag, and the rest of the page reads that flag to decide which list is current. Selecting an
 * item loads its tracks or clears them, and double-clicking a folder moves through the folder
 * hierarchy. OnEvent reacts to app-wide events by repopulating or refreshing, and the
 * IPlaylistPage selection members forward to the tracks page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.Helpers;
using Helium.App.Interfaces;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.ViewModels;
using Helium.Models;
using Helium.Models.Types;
using NeonScripting;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Helpers;

namespace Helium.App.Views
{
    /// <summary>
    /// Interaction logic for PlaylistsPage.xaml
    /// </summary>
    public partial class PlaylistsPage : Page, IPlaylistPage
    {
        /// <summary>
        /// Both view models are built in the constructor from the same PlaylistTrackView, so
        /// loading tracks through either one replaces what the shared track grid shows.
        /// </summary>
        private readonly PlaylistsVm _vm;
        private readonly SmpVm _smpVm;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlaylistsPage"/> class.
        /// </summary>
        public PlaylistsPage()
        {
            InitializeComponent();
            // _tracksPage is a field initializer, so it already exists here: field initializers
            // run before the constructor body.
            _vm = new PlaylistsVm(this, _tracksPage.PlaylistTrackView);
            _smpVm = new SmpVm(this, _tracksPage.PlaylistTrackView);
            // Hides the frame's back and forward navigation chrome, since the frame only ever
            // hosts the single tracks page.
            TracklistFrame.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;

            // Puts the tracks page into playlist mode, without its view-mode menu, before it is
            // first navigated to in OnLoaded.
            _tracksPage.NoViewChangeEvent = true;
            _tracksPage.HideViewModeMenu();
            _tracksPage.SetPlaylistMode();

            // Switching back to regular playlists sets the flag read by SelectedItem and
            // Playlists_OnSelectionChanged, keeps the two buttons mutually exclusive and rebinds
            // the page to _vm.
            PlaylistsButton.OnSelected += delegate (object sender, EventArgs args)
            {
                _playlistsActive = true;
                PlaylistsButton.IsSelected = true;
                SmartPlaylistsButton.IsSelected = false;

                PlaylistsPanel.Visibility = Visibility.Visible;
                SmartPlaylistsPanel.Visibility = Visibility.Collapsed;

                DataContext = _vm;
                GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
            };
            SmartPlaylistsButton.OnSelected += delegate (object sender, EventArgs args)
            {
                _playlistsActive = false;
                PlaylistsButton.IsSelected = false;
                SmartPlaylistsButton.IsSelected = true;

                PlaylistsPanel.Visibility = Visibility.Collapsed;
                SmartPlaylistsPanel.Visibility = Visibility.Visible;

                // Smart playlists are populated lazily, on a switch, only while their view model
                // reports NeedsRefresh.
                if (_smpVm.NeedsRefresh)
                    _smpVm.Populate();
                DataContext = _smpVm;
                GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
            };
            bindShortCuts();

            // Starts in regular-playlist mode, matching the initial value of _playlistsActive.
            DataContext = _vm;
        }


        /// <summary>
        /// Binds the same three key commands to each grid separately, pointing at that grid's own
        /// view model. OnEvent calls it again on OptionsUpdated so changed key options take effect.
        /// </summary>
        private void bindShortCuts()
        {
            var dict = new Dictionary<AvailableKeyCommands, RelayCommand>
                {
                    {AvailableKeyCommands.PlayTracks, _vm.PlayCommand},
                    {AvailableKeyCommands.EnqueueNextTracks, _vm.EnqueueNextCommand},
                    {AvailableKeyCommands.EnqueueLastTracks, _vm.EnqueueLastCommand}
                };

            KeyMapper.MapCommandToKeys(Playlists, dict);

            dict = new Dictionary<AvailableKeyCommands, RelayCommand>
            {
                {AvailableKeyCommands.PlayTracks, _smpVm.PlayCommand},
                {AvailableKeyCommands.EnqueueNextTracks, _smpVm.EnqueueNextCommand},
                {AvailableKeyCommands.EnqueueLastTracks, _smpVm.EnqueueLastCommand}
            };

            KeyMapper.MapCommandToKeys(SmartPlaylists, dict);
        }

        #region event handlers

        /// <summary>
        /// Runs on every load and re-navigates the frame each time. The _needsRefresh guard limits
        /// the populate and the reset of FolderId to 0 to the first load. Setting ActiveViewType is
        /// what the ActiveViewType checks in OnEvent compare against.
        /// </summary>
        private void PlaylistsPage_OnLoaded(object sender, RoutedEventArgs e)
        {
            TracklistFrame.NavigationService.Navigate(_tracksPage);

            if (_needsRefresh)
            {
                _vm.Populate();
                _vm.FolderId = 0;
                _needsRefresh = false;
            }

            GeneralAppHelpers.ActiveViewType = ViewTypes.Playlists;
            GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
        }



        /// <summary>
        /// Makes the right-clicked row part of the selection before the menu acts. With Shift held,
        /// the row is added to the selection. Otherwise an unselected row replaces the selection,
        /// while an already selected row keeps the existing multi-selection intact. A click outside
        /// any row gives null and changes nothing.
        /// </summary>
        private void RadContextMenu_OnOpened(object sender, RoutedEventArgs e)
        {
            var row = RadContextMenuLb.GetClickedElement<GridViewRow>();
            if (row != null)
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    Playlists.SelectedItems.Add(row.Item);
                }
                else if (!Playlists.SelectedItems.Contains(row.Item))
                {
                    Playlists.SelectedItem = row.Item;
                }
            }
        }


        /// <summary>
        /// Same selection rule as RadContextMenu_OnOpened, applied to the smart playlist grid.
        /// </summary>
        private void SmpRadContextMenu_OnOpened(object sender, RoutedEventArgs e)
        {
            var row = RadContextMenuLbSmp.GetClickedElement<GridViewRow>();
            if (row != null)
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    SmartPlaylists.SelectedItems.Add(row.Item);
                }
                else if (!SmartPlaylists.SelectedItems.Contains(row.Item))
                {
                    SmartPlaylists.SelectedItem = row.Item;
                }
            }
        }

        /// <summary>
        /// Returns the selection of whichever list is currently shown, chosen by _playlistsActive.
        /// </summary>
        public object SelectedItem
        {
            get
            {
                return _playlistsActive ? Playlists.SelectedItem : SmartPlaylists.SelectedItem;
            }
        }

        /// <summary>
        /// This is async void, so callers cannot await it or catch exceptions from the awaited
        /// UpdateTracks calls in PlaylistChanged and PlaylistShuffled.
        /// </summary>
        public async void OnEvent(EventTypes eventType, int value = -1, string data = "", bool bdata = false, DateTime? date = null, object dataObject = null)
        {
            switch (eventType)
            {
                case EventTypes.PlaylistCreated:
                    {
                        _vm.Populate();
                        // The self-assignment calls the FolderId setter again with the current
                        // folder after Populate. The same pattern follows each Populate in this
                        // method.
                        _vm.FolderId = _vm.FolderId;
                        _vm.UpdateActualView();
                        break;
                    }
                case EventTypes.QuickTagEditorChanged:
                    // When the quick tag editor was toggled from another view, this page's copy is
                    // toggled with change set to false.
                    if (GeneralAppHelpers.ActiveViewType != ViewTypes.Playlists)
                        ToggleQuickTagEditor(false);
                    break;

                case EventTypes.QtResized:
                    // A resize made in another view is copied into this page's quick tag column
                    // width, from the global setting.
                    var inVt = GeneralAppHelpers.ActiveViewType;
                    if (inVt != ViewTypes.Playlists)
                    {
                        _tracksPage.QtColumnDef.Width = new GridLength(HeliumGlobal.Instance.MyComputerQtWidth);
                    }
                    break;

                case EventTypes.QtTemplateChanged:
                    _tracksPage.QuickTagUserControl.Populate();
                    break;

                case EventTypes.PlaylistDeleted:
                    {
                        _vm.Populate();
                        _vm.FolderId = _vm.FolderId;
                        _vm.UpdateActualView();
                        break;
                    }
                // Unlike PlaylistCreated and PlaylistDeleted, this case does not call
                // UpdateActualView.
                case EventTypes.ItemsAddedToPlaylist:
                    {
                        _vm.Populate();
                        _vm.FolderId = _vm.FolderId;
                        break;
                    }
                case EventTypes.PlaylistChanged:
                    {
                        // The selection is captured before Populate and matched back by PlaylistId
                        // afterwards. If the playlist no longer exists, pls is null and neither
                        // the selection nor the tracks are restored. A selected folder is not
                        // restored either.
                        var previousSelection = Playlists.SelectedItem;
                        _vm.Populate();
                        _vm.FolderId = _vm.FolderId;
                        if (previousSelection is HeliumPlaylist)
                        {
                            var id = ((HeliumPlaylist)previousSelection).PlaylistId;
                            var pls = _vm.Playlists.FirstOrDefault(x => x.PlaylistId == id);
                            if (pls != null)
                            {
                                Playlists.SelectedItem = pls;
                                await _vm.UpdateTracks(pls);
                            }
                        }
                        break;
                    }
                case EventTypes.DropOperationCompleted:
                    // Only marks the tracks page dirty when the drop happened while the Playlists
                    // view was active.
                    if (GeneralAppHelpers.ActiveViewType == ViewTypes.Playlists)
                    {
                        _tracksPage.SetIsDirty();
                    }
                    break;
                case EventTypes.OptionsUpdated:
                    bindShortCuts();
                    break;

                case EventTypes.PlaylistShuffled:

                    {
                        // Reloads the selected playlist's tracks so the shuffled order shows.
                        var pls = (HeliumPlaylist)Playlists.SelectedItem;
                        await _vm.UpdateTracks(pls);
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Raised for both user clicks and programmatic selection, such as the restore in OnEvent.
        /// The final HasQueuedChanges check runs only after UpdateTracks has been awaited, that is,
        /// after the new playlist's tracks are loaded.
        /// </summary>
        private async void Playlists_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // When the smart list is the one being shown, the shared track grid is cleared first.
            if (!_playlistsActive)
            {
                _vm.ClearTracks();
            }

            // If we have pending changes (rating, qt) and the user selects another playlist,
            // save the changes
            _vm.QueuePlaylistChange();

            _vm.SelectedItem = Playlists.SelectedItem;
            // Playlists load their tracks, while folder and parent-folder entries have no tracks
            // and just clear the grid.
            if (Playlists.SelectedItem is HeliumPlaylist)
            {
                var pls = (HeliumPlaylist)Playlists.SelectedItem;
                await _vm.UpdateTracks(pls);
            }
            else if (Playlists.SelectedItem is HeliumPlaylistFolder)
            {
                _vm.ClearTracks();
            }
            else if (Playlists.SelectedItem is HeliumPlaylistParentFolder)
            {
                _vm.ClearTracks();
            }

            // And nuke whatever was queued, so it doesn't trigger on the next selection change.
            if (_vm.HasQueuedChanges)
                _vm.SavePlaylistChanges();
        }

        /// <summary>
        /// Relies on SelectedItem already being the double-clicked item, set by the first click of
        /// the double-click. A folder is entered by its FolderId, the parent entry goes one level
        /// up, and a playlist is played.
        /// </summary>
        private void Playlists_OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = Playlists.SelectedItem;
            if (item is HeliumPlaylistFolder)
            {
                var f = (HeliumPlaylistFolder)item;
                _vm.FolderId = f.FolderId;
                _vm.ClearTracks();
            }
            else if (item is HeliumPlaylistParentFolder)
            {
                _vm.GoUp();
                _vm.ClearTracks();
            }
            else if (item is HeliumPlaylist)
            {
                _vm.PlayCommand.Execute(null);
            }
        }

        /// <summary>
        /// The grid is disabled while the smart playlist's tracks load, so another selection cannot
        /// start a second concurrent UpdateTracks. It is re-enabled once the load returns.
        /// </summary>
        private async void SmartPlaylists_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _smpVm.SelectedSmpItem = SmartPlaylists.SelectedItem;
            if (SmartPlaylists.SelectedItem is HeliumPlaylist)
            {
                SmartPlaylists.IsEnabled = false;
                var pls = (HeliumPlaylist)SmartPlaylists.SelectedItem;
                await _smpVm.UpdateTracks(pls);
                SmartPlaylists.IsEnabled = true;
            }
            else if (SmartPlaylists.SelectedItem is HeliumPlaylistFolder)
            {
                _smpVm.ClearTracks();
            }
            else if (SmartPlaylists.SelectedItem is HeliumPlaylistParentFolder)
            {
                _smpVm.ClearTracks();
            }
        }

        /// <summary>
        /// Only navigates folders. Double-clicking a smart playlist itself has no branch here.
        /// </summary>
        private void SmartPlaylists_OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = SmartPlaylists.SelectedItem;
            if (item is HeliumPlaylistFolder)
            {
                var f = (HeliumPlaylistFolder)item;
                _smpVm.SmpFolderId = f.FolderId;
                _smpVm.ClearTracks();
            }
            else if (item is HeliumPlaylistParentFolder)
            {
                _smpVm.GoUp();
                _smpVm.ClearTracks();
            }
        }

        #endregion

        /// <summary>
        /// The track selection members delegate to the embedded tracks page, because this page
        /// itself lists only playlists.
        /// </summary>
        public string SelectedFile { get { return _tracksPage.SelectedFile; } }
        public IMFileList SelectedFiles { get { return _tracksPage.SelectedFiles; } }
        public IEnumerable<INeonTrack> SelectedNeonTracks { get { return _tracksPage.SelectedNeonTracks; } }
        /// <summary>
        /// This page never has album or artist selections, so these members return new empty lists.
        /// </summary>
        public IEnumerable<INeonAlbum> SelectedNeonAlbums { get { return new List<HeliumAlbum>(); } }
        public IEnumerable<INeonArtist> SelectedNeonArtists { get { return new List<HeliumArtist>(); } }
        /// <summary>
        /// SelectedAlbum and SelectedArtists are getter-only auto-properties that the constructor
        /// never assigns, so they are null, as SelectedAlbums is explicitly.
        /// </summary>
        public INeonAlbum SelectedAlbum { get; }
        public RelayCommand ActiveExecScriptCommand { get { return _tracksPage.ActiveExecScriptCommand; } }
        public RelayCommand ActiveSetReleaseTypeCommand { get { return _tracksPage.ActiveSetReleaseTypeCommand; } }

        public IMFileList AllFilesInView { get { return _tracksPage.AllFilesInView; } }

        public void InvokeSelectColumns()
        {
            _tracksPage.InvokeSelectColumns();
        }

        public IEnumerable<HeliumAlbum> SelectedAlbums { get { return null; } }

        public IEnumerable<HeliumArtist> SelectedArtists { get; }

        #region private && internal vars
        /// <summary>
        /// Defaults to true because the constructor starts in regular-playlist mode.
        /// </summary>
        private bool _playlistsActive = true;
        /// <summary>
        /// A single tracks page, created when this page is constructed and shared by both lists.
        /// Its string argument is the name "PlaylistsPage".
        /// </summary>
        private readonly TracksPage _tracksPage = new TracksPage("PlaylistsPage");
        /// <summary>
        /// True until the first Loaded event populates the playlist view model.
        /// </summary>
        private bool _needsRefresh = true;
        #endregion

        /// <summary>
        /// Forwards to the tracks page, which owns the quick tag editor column.
        /// </summary>
        public void ToggleQuickTagEditor(bool change = true)
        {
            _tracksPage.ToggleQuickTagEditor(change);
        }

        /// <summary>
        /// Joins the track count with two translated words. For example, 42 tracks with English
        /// strings "tracks" and "shown" gives "42 tracks shown".
        /// </summary>
        public string StatusbarText { get { return string.Format("{0} {1} {2}", _tracksPage.NumberOfTracks, TranslationHelper.GetString("tracks"), TranslationHelper.GetString("shown")); } }
    }
}
