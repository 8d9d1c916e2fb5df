/*
 * Code-behind for the play queue view, tying a Telerik RadGridView to a PlayQueueVm and to the
 * player, event aggregator, play-queue business service and log taken from ServiceLocator in the
 * constructor. User actions such as double clicks, moving rows and keys go through the business
 * layer or the view model commands. They then call Rebind, which re-reads the visible row count
 * and row height and can centre the active track. Once SubscribeToEvents has been called,
 * application events refresh the view model and call Rebind, several of them through
 * InvokeOnUiThread. The interface members report the grid's selection, while album and artist
 * selections always come back empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Helium.App.Classes;
using Helium.App.Classes.BassHelpers;
using Helium.App.Features.ContextMenuDesigner;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Helium.Business.Interfaces;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;
using Phonix;
using Telerik.Windows;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Helium.Models;

namespace Helium.App.UserControls.Views;

public partial class PlayQueueUserControl : HelpBaseUserControl, IPlayqueuePage, Helium.App.Infrastructure.Interfaces.IActiveView, IEventAwareControl, IContentUnloader, IActiveVm, IStatusbar
{
    private readonly IBassPlayer _player;
    private readonly PlayQueueVm _vm;
    /// <summary>
    /// Row height and visible row count are re-read by Rebind, ScrollToActiveTrack and
    /// OnScrollToActivePlayQueueTrack; the count is the number of realized GridViewRow elements
    /// minus one.
    /// </summary>
    private double _rowHeight;
    private int _visibleRows;

    private IEventAggregator EventAggregator { get; }
    private IPlayQueueBusiness PlayQueueBusiness { get; }
    private IImLog Log { get; }
    public PlayQueueUserControl()
    {
        InitializeComponent();

        _player = ServiceLocator.Instance.BassPlayer;
        EventAggregator = ServiceLocator.Instance.EventAggregator;
        PlayQueueBusiness = ServiceLocator.Instance.PlayQueueBusiness;
        Log = ServiceLocator.Instance.Log;

        // Row drag reordering is switched on, with a callback that ignores the reordered paths.
        RowReorderBehavior.SetIsEnabled(RadGridView, true, paths =>
        {
        });

        // The view model gets this control as its page, plus callbacks for auto-sizing, centering
        // and filter toggling; auto-sizing runs only while the global AutoSizeColumns setting is
        // on.
        _vm = new PlayQueueVm(this)
        {
            AutoSizeAction = () =>
            {
                if (HeliumGlobal.Instance.AutoSizeColumns)
                {
                    _vm.AutoSizeColumnsCommand.Execute(null);
                }
            },
            CenterActiveTrackAction = ScrollToActiveTrack,
            ToggleColumnFiltersAction = ToggleTrackFilter
        };
        
        // A custom keyboard provider replaces the grid's default one, so Up, Down and Delete run
        // the view model's move and remove commands; the casts below depend on this assignment.
        RadGridView.KeyboardCommandProvider = new NeonKeyboardCommandProvider(RadGridView);
        AutomationManager.AutomationMode = AutomationMode.Disabled;
        ((NeonKeyboardCommandProvider)RadGridView.KeyboardCommandProvider).MoveUpCommand = _vm.MoveUpCommand;
        ((NeonKeyboardCommandProvider)RadGridView.KeyboardCommandProvider).MoveDownCommand = _vm.MoveDownCommand;

        ((NeonKeyboardCommandProvider)RadGridView.KeyboardCommandProvider).DeleteCommand = _vm.RemoveCommand;
        _vm.GridView = RadGridView;
        // OnDropOperationCompleted compares a drop's tag with this value, so only drops into this
        // grid save the queue.
        RadGridView.Tag = "PlayQueue";

        // Maps the font size offset to a row height, e.g. -2 gives 24 and 2 gives 36; any other
        // offset, such as 1, keeps the grid's current height.
        RadGridView.RowHeight = HeliumGlobal.Instance.FontSizeChange switch
        {
            -3 => 20,
            -2 => 24,
            0 => 32,
            2 => 36,
            _ => RadGridView.RowHeight
        };

        // Restores the filter row state from settings; ToggleTrackFilter writes it back.
        RadGridView.IsFilteringAllowed = HeliumGlobal.Instance.FilterColumnsInPq;

        DataContext = _vm;
        
        RadGridView.ShowToolTipOnTrimmedText = true;

        BindShortCuts();
        SearchBar.InitControl(CloseSearchAction, RadGridView);
        
        // A class handler fires for double clicks on every GridViewRow, not just this grid's rows,
        // so OnMouseDoubleClick checks which grid owns the row.
        EventManager.RegisterClassHandler(typeof(GridViewRow),
            MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));

        RebuildContextMenu();
    }

    /// <summary>
    /// Builds the menu from the play queue menu file and routes item clicks to the view model's
    /// MenuActionCommand; it runs again when PlayQueueContextMenuChangedEvent arrives.
    /// </summary>
    private void RebuildContextMenu()
    {
        var menu = ContextMenuBuilder.Build(
            TalrofenHelpers.PlayQueueContextMenuFile,
            _vm.MenuActionCommand, 
            ContextMenuTypes.Playqueue,
            PlayQueueMenuOpeningAction
        );
          
        RadContextMenu.SetContextMenu(RadGridView, menu);
    }
    
    private void PlayQueueMenuOpeningAction(RadContextMenu menu)
    {
    }
    
    private void CloseSearchAction()
    {
        SearchBar.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// The constructor does not call this, so none of the handlers below run until it has been
    /// called.
    /// </summary>
    public void SubscribeToEvents()
    {
        EventAggregator.Subscribe<ScrollToActivePlayQueueTrackEvent>(OnScrollToActivePlayQueueTrack);
        EventAggregator.Subscribe<RefreshPlayqueueEvent>(OnRefreshPlayqueue);
        EventAggregator.Subscribe<RatingChangedEvent>(OnRatingChanged);
        EventAggregator.Subscribe<PlaycounterUpdatedEvent>(OnPlaycounterUpdated);
        EventAggregator.Subscribe<DropOperationCompletedEvent>(OnDropOperationCompleted);
        EventAggregator.Subscribe<OptionsUpdatedEvent>(OnOptionsUpdated);
        EventAggregator.Subscribe<TrackFavouriteChangedEvent>(OnFavouriteChanged);
        EventAggregator.Subscribe<FilesTaggedEvent>(OnFilesTagged);
        EventAggregator.Subscribe<PlayQueueContextMenuChangedEvent>(OnPlayQueueContextMenuChanged);
    }

    public string SelectedFolder => string.Empty;

    private void BindShortCuts()
    {
        // Clearing first keeps bindings from piling up when OnOptionsUpdated binds the shortcuts
        // again.
        RadGridView.InputBindings.Clear();
        _vm.BindShortcuts(RadGridView);
    }

    public void UpdatePlayQueueAfterTrackChange()
    {
        _vm.AutoAdjustTracks();
        Rebind();
    }

    /// <summary>
    /// Despite its name, this rebinds no data: it re-reads row metrics and centres the active track
    /// when the setting is on.
    /// </summary>
    public void Rebind()
    {
        _visibleRows = RadGridView.ChildrenOfType<GridViewRow>().Count() - 1;
        _rowHeight = RadGridView.RowHeight;

        if (HeliumGlobal.Instance.CenterActiveTrackInPlayQueue)
        {
            ScrollToActiveTrack();
        }
    }

    public void ClearPlayQueue()
    {
        _vm.RemoveAllCommand.Execute(null);
    }

    /// <summary>
    /// Columns are loaded before the refresh. When the queue is not docked, it becomes the active
    /// view, which OnMouseDoubleClick and OnRefreshPlayqueue check.
    /// </summary>
    private void PlayQueuePage_OnLoaded(object sender, RoutedEventArgs e)
    {
        _vm.LoadColumns();

        if (!HeliumGlobal.Instance.PlayQueueIsDocked)
        {
            GlobalViewStates.ActiveViewType = ViewTypes.PlayQueue;
        }

        EventAggregator.Publish(new ViewChangedEvent());
        _vm.Refresh();
        GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
    }

    public void PlayTrackByIndex(int index)
    {
        PlayQueueBusiness.SetActivePlayQueueIndex(index);
        _player.PlayTrack(PlayQueueBusiness.ActiveTrack);
        Rebind();
    }

    private void OnMouseDoubleClick(object sender, RoutedEventArgs e)
    {
        // When UnlockPartymode returns false, the double click does nothing.
        if (!GeneralAppHelpers.UnlockPartymode()) return;
        var g = (RadGridView)((GridViewRow)sender).GridViewDataControl;
        if (g != null && !g.Equals(RadGridView))
        {
            return;
        }

        // An undocked queue ignores double clicks while another view is active.
        if (!HeliumGlobal.Instance.PlayQueueIsDocked &&
            GlobalViewStates.ActiveViewType != ViewTypes.PlayQueue)
        {
            return;
        }

        // The grid's selected item is used rather than the clicked row. Its PlayQueueIndex becomes
        // the active index, and the business layer then supplies the track to play.
        var track = (HeliumTrack)RadGridView.SelectedItem;
        if (track != null)
        {
            PlayQueueBusiness.SetActivePlayQueueIndex(track.PlayQueueIndex);
            _player.PlayTrack(PlayQueueBusiness.ActiveTrack);
            Rebind();
        }
    }

    /// <summary>
    /// Collects the selected positions for the move and their UniqueIds for reselection. For
    /// example, selected rows 3 and 5 pass [3, 5] to MoveItemsUp, and afterwards both tracks are
    /// found again by id and added to the selection.
    /// </summary>
    public void MoveSelectedUp()
    {
        if (!GeneralAppHelpers.UnlockPartymode()) return;
        var selectedIndexes = new List<int>();
        var uniqueIds = new List<Guid>();
        foreach (HeliumTrack track in RadGridView.SelectedItems)
        {
            selectedIndexes.Add(_vm.Tracks.IndexOf(track));
            uniqueIds.Add(track.UniqueId);
        }

        _vm.MoveItemsUp(selectedIndexes);
        Rebind();

        foreach (var n in uniqueIds)
        {
            var track = _vm.Tracks.FirstOrDefault(x => x.UniqueId.Equals(n));
            RadGridView.SelectedItems.Add(track);
        }

        RadGridView.Focus();
    }

    /// <summary>
    /// Same steps as MoveSelectedUp, but moves the tracks down with MoveItemsDown.
    /// </summary>
    public void MoveSelectedDown()
    {
        if (!GeneralAppHelpers.UnlockPartymode()) return;
        var selectedIndexes = new List<int>();
        var uniqueIds = new List<Guid>();
        foreach (HeliumTrack track in RadGridView.SelectedItems)
        {
            selectedIndexes.Add(_vm.Tracks.IndexOf(track));
            uniqueIds.Add(track.UniqueId);
        }

        _vm.MoveItemsDown(selectedIndexes);
        Rebind();

        foreach (var n in uniqueIds)
        {
            var track = _vm.Tracks.FirstOrDefault(x => x.UniqueId.Equals(n));
            RadGridView.SelectedItems.Add(track);
        }

        RadGridView.Focus();
    }

    private void RadContextMenu_OnInitialized(object sender, EventArgs e)
    {
        GeneralAppHelpers.TranslateContextMenu((RadContextMenu)sender, null);
    }

    /// <summary>
    /// Places the active row a few rows below the top using integer maths. With 12 realized rows,
    /// visible rows is 11, 11 / 2 is 5, and subtracting one gives 4. At row height 32 and index 40,
    /// the offset is 32*40 - 4*32 = 1152. When no rows are realized, it scrolls straight to index
    /// times height and calls ScrollIndexIntoView.
    /// </summary>
    private void ScrollToActiveTrack()
    {
        _visibleRows = RadGridView.ChildrenOfType<GridViewRow>().Count() - 1;
        _rowHeight = RadGridView.RowHeight;
        var scrollView = RadGridView.ChildrenOfType<ScrollViewer>().FirstOrDefault();

        var index = PlayQueueBusiness.ActivePlayQueueIndex;

        if (_visibleRows <= 0 && scrollView is not null)
        {
            scrollView.ScrollToVerticalOffset(_rowHeight * index);
            RadGridView.ScrollIndexIntoView(index);
            return;
        }

        var correctionFactor = _visibleRows / 2;
        correctionFactor--;
        
        scrollView?.ScrollToVerticalOffset(_rowHeight * index - correctionFactor * _rowHeight);
    }

    private void RadGridView_OnLayoutUpdated(object sender, EventArgs e)
    {
        
    }

    public void ReloadColumns()
    {
        _vm.LoadColumns();
    }

    #region Properties IPlayqueuePage

    /// <summary>
    /// Returns an empty string when nothing is selected.
    /// </summary>
    public string SelectedFile => RadGridView.SelectedItem == null ? string.Empty : ((HeliumTrack)RadGridView.SelectedItem).FullFilename;

    /// <summary>
    /// Finishes synchronously, since awaiting Task.CompletedTask only satisfies the async
    /// signature. Each selected track adds its full filename and DetailId.
    /// </summary>
    public async Task<IMFileList> SelectedFilesAsync()
    {
        var fl = new IMFileList();
        foreach (HeliumTrack c in RadGridView.SelectedItems)
        {
            fl.AddItem(c.FullFilename, c.DetailId);
        }

        await Task.CompletedTask;
        return fl;
    }

    public async Task<int> SelectedFilesCountAsync()
    {
        await Task.CompletedTask;
        return RadGridView.SelectedItems.Count;
    }

    public void SyncSongPositionBar()
    {
    }

    public async Task<bool> ViewHasFilesAsync()
    {
        await Task.CompletedTask;
        // True when the grid holds at least one item.
        return RadGridView.Items.Count > 0;
    }

    /// <summary>
    /// If nothing is selected, selects everything first, so later selection queries cover the whole
    /// queue.
    /// </summary>
    public async Task SelectAllFilesIfNoneSelectedAsync()
    {
        if (RadGridView.SelectedItems.Count == 0)
        {
            RadGridView.SelectAll();
        }

        await Task.CompletedTask;
    }

    public void ToggleMultiselect()
    {
    }

    #region Neon

    /// <summary>
    /// Copies the current selection into a new list on each read.
    /// </summary>
    public IEnumerable<INeonTrack> SelectedNeonTracks
    {
        get
        {
            var list = new List<INeonTrack>();
            foreach (HeliumTrack t in RadGridView.SelectedItems)
            {
                list.Add(t);
            }

            return list;
        }
    }

    /// <summary>
    /// This view never reports album or artist selections.
    /// </summary>
    public IEnumerable<INeonAlbum> SelectedNeonAlbums => new List<HeliumAlbum>();
    public IEnumerable<INeonArtist> SelectedNeonArtists => new List<HeliumArtist>();
    public INeonAlbum SelectedAlbum { get; }


    #endregion

    #region Neon 2

    public RelayCommand ActiveExecScriptCommand { get; }
    public RelayCommand ActiveSetReleaseTypeCommand { get; }
    public IMFileList AllFilesInView { get; }

    #endregion

    public void InvokeSelectColumns()
    {
        _vm.SelectColumnsCommand.Execute(null);
    }

    public void InvokeAutoSize()
    {
        _vm.AutoSizeColumnsCommand.Execute(null);
    }

    /// <summary>
    /// Flips the filter row and saves the new state so the constructor restores it next time.
    /// </summary>
    public void ToggleTrackFilter()
    {
        RadGridView.IsFilteringAllowed = !RadGridView.IsFilteringAllowed;
        HeliumGlobal.Instance.FilterColumnsInPq = RadGridView.IsFilteringAllowed;
    }

    public async Task<IEnumerable<HeliumAlbum>> SelectedAlbumsAsync()
    {
        return await Task.FromResult(new List<HeliumAlbum>());
    }

    public async Task<IEnumerable<HeliumArtist>> SelectedArtistsAsync()
    {
        return await Task.FromResult(new List<HeliumArtist>());
    }


    #endregion

    public ViewModelBase ViewModel => _vm;

    /// <summary>
    /// Returns null for every key.
    /// </summary>
    public RelayCommand CommandByKey(string key)
    {
        return null;
    }

    /// <summary>
    /// Column order is saved whenever columns are reordered, and width changes below are saved the
    /// same way.
    /// </summary>
    private void RadGridView_OnColumnReordered(object sender, GridViewColumnEventArgs e)
    {
        _vm.SaveColumns();
    }

    private void RadGridView_OnColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
    {
        _vm.SaveColumns();
    }

    public void ToggleQuickTagEditor(bool change = true)
    {
    }

    public void SetFocusToListView()
    {
        ServiceLocator.Instance.Log.Info("PlayQueuePageTrackUserControl: SetFocusToListView");
        // Makes the grid a focus scope before focusing it, so keyboard focus lands on the grid
        // itself.
        FocusManager.SetIsFocusScope(RadGridView, true);
        RadGridView.Focus();
    }

    /// <summary>
    /// Gives the track count followed by two translated words, or an empty string while Tracks is
    /// null.
    /// </summary>
    public string StatusbarText
    {
        get
        {
            if (_vm.Tracks == null) return string.Empty;
            return
                $"{_vm.Tracks.Count} {TranslationHelper.GetString("TracksLower", StringCasing.Normal)} {TranslationHelper.GetString("ShownLower", StringCasing.Normal)}";
        }
    }

    public void UnloadContent()
    {
    }

    public void UndoChanges()
    {
    }

    #region "EventAggregator"

    /// <summary>
    /// Does the same work as Rebind.
    /// </summary>
    private void OnScrollToActivePlayQueueTrack(BaseEvent data)
    {
        _visibleRows = RadGridView.ChildrenOfType<GridViewRow>().Count() - 1;
        _rowHeight = RadGridView.RowHeight;

        if (HeliumGlobal.Instance.CenterActiveTrackInPlayQueue)
        {
            ScrollToActiveTrack();
        }
    }

    /// <summary>
    /// Refreshes only while the queue is the active view or docked; the refresh and Rebind run
    /// through InvokeOnUiThread.
    /// </summary>
    private void OnRefreshPlayqueue(RefreshPlayqueueEvent data)
    {
        if (GlobalViewStates.ActiveViewType == ViewTypes.PlayQueue ||
            HeliumGlobal.Instance.PlayQueueIsDocked)
        {
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                _vm.Refresh();
                Rebind();
            });
        }
    }

    private void OnRatingChanged(RatingChangedEvent data)
    {
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            _vm.RefreshTrack(data.DetailId);
            Rebind();
        });
    }

    /// <summary>
    /// The counter update goes to the view model before the marshalled call; only Rebind runs
    /// through InvokeOnUiThread.
    /// </summary>
    private void OnPlaycounterUpdated(PlaycounterUpdatedEvent data)
    {
        _vm.PlayCounterUpdated(data.DetailId,data.Timestamp,data.PlaycounterValue);
        GeneralAppHelpers.InvokeOnUiThread(Rebind);
    }

    private void OnDropOperationCompleted(DropOperationCompletedEvent data)
    {
        // Matches the tag set on the grid in the constructor.
        if (data.Tag != "PlayQueue") return;
        _vm.SavePlayQueue();
        Rebind();
    }

    /// <summary>
    /// Re-applies the genre display setting and binds the shortcuts again, since options may have
    /// changed either.
    /// </summary>
    private void OnOptionsUpdated(OptionsUpdatedEvent data)
    {
        _vm.GenreIsSingleLine = HeliumGlobal.Instance.GenreIsSingleLine;
        Rebind();
        BindShortCuts();

    }

    private void OnFavouriteChanged(TrackFavouriteChangedEvent data)
    {
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            _vm.RefreshTrack(data.DetailId);
            Rebind();
        });
    }
    
    /// <summary>
    /// Refresh runs on the calling thread, and only Rebind is marshalled to the UI thread.
    /// </summary>
    private void OnFilesTagged(FilesTaggedEvent data)
    {
        _vm.Refresh();
        GeneralAppHelpers.InvokeOnUiThread(Rebind);
        
    }
    
    private void OnPlayQueueContextMenuChanged(PlayQueueContextMenuChangedEvent data)
    {
        GeneralAppHelpers.InvokeOnUiThread(RebuildContextMenu);
    }

    #endregion

    /// <summary>
    /// Delete removes the selection and stops the key from going further. Ctrl+F shows or hides the
    /// search bar. F without Ctrl returns unhandled, so the grid still receives it.
    /// </summary>
    private void RadGridView_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        var modifier = Keyboard.Modifiers;

        if (e.Key == Key.Delete)
        {
            _vm.RemoveCommand.Execute(null);
            e.Handled = true;
            return;
        }
        
        if (e.Key == Key.F)
        {
            if ((modifier & ModifierKeys.Control) == ModifierKeys.Control)
            {
                e.Handled = true;
                SearchBar.Visibility = SearchBar.Visibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
                SearchBar.Focus();

                // A 100 ms timer defers SetFocus so the newly shown bar gets a tick first; the
                // timer stops on its first tick, so focus is set once.
                var timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromMilliseconds(100)
                };
                timer.Tick += (_, _) =>
                {
                    if (timer is DispatcherTimer st)
                    {
                        st.Stop();
                        SearchBar.SetFocus();
                    }
                };
                timer.Start();

                return;
            }

            return;
        }

        if (e.Key == Key.F3)
        {
            // F3 moves to the next match only while the search bar is visible with an active
            // search; otherwise the key is left unhandled.
            if (SearchBar.Visibility == Visibility.Visible && SearchBar.IsSearchActive)
            {
                e.Handled = true;
                SearchBar.SearchNext();
                return;
            }

            e.Handled = false;
            return;
        }

        e.Handled = false;
    }
}
