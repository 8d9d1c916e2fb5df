/*
 * A WPF user control that shows a Telerik track grid next to an album list and an album-details
 * view, and switches between track, album and album-detail modes. On load it binds events and
 * shortcut keys, loads the column layout when needed, refreshes the track view model once, and
 * binds the grid to its track list. Later reloads of an already populated playlist view skip most
 * of this work. Typed filter text waits on a timer before it is applied, and double-clicking a row
 * puts tracks in the play queue and starts playback. Flags such as _isLoaded, _hasLoadedColumns,
 * _filterForceHidden and _storedAlbumId carry state from one call to the next.
 */
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Infrastructure;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.ViewModels;
using Helium.Business.Interfaces;
using Telerik.Windows.Controls.GridView;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows;
using HeliumTrack = Helium.App.Models.Types.HeliumTrack;


namespace Helium.App.UserControls;

public partial class TracksPageUserControl : HelpBaseUserControl, IEventListener, ITracksPage, IMusicExplorerTrackList, IActiveView, IRefresh, ISelectFile, IStatusbar, IContentUnloader
{
    #region Public Vars

    /// <summary>
    /// When true, the first playlist-mode load skips the default _vm.Refresh, so the grid binds to
    /// whatever _vm.Tracks already holds.
    /// </summary>
    public bool NoDefaultPopulate { get; set; }

    #endregion

    /// <summary>
    /// -1 means no album is stored. After selecting and scrolling to the stored album, the id is
    /// reset to -1, so a second call returns at once.
    /// </summary>
    public void RestoreSelectedAlbum()
    {
        if (_storedAlbumId == -1)
            return;

        var album = _albumVm.Albums.FirstOrDefault(x => x.AlbumId == _storedAlbumId);
        AlbumsListBox.SelectedItem = album;
        // The list box's own scroll-into-view setting is saved, forced on for this one scroll, and
        // then put back as it was.
        var scrollIntoViewEnabled = AlbumsListBox.IsScrollIntoViewEnabled;
        AlbumsListBox.IsScrollIntoViewEnabled = true;
        AlbumsListBox.ScrollIntoView(album);
        AlbumsListBox.IsScrollIntoViewEnabled = scrollIntoViewEnabled;
        _storedAlbumId = -1;
    }

    /// <summary>
    /// This is an async void Loaded handler, so any exception is caught here, logged and shown in a
    /// message box rather than passed on. A playlist view that is already loaded and has its
    /// columns takes a short path: it re-announces the view, rebinds the grid and reapplies
    /// sorting. Every other case runs the full setup below it.
    /// </summary>
    private async void TracksPage_OnLoaded(object sender, RoutedEventArgs e)
    {
        try
        {
            using (var dt = DebugTimer.Start(false))
            {
                BindEventsAndActions();
                dt.Stamp();

                // All three conditions must hold. The first load always falls through, because
                // _hasLoadedColumns is set only further down.
                if (_isLoaded && TracklistType == TracklistType.Playlist && _hasLoadedColumns)
                {
                    // NoViewChangeEvent lets a host show this page without making it the active
                    // view or broadcasting ViewChanged.
                    if (!NoViewChangeEvent)
                    {
                        GeneralAppHelpers.ActiveViewType = ViewTypes.Tracks;

                        EventBroadcaster.Instance.BroadcastEvent(EventTypes.ViewChanged);
                    }

                    GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
                    GeneralAppHelpers.GetMainWindow.UpdateStatusBar();
                    RadGridView.ItemsSource = _vm.Tracks;

                    // When the stored sort for this view was applied, Rebind renumbers the rows in
                    // the new displayed order.
                    if (GeneralAppHelpers.ApplyColumnSortingForView(RadGridView))
                        Rebind();
                    return;
                }

                BindShortCuts();

                // Columns are reloaded only when the column file loaded last differs from the
                // active one.
                if (_loadedColumns != ActiveColumnFile)
                    LoadColumns();

                if (TracklistType == TracklistType.Playlist)
                {
                    if (!NoViewChangeEvent)
                    {
                        GeneralAppHelpers.ActiveViewType = ViewTypes.Tracks;
                        EventBroadcaster.Instance.BroadcastEvent(EventTypes.ViewChanged);
                    }

                    RestoreQuickFilter();
                    _hasLoadedColumns = true;

                    // _isLoaded is set before the await, so a second Loaded event arriving during
                    // the refresh does not start another refresh. InitViewAsync also sets it,
                    // which makes this step skip.
                    if (!_isLoaded && !NoDefaultPopulate)
                    {
                        var sw = new Stopwatch();
                        sw.Start();
                        _isLoaded = true;
                        await _vm.Refresh();
                        Rebind();
                    }

                    GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
                }

                // Non-playlist types reach this point without refreshing the view model; they only
                // rebind to the current tracks and reapply sorting.
                RadGridView.ItemsSource = _vm.Tracks;

                if (GeneralAppHelpers.ApplyColumnSortingForView(RadGridView))
                    Rebind();
            }
        }
        catch (Exception ex)
        {
            ServiceLocator.Instance.Log.Error($"Could not load {nameof(TracksPageUserControl)}.", ex);
            MessageBox.Show("Oops! An error occurred when opening the tracks view.");
        }
    }

    /// <summary>
    /// A forced hide wins over the ShowAdvancedFilters setting. Otherwise the setting alone decides
    /// whether the advanced filter and its apply button show.
    /// </summary>
    private void HideShowFilter()
    {
        if (_filterForceHidden)
        {
            FilterControl.Visibility = Visibility.Collapsed;
            ApplyButton.Visibility = Visibility.Collapsed;
        }
        else
        {
            if (HeliumGlobal.Instance.ShowAdvancedFilters)
            {
                FilterControl.Visibility = Visibility.Visible;
                ApplyButton.Visibility = Visibility.Visible;
            }
            else
            {
                FilterControl.Visibility = Visibility.Collapsed;
                ApplyButton.Visibility = Visibility.Collapsed;
            }
        }
    }

    /// <summary>
    /// Does nothing when no album is selected.
    /// </summary>
    private void AlbumOnMouseDoubleClick(object sender, RoutedEventArgs e)
    {
        if (_albumVm.SelectedAlbum != null)
            GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(_albumVm.SelectedAlbum.AlbumId);
    }

    #region Drag & Drop

    /// <summary>
    /// Loads the selected album's tracks from the business layer. A drag starts only when the album
    /// has at least one track, and the album name with artist is passed along with the tracks.
    /// </summary>
    private void OnDragInit(object sender, Telerik.Windows.DragDrop.DragInitializeEventArgs e)
    {
        IAlbumViewBusiness albumViewBusiness = ServiceLocator.Instance.AlbumViewBusiness;
        if (_albumVm.SelectedAlbum != null)
        {
            var tracksForAlbum = albumViewBusiness.GetTracksForAlbum(_albumVm.SelectedAlbum.AlbumId);
            if (tracksForAlbum is { Count: > 0 })
            {
                GeneralAppHelpers.OnDragInit(e, tracksForAlbum.ToList(), _albumVm.SelectedAlbum.AlbumNameWithArtist);
            }
        }
    }

    private void OnGiveFeedback(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs e)
    {
        GeneralAppHelpers.OnGiveFeedback(e);
    }
    #endregion

    #region shortcut keys

    /// <summary>
    /// The same key commands go to different actions depending on which control has the keys. The
    /// grid runs track commands, including add-to-playlist, properties and add-to-last. The album
    /// list runs album commands, including picture change and download. The album-details view
    /// binds its own set.
    /// </summary>
    private void BindShortCuts()
    {
        Dictionary<AvailableKeyCommands, RelayCommand> commands = new Dictionary<AvailableKeyCommands, RelayCommand>()
        {
            { AvailableKeyCommands.TagEditor , _vm.TeCommand},
            { AvailableKeyCommands.AutoTagEditor , _vm.AteCommand},
            { AvailableKeyCommands.DefaultTagEditor , _vm.DefaultTagEditorCommand},
            { AvailableKeyCommands.PlayNow , _vm.PlayNowCommand},
            { AvailableKeyCommands.EnqueueNext , _vm.EnqueueNextCommand},
            { AvailableKeyCommands.EnqueueLast , _vm.EnqueueLastCommand},
            { AvailableKeyCommands.AddToPlaylistCommand , _vm.AddToPlaylistCommand},
            { AvailableKeyCommands.TrackProperties , _vm.PropertiesCommand},
            { AvailableKeyCommands.AddToLast , _vm.AddToLastPlaylistCommand },
        };

        KeyMapper.MapCommandToKeys(RadGridView, commands);

        //Albums
        commands = new Dictionary<AvailableKeyCommands, RelayCommand>()
        {
            { AvailableKeyCommands.TagEditor , _albumVm.TagEditorCommand},
            { AvailableKeyCommands.AutoTagEditor , _albumVm.AteCommand},
            { AvailableKeyCommands.DefaultTagEditor , _albumVm.DefaultTagEditorCommand},
            { AvailableKeyCommands.PlayNow , _albumVm.PlayCommand},
            { AvailableKeyCommands.EnqueueNext , _albumVm.EnqueueNextCommand},
            { AvailableKeyCommands.EnqueueLast , _albumVm.EnqueueLastCommand},
            { AvailableKeyCommands.PictureChange , _albumVm.ChangeSelectedPictureCommand},
            { AvailableKeyCommands.PictureDownload , _albumVm.DownloadSelectedAlbumPictureCommand},
        };

        KeyMapper.MapCommandToKeys(AlbumsListBox, commands);
        AlbumDetailsView.BindShortcuts();
    }
    #endregion
    /// <summary>
    /// Passes straight through to the view model's flag.
    /// </summary>
    public bool ViewHasSimpleFilter
    {
        get => _vm.ViewHasSimpleFilter;
        set => _vm.ViewHasSimpleFilter = value;
    }

    #region Filter with simple filter control

    /// <summary>
    /// Clearing _filterForceHidden lets later HideShowFilter calls follow the ShowAdvancedFilters
    /// setting again.
    /// </summary>
    public void ShowFilter()
    {
        _filterForceHidden = false;
        FilterPanel.Visibility = Visibility.Visible;
        FilterSplitter.Visibility = Visibility.Visible;

        if (HeliumGlobal.Instance.ShowAdvancedFilters)
        {
            FilterControl.Visibility = Visibility.Visible;
            ApplyButton.Visibility = Visibility.Visible;
        }
        else
        {
            FilterControl.Visibility = Visibility.Collapsed;
            ApplyButton.Visibility = Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Sets the force-hidden flag so HideShowFilter keeps the advanced filter collapsed. With
    /// removeMargin, the outer margins are also set to zero.
    /// </summary>
    public void HideFilter(bool removeMargin = false)
    {
        _filterForceHidden = true;
        FilterPanel.Visibility = Visibility.Collapsed;
        FilterSplitter.Visibility = Visibility.Collapsed;

        if (removeMargin)
        {
            Root.Margin = new Thickness(0);
            InnerGrid.Margin = new Thickness(0);
        }

        FilterControl.Visibility = Visibility.Collapsed;
    }

    #endregion
    /// <summary>
    /// Runs only while the mode switcher is visible. It maps the stored global TrackListMode to the
    /// switcher's mode and then shows the matching view. A stored value outside the three cases
    /// leaves the switcher's current mode unchanged. Any mode other than track or album view shows
    /// album details.
    /// </summary>
    private async Task RestoreTracklistModeAsync()
    {
        if (TrackListModeUserControl.Visibility == Visibility.Visible)
        {
            switch ((TrackViewModes)HeliumGlobal.Instance.TrackListMode)
            {
                case TrackViewModes.TrackDetails:
                    TrackListModeUserControl.SetMode(TracklistViewModes.TrackView);
                    break;
                case TrackViewModes.Albums:
                    TrackListModeUserControl.SetMode(TracklistViewModes.AlbumView);
                    break;
                case TrackViewModes.AlbumDetails:
                    TrackListModeUserControl.SetMode(TracklistViewModes.AlbumDetailsView);
                    break;
            }

            if (TrackListModeUserControl.ViewMode == TracklistViewModes.TrackView)
            {
                ShowTrackDetails();
            }
            else if (TrackListModeUserControl.ViewMode == TracklistViewModes.AlbumView)
            {
                await ShowAlbumView();
            }
            else
            {
                await ShowAlbumDetails();
            }
        }
    }

    #region Track View & Filter
    /// <summary>
    /// With the default hideButtons = true the mode switcher is collapsed before
    /// RestoreTracklistModeAsync runs, so that restore does nothing and the stored mode is not
    /// applied.
    /// </summary>
    public async Task AdjustFilterForTrackViewsAsync(bool hideButtons = true)
    {
        Root.Margin = new Thickness(0);
        InnerGrid.Margin = new Thickness(0);

        FilterPanel.Margin = new Thickness(8, 0, 0, 4);
        GenreCombobox.Visibility = Visibility.Collapsed;

        if (hideButtons)
        {
            TrackListModeUserControl.Visibility = Visibility.Collapsed;
        }

        await RestoreTracklistModeAsync();
    }

    /// <summary>
    /// The switcher is made visible first, so the restore call that follows applies the stored
    /// track-list mode.
    /// </summary>
    public async Task SetMusicExplorerModeAsync()
    {
        FilterPanel.Margin = new Thickness(0, 0, 0, 0);
        TrackListModeUserControl.Visibility = Visibility.Visible;
        AddToPlaylistMenuItem.Visibility = Visibility.Visible;
        GenreCombobox.Visibility = Visibility.Collapsed;
        TracklistType = TracklistType.MusicExplorer;

        Root.Margin = new Thickness(0);
        InnerGrid.Margin = new Thickness(0);
        await RestoreTracklistModeAsync();
    }

    /// <summary>
    /// Always forces the plain track view, whatever mode is stored. It hides the filter panel and
    /// splitter and shifts the grid 5 units left.
    /// </summary>
    public void SetAlbumDetailsMode()
    {
        FilterPanel.Margin = new Thickness(0);
        TrackListModeUserControl.Visibility = Visibility.Visible;
        AddToPlaylistMenuItem.Visibility = Visibility.Visible;
        GenreCombobox.Visibility = Visibility.Collapsed;
        FilterPanel.Visibility = Visibility.Collapsed;
        TracklistType = TracklistType.AlbumDetails;
        Root.Margin = new Thickness(0);
        RadGridView.Margin = new Thickness(-5, 0, 0, 0);
        InnerGrid.Margin = new Thickness(0);
        FilterSplitter.Visibility = Visibility.Collapsed;
        TrackListModeUserControl.SetMode(TracklistViewModes.TrackView);
        ShowTrackDetails();
        ToggleBackingPanel(true);
    }

    /// <summary>
    /// Turns on dropping onto the grid, then hides the mode switcher through the default
    /// hideButtons, so playlists always stay in the current view.
    /// </summary>
    public async Task SetPlaylistModeAsync()
    {
        AddToPlaylistMenuItem.Visibility = Visibility.Visible;
        TracklistType = TracklistType.Playlist;
        RadGridView.AllowDrop = true;
        Root.Margin = new Thickness(0);
        InnerGrid.Margin = new Thickness(0);
        await AdjustFilterForTrackViewsAsync();
    }

    /// <summary>
    /// Clears both each column's sorting state and the grid's sort descriptors, so the header
    /// indicators and the applied sort agree.
    /// </summary>
    public void ClearSortDescriptions()
    {
        foreach (var c in RadGridView.Columns)
        {
            c.SortingState = SortingState.None;
        }
        RadGridView.SortDescriptors.Clear();
    }

    /// <summary>
    /// Clearing _isLoaded sends the next Loaded event down the full path, which refreshes the view
    /// model again in playlist mode unless NoDefaultPopulate is set.
    /// </summary>
    public void SetNeedsRefresh()
    {
        _isLoaded = false;
    }

    #endregion

    #region IStatusbar

    /// <summary>
    /// Returns 0 while the view model or its track list is null, so the status bar can ask before
    /// loading ends.
    /// </summary>
    public int NumberOfTracks
    {
        get
        {
            if (_vm == null || _vm.Tracks == null)
                return 0;
            return _vm.Tracks.Count;
        }
    }

    public int NumberOfAlbums
    {
        get
        {
            if (_albumVm == null || _albumVm.Albums == null)
                return 0;

            return _albumVm.Albums.Count;
        }
    }
    #endregion

    public void SetIsBusy(bool isBusy)
    {
        _vm.IsBusy = isBusy;
    }

    /// <summary>
    /// Rebind is called with its defaults, so rows are renumbered and the selection is cleared
    /// after the reload.
    /// </summary>
    public async Task RefreshDataHard()
    {
        await _vm.Refresh();
        Rebind();
    }

    /// <summary>
    /// Setting the source to null first makes the grid drop and read the collection again, even
    /// when _vm.Tracks is the same instance.
    /// </summary>
    public void RebindHard()
    {
        RadGridView.ItemsSource = null;
        RadGridView.ItemsSource = _vm.Tracks;
    }

    /// <summary>
    /// With reindex set, each track gets its position in the grid's displayed order. For example,
    /// three visible rows sorted by title get Index 0, 1 and 2, whatever their order in _vm.Tracks.
    /// The active track id is then copied from the global state. The selection clear and grid
    /// rebind run through the dispatcher's synchronous Invoke, so the caller waits for them.
    /// </summary>
    public void Rebind(bool reindex = true, bool clear = true)
    {
        if (RadGridView == null)
            return;

        if (reindex && RadGridView.Items != null && RadGridView.Items.Count > 0)
        {
            var i = 0;
            foreach (var track in RadGridView.Items.Cast<HeliumTrack>())
            {
                track.Index = i++;
            }
        }

        _vm.ActiveTrackId = HeliumGlobal.Instance.ActiveTrackId;

        GeneralAppHelpers.CurrentDispatcher.Invoke(() =>
        {
            // When clear is true, the selected tracks are cleared and the quick-tag control is
            // disabled, since nothing remains selected for it to edit.
            if (clear)
            {
                if (_vm?.SelectedTracks != null)
                {
                    _vm.SelectedTracks.Clear();
                    QuickTagUserControl?.EnableControl(false);
                }
            }

            RadGridView?.Rebind();
            GeneralAppHelpers.GetMainWindow?.UpdateStatusBar();
        });
    }

    #region Filter
    /// <summary>
    /// The timer is stopped, so each pause in typing handles the text once. Empty text clears
    /// everything through ResetFilter. Text of 1 to 3 characters is ignored: "abc" does nothing and
    /// "abcd" filters. When web radio is active, its channels are filtered instead of tracks.
    /// </summary>
    private void OnTextFilterTimerTick(object sender, EventArgs e)
    {
        _filterTimer.Stop();
        if (FilterTextBox.Text == string.Empty)
        {
            _vm.FilterString = string.Empty;
            //This is needed to refresh the track-list
            ResetFilter();
            return;
        }

        // An early return here leaves _vm.FilterString at its previous value, so the last filter
        // stays in effect.
        if (FilterTextBox.Text.Length <= 3) return;
        _vm.FilterString = FilterTextBox.Text;
        if (WebRadioActive)
        {
            FilterWebRadioChannels();
            return;
        }
        RefreshWithFilter();
    }

    /// <summary>
    /// Each keystroke restarts the timer, so the tick fires only after typing stops for one full
    /// interval.
    /// </summary>
    private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        _filterTimer.Stop();
        _filterTimer.Start();
    }

    public void SetHasFilter(bool value)
    {
        _vm.FilterActive = value;
    }

    /// <summary>
    /// The mode chooses the refresh. Track details filter the view model, album mode filters
    /// albums, and album details filter tracks and then fill the details view. That fill works on a
    /// copy of the list taken when this call runs, on the thread pool, and is not awaited, so the
    /// status bar updates before it finishes.
    /// </summary>
    public void RefreshWithFilter()
    {
        if (_vm.TrackViewMode == TrackViewModes.TrackDetails)
        {
            _vm.RefreshWithFilter();
        }
        else if (_vm.TrackViewMode == TrackViewModes.Albums)
        {
            RefreshWithFilterAlbums();
        }
        else if (_vm.TrackViewMode == TrackViewModes.AlbumDetails)
        {
            _vm.RefreshWithFilter();
            Task.Run(async () => await AlbumDetailsView.Populate(_vm.Tracks.ToList()));
        }

        GeneralAppHelpers.GetMainWindow.UpdateStatusBar();
    }

    /// <summary>
    /// Resets rating, favourite and rating filter, and sets the genre back to the first entry.
    /// AvoidRefresh is true while the genre and text are reset and false again before the one
    /// explicit RefreshWithFilter call.
    /// </summary>
    public void ResetFilter()
    {
        Rating.Value = 0;
        _vm.IsFavourite = false;
        _vm.RatingFilter = 0;
        _vm.AvoidRefresh = true;
        if (_vm.Genres != null)
            _vm.SelectedGenre = _vm.Genres[0];

        FilterTextBox.Text = string.Empty;
        _vm.AvoidRefresh = false;
        _vm.RefreshWithFilter();

        // Albums are filtered again only while the tracks view is the active view.
        if (GeneralAppHelpers.ActiveViewType == ViewTypes.Tracks)
            _albumVm.RefreshWithFilterSimilar();

        Rebind();

        // Sorting is restored after Rebind has renumbered the rows.
        RestoreSorting();

        // In album-details mode the tracks are filtered once more and the details view is refilled
        // from a copy of the result.
        if (_vm.TrackViewMode == TrackViewModes.AlbumDetails)
        {
            _vm.RefreshWithFilter();
            Task.Run(async () => await AlbumDetailsView.Populate(_vm.Tracks.ToList()));
        }
    }
    #endregion
    
    /// <summary>
    /// Does nothing while a cell is being edited, or when the row belongs to another grid. In
    /// single-track mode only the clicked track is queued. Otherwise the clicked row and every row
    /// below it are queued, unless more than 100 rows remain. For example, with 250 rows, a click
    /// on index 200 queues rows 200 to 249, while a click on index 100 leaves 150 rows and queues
    /// only that one track.
    /// </summary>
    private void OnMouseDoubleClick(object sender, RoutedEventArgs e)
    {
        if (_vm.IsEditing)
            return;

        var sw = new Stopwatch();
        sw.Start();
        var tempRow = (GridViewRow)sender;
        var grid = (RadGridView)tempRow.GridViewDataControl;

        if (grid == null || !grid.Equals(RadGridView))
        {
            return;
        }

        var selectedTrack = (HeliumTrack)RadGridView.SelectedItem;

        //In Excel style editing, the SelectedItem is null after the first double-click ...
        if (_vm.IsEditing)
        {
            selectedTrack = (HeliumTrack)RadGridView.SelectedCells.First()?.Item;
        }

        // If the single-track path throws, the warning is logged and the method goes on to the
        // range path below, because the catch does not return.
        if (HeliumGlobal.Instance.AddSingleTrackOnDoubleClick)
        {
            try
            {
                if (!RadGridView.SelectedItems.Cast<object>().Any())
                    return;

                if (RadGridView.SelectedCells.First() == null)
                    return;

                selectedTrack = (HeliumTrack)RadGridView.SelectedCells.First()?.Item;
                if (selectedTrack == null)
                    return;

                if (HeliumGlobal.Instance.ClearPlayQueueOnDoubleClick)
                {
                    GeneralAppHelpers.GetMainWindow.ClearPlayQueue();
                }

                var pq = ServiceLocator.Instance.PlayQueueBusiness;

                List<HeliumTrack> trackList = new List<HeliumTrack>() { selectedTrack };

                if (!trackList.Any())
                    return;

                // The queue is filled first, listeners are told to refresh the play queue, and
                // then the queue's ActiveTrack is played.
                pq.EnqueueAndPlay(trackList);
                EventBroadcaster.Instance.BroadcastEvent(EventTypes.RefreshPlayQueueIfActive);
                BassPlayer.Instance.PlayFile(pq.ActiveTrack);

                // No renumbering, since the rows are unchanged, but the selection is cleared.
                Rebind(false);
                return;
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.Log.Warning(
                    $"{nameof(TracksPageUserControl)}:{nameof(OnMouseDoubleClick)}(Single): {ex.Message}, mode:{HeliumGlobal.Instance.AddSingleTrackOnDoubleClick} st:{ex.StackTrace}");
            }
        }

        if (selectedTrack != null)
        {
            try
            {
                // The index is taken in the displayed order, so the current sort decides which
                // tracks follow the clicked one.
                var selectedIndex = RadGridView.Items.IndexOf(selectedTrack);

                List<HeliumTrack> trackList = new List<HeliumTrack>();

                // The count includes the clicked row: 101 remaining rows queue one track, while
                // 100 queue all of them.
                if (RadGridView.Items.Count - selectedIndex > 100)
                {
                    trackList.Add((HeliumTrack)RadGridView.Items[selectedIndex]);
                }
                else
                {
                    for (int i = selectedIndex; i < RadGridView.Items.Count; i++)
                    {
                        trackList.Add((HeliumTrack)RadGridView.Items[i]);
                    }
                }

                if (HeliumGlobal.Instance.ClearPlayQueueOnDoubleClick)
                {
                    GeneralAppHelpers.GetMainWindow.ClearPlayQueue();
                }

                var pq = ServiceLocator.Instance.PlayQueueBusiness;

                sw.Restart();
                pq.EnqueueAndPlay(trackList);

                sw.Restart();
                EventBroadcaster.Instance.BroadcastEvent(EventTypes.RefreshPlayQueueIfActive);

                sw.Restart();

                BassPlayer.Instance.PlayFile(pq.ActiveTrack);
                // Keeps both the row numbers and the selection after playback starts.
                Rebind(false, false);
                sw.Restart();
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.Log.Warning(
                    $"{nameof(TracksPageUserControl)}:{nameof(OnMouseDoubleClick)}: {ex.Message}, st:{ex.StackTrace}");
            }
        }
    }

    /// <summary>
    /// Marking the view as loaded here makes the first playlist-mode Loaded event skip its own
    /// default refresh.
    /// </summary>
    public async Task InitViewAsync()
    {
        using (DebugTimer.Start())
        {
            await _vm.RefreshStartupAsync();
            _isLoaded = true;
            Rebind();
        }
    }

    /// <summary>
    /// Sets the headers of columns whose unique names are Custom1 to Custom10 to the configured
    /// custom field names. Other columns keep their headers.
    /// </summary>
    private void UpdateColumnNames()
    {
        foreach (var c in RadGridView.Columns)
        {
            if (c.UniqueName == "Custom1")
            {
                c.Header = HeliumGlobal.Instance.CustomFieldName1;
            }
            else if (c.UniqueName == "Custom2")
            {
                c.Header = HeliumGlobal.Instance.CustomFieldName2;
            }
            else if (c.UniqueName == "Custom3")
            {
                c.Header = HeliumGlobal.Instance.CustomFieldName3;
            }
            else if (c.UniqueName == "Custom4")
            {
                c.Header = HeliumGlobal.Instance.CustomFieldName4;
            }
            else if (c.UniqueName == "Custom5")
            {
                c.Header = HeliumGlobal.Instance.CustomFieldName5;
            }
            else if (c.UniqueName == "Custom6")
            {
                c.Header = HeliumGlobal.Instance.CustomFieldName6;
            }
            else if (c.UniqueName == "Custom7")
            {
                c.Header = HeliumGlobal.Instance.CustomFieldName7;
            }
            else if (c.UniqueName == "Custom8")
            {
                c.Header = HeliumGlobal.Instance.CustomFieldName8;
            }
            else if (c.UniqueName == "Custom9")
            {
                c.Header = HeliumGlobal.Instance.CustomFieldName9;
            }
            else if (c.UniqueName == "Custom10")
            {
                c.Header = HeliumGlobal.Instance.CustomFieldName10;
            }
        }
    }

    /// <summary>
    /// Reloads the view model without rebinding the grid or renumbering rows.
    /// </summary>
    public async Task GlobalRefresh()
    {
        await _vm.Refresh();
    }

    public void SetIsDirty()
    {
        _vm.IsDirty = true;
    }

    /// <summary>
    /// The selected tracks are remembered by full file name, not by track object, before the items
    /// are reloaded from cache and the grid is bound and refreshed again.
    /// </summary>
    public void RefreshItems()
    {
        _selectedItems = RadGridView.SelectedItems.Cast<object>().Select(x => ((HeliumTrack)x).FullFilename).ToList();
        _vm.RefreshItemsFromCache();
        RadGridView.ItemsSource = _vm.Tracks;
        RadGridView.Items.Refresh();
        if (GeneralAppHelpers.ApplyColumnSortingForView(RadGridView))
            Rebind();
    }

    /// <summary>
    /// Does nothing outside album mode or when no album has the given id.
    /// </summary>
    public void AlbumCollectionChangedUpdateIdOnly(int albumId)
    {
        if (_vm.TrackViewMode != TrackViewModes.Albums)
            return;

        var tempAlbum = _albumVm.Albums.FirstOrDefault(x => x.AlbumId == albumId);
        if (tempAlbum != null)
            tempAlbum.AlbumId = tempAlbum.AlbumId;
    }
}
