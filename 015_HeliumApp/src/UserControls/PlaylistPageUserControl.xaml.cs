/*
 * Hosts a playlists page with two lists, ordinary playlists and smart playlists, which share one
 * embedded track page as their track grid. The constructor connects two view models to that grid,
 * sets up toggle buttons that swap the visible list, panel and DataContext, and adds drag-and-drop
 * handlers that add tracks to a playlist or move a playlist into a folder. Selecting an item in
 * either list loads that playlist's tracks into the shared grid, or clears the grid for folder
 * entries. Application events arriving through OnEvent repopulate or refresh the lists and the
 * grid. The _playlistsActive flag decides which view model gets filter text, cog-menu actions and
 * SelectedItem, and pending playlist edits are queued and saved on selection change, on unload or
 * through the grid's save action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Helium.App.Classes;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.ViewModels;
using Helium.Abstractions.Interfaces.Models;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;
using Helium.Models;


namespace Helium.App.UserControls
{
    using Telerik.Windows.Controls.Primitives;

    /// <summary>
    /// Interaction logic for PlaylistPageUserControl.xaml
    /// </summary>
    public partial class PlaylistPageUserControl : HelpBaseUserControl, IPlaylistPage, IEventListener, IActiveView, IStatusbar, IContentUnloader
    {
        /// <summary>
        /// Drives the ordinary playlists list. Both view models are handed the same
        /// PlaylistTrackView of _tracksPage, so whichever one loads tracks fills the single shared
        /// grid.
        /// </summary>
        private readonly PlaylistsVm _vm;
        private readonly SmpVm _smpVm;
        /// <summary>
        /// Debounce timer for the filter boxes. It is restarted on each keystroke that leaves three
        /// or more characters, and OnTimerTick stops it, so it fires once after typing pauses.
        /// </summary>
        private readonly DispatcherTimer _timer;

        /// <summary>
        /// True while the ordinary playlists list is shown and false while smart playlists are
        /// shown. SelectedItem, the filter logic, the cog menu and selection handling all branch on
        /// it. It starts true, matching the initial DataContext of _vm.
        /// </summary>
        private bool _playlistsActive = true;

        /// <summary>
        /// A single track page instance is created with this control and reused as the content of
        /// MainContentPresenter in both modes.
        /// </summary>
        private readonly TracksPageUserControl _tracksPage = new TracksPageUserControl("PlaylistsPage");

        #region other

        public PlaylistPageUserControl()
        {
            InitializeComponent();
            _vm = new PlaylistsVm(this, _tracksPage.PlaylistTrackView);
            // Reloads the tracks of the current Playlists selection, so that selection must be a
            // HeliumPlaylist for the cast and the IsLocked read to succeed. Grid sorting is
            // dropped and lock mode is applied before the tracks are loaded.
            _vm.ForceRefreshTracksAction += async () =>
            {
                var playlist = (HeliumPlaylist) Playlists.SelectedItem;
                _tracksPage.ClearSortDescriptions();
                _tracksPage.SetLockMode(playlist.IsLocked);
                await _vm.UpdateTracksAsync(playlist);
            };
            _smpVm = new SmpVm(this, _tracksPage.PlaylistTrackView);

            // Configures the shared track page for hosting playlists. Its own filter control is
            // hidden, its save and cancel actions call back into ExecSavePlaylistChanges and
            // ExecCancelPlaylistChanges here, and the rearrange menu entries are made visible.
            _tracksPage.NoViewChangeEvent = true;
            _tracksPage.FilterControl.Visibility = Visibility.Collapsed;
            _tracksPage.SetPlaylistActions(ExecSavePlaylistChanges, ExecCancelPlaylistChanges);
            _tracksPage.RearrangeItem.Visibility = Visibility.Visible;
            _tracksPage.RearrangeSepItem.Visibility = Visibility.Visible;


            // Switching to ordinary playlists sets both toggle buttons explicitly, so only one
            // reads as selected. The panels are then swapped and the DataContext returns to _vm
            // before the track page filter is shown and adjusted again.
            PlaylistsButton.OnSelected += async (sender, args) =>
            {
                _playlistsActive = true;
                PlaylistsButton.IsSelected = true;
                SmartPlaylistsButton.IsSelected = false;
                PlaylistsPanel.Visibility = Visibility.Visible;
                SmartPlaylistsPanel.Visibility = Visibility.Collapsed;
                DataContext = _vm;
                _tracksPage.ToggleBackingPanel(false);
                _tracksPage.ShowFilter();
                await _tracksPage.AdjustFilterForTrackViewsAsync();
                GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
            };
            SmartPlaylistsButton.OnSelected += async (sender, args) =>
            {
                // Edits to the current ordinary playlist are queued only when leaving the ordinary
                // list. The check runs before the flag flips, so selecting the smart button while
                // it is already active does not queue again.
                if (_playlistsActive)
                {
                    _vm.QueuePlaylistChange();
                }

                _playlistsActive = false;
                PlaylistsButton.IsSelected = false;
                SmartPlaylistsButton.IsSelected = true;
                PlaylistsPanel.Visibility = Visibility.Collapsed;
                SmartPlaylistsPanel.Visibility = Visibility.Visible;

                // The track page filter is hidden and its backing panel is shown for smart
                // playlists, which is the reverse of what PlaylistsButton does.
                _tracksPage.HideFilter(false);
                _tracksPage.ToggleBackingPanel(true);
                // Smart playlists are populated lazily, only when the smart view model reports
                // NeedsRefresh. The DataContext switches to _smpVm only after that await
                // completes.
                if (_smpVm.NeedsRefresh)
                {
                    await _smpVm.PopulateAsync();
                    _vm.UpdateActualView();
                }

                DataContext = _smpVm;
                GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
            };

            BindShortCuts();

            // The 650 ms interval is the pause after the last qualifying keystroke before the
            // filter is applied.
            _timer = new DispatcherTimer {Interval = TimeSpan.FromMilliseconds(650)};
            _timer.Tick += OnTimerTick;

            // These actions let each view model ask this control to re-read the items of its list
            // control without referencing the control itself.
            _vm.RefreshPlaylistAction = () => { Playlists.Items.Refresh(); };

            _smpVm.RefreshPlaylistAction = () => { SmartPlaylists.Items.Refresh(); };

            _tracksPage.RadGridView.Tag = "PlayLists";
            DataContext = _vm;

            // Telerik drag-drop on the Playlists list works in three steps. OnDragInit starts
            // drags of playlists, the drag-over handler picks the effect, and the drop handler
            // either adds dragged tracks to a playlist or moves a playlist into a folder.
            DragDropManager.AddDragInitializeHandler(Playlists, OnDragInit);
            DragDropManager.AddDragOverHandler(Playlists, (sender, args) =>
            {
                var dropDetails = DragDropPayloadManager.GetDataFromObject(args.Data, "DropDetails") as DropIndicationDetails;
                // A DropHolderHelper as the dragged item marks a drag of tracks. Anything else is
                // treated as a playlist being dragged within this list.
                var isInternalDrop = dropDetails?.CurrentDraggedItem is DropHolderHelper;
                // The item under the pointer is found by walking up the visual tree from the hit
                // element to its RadListBoxItem. That item's DataContext is recorded as the drop
                // target in the drop details.
                var result = GTVisualTreeHelper.FindVisualParent<RadListBoxItem>((FrameworkElement) args.OriginalSource);
                if (result != null)
                {
                    var data = (result).DataContext;
                    if (dropDetails != null)
                    {
                        dropDetails.CurrentDraggedOverItem = data;
                    }
                    if (!isInternalDrop)
                    {
                        // For playlist drags only folders accept a drop, with the Move effect.
                        // Over a playlist or over empty space the effect is None. Track drags
                        // leave Effects and Handled untouched in both branches.
                        args.Effects = data is HeliumPlaylistFolder  ? DragDropEffects.Move : DragDropEffects.None;
                        args.Handled = true;
                    }
                }
                else
                {
                    if (!isInternalDrop)
                    {
                        args.Effects = DragDropEffects.None;
                        args.Handled = true;
                    }
                }
            });
            DragDropManager.AddDropHandler(Playlists, async (sender, args) =>
            {
                var dropDetails = DragDropPayloadManager.GetDataFromObject(args.Data, "DropDetails") as DropIndicationDetails;
                if (dropDetails?.CurrentDraggedItem is DropHolderHelper)
                {
                    // The as cast gives null when the target is a folder, and AddTracksFromDrag
                    // then returns without adding anything.
                    var playlist = dropDetails.CurrentDraggedOverItem as HeliumPlaylist;
                    await AddTracksFromDrag(playlist, dropDetails.CurrentDraggedItem as DropHolderHelper);
                }
                else
                {
                    // A playlist drag needs both a target folder and a dragged playlist, otherwise
                    // the drop does nothing. After the move the list is repopulated and the
                    // visible view rebuilt, so the playlist disappears from its old location.
                    var folder = dropDetails?.CurrentDraggedOverItem as HeliumPlaylistFolder;
                    var pl = dropDetails?.CurrentDraggedItem as HeliumPlaylist;
                    if (folder == null || pl == null)
                    {
                        return;
                    }

                    ServiceLocator.Instance.PlaylistBusiness.MovePlaylistToFolder(pl.PlaylistId, folder.FolderId);

                    await _vm.PopulateAsync();
                    _vm.UpdateActualView();
                }
            });
            DragDropManager.AddDragDropCompletedHandler(Playlists, (sender, args) =>
            {
            });
        }


        /// <summary>
        /// Adds the HeliumTrack entries of a dragged holder to a playlist and skips items of any
        /// other type. A null playlist means the drop landed on something other than a playlist,
        /// and nothing happens. OnEvent handles the ItemsAddedToPlaylist event by repopulating _vm.
        /// </summary>
        private async Task AddTracksFromDrag(HeliumPlaylist playlist, DropHolderHelper tracks)
        {
            if (playlist == null)
            {
                return;
            }

            var bus = ServiceLocator.Instance.PlaylistBusiness;
            var tracksToAdd = new List<HeliumTrack>();
            // For example, a holder containing two HeliumTrack items and one album object yields a
            // list of two tracks.
            foreach (var item in tracks.Items)
            {
                if (item is HeliumTrack track)
                {
                    tracksToAdd.Add(track);
                }
            }

            // The list is passed on even when it is empty. The broadcast is sent only when the
            // business call returns true.
            if (await bus.AddTracksToPlaylistAsync(playlist.PlaylistId, tracksToAdd))
            {
                EventBroadcaster.Instance.BroadcastEvent(EventTypes.ItemsAddedToPlaylist);
            }
        }

        #endregion

        #region shortcuts

        /// <summary>
        /// Maps the play, enqueue-next and enqueue-last key commands separately on each list, so a
        /// shortcut acts through the view model of the list that receives the keys. OnEvent calls
        /// this again when options are updated.
        /// </summary>
        private void BindShortCuts()
        {
            var d = new Dictionary<AvailableKeyCommands, RelayCommand>
            {
                {AvailableKeyCommands.PlaySongs, _vm.PlayCommand},
                {AvailableKeyCommands.NextSongs, _vm.EnqueueNextCommand},
                {AvailableKeyCommands.LastSongs, _vm.EnqueueLastCommand}
            };
            KeyMapper.MapCommandToKeys(Playlists, d);

            d = new Dictionary<AvailableKeyCommands, RelayCommand>
            {
                {AvailableKeyCommands.PlaySongs, _smpVm.PlayCommand},
                {AvailableKeyCommands.NextSongs, _smpVm.EnqueueNextCommand},
                {AvailableKeyCommands.LastSongs, _smpVm.EnqueueLastCommand}
            };
            KeyMapper.MapCommandToKeys(SmartPlaylists, d);
        }

        #endregion

        /// <summary>
        /// True only until the first Loaded event has populated the playlists. Later loads skip
        /// repopulating and do not reset FolderId.
        /// </summary>
        private bool _needsRefresh = true;


        /// <summary>
        /// Runs on every load of the page. It switches the shared track page to playlist mode
        /// before placing it in the content presenter. On the first load only, it also populates
        /// the playlists and sets folder id 0 before rebuilding the view.
        /// </summary>
        private async void PlaylistsPage_OnLoaded(object sender, RoutedEventArgs e)
        {
            await _tracksPage.SetPlaylistModeAsync();
            MainContentPresenter.Content = _tracksPage;
            _tracksPage.NoDefaultPopulate = true;

            if (_needsRefresh)
            {
                await _vm.PopulateAsync();
                _vm.FolderId = 0;
                _needsRefresh = false;
                _vm.UpdateActualView();
            }

            // Several OnEvent branches test ActiveViewType, so setting it here decides whether
            // QuickTag, drop-completed and files-tagged events affect this page.
            GeneralAppHelpers.ActiveViewType = ViewTypes.MyComputer;

            GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);

            // With no playlists, the grid's item source is set to null.
            if (!_vm.HasItems)
            {
                _tracksPage.UpdateItemSource(null);
            }

            FilterTextBox.Focus();
        }

        /// <summary>
        /// Shows the OpenInWindow entry only when the current selection is a playlist. For the
        /// right-clicked row, holding Shift adds the row to the selection. Otherwise the row
        /// becomes the only selection unless it is already selected, so right-clicking inside a
        /// multi-selection keeps that selection intact.
        /// </summary>
        private void RadContextMenu_OnOpened(object sender, RoutedEventArgs e)
        {
            var isPlaylist = SelectedItem is HeliumPlaylist;
            OpenInWindowMenuItem.Visibility = isPlaylist ? Visibility.Visible : Visibility.Collapsed;

            var row = RadContextMenuLb.GetClickedElement<RadListBoxItem>();
            if (row == null)
            {
                return;
            }

            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                Playlists.SelectedItems.Add(row.DataContext);
                return;
            }

            if (!Playlists.SelectedItems.Contains(row.DataContext))
            {
                Playlists.SelectedItem = row.DataContext;
            }
        }

        /// <summary>
        /// Applies the same right-click selection rules as RadContextMenu_OnOpened, but to the
        /// smart playlists list, and has no OpenInWindow handling.
        /// </summary>
        private void SmpRadContextMenu_OnOpened(object sender, RoutedEventArgs e)
        {
            var row = RadContextMenuLbSmp.GetClickedElement<RadListBoxItem>();
            if (row == null)
            {
                return;
            }

            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                SmartPlaylists.SelectedItems.Add(row.DataContext);
                return;
            }

            if (!SmartPlaylists.SelectedItems.Contains(row.DataContext))
            {
                SmartPlaylists.SelectedItem = row.DataContext;
            }
        }


        #region IContentUnloader implementation

        /// <summary>
        /// Returns the selection of whichever list _playlistsActive marks as shown. The value may
        /// be any item type the list holds, or null.
        /// </summary>
        public object SelectedItem
        {
            get
            {
                if (_playlistsActive)
                {
                    return Playlists.SelectedItem;
                }
                else
                {
                    return SmartPlaylists.SelectedItem;
                }
            }
        }

        #endregion

        #region IEventListener

        /// <summary>
        /// Routes application events to this page. Because the method is async void, the caller
        /// continues at the first await and is not told when an update finishes. For playlist
        /// events, value is matched against PlaylistId; for renames, value and data are passed on
        /// as given.
        /// </summary>
        public async void OnEvent(EventTypes eventType, int value = -1, string data = "", bool bdata = false, DateTime? date = null, object dataObject = null)
        {
            switch (eventType)
            {
                case EventTypes.BpmUpdated:
                    _tracksPage.UpdateBpmForTrack(value);
                    break;
                case EventTypes.PlaylistCreated:
                    await _vm.PopulateAsync();
                    // FolderId is assigned to itself so that the view model's setter runs again
                    // with the current folder after the list was reloaded.
                    _vm.FolderId = _vm.FolderId;
                    _vm.UpdateActualView();
                    break;

                case EventTypes.QuickTagEditorChanged:
                    // When the active view type is not MyComputer, the editor is toggled with
                    // change set to false, which also goes through the party-mode check in
                    // ToggleQuickTagEditor.
                    if (GeneralAppHelpers.ActiveViewType != ViewTypes.MyComputer)
                    {
                        ToggleQuickTagEditor(false);
                    }

                    break;

                case EventTypes.QtResized:
                    if (GeneralAppHelpers.ActiveViewType != ViewTypes.MyComputer)
                    {
                        // The QuickTag column width is copied from the global MyComputerQtWidth
                        // setting.
                        _tracksPage.QtColumnDef.Width = new GridLength(HeliumGlobal.Instance.MyComputerQtWidth);
                    }

                    break;

                case EventTypes.QtTemplateChanged:
                    _tracksPage.QuickTagUserControl.Populate();
                    break;

                case EventTypes.ItemsAddedToPlaylist:
                    await _vm.PopulateAsync();
                    _vm.FolderId = _vm.FolderId;
                    break;
                // The playlist with id value is first reloaded in _vm. If bdata is true and that
                // playlist is the selected one, its tracks are reloaded into the grid, and the
                // queued-changes flag is cleared in every bdata-true path. If bdata is false, only
                // the list and status bar are refreshed, and only when the changed playlist is
                // selected.
                case EventTypes.PlaylistChanged:
                    await _vm.UpdatePlaylistAsync(value);
                    var selected = SelectedItem;
                    if (bdata)
                    {
                        var plist = selected as HeliumPlaylist;
                        if (plist != null)
                        {
                            if (plist.PlaylistId == value)
                            {
                                // Tracks are loaded from the entry found by id in _vm.Playlists
                                // rather than from the selected object. FirstOrDefault gives null
                                // when no entry has that id.
                                var pls = _vm.Playlists.FirstOrDefault(x => x.PlaylistId == value);
                                _tracksPage.ClearSortDescriptions();
                                _tracksPage.SetLockMode(pls.IsLocked);
                                await _vm.UpdateTracksAsync(pls);
                            }
                        }

                        _vm.HasQueuedChanges = false;

                        Playlists.Items.Refresh();
                        GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
                    }
                    else
                    {
                        if (selected != null)
                        {
                            if (selected is HeliumPlaylist && (selected as HeliumPlaylist).PlaylistId == value)
                            {
                                Playlists.Items.Refresh();
                                GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
                            }
                        }

                        break;
                    }

                    break;

                case EventTypes.DropOperationCompleted:
                    // Marks the grid dirty and rebinds it, but only while ActiveViewType is
                    // MyComputer, which PlaylistsPage_OnLoaded sets.
                    if (GeneralAppHelpers.ActiveViewType == ViewTypes.MyComputer)
                    {
                        _tracksPage.SetIsDirty();
                        _tracksPage.Rebind(true, true);
                    }

                    break;
                case EventTypes.OptionsUpdated:
                    _tracksPage.UpdateOptions();
                    // Shortcuts are mapped again after options change, since the key assignments
                    // may have changed with them.
                    BindShortCuts();
                    break;
                case EventTypes.PlaylistShuffled:
                    // Reloads the shuffled order into the grid. The cast expects the current
                    // Playlists selection to be a HeliumPlaylist.
                    var playlist = (HeliumPlaylist) Playlists.SelectedItem;
                    await _vm.UpdateTracksAsync(playlist);
                    break;
                case EventTypes.SongChanged:
                    _tracksPage.RadGridView.Items.Refresh();
                    break;
                case EventTypes.FilesTagged:
                    if (GeneralAppHelpers.ActiveViewType == ViewTypes.MyComputer)
                    {
                        // The reload runs through the application dispatcher. Invoke with an async
                        // lambda returns that lambda's Task, which is awaited, so this case ends
                        // only after the reload. RefreshItems runs even when no playlist is
                        // selected.
                        await GeneralAppHelpers.CurrentDispatcher.Invoke(async () =>
                        {
                            var pls = (HeliumPlaylist) Playlists.SelectedItem;
                            if (pls != null)
                            {
                                await _vm.UpdateTracksAsync(pls);
                                _tracksPage.RefreshWithFilter();
                            }

                            _tracksPage.RefreshItems();
                        });
                    }

                    break;
                case EventTypes.PlaylistCreatedFromMe:
                    // The list is always repopulated, but the view is rebuilt only while the
                    // ordinary playlists button is selected.
                    await _vm.PopulateAsync();
                    if (PlaylistsButton.IsSelected)
                    {
                        _vm.UpdateActualView();
                    }

                    break;
                case EventTypes.PlaylistDeleted:
                    await _vm.PopulateAsync();
                    _vm.FolderId = _vm.FolderId;
                    _vm.UpdateActualView();
                    break;
                case EventTypes.PlaylistFolderCreated:
                    // Folder creation, deletion and renames are handed to dedicated view-model
                    // updates instead of a full PopulateAsync.
                    await _vm.RefreshAfterFolderCreatedAsync();
                    break;
                case EventTypes.PlaylistFolderDeleted:
                    await _vm.RefreshFoldersAfterFolderDeleteAsync();

                    break;
                case EventTypes.PlaylistFolderRenamed:
                    _vm.UpdateFoldersAfterFolderRename(value, data);
                    break;
                case EventTypes.PlaylistRenamed:
                    _vm.UpdatePlaylistsAfterPlaylistRename(value, data);
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Handles a selection change in the ordinary list. Pending edits are queued before
        /// _vm.SelectedItem moves to the new item, so they belong to the previous playlist. They
        /// are saved automatically only when ManuallySavePlaylistChanges is off. Folder and
        /// parent-folder entries clear the grid.
        /// </summary>
        private async void Playlists_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_playlistsActive)
            {
                // While smart playlists are shown, _vm's tracks are cleared first.
                _vm.ClearTracks();
            }
            _vm.QueuePlaylistChange();
            _vm.SelectedItem = Playlists.SelectedItem;

            switch (Playlists.SelectedItem)
            {
                case HeliumPlaylist _:
                    {
                        // check if we had queued changes, if so, just save

                        if (_vm.HasQueuedChanges && !HeliumGlobal.Instance.ManuallySavePlaylistChanges)
                        {
                            // The save runs before the new playlist's tracks replace the grid
                            // content.
                            _vm.SavePlaylistChanges(false);
                        }

                        var plist = (HeliumPlaylist)Playlists.SelectedItem;
                        _tracksPage.ClearSortDescriptions();
                        _tracksPage.SetLockMode(plist.IsLocked);
                        await _vm.UpdateTracksAsync(plist);
                        if (HeliumGlobal.Instance.AutoSizeColumns)
                        {
                            _tracksPage.AutoSizeColumns();
                        }
                    }
                    break;
                case HeliumPlaylistFolder _:
                    _vm.ClearTracks();
                    break;
                case HeliumPlaylistParentFolder _:
                    _vm.ClearTracks();
                    break;
            }
        }

        /// <summary>
        /// Acts on the current SelectedItem. A folder is opened by setting FolderId, the parent
        /// entry goes up one level, both of these clear the grid, and a playlist is played through
        /// PlayCommand.
        /// </summary>
        private void Playlists_OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            switch (Playlists.SelectedItem)
            {
                case HeliumPlaylistFolder _:
                {
                    var folder = (HeliumPlaylistFolder)Playlists.SelectedItem;
                    _vm.FolderId = folder.FolderId;
                    _vm.ClearTracks();
                    break;
                }

                case HeliumPlaylistParentFolder _:
                    _vm.GoUp();
                    _vm.ClearTracks();
                    break;
                case HeliumPlaylist _:
                    _vm.PlayCommand.Execute(null);
                    break;
            }
        }


        /// <summary>
        /// Handles a selection change in the smart list. The list is disabled while the chosen
        /// smart playlist's tracks load, which blocks further selections until UpdateTracks
        /// completes, and is then re-enabled. Folder entries clear the grid.
        /// </summary>
        private async void SmartPlaylists_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _smpVm.SelectedSmpItem = SmartPlaylists.SelectedItem;

            switch (SmartPlaylists.SelectedItem)
            {
                case HeliumPlaylist _:
                {
                    SmartPlaylists.IsEnabled = false;
                    var plist = (HeliumPlaylist) SmartPlaylists.SelectedItem;
                    await _smpVm.UpdateTracks(plist);
                    SmartPlaylists.IsEnabled = true;
                    if (HeliumGlobal.Instance.AutoSizeColumns)
                    {
                        _tracksPage.AutoSizeColumns();
                    }

                    break;
                }

                case HeliumPlaylistFolder _:
                    _smpVm.ClearTracks();
                    break;
                case HeliumPlaylistParentFolder _:
                    _smpVm.ClearTracks();
                    break;
            }
        }

        /// <summary>
        /// Handles folder navigation in the smart list only. Double-clicking a smart playlist
        /// matches no case and does nothing.
        /// </summary>
        private void SmartPlaylists_OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var value = SmartPlaylists.SelectedItem;
            switch (value)
            {
                case HeliumPlaylistFolder _:
                {
                    var folder = (HeliumPlaylistFolder) value;
                    _smpVm.SmpFolderId = folder.FolderId;
                    _smpVm.ClearTracks();
                    break;
                }

                case HeliumPlaylistParentFolder _:
                    _smpVm.GoUp();
                    _smpVm.ClearTracks();
                    break;
            }
        }

        #region IPlaylistPage

        /// <summary>
        /// The file and selection members of IPlaylistPage are answered by the shared track page.
        /// </summary>
        public string SelectedFile
        {
            get { return _tracksPage.SelectedFile; }
        }

        public async Task<IMFileList> SelectedFilesAsync()
        {
            return await _tracksPage.SelectedFilesAsync();
        }

        public async Task<int> SelectedFilesCountAsync()
        {
            return await _tracksPage.SelectedFilesCountAsync();
        }

        /// <summary>
        /// Does nothing on this page.
        /// </summary>
        public void SyncSongPositionBar()
        {
        }

        /// <summary>
        /// Counts the grid items synchronously. The awaited completed task only gives the method
        /// its async form.
        /// </summary>
        public async Task<bool> ViewHasFilesAsync()
        {
            await Task.CompletedTask;
            return _tracksPage.RadGridView.Items.Count > 0;
        }

        public async Task SelectAllFilesIfNoneSelectedAsync()
        {
            await _tracksPage.SelectAllFilesIfNoneSelectedAsync();
        }

        /// <summary>
        /// Does nothing on this page.
        /// </summary>
        public void ToggleMultiselect()
        {
        }

        public IEnumerable<INeonTrack> SelectedNeonTracks => _tracksPage.SelectedNeonTracks;
        /// <summary>
        /// Album and artist selections are always new empty lists here. SelectedAlbums returns
        /// null, and SelectedAlbum and SelectedArtists are never assigned in this class.
        /// </summary>
        public IEnumerable<INeonAlbum> SelectedNeonAlbums => new List<HeliumAlbum>();
        public IEnumerable<INeonArtist> SelectedNeonArtists => new List<HeliumArtist>();

        public INeonAlbum SelectedAlbum { get; }

        public RelayCommand ActiveExecScriptCommand => _tracksPage.ActiveExecScriptCommand;

        public RelayCommand ActiveSetReleaseTypeCommand => _tracksPage.ActiveSetReleaseTypeCommand;

        public IMFileList AllFilesInView => _tracksPage.AllFilesInView;

        public void InvokeSelectColumns()
        {
            _tracksPage.InvokeSelectColumns();
        }

        public IEnumerable<HeliumAlbum> SelectedAlbums => null;
        public IEnumerable<HeliumArtist> SelectedArtists { get; }

        /// <summary>
        /// Returns without toggling when GeneralAppHelpers.UnlockPartymode returns false.
        /// </summary>
        public void ToggleQuickTagEditor(bool change = true)
        {
            if (!GeneralAppHelpers.UnlockPartymode())
            {
                return;
            }

            _tracksPage.ToggleQuickTagEditor(change);
        }

        public void SetFocusToListView()
        {
            _tracksPage.SetFocusToListView();
        }

        public string StatusbarText => _tracksPage.GenericStatusbarText;

        #endregion

        /// <summary>
        /// Queues and saves pending edits before the track page unloads, without checking the
        /// ManuallySavePlaylistChanges setting that selection changes respect.
        /// </summary>
        public void UnloadContent()
        {
            _vm.QueuePlaylistChange();
            if (_vm.HasQueuedChanges)
            {
                _vm.SavePlaylistChanges(false);
            }

            _tracksPage.UnloadContent();
        }

        public void UpdateDefaultPlaylist()
        {
            // The list is refreshed after the counter update so the list control re-reads its
            // items.
            _vm.UpdateDefaultPlaylistCounter();
            Playlists.Items.Refresh();
        }

        /// <summary>
        /// Handles WPF drag-over on the playlists list. The target playlist is found through the
        /// hit element's TemplatedParent, which may be a ContentControl or a ContentPresenter.
        /// These need separate cases because ContentPresenter does not derive from ContentControl.
        /// </summary>
        private void Playlists_OnDragOver(object sender, System.Windows.DragEventArgs e)
        {
            if (GeneralAppHelpers.GlobalDragVisual != null)
            {
                GeneralAppHelpers.GlobalDragVisual.Visibility = Visibility.Visible;
            }

            var addstring = TranslationHelper.GetString("AddToPlaylistTitle");
            var fe = (FrameworkElement) e.OriginalSource;
            var cp = fe.TemplatedParent;
            HeliumPlaylist target = null;
            switch (cp)
            {
                case ContentControl b:
                {
                    if (b.Content is HeliumPlaylist ib)
                    {
                        target = ib;
                    }

                    break;
                }
                case ContentPresenter _:
                {
                    var parent = (ContentPresenter)cp;
                    if (parent.Content is HeliumPlaylist ib)
                    {
                        target = ib;
                    }

                    break;
                }
            }

            // Over anything that is not a playlist, the drop is refused with the None effect.
            if (target == null)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            var dropDetails = DragDropPayloadManager.GetDataFromObject(e.Data, "DropDetails") as DropIndicationDetails;
            // Without Telerik drop details in the data, the event is left unhandled and nothing is
            // recorded.
            if (dropDetails == null)
            {
                return;
            }

            // Records the target playlist's name and id, plus the translated add-to-playlist verb,
            // in the drop details. Playlists_OnDrop reads this DropHelperClass back.
            var dropTarget = new MainWindow.DropHelperClass
            {
                Title = target.Name, Id = target.PlaylistId
            };
            dropDetails.CurrentDraggedOverItem = dropTarget;
            dropDetails.DragVerb = addstring;
            e.Handled = true;

        }

        /// <summary>
        /// Adds the dropped items to the playlist recorded by Playlists_OnDragOver. It returns
        /// early when no DropHelperClass target is present, when UnlockPartymode returns false, or
        /// when the playlist is locked. On success only that playlist's count is updated, and on
        /// failure a message box is shown through the dispatcher.
        /// </summary>
        private async void Playlists_OnDrop(object sender, System.Windows.DragEventArgs e)
        {
            var draggedItem = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedItem");

            var dropDetails = DragDropPayloadManager.GetDataFromObject(e.Data, "DropDetails") as DropIndicationDetails;
            object x = dropDetails?.CurrentDraggedOverItem;
            if (!(x is MainWindow.DropHelperClass target))
            {
                return;
            }

            if (!GeneralAppHelpers.UnlockPartymode())
            {
                return;
            }

            var pb = ServiceLocator.Instance.PlaylistBusiness;
            // The playlist is fetched again by id, so the lock check uses the value returned by
            // the business layer.
            var pl = await pb.GetPlaylistByIdAsync(target.Id);
            if (pl.IsLocked)
            {
                return;
            }

            // Tracks are taken from the DraggedItem payload entry rather than from the drop
            // details.
            var tracksToAdd = GeneralAppHelpers.GetTracksFromDropObject(draggedItem);

            if (await pb.AddTracksToPlaylistAsync(target.Id, tracksToAdd))
            {
                _vm.UpdateCountForPlaylist(target.Id);
            }
            else
            {
                GeneralAppHelpers.CurrentDispatcher.Invoke(() =>
                {
                    MessageBoxWindow.ShowMessage("Unable to add the files to the playlist");
                });
            }
        }

        /// <summary>
        /// F2 renames and Delete removes through the view model's commands. Other keys pass
        /// through, and Handled is not set in any case.
        /// </summary>
        private void Playlists_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                _vm.RenameCommand.Execute(null);
                return;
            }

            if (e.Key == Key.Delete)
            {
                _vm.RemoveItemCommand.Execute(null);
            }
        }

        /// <summary>
        /// Starts a drag only when the view model's selection is a playlist; folders and an empty
        /// selection cancel it. The selected playlist is stored both as DraggedItem and as the drop
        /// details' CurrentDraggedItem, which the Telerik drop handler reads to move it into a
        /// folder.
        /// </summary>
        private void OnDragInit(object sender, DragInitializeEventArgs args)
        {
            if (_vm.SelectedItem != null && _vm.SelectedItem is HeliumPlaylist)
            {
                args.AllowedEffects = DragDropEffects.All;
                IDragPayload payload = DragDropPayloadManager.GeneratePayload(null);
                object dragData = ((FrameworkElement) args.OriginalSource).DataContext;
                payload.SetData("DragData", dragData);
                DropIndicationDetails dropDetails = new DropIndicationDetails();
                dropDetails.CurrentDraggedItem = _vm.SelectedItem;
                payload.SetData("DraggedItem", _vm.SelectedItem);
                payload.SetData("DropDetails", dropDetails);
                args.Data = payload;
                return;
            }

            args.Cancel = true;
        }

        private void OnGiveFeedback(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs e)
        {
        }

        /// <summary>
        /// Always returns an empty string on this page.
        /// </summary>
        public string SelectedFolder
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Handles the grid's save action: queues the current edits, saves them, and then clears
        /// the queued flag explicitly.
        /// </summary>
        private void ExecSavePlaylistChanges()
        {
            _vm.QueuePlaylistChange();
            _vm.SavePlaylistChanges(false);
            _vm.HasQueuedChanges = false;
        }

        /// <summary>
        /// Handles the grid's cancel action by reloading the selected playlist's tracks, which
        /// replaces the edited grid content, and then clears the queued flag. It requires the
        /// Playlists selection to be a HeliumPlaylist.
        /// </summary>
        private async void ExecCancelPlaylistChanges()
        {
            var plist = (HeliumPlaylist) Playlists.SelectedItem;
            _tracksPage.ClearSortDescriptions();
            _tracksPage.SetLockMode(plist.IsLocked);
            await _vm.UpdateTracksAsync(plist);
            if (HeliumGlobal.Instance.AutoSizeColumns)
            {
                _tracksPage.AutoSizeColumns();
            }

            _vm.HasQueuedChanges = false;
        }

        private void CogImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var image = sender as Image;
            // The cog menu opens anchored to the clicked image.
            CogOptionsMenu.PlacementTarget = image;
            CogOptionsMenu.IsOpen = true;
        }

        /// <summary>
        /// Rebuilds the cog menu on every opening for whichever list is active. Both variants route
        /// their items to RadMenuItem_OnClick.
        /// </summary>
        private void CogOptionsMenu_Opening(object sender, RadRoutedEventArgs e)
        {
            var menu = sender as RadContextMenu;
            if (_playlistsActive)
            {
                MenuBuilder.BuildActionPlsMenu(menu, RadMenuItem_OnClick);
            }
            else
            {
                MenuBuilder.BuildActionSmpMenu(menu, RadMenuItem_OnClick);
            }
        }

        /// <summary>
        /// The menu item's Tag (a CogMenuItems value) is the key into this table. A Tag outside 0
        /// to 6 throws KeyNotFoundException.
        /// </summary>
        private void RadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            // Keys 0 to 4 run ordinary-playlist commands and keys 5 and 6 run smart-playlist
            // commands, whichever list is active. The null-conditional call skips a command that
            // is null.
            Dictionary<int, RelayCommand> actions = new Dictionary<int, RelayCommand>
            {
                {0, _vm.NewPlaylistCommand},
                {1, _vm.NewFolderCommand},
                {2, _vm.ImportPlaylistsCommand},
                {3, _vm.ExportPlaylistsCommand},
                {4, _vm.ImportPlaylistsSpotifyCommand},
                {5, _smpVm.NewSmartPlaylistCommand},
                {6, _smpVm.NewFolderCommand},
            };
            int buttonCode = (int)((RadMenuItem) sender).Tag;
            actions[buttonCode]?.Execute(null);
        }

        #region SearchStuff

        /// <summary>
        /// Fires once per pause, since it stops the timer first. It refreshes only when the text
        /// differs from the active view model's FilterString. For example, typing "roc" then "rock"
        /// within 650 ms gives a single refresh with "rock".
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            _timer.Stop();
            if (_playlistsActive)
            {
                if (_vm.FilterString != _activeTextBox.Text)
                {
                    _vm.FilterString = _activeTextBox.Text;
                    _vm.RefreshWithFilter();
                }
            }
            else
            {
                if (_smpVm.FilterString != _activeTextBox.Text)
                {
                    _smpVm.FilterString = _activeTextBox.Text;
                    _smpVm.RefreshWithFilter();
                }
            }
        }

        /// <summary>
        /// With three or more characters, the timer is restarted so filtering waits for a pause.
        /// With fewer, the filter is cleared at once if it is not already empty. For example,
        /// deleting "rock" down to "ro" clears it immediately. Which view model is affected depends
        /// on _playlistsActive at the time of the keystroke.
        /// </summary>
        private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var txtbox = sender as TextBox;
            _activeTextBox = txtbox;
            if (_activeTextBox.Text.Length >= 3)
            {
                _timer.Stop();
                _timer.Start();
            }
            else
            {
                if (_playlistsActive)
                {
                    if (_vm.FilterString != string.Empty)
                    {
                        _vm.FilterString = string.Empty;
                        _vm.RefreshWithFilter();
                    }
                }
                else
                {
                    if (_smpVm.FilterString != string.Empty)
                    {
                        _smpVm.FilterString = string.Empty;
                        _smpVm.RefreshWithFilter();
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Holds the text box that last raised TextChanged. OnTimerTick reads its text, so a tick
        /// applies the text of the most recently edited filter box.
        /// </summary>
        private TextBox _activeTextBox { get;  set; }
    }
}
