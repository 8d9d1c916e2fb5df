/*
 * Hosts the play queue grid, wires its keyboard, menu and mouse actions to the PlayQueueVm it
 * creates, and keeps the grid in step with the view model. Most changes end in Rebind, which
 * renumbers the rows, refreshes the grid and, when the centring option is on, scrolls so the
 * active track sits near the middle. OnEvent is the entry point for application-wide
 * notifications, and each event type maps to a refresh, a single-track update or a save. Column
 * layout is persisted as JSON to one of two files chosen by whether the queue is docked, and is
 * reloaded on Loaded. The remaining members answer the page interface with the current selection,
 * mostly synchronously.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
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
using Helium.Business.Interfaces;
using Telerik.Windows;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using GridViewColumnEventArgs = Telerik.Windows.Controls.GridViewColumnEventArgs;
using Helium.Models;

namespace Helium.App.UserControls;

public partial class PlayQueueUserControl : HelpBaseUserControl, IEventListener, IPlayqueuePage
{
    readonly PlayQueueVm _vm;
    /// <summary>
    /// Row height and visible-row count cached by Rebind and ScrollToActiveTrack; the count is the
    /// number of realized GridViewRow containers minus one.
    /// </summary>
    double _rowHeight;
    int _visibleRows;

    public PlayQueueUserControl()
    {
        InitializeComponent();
        RowReorderBehavior.SetIsEnabled(RadGridView, true, (strings =>
        {
            foreach (var s in strings)
            {
            }
        }));
        _vm = new PlayQueueVm(this)
        {
            AutoSizeAction = () =>
            {
                if (HeliumGlobal.Instance.AutoSizeColumns)
                {
                    AutoSizeColumns_OnClick(null, null);
                }
            }
        };
        // The provider gets the view model's move commands, so arrow-key moves run through the
        // same commands as the context menu items.
        var hotKeyProvider = new NeonKeyboardCommandProvider(RadGridView);
        RadGridView.KeyboardCommandProvider = hotKeyProvider;
        AutomationManager.AutomationMode = AutomationMode.Disabled;
        hotKeyProvider.MoveUpCommand = _vm.MoveUpCommand;
        hotKeyProvider.MoveDownCommand = _vm.MoveDownCommand;
        _vm.GridView = RadGridView;
        RadGridView.Tag = "PlayQueue";
        // Only these four FontSizeChange values set a row height; any other value leaves the
        // grid's RowHeight as it is.
        switch (HeliumGlobal.Instance.FontSizeChange)
        {
            case -3:
                RadGridView.RowHeight = 20;
                break;
            case -2:
                RadGridView.RowHeight = 24;
                break;
            case 0:
                RadGridView.RowHeight = 32;
                break;
            case 2:
                RadGridView.RowHeight = 36;
                break;
        }
        // DataContext is assigned after GridView and the auto-size callback are set on the view
        // model, so bindings see a fully prepared view model.
        DataContext = _vm;
        RadGridView.ShowToolTipOnTrimmedText = true;
        BindShortCuts();
        // A class handler fires for every GridViewRow in the application, not just this grid,
        // which is why OnMouseDoubleClick checks the row's owning grid.
        EventManager.RegisterClassHandler(typeof(GridViewRow), 
            MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));
    }

    public string SelectedFolder => string.Empty;

    /// <summary>
    /// Called again on OptionsUpdated, so the tag-editor key bindings are remapped after the
    /// options change.
    /// </summary>
    private void BindShortCuts()
    {
        Dictionary<AvailableKeyCommands, RelayCommand> commandDictionary = new Dictionary<AvailableKeyCommands, RelayCommand>
        {
            [AvailableKeyCommands.PqTagEditor] = _vm.TeCommand,
            [AvailableKeyCommands.PqAudioTagEditor] = _vm.AteCommand,
            [AvailableKeyCommands.PqDefaultTagEditor] = _vm.DefaultTagEditorCommand
        };

        RadGridView.MapCommandToKeys(commandDictionary);
    }

    public void UpdatePlayQueueAfterTrackChange()
    {
        _vm.AutoAdjustTracks();
        Rebind();
    }

    /// <summary>
    /// Index is set to each track's position in Items (0, 1, 2, ...) before the grid refreshes;
    /// ScrollToActive_OnClick finds the active track by comparing this Index with
    /// ActivePlayQueueIndex.
    /// </summary>
    public void Rebind()
    {
        int i = 0;
        foreach (HeliumTrack track in RadGridView.Items)
        {
            track.Index = i++;
        }
        RadGridView.Rebind();
        // Measured after the refresh so the count reflects the row containers currently realized.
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

    public void OnEvent(EventTypes eventType, int value = -1, string data = "",
        bool bdata = false, DateTime? date = null, object dataObject = null)
    {
        switch (eventType)
        {
            case EventTypes.RefreshPlayQueue:
                _vm.Refresh();
                Rebind();
                break;
                    
            case EventTypes.FavouriteChanged:
            case EventTypes.RatingChanged:
                // value carries the track identifier passed on to RefreshTrack; only that track is
                // refreshed before the rebind.
                _vm.RefreshTrack(value);
                Rebind();
                break;
                    
            case EventTypes.GenreSelected:
            case EventTypes.ReleaseTypeSelected:
                break;

            case EventTypes.FilesTagged:
                _vm.Refresh();
                break;

            case EventTypes.RefreshPlayQueueIfActive:
                if (GeneralAppHelpers.ActiveViewType == ViewTypes.PlayQueueView || 
                    HeliumGlobal.Instance.PlayQueueIsDocked)
                {
                    // Marshalled to the UI dispatcher because this event may be raised off the UI
                    // thread; it only runs when the queue is the active view or is docked.
                    GeneralAppHelpers.CurrentDispatcher.Invoke(() =>
                    {
                        _vm.Refresh();
                        Rebind();
                    });
                }
                break;

            case EventTypes.DropOperationCompleted:
            {
                // "PlayQueue" matches the Tag set on this grid in the constructor, so only drops
                // onto this grid save the queue.
                if (data == "PlayQueue")
                {
                    _vm.SavePlayQueue();
                    Rebind();
                }
                break;
            }
            case EventTypes.OptionsUpdated:
                _vm.GenreIsSingleLine = HeliumGlobal.Instance.GenreIsSingleLine;
                Rebind();
                BindShortCuts();
                break;

            case EventTypes.PlaycounterUpdated:
            {
                // If data does not parse, res stays 0 and that is what PlayCounterUpdated
                // receives.
                int.TryParse(data, out var res);
                _vm.PlayCounterUpdated(value, (DateTime)date, res);
                GeneralAppHelpers.CurrentDispatcher.Invoke(Rebind);
                break;
            }
            case EventTypes.ScrollToActivePqTrack:
                _visibleRows = RadGridView.ChildrenOfType<GridViewRow>().Count() - 1;
                _rowHeight = RadGridView.RowHeight;
                if (HeliumGlobal.Instance.CenterActiveTrackInPlayQueue)
                {
                    ScrollToActiveTrack();
                }
                break;
        }
    }

    private void PlayQueuePage_OnLoaded(object sender, RoutedEventArgs e)
    {
        LoadColumns();
        // When docked, the queue sits beside another view, so the active view type is left
        // unchanged.
        if (!HeliumGlobal.Instance.PlayQueueIsDocked)
        {
            GeneralAppHelpers.ActiveViewType = ViewTypes.PlayQueueView;
        }
        EventBroadcaster.Instance.BroadcastEvent(EventTypes.ViewChanged);
        _vm.Refresh();
        GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
    }

    public void PlayTrackByIndex(int index)
    {
        IPlayQueueBusiness plQueueBll = ServiceLocator.Instance.PlayQueueBusiness;
        // The index is set before the player is called, so PlayTrack receives the track at that
        // index.
        plQueueBll.SetActivePlayQueueIndex(index);
        ServiceLocator.Instance.BassPlayer.PlayTrack(plQueueBll.ActiveTrack);
        Rebind();
    }

    private void OnMouseDoubleClick(object? sender, RoutedEventArgs e)
    {
        // Returns without playing when UnlockPartymode returns false.
        if (!GeneralAppHelpers.UnlockPartymode())
        {
            return;
        }
        if (((GridViewRow)sender!).GridViewDataControl is RadGridView parent &&
            !parent.Equals(RadGridView))
        {
            return;
        }
        if (!HeliumGlobal.Instance.PlayQueueIsDocked &&
            GeneralAppHelpers.ActiveViewType != ViewTypes.PlayQueueView)
        {
            return;
        }
        // Plays the selected item rather than the clicked row, and uses PlayQueueIndex, not the
        // display Index that Rebind assigns.
        if (RadGridView.SelectedItem is HeliumTrack track)
        {
            IPlayQueueBusiness plQueueBll = ServiceLocator.Instance.PlayQueueBusiness;
            plQueueBll.SetActivePlayQueueIndex(track.PlayQueueIndex);
            ServiceLocator.Instance.BassPlayer.PlayTrack(plQueueBll.ActiveTrack);
            Rebind();
        }
    }

    private void RadContextMenu_OnOpened(object sender, RoutedEventArgs e)
    {
        if (RadContextMenu.GetClickedElement<GridViewRow>() is { } clickedRow)
        {
            // With Shift held, the right-clicked row joins the selection; otherwise an already
            // selected row keeps a multi-selection intact, and an unselected row replaces it.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                RadGridView.SelectedItems.Add(clickedRow.Item);
            }
            else
            {
                if (!RadGridView.SelectedItems.Contains(clickedRow.Item))
                {
                    RadGridView.SelectedItem = clickedRow.Item;
                }
            }
        }
    }

    private void MoveUpRadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
    {
        _vm.MoveUpCommand.Execute(null);
    }

    private void MoveDownRadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
    {
        _vm.MoveDownCommand.Execute(null);
    }

    /// <summary>
    /// Moves go through the view model by list index, then the selection is restored by UniqueId
    /// because the tracks' positions have changed after the move and rebind.
    /// </summary>
    public void MoveSelectedUp()
    {
        if (!GeneralAppHelpers.UnlockPartymode())
        {
            return;
        }
        List<int> indexes = [];
        List<Guid> guids = [];
        foreach (var selectedItem in RadGridView.SelectedItems)
        {
            // IndexOf uses the position in _vm.Tracks, which is the list MoveItemsUp operates on.
            indexes.Add(_vm.Tracks!.IndexOf((HeliumTrack)selectedItem));
            guids.Add(((HeliumTrack)selectedItem).UniqueId);
        }
        _vm.MoveItemsUp(indexes);
        Rebind();
        foreach (var guid in guids)
        {
            var track = _vm.Tracks!.FirstOrDefault(x => x.UniqueId.Equals(guid));
            RadGridView.SelectedItems.Add(track);
        }
        RadGridView.Focus();
    }

    /// <summary>
    /// Mirrors MoveSelectedUp, including the party-mode check and reselecting by UniqueId.
    /// </summary>
    public void MoveSelectedDown()
    {
        if (!GeneralAppHelpers.UnlockPartymode())
        {
            return;
        }
        List<int> indexes = [];
        List<Guid> guids = [];
        foreach (var selectedItem in RadGridView.SelectedItems)
        {
            indexes.Add(_vm.Tracks!.IndexOf((HeliumTrack)selectedItem));
            guids.Add(((HeliumTrack)selectedItem).UniqueId);
        }
        _vm.MoveItemsDown(indexes);
        Rebind();
        foreach (var guid in guids)
        {
            var track = _vm.Tracks!.FirstOrDefault(x => x.UniqueId.Equals(guid));
            RadGridView.SelectedItems.Add(track);
        }
        RadGridView.Focus();
    }

    private void RadContextMenu_OnInitialized(object? sender, EventArgs e)
    {
        ((RadContextMenu)sender!).TranslateContextMenu(null);
    }

    /// <summary>
    /// Positions the scroll offset so the active track is topRow rows below the top. Example: 11
    /// realized rows give _visibleRows 10, topRow 5 - 1 = 4; with RowHeight 32 and active index 20
    /// the offset is 640 - 128 = 512.
    /// </summary>
    private void ScrollToActiveTrack()
    {
        _visibleRows = RadGridView.ChildrenOfType<GridViewRow>().Count() - 1;
        _rowHeight = RadGridView.RowHeight;
        var scroller = RadGridView.ChildrenOfType<ScrollViewer>().FirstOrDefault();
        var indexAt = HeliumGlobal.Instance.ActivePlayQueueIndex;
        // With no usable row count, for example before rows are realized, the active track is
        // placed at the top and the grid is also asked to bring that index into view.
        if (_visibleRows <= 0 && scroller != null)
        {
            scroller.ScrollToVerticalOffset(_rowHeight * indexAt);
            RadGridView.ScrollIndexIntoView(indexAt);
            return;
        }
        var topRow = _visibleRows / 2;
        // With _visibleRows of 1, topRow becomes -1 and the offset is one row past the active
        // track, (index + 1) * rowHeight.
        topRow--;
        scroller?.ScrollToVerticalOffset(_rowHeight * indexAt - (topRow * _rowHeight));
    }

    private void RadGridView_OnLayoutUpdated(object? sender, EventArgs e)
    {
    }

    /// <summary>
    /// Docked and undocked layouts are stored in separate files, so each mode keeps its own column
    /// order and widths.
    /// </summary>
    string ActiveColumnFile 
    {
        get
        {
            if (HeliumGlobal.Instance.PlayQueueIsDocked)
            {
                return TalrofenHelpers.PlayqueueColumnsDockedFile;
            }
            return TalrofenHelpers.PlayqueueColumnsFile;
        }
    }

    public void ReloadColumns()
    {
        LoadColumns();
    }

    private void LoadColumns()
    {
        try
        {
            // A missing file leaves the columns defined in XAML in place; the empty catch means a
            // file that cannot be read or parsed has the same effect.
            if (!File.Exists(ActiveColumnFile)) return;
            var json = File.ReadAllText(ActiveColumnFile);
            var cols =
                System.Text.Json.JsonSerializer.Deserialize<List<ColumnItem>>(json);
            GeneralAppHelpers.SetColumns(cols, RadGridView, true);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Overwrites the active column file with the grid's current columns after reindexing them;
    /// called on every reorder and width change.
    /// </summary>
    private void SaveColumns()
    {
        var cols = GeneralAppHelpers.GetColumns(RadGridView, true);
        GeneralAppHelpers.ReindexColumns(cols);
        var json = System.Text.Json.JsonSerializer.Serialize(cols);
        File.WriteAllText(ActiveColumnFile, json);
    }

    private void SelectColumns_OnClick(object sender, RadRoutedEventArgs e)
    {
        // The layout is saved before the dialog opens, so the current widths and order persist
        // even when the dialog is cancelled.
        SaveColumns();
        var dialog = new SelectColumns();
        dialog.Populate(GeneralAppHelpers.GetColumns(RadGridView, true), false);
        dialog.ShowDialog();
        if (dialog.DialogResult == true)
        {
            // The chosen columns are applied, then written back to the file.
            GeneralAppHelpers.SetColumns(dialog.GetResult(), RadGridView);
            SaveColumns();
        }
    }

    /// <summary>
    /// Returns an empty string when nothing is selected; otherwise the full path of the first
    /// selected track.
    /// </summary>
    public string SelectedFile => RadGridView.SelectedItem != null ? ((HeliumTrack)RadGridView.SelectedItem).FullFilename : string.Empty;

    /// <summary>
    /// Builds the list from the selection synchronously; the await exists only to satisfy the async
    /// signature, and the same holds for the other Async members below.
    /// </summary>
    public async Task<IMFileList> SelectedFilesAsync()
    {
        var fl = new IMFileList();
        foreach (HeliumTrack hf in RadGridView.SelectedItems)
        {
            fl.AddItem(hf.FullFilename, hf.DetailId);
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
        return RadGridView.Items.Count > 0;
    }

    /// <summary>
    /// Selects every row only when the selection is empty, so an existing selection is never
    /// widened.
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

    public IEnumerable<Abstractions.Interfaces.Models.INeonTrack?> SelectedNeonTracks
    {
        get
        {
            // A new list is built on each read, so callers get a snapshot of the current
            // selection.
            List<Abstractions.Interfaces.Models.INeonTrack?> tracks = [];
            foreach (HeliumTrack track in RadGridView.SelectedItems)
            {
                tracks.Add(track);
            }
            return tracks;
        }
    }

    public IEnumerable<Abstractions.Interfaces.Models.INeonAlbum?> SelectedNeonAlbums => [];

    public IEnumerable<Abstractions.Interfaces.Models.INeonArtist?> SelectedNeonArtists => [];

    public Abstractions.Interfaces.Models.INeonAlbum? SelectedAlbum { get; }
    public RelayCommand ActiveExecScriptCommand { get; }
    public RelayCommand ActiveSetReleaseTypeCommand { get; }

    public IMFileList AllFilesInView { get; }

    public void InvokeSelectColumns()
    {
        SelectColumns_OnClick(null, new RadRoutedEventArgs());
    }

    public void InvokeAutoSize()
    {
        AutoSizeColumns_OnClick(null, new RadRoutedEventArgs());
    }

    public IEnumerable<HeliumAlbum?>? SelectedAlbums => null;
    public IEnumerable<HeliumArtist?> SelectedArtists { get; }

    public ViewModelBase ViewModel => _vm;
    public RelayCommand? CommandByKey(string key)
    {
        return null;
    }

    /// <summary>
    /// Reordering or resizing a column saves the layout immediately to the active column file.
    /// </summary>
    private void RadGridView_OnColumnReordered(object? sender, GridViewColumnEventArgs e)
    {
        SaveColumns();
    }

    private void RadGridView_OnColumnWidthChanged(object? sender, ColumnWidthChangedEventArgs e)
    {
        SaveColumns();
    }

    public void AddFilesToPlayQueueAtPosition(int position, IEnumerable<HeliumTrack?>? tracks)
    {
    }

    public void ToggleQuickTagEditor(bool change = true)
    {
    }

    public void SetFocusToListView()
    {
        // Making the grid a focus scope keeps its logical focus separate from the rest of the
        // window before keyboard focus is moved to it.
        FocusManager.SetIsFocusScope(RadGridView, true);
        RadGridView.Focus();
    }

    public string StatusbarText
    {
        get
        {
            if (_vm.Tracks == null)
            {
                return string.Empty;
            }
            // Reports the number of tracks in the view model, followed by the translated words for
            // "tracks" and "shown".
            return $"{_vm.Tracks.Count} {TranslationHelper.GetString("TracksLower")} {TranslationHelper.GetString("ShownLower")}";
        }
    }
    public void UnloadContent()
    {
            
    }

    private void ScrollToActive_OnClick(object sender, RadRoutedEventArgs e)
    {
        // Relies on the Index values written by Rebind; if no track's Index equals the active
        // index, nothing scrolls.
        var track = _vm.Tracks.FirstOrDefault(x => x.Index == HeliumGlobal.Instance.ActivePlayQueueIndex);
        if (track != null)
        {
            RadGridView.ScrollIntoView(track);
        }
    }

    private void AutoSizeColumns_OnClick(object? sender, RadRoutedEventArgs? e)
    {
        // SaveColumns is passed as a callback, so the layout produced by auto-sizing is also
        // written to the active column file.
        GeneralAppHelpers.AutoSizeColumns(RadGridView, SaveColumns, _vm.Tracks);
    }

    public void UndoChanges()
    {
    }
}
