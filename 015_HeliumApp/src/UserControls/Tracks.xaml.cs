/*
 * Hosts a track list page that switches among a track grid, an album list, album details and a web
 * radio view, with an optional quick tag editor pane and a filter bar. The constructor builds the
 * TracksVm around this control and its grid, then wires the view model's callbacks and registers
 * the control with EventBroadcaster. BindEventsAndActions connects the grid, album list, rating
 * filter, keyboard commands and the saved filter file to the view model and to the page's refresh
 * methods. Rows get their double-click handler as the grid loads them and lose it when they are
 * unloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Helium.App.ViewModels;
using Helium.App.Classes;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Telerik.Windows.DragDrop;
using Telerik.Windows.Input.Touch;


namespace Helium.App.UserControls;

public partial class TracksPageUserControl : HelpBaseUserControl, IEventListener, ITracksPage, IMusicExplorerTrackList,
    IActiveView, IRefresh, ISelectFile, IStatusbar, IContentUnloader
{
    private bool _filterForceHidden;
    private bool _isLockMode;
    private bool _isLoaded;
    private int _storedAlbumId;
    private readonly TracksVm _vm;
    private readonly WebRadioViewModel _webradioVm = new WebRadioViewModel();
    /// <summary>
    /// Created in BindEventsAndActions with a 650 ms interval; its ticks go to
    /// OnTextFilterTimerTick.
    /// </summary>
    private DispatcherTimer? _filterTimer;
    private readonly AlbumViewModel _albumVm;
    private List<string> _selectedItems = [];
    private SortingState _currentSortingState;
    private Telerik.Windows.Controls.GridViewColumn? _currentSortingColumn;
    private readonly string _ownerKey;
    private TracklistType _tracklistType;
    private string _wrFilter = string.Empty;
    private bool _filterIsDirty;

    public TracksPageUserControl(string ownerKey)
    {
        InitializeComponent();

        _ownerKey = ownerKey;

        // The using block times how long the view model takes to build and wire.
        using (var dt = DebugTimer.Start())
        {
            // The view model gets this control as its owner and the grid as its GridView before
            // any callback below is attached.
            _vm = new TracksVm(this)
            {
                GridView = RadGridView
            };

            _vm.SetAnimationState += _ => { };
            _albumVm = new AlbumViewModel();
            _vm.FocusGridViewAction += () =>
            {
                GeneralAppHelpers.CurrentDispatcher.Invoke(() => { SetFocusToListView(); });
            };
            // Tracks are restored before the filter is reapplied, so the refresh filters the
            // restored list rather than the edited one.
            _vm.DefaultCancelPlaylistChangesAction += () =>
            {
                _vm.RestoreTracks();
                _vm.RefreshWithFilter();
            };
            // Saves the playlist the view model holds as selected, found by its PlaylistId.
            _vm.DefaultSavePlaylistChangesAction += async () =>
            {
                await SavePlsAsync(_vm.SelectedPlaylist.PlaylistId);
            };
        }

        AlbumDetailsView.BindInterfaces(this);
        // Tracks removed in the album details view go through the view model, and the details view
        // is then repopulated from the view model's remaining tracks.
        AlbumDetailsView.RemoveTracksAction += tracks =>
        {
            _vm.InvokeRemoveTracks(tracks);
            _vm.RefreshAlbumDetailsAction.Invoke();
        };

        EventBroadcaster.Instance.RegisterListenter(this);
    }

    private bool _hasLoadedColumns { get; set; }
    private string? _loadedColumns { get; set; }

    public bool IsViewLoaded => _isLoaded;

    private NeonKeyboardCommandProvider KeyboardCommandProvider { get; set; }

    public IPlaylistTrackView PlaylistTrackView => _vm;
    public bool IsEmbeddedPls { get; set; }
    public bool ForceHideQuickEditor { get; set; }
    public void SetPlaylistActions(Action saveAction, Action cancelAction)
    {
        _vm.SavePlaylistChangesAction = saveAction;
        _vm.CancelPlaylistChangesAction = cancelAction;
    }

    public void SetSelectedPlaylist(HeliumPlaylist playlist)
    {
        _vm.SelectedPlaylist = playlist;
    }

    public void SetInternalId(string id)
    {
        _vm.SelectedInternalId = id;
    }

    public bool NoViewChangeEvent { get; set; }
    public TracklistType TracklistType
    {
        get => _tracklistType;
        // The value is kept here and copied to the view model, so both always hold the same list
        // type.
        set
        {
            _tracklistType = value;
            _vm.TracklistType = _tracklistType;
        }
    }

    public string? SelectFile(string defaultPath)
    {
        return SelectPictureFileHelper.SelectFile(defaultPath);
    }

    /// <summary>
    /// Collapses the quick tag pane and the splitter beside it by zeroing their widths and hiding
    /// them.
    /// </summary>
    public void UpdatePanels()
    {
        GridSplitter.Width = 0;
        QtColumnDef.Width = new GridLength(0);
        GridSplitter.Visibility = Visibility.Collapsed;
        LeftPane.Visibility = Visibility.Collapsed;
    }

    public void SetTransparentSelector()
    {
        // An alpha of 2 out of 255 leaves the background almost fully see-through; the row style
        // is then chosen by theme, dark unless UseLightTheme is set.
        InnerGrid.Background = new SolidColorBrush(Color.FromArgb(2, 30, 30, 30));
        var rowStyle = FindResource("TrackBackgroundSelectorBgDark") as StyleSelector;

        if (HeliumGlobal.Instance.UseLightTheme)
        {
            rowStyle = FindResource("TrackBackgroundSelectorBgLight") as StyleSelector;
        }

        RadGridView.RowStyleSelector = rowStyle;

        RadGridView.Background = new SolidColorBrush(Color.FromArgb(2, 30, 30, 30));
    }

    public void SetOpaqueSelector()
    {
        var rowStyle = FindResource("TrackBackgroundSelector") as StyleSelector;
        RadGridView.RowStyleSelector = rowStyle;

        RadGridView.Background = new SolidColorBrush(VisualStudio2013Palette.Palette.MainColor);
        InnerGrid.Background = new SolidColorBrush(VisualStudio2013Palette.Palette.MainColor);
    }

    /// <summary>
    /// Column filters appear only when the feature toggle is on and the app is a premium version;
    /// otherwise they stay off whatever is passed in.
    /// </summary>
    private void ShowColumnFilters(bool isVisible)
    {
        if (FeatureToggler.IsTrackFiltersEnabled && GeneralAppHelpers.IsPremiumVersion)
        {
            RadGridView.IsFilteringAllowed = isVisible;
        }
        else
        {
            RadGridView.IsFilteringAllowed = false;
        }
    }

    /// <summary>
    /// Both mode selectors share this handler; the chosen view mode is stored globally as an int
    /// and the status bar is then cleared.
    /// </summary>
    private async System.Threading.Tasks.Task HandleTrackListViewChange(TrackListModeUserControl control)
    {
        if (control.ViewMode == TracklistViewModes.TrackDetails)
        {
            ShowTrackDetails();
        }
        else if (control.ViewMode == TracklistViewModes.AlbumDetails)
        {
            await ShowAlbumDetails();
        }
        else
        {
            await ShowAlbumView();
        }

        HeliumGlobal.Instance.TrackListMode = (int)_vm.TrackViewMode;
        GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
    }

    /// <summary>
    /// KeyboardCommandProvider is only assigned further down in this method, so EditModeToggled
    /// must not fire before this method has finished.
    /// </summary>
    private void BindEventsAndActions()
    {
        RowReorderBehavior.SetIsEnabled(RadGridView, true);
        DataContext = _vm;
        TagToolsButton.DataContext = _vm;
        _vm.HyperlinksEnabled = !HeliumGlobal.Instance.DisableHyperlinksInTracklists;
        _vm.RebindAction += RebindHard;

        // Rebinds only when the view model has a track list, pointing the grid at that list again.
        _vm.RebindSoftAction += () =>
        {
            if (_vm.Tracks != null)
            {
                RadGridView.ItemsSource = _vm.Tracks;
                Rebind();
            }
        };

        _vm.RefreshAlbumsAction += RefreshWithFilterAlbums;
        _vm.RefreshAlbumDetailsAction += async () =>
        {
            await AlbumDetailsView.Populate(_vm.Tracks.ToList());
        };

        TrackListModeUserControl.ModeChanged += async (sender) =>
        {
            await HandleTrackListViewChange(sender);
        };

        BackingTrackListModeUserControl.ModeChanged += async (sender) =>
        {
            await HandleTrackListViewChange(sender);
        };

        _filterTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(650) };
        _filterTimer.Tick += OnTextFilterTimerTick;
        VisualStudio2013Palette.Palette.FontSize = StyleHelper.DefaultFontSize;
        // While editing, the Enter, Delete and F2 bindings are taken off the grid; when editing
        // ends, Enter plays, Delete and Shift+Delete remove tracks, and F2 renames the file.
        _vm.EditModeToggled += () =>
        {
            KeyboardCommandProvider.IsEditing = _vm.IsEditing;

            if (_vm.IsEditing)
            {
                TrackListHelpers.RemoveInputBinding(_vm.PlayNowCommand, RadGridView);
                TrackListHelpers.RemoveInputBinding(_vm.RemoveTracksCommand, RadGridView);
                TrackListHelpers.RemoveInputBinding(_vm.RemoveTracksCommand, RadGridView);
                TrackListHelpers.RemoveInputBinding(_vm.RenameFileCommand, RadGridView);
            }
            else
            {
                RadGridView.InputBindings.Add(new KeyBinding
                {
                    Key = Key.Enter,
                    Command = _vm.PlayNowCommand
                });

                RadGridView.InputBindings.Add(new KeyBinding
                {
                    Key = Key.Delete,
                    Command = _vm.RemoveTracksCommand
                });

                RadGridView.InputBindings.Add(new KeyBinding
                {
                    Key = Key.Delete,
                    Modifiers = ModifierKeys.Shift,
                    Command = _vm.RemoveTracksCommand
                });

                RadGridView.InputBindings.Add(new KeyBinding
                {
                    Key = Key.F2,
                    Command = _vm.RenameFileCommand
                });
            }
        };
        // The new rating becomes the view model's filter, and only the active view is refreshed:
        // the grid for tracks, the album list for albums, the details view for album details.
        Rating.OnRatingChanged += async (snd, args) =>
        {
            _vm.RatingFilter = Rating.Value;

            if (_vm.TrackViewMode == TrackViewModes.Tracks)
            {
                RadGridView.ItemsSource = _vm.Tracks;
                Rebind();
                return;
            }

            if (_vm.TrackViewMode == TrackViewModes.Albums)
            {
                RefreshWithFilterAlbums();
                return;
            }

            if (_vm.TrackViewMode == TrackViewModes.AlbumDetails)
            {
                await AlbumDetailsView.Populate(_vm.Tracks.ToList());
            }
        };

        KeyboardCommandProvider = new NeonKeyboardCommandProvider(RadGridView)
        {
            MoveUpCommand = _vm.MoveUpCommand,
            MoveDownCommand = _vm.MoveDownCommand,
            MoveFirstCommand = _vm.MoveFirstCommand,
            MoveLastCommand = _vm.MoveLastCommand,
            DeleteCommand = _vm.DeleteCommand
        };

        // The double-click handler is attached to the rows of this grid only, as they are loaded
        // and unloaded.
        RadGridView.RowLoaded -= OnGridRowLoaded;
        // Removing before adding keeps the handler from being attached twice when this method runs
        // again.
        RadGridView.RowLoaded += OnGridRowLoaded;
        RadGridView.RowUnloaded -= OnGridRowUnloaded;
        RadGridView.RowUnloaded += OnGridRowUnloaded;
        _albumVm.RedrawParentAction += (id) =>
        {
            AlbumsListBox.Items.Refresh();
        };
        // The album id is only stored here; selecting that album happens elsewhere.
        _albumVm.SelectAlbumByIdAction = (albumId) =>
        {
            _storedAlbumId = albumId;
        };
        AlbumsRoot.DataContext = _albumVm;
        WebradioRoot.DataContext = _webradioVm;
        DragDropManager.AddDragInitializeHandler(AlbumsListBox, OnDragInit);
        DragDropManager.AddGiveFeedbackHandler(AlbumsListBox, OnGiveFeedback);
        AlbumsListBox.AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(AlbumOnMouseDoubleClick));

        _vm.QuickTagUserControl = QuickTagUserControl;

        // For the similar tracks owner key, the quick tag pane is collapsed just as in
        // UpdatePanels; for every other key the editor is filled but starts disabled and hidden.
        if (_ownerKey != "TrackDetailsSimilarTracksPage"
            && _ownerKey != "TrackDetailsSimilarTracksPage")
        {
            QuickTagUserControl.Populate();
            QuickTagUserControl.EnableControl(false);
            ToggleQuickTagEditor(false);
        }
        else
        {
            GridSplitter.Width = 0;
            QtColumnDef.Width = new GridLength(0);
            GridSplitter.Visibility = Visibility.Collapsed;
            LeftPane.Visibility = Visibility.Collapsed;
        }

        // Maps the global font size offset to a row height, for example -2 gives 24 and 2 gives
        // 36; any other offset leaves the grid's current row height unchanged.
        switch (HeliumGlobal.Instance.FontSizeChange)
        {
            case -3: RadGridView.RowHeight = 20; break;
            case -2: RadGridView.RowHeight = 24; break;
            case 0: RadGridView.RowHeight = 32; break;
            case 2: RadGridView.RowHeight = 36; break;
            default: break;
        }

        _vm.UpdateItemSourceAction += () =>
        {
            RadGridView.Items.Refresh();
        };

        FilterControl.HorisontalFilterView = HorisontalFilterView.Tracks;
        // Saves the filter file, stores the filter as the global active track filter, then
        // refreshes; any exception shows a message instead of escaping the callback.
        FilterControl.ApplyFilterAction += (filter) =>
        {
            try
            {
                FilterControl.SaveFilter(TalrofenHelpers.TracksFilterFile);
                HeliumGlobal.Instance.ActiveTrackFilter = filter!;
                RefreshWithFilter();
            }
            catch (Exception)
            {
                MessageBoxWindow.ShowMessage("Could not apply filter. If this issue persists, please contact support.");
            }
        };

        // Resetting also saves the filter file and clears the global filter to empty before the
        // list is reset; unlike apply, it is not wrapped in a try block.
        FilterControl.ResetFilterAction += () =>
        {
            FilterControl.SaveFilter(TalrofenHelpers.TracksFilterFile);
            HeliumGlobal.Instance.ActiveTrackFilter = string.Empty;
            ResetFilter();
        };
        // The saved filter is loaded before the filter bar visibility and column filters are set
        // from it and from the global settings.
        FilterControl.LoadFilter(TalrofenHelpers.TracksFilterFile);
        HideShowFilter();
        ShowColumnFilters(HeliumGlobal.Instance.ShowColumnFilters);

        // Hybrid touch mode lets the grid take touch as well as mouse input.
        TouchManager.SetTouchMode(RadGridView, TouchMode.Hybrid);
    }

    private void OnGridRowLoaded(object? sender, RowLoadedEventArgs e)
    {
        if (e.Row is GridViewRow row)
        {
            // Rows are recycled, so the old handler is removed first to keep a reused row from
            // firing twice. A new delegate for the same method on the same instance still matches
            // the one added earlier.
            row.RemoveHandler(MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));
            row.AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));
        }
    }

    private void OnGridRowUnloaded(object? sender, RowUnloadedEventArgs e)
    {
        if (e.Row is GridViewRow row)
        {
            // Detaching on unload means a row outside the grid holds no double-click handler.
            row.RemoveHandler(MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));
        }
    }
}
