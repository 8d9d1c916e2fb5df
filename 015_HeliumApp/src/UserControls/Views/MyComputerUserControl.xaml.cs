/*
 * Code-behind for a view that lists the audio tracks of a browsed folder in a grid, with a folder
 * navigator, a resizable left sidebar, a content filter row and a quick tag editor column. The
 * constructor builds the view model and hands it callbacks into this control, so the view model
 * can ask for the grid to be re-sourced, rebound, auto-sized or switched to edit mode. The grid is
 * reached through _vm.GridView, which may be null, so most members check it before use. Layout
 * widths, heights and visibility flags are read from and written back to HeliumGlobal.Instance.
 * The constructor subscribes to no aggregator events; that happens in SubscribeToEvents or
 * SubscribeToEventsMe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Classes;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Helium.Models;


namespace Helium.App.UserControls.Views;

/// <summary>
/// Interaction logic for MyComputerUserControl.xaml
/// </summary>
public partial class MyComputerUserControl : HelpBaseUserControl, IActiveView, IStatusbar, IContentUnloader, IEventAwareControl
{
    /// <summary>
    /// Assigned inside the constructor's try block, so it stays null if the view model's own
    /// construction throws.
    /// </summary>
    private readonly MyComputerViewModel _vm;
    private readonly Helium.Abstractions.Interfaces.IImLog _log;
    private readonly IEventAggregator _eventAggregator;

    /// <summary>
    /// Hides the folder navigator, the left sidebar and the refresh button for the music explorer
    /// </summary>
    public void HideControlsForMusicExplorer()
    {
        FoldersUserControl.Visibility = Visibility.Collapsed;

        MycLSB.Width = new GridLength(0); //Left Sidebar
        GridSplitterMyC.Width = new GridLength(0);
        RefreshButton.Visibility = Visibility.Collapsed;

        // The music explorer path is where this control subscribes to its full set of aggregator
        // events.
        SubscribeToEvents();
    }

    public MyComputerUserControl()
    {
        InitializeComponent();

        // Both services are resolved before the try block so that the catch below can log through
        // _log.
        _log = ServiceLocator.Instance.Log;
        _eventAggregator = ServiceLocator.Instance.EventAggregator;

        // A stored width under 10 counts as unset and is replaced by 224; for example 0 becomes
        // 224, while 150 is kept.
        var w = HeliumGlobal.Instance.MyComputerLeftSidebarWidth;
        if (w < 10)
            w = 224;

        MycLSB.Width = new GridLength(w);
        try
        {
            // Callbacks are passed in, so the view model can drive the grid without holding a
            // reference to this control.
            _vm = new MyComputerViewModel()
            {
                AutoSizeAction = AutoSizeAction,
                UpdateItemSourceAction = UpdateItemSourceAction,
                RebindSoftAction = RebindSoftAction,
                EditModeToggled = EditModeToggled,
                QuickTagUserControl = QuickTagUserControl
            };
            QuickTagUserControl.Populate();
            QuickTagUserControl.EnableControl(false);

            DataContext = _vm;

            // Applies the stored content filter visibility and row height before the control is
            // first shown.
            ApplyContentFilterVisibility();

            // Wire filter changes to tracklist
            ContentFilterControl.Vm.FilterChanged += criteria => MycTrackList.SetContentFilter(criteria);

            // Keep filter control's source tracks in sync
            _vm.PropertyChanged += (_, e) =>
            {
                // Only Tracks changes are forwarded, so the filter control always works on the
                // list the view model currently holds.
                if (e.PropertyName == nameof(_vm.Tracks))
                    ContentFilterControl.SourceTracks = _vm.Tracks;
            };

            // The folder navigator reports the start and end of its long operations through the
            // view model.
            FoldersUserControl.BeginBusyOperation = _vm.BeginBusyOperation;
            FoldersUserControl.EndBusyOperation = _vm.EndBusyOperation;

            // Passing false applies the stored hidden or shown state without flipping it.
            ToggleQuickTagEditor(false);
        }
        catch (Exception exception)
        {
            // The failure is logged and shown, and the control remains with whatever was set
            // before the exception.
            _log.Error(@"Unable to open MyComputer", exception);
            MessageBoxWindow.ShowMessage(@"Unable to open MyComputer", @"");
        }
    }

    /// <summary>
    /// Subscribes to the background-tagged event alone, a subset of what SubscribeToEvents
    /// registers.
    /// </summary>
    public void SubscribeToEventsMe()
    {
        // Subscribe to events from the Event Aggregator
        _eventAggregator.Subscribe<FileBackgroundTaggedEvent>(OnFileBackgroundTagged);
    }

    public void SubscribeToEvents()
    {
        // Subscribe to events from the Event Aggregator
        _eventAggregator.Subscribe<FileBackgroundTaggedEvent>(OnFileBackgroundTagged);
        _eventAggregator.Subscribe<RefreshMyComputerEvent>(OnRefreshMyComputer);
        _eventAggregator.Subscribe<DropOperationCompletedEvent>(OnDropOperationCompleted);
        _eventAggregator.Subscribe<OptionsUpdatedEvent>(OnOptionsUpdated);
        // These two handlers return Task, so they use the async subscription.
        _eventAggregator.SubscribeAsync<FilesTaggedEvent>(OnFilesTagged);
        _eventAggregator.SubscribeAsync<FilesRenamedEvent>(OnFilesRenamed);
        _eventAggregator.Subscribe<QuickTagEditorChangedEvent>(OnQuickTagEditorChanged);
        _eventAggregator.Subscribe<QuickTagEditorResizedEvent>(OnQuickTagEditorResized);
        _eventAggregator.Subscribe<QuickTagEditorTemplateChangedEvent>(OnQuickTagEditorTemplateChanged);
        _eventAggregator.Subscribe<ContentFilterToggledEvent>(OnContentFilterToggled);
    }

    #region UI Actions
    /// <summary>
    /// Acts only when AutoSizeColumns is on, forwarding to the auto-size menu handler with null
    /// arguments.
    /// </summary>
    private void AutoSizeAction()
    {
        if (HeliumGlobal.Instance.AutoSizeColumns)
            AutoSizeRadMenuItem_OnClick(null, null);
    }

    private void UpdateItemSourceAction()
    {
        // A folder read puts a new Tracks in the view model, so the grid is given the current one.
        if (_vm.GridView != null) _vm.GridView.ItemsSource = _vm.Tracks;
        _vm.GridView?.Items.Refresh();
    }

    private void RebindSoftAction()
    {
        // Unlike UpdateItemSourceAction this needs a non-null Tracks list, and it renumbers the
        // tracks before rebinding.
        if (_vm.Tracks != null && _vm.GridView != null)
        {
            _vm.GridView.ItemsSource = _vm.Tracks;
            Rebind();
        }
    }

    private void EditModeToggled()
    {
        MycTrackList.EditModeToggled();
    }

    #endregion

    private void BindShortCuts()
    {
        if (_vm.GridView == null) return;

        // Clears this control's own input bindings before the view model binds its shortcuts on
        // the grid, so a repeat call from OnOptionsUpdated starts from an empty set.
        InputBindings.Clear();
        _vm.BindShortcuts(_vm.GridView);
    }

    /// <summary>
    /// A non-awaitable wrapper for callers that cannot await; RefreshAsync runs the same refresh
    /// for callers that can.
    /// </summary>
    public async void Refresh()
    {
        await _vm.Refresh();
    }

    public async Task RefreshAsync()
    {
        await _vm.Refresh();
    }

    private async void MyComputerUserControl_OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.F5)
        {
            // Handled in the preview stage, so F5 is marked handled before child controls receive
            // it.
            e.Handled = true;
            await _vm.Refresh();
        }
    }

    public void RefreshFile(string filename)
    {
        // Selection-changed handling in the track list is switched off while the single file is
        // refreshed, then switched back on.
        MycTrackList.BlockSelectionChangedEvent = true;
        _vm.RefreshFile(filename);
        MycTrackList.BlockSelectionChangedEvent = false;
    }

    private void Rebind()
    {
        if (_vm.GridView == null) return;

        var sel = _vm.GridView.SelectedItems;

        // Numbers each non-null track by its position in the grid's Items, starting at 0; a null
        // entry uses no number, so items A, null, B get indexes 0 and 1.
        int counter = 0;
        foreach (HeliumTrack track in _vm.GridView.Items)
        {
            if (track != null)
            {
                track.Index = counter;
                counter++;
            }
        }

        _vm.GridView.Rebind();
    }

    private void SelectColumns_OnClick(object sender, RadRoutedEventArgs e)
    {
        MycTrackList.SelectColumns_OnClick(sender, e);
    }

    public string SelectedFile
    {
        get
        {
            // Gives the full filename of the single selected track, or an empty string when
            // nothing is selected or there is no grid.
            if (_vm.GridView?.SelectedItem != null)
                return ((HeliumTrack)_vm.GridView.SelectedItem).FullFilename;
            return string.Empty;
        }
    }

    public async Task<IMFileList> SelectedFilesAsync()
    {
        if (_vm.GridView == null)
            return new IMFileList();

        var res = new IMFileList();

        // An exception while reading the selection ends the loop, and the files collected so far
        // are returned.
        try
        {
            foreach (var t in GeneralAppHelpers.GetSelectedList(_vm.GridView))
            {
                res.AddItem(t.FullFilename, t.DetailId);
            }
        }
        catch
        {
        }

        // Completes at once; the method runs synchronously and only has the async shape of its
        // callers.
        await Task.CompletedTask;

        return res;
    }

    public async Task<int> SelectedFilesCountAsync()
    {
        await Task.CompletedTask;
        return _vm.GridView?.SelectedItems.Count ?? 0;
    }

    public void SyncSongPositionBar()
    {
    }

    public async Task<bool> ViewHasFilesAsync()
    {
        await Task.CompletedTask;
        // With no grid the lifted comparison is false, so the result is false.
        return _vm.GridView?.Items.Count > 0;
    }

    public async Task SelectAllFilesIfNoneSelectedAsync()
    {
        // When GridView is null the count comparison is false, so SelectAll is not reached.
        if (_vm.GridView?.SelectedItems.Count == 0)
        {
            _vm.GridView.SelectAll();
        }

        await Task.CompletedTask;
    }

    public void ToggleMultiselect()
    {
    }

    public async Task<IEnumerable<HeliumAlbum>> SelectedAlbumsAsync()
    {
        // This view keeps no album or artist selection, so both methods return empty lists.
        return await Task.FromResult(new List<HeliumAlbum>());
    }

    public async Task<IEnumerable<HeliumArtist>> SelectedArtistsAsync()
    {
        return await Task.FromResult(new List<HeliumArtist>());
    }

    public IEnumerable<INeonTrack> SelectedNeonTracks
    {
        get
        {
            if (_vm.GridView == null)
                return new List<HeliumTrack>();
            return GeneralAppHelpers.GetSelectedList(_vm.GridView);
        }
    }

    public RelayCommand ActiveExecScriptCommand => _vm.ExecScriptCommand;

    /// <summary>
    /// These get-only auto-properties have no initializer and are never assigned here, so they
    /// return null.
    /// </summary>
    public IEnumerable<INeonAlbum> SelectedNeonAlbums
    {
        get;
    }

    public IEnumerable<INeonArtist> SelectedNeonArtists
    {
        get;
    }

    public INeonAlbum SelectedAlbum
    {
        get;
    }

    public RelayCommand ActiveSetReleaseTypeCommand
    {
        get;
    }

    public IMFileList AllFilesInView
    {
        get;
    }

    public void InvokeSelectColumns()
    {
        SelectColumns_OnClick(null, new RadRoutedEventArgs());
    }

    public string GetTotalDuration
    {
        get
        {
            try
            {
                // Sums Songlength over all tracks, casts to long, formats it and appends the
                // translated label; a null list or an exception gives an empty string, the latter
                // also logged as a warning.
                return _vm.Tracks == null ? string.Empty : TalrofenHelpers.FormatTime((long)_vm.Tracks.Sum(x => x.Songlength), true) + " " + TranslationHelper.GetString(@"TotalPlaytime");
            }
            catch (Exception e)
            {
                _log.Warning("Error calculating total duration in MyComputerUserControl: " + e.Message);
            }

            return string.Empty;
        }
    }

    public string GetSelectedDuration
    {
        get
        {
            // Same formatting for the selected tracks only, without the exception handling used
            // for the total.
            if (_vm.SelectedTracks != null)
                return TalrofenHelpers.FormatTime((long)_vm.SelectedTracks.Sum(x => x.Songlength), true) + @" " + TranslationHelper.GetString(@"Selected");
            return string.Empty;
        }
    }

    /// <summary>
    /// Gives 0 when either the view model or its Tracks list is null.
    /// </summary>
    public int NumberOfTracks => _vm?.Tracks?.Count ?? 0;

    public string StatusbarText
    {
        get
        {
            // Without a grid the status bar shows nothing.
            if (_vm.GridView == null) return string.Empty;
            return GeneralAppHelpers.GenericTracklistStatus(_vm.GridView, NumberOfTracks, GetTotalDuration, GetSelectedDuration);
        }
    }

    private void MyComputerPage_OnLoaded(object sender, RoutedEventArgs e)
    {
        // The following lines dereference _vm.GridView without a check, so the grid must be
        // available once InitControl returns.
        MycTrackList.InitControl(_vm, QuickTagUserControl);
        
        BindShortCuts();
        _vm.GridView.ItemsSource = _vm.Tracks;

        TagToolsButton.DataContext = _vm;

        // Keyboard focus starts in the folder navigator.
        FoldersUserControl.Focus();
    }

    private void FrameworkElement_OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Stores and announces the quick tag column width only when it differs from the stored
        // value; the event's NewWidth carries the active view type cast to int, and receivers read
        // the stored width instead.
        if (QtColumnDef.ActualWidth != HeliumGlobal.Instance.MyComputerQtWidth)
        {
            HeliumGlobal.Instance.MyComputerQtWidth = QtColumnDef.ActualWidth;
            _eventAggregator.Publish(new QuickTagEditorResizedEvent { NewWidth = (int)GlobalViewStates.ActiveViewType });
        }
    }

    public void ToggleQuickTagEditor(bool change = true)
    {
        // Nothing changes when UnlockPartymode returns false.
        if (!GeneralAppHelpers.UnlockPartymode())
            return;

        // With change true the stored flag is flipped first; the layout then follows the flag.
        if (change) HeliumGlobal.Instance.MyComputerQtHidden = !HeliumGlobal.Instance.MyComputerQtHidden;
        if (HeliumGlobal.Instance.MyComputerQtHidden)
        {
            GridSplitter.Width = 0;
            QtColumnDef.Width = new GridLength(0);
            GridSplitter.Visibility = Visibility.Collapsed;
            LeftPane.Visibility = Visibility.Collapsed;
        }
        else
        {
            GridSplitter.Width = 5;
            var w = HeliumGlobal.Instance.MyComputerQtWidth;
            // A stored width of 1 or less counts as unset and becomes 256; for example 0 gives 256
            // and 300 stays 300.
            if (w <= 1)
                w = 256;

            QtColumnDef.Width = new GridLength(w);
            GridSplitter.Visibility = Visibility.Visible;
            LeftPane.Visibility = Visibility.Visible;
        }
    }

    public void SetFocusToListView()
    {
        // Acts only while the MyComputer view is the active one.
        if (GlobalViewStates.ActiveViewType != ViewTypes.MyComputerView) return;

        FocusManager.SetIsFocusScope(_vm.GridView, true);
        _vm.GridView?.Focus();
    }

    public void UnloadContent()
    {
        // Saves the folder navigator's state and detaches the grid from its items.
        FoldersUserControl.SaveState();

        if (_vm.GridView != null)
            _vm.GridView.ItemsSource = null;
    }

    private void AutoSizeRadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
    {
    }

    public void UndoChanges()
    {
    }

    public string SelectedFolder => string.Empty;

    private void CogImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        TrackDetailsMenu.PlacementTarget = sender as Grid;
        TrackDetailsMenu.IsOpen = true;
    }

    private void DDButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        // Closes the dropdown that owns a clicked menu item, or the dropdown button itself when it
        // was the event source.
        var b = (e.Source as RadMenuItem)?.ParentOfType<RadDropDownButton>();
        if (b == null)
        {
            if (e.Source is RadDropDownButton button)
                b = button;
        }

        if (b != null)
            b.IsOpen = false;
    }

    private async void FoldersUserControl_PathChanged(string path)
    {
        // Each navigator path change browses that folder; PathChangedRecurseAsync passes true to
        // browse recursively.
        await _vm.BrowsePath(path);
    }

    public async Task PathChangedAsync(string path)
    {
        await _vm.BrowsePath(path);
    }

    public async Task PathChangedRecurseAsync(string path)
    {
        await _vm.BrowsePath(path, true);
    }

    private void InnerGrid_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Stores the sidebar width cast to int, dropping any fraction, so 224.6 is saved as 224.
        HeliumGlobal.Instance.MyComputerLeftSidebarWidth = (int)MycLSB.Width.Value;
    }

    private void ContentFilterSplitter_OnDragCompleted(object sender, DragCompletedEventArgs e)
    {
        // The height is saved when a drag ends and reused by ApplyContentFilterVisibility.
        HeliumGlobal.Instance.ContentFilterHeight = ContentFilterRowDef.ActualHeight;
    }

    private void OnContentFilterToggled(ContentFilterToggledEvent data)
    {
        ApplyContentFilterVisibility();
    }

    private void ApplyContentFilterVisibility()
    {
        if (HeliumGlobal.Instance.ShowContentFilter)
        {
            ContentFilterControl.Visibility = Visibility.Visible;
            ContentFilterSplitter.Visibility = Visibility.Visible;
            // When shown, the row takes the stored height; when hidden, the row is set to zero
            // height.
            ContentFilterRowDef.Height = new GridLength(HeliumGlobal.Instance.ContentFilterHeight);
        }
        else
        {
            ContentFilterControl.Visibility = Visibility.Collapsed;
            ContentFilterSplitter.Visibility = Visibility.Collapsed;
            ContentFilterRowDef.Height = new GridLength(0);
        }
    }

    private async void RefreshButton_Click(object sender, RoutedEventArgs e)
    {
        await _vm.Refresh();
    }

    #region Event Handlers

    private void OnFileBackgroundTagged(FileBackgroundTaggedEvent data)
    {
        _log.Debug("-----FileBackgroundTagged:" + data.Filename);
    }

    private void OnRefreshMyComputer(RefreshMyComputerEvent data)
    {
        // Logs the current selection count, then lets the track list handle the refresh.
        _log.Info("Selected count: " + MycTrackList.RadGridView.SelectedItems.Count);

        MycTrackList.OnRefreshMyComputer(data);
    }

    private void OnDropOperationCompleted(DropOperationCompletedEvent data)
    {
        Rebind();
    }

    /// <summary>
    /// After options change, column names are updated, a refresh is started without awaiting it,
    /// and shortcuts are rebound.
    /// </summary>
    private void OnOptionsUpdated(OptionsUpdatedEvent data)
    {
        MycTrackList.UpdateColumnNames();
        Refresh();

        BindShortCuts();
    }

    private async Task OnFilesTagged(FilesTaggedEvent data)
    {
        _log.Info("-----FilesTaggedEvent received in MyComputerUserControl");

        await GeneralAppHelpers.CurrentDispatcher.Invoke(async () =>
        {
            var t = GlobalViewStates.ActiveViewType;
        });
    }

    private async Task OnFilesRenamed(FilesRenamedEvent data)
    {
        await _vm.Refresh();
    }

    private void OnQuickTagEditorChanged(QuickTagEditorChangedEvent data)
    {
        // When the editor changes while another view is active, this control reapplies its stored
        // state without flipping it.
        if (GlobalViewStates.ActiveViewType != ViewTypes.MyComputerView)
            ToggleQuickTagEditor(false);
    }

    private void OnQuickTagEditorResized(QuickTagEditorResizedEvent data)
    {
        // Another view's resize is mirrored here by taking the stored width, but only while this
        // control's quick tag pane is visible.
        if (GlobalViewStates.ActiveViewType != ViewTypes.MyComputerView && LeftPane.Visibility != Visibility.Collapsed)
            QtColumnDef.Width = new GridLength(HeliumGlobal.Instance.MyComputerQtWidth);
    }

    private void OnQuickTagEditorTemplateChanged(QuickTagEditorTemplateChangedEvent data)
    {
        // Rebuilds the quick tag fields when the editor template changes.
        QuickTagUserControl.Populate();
    }

    private async void FoldersUserControl_RecurseFolder(string obj)
    {
        // The folder name passed in is not used; the view model's recursive refresh works from its
        // own state.
        await _vm.RefreshRecurse();
    }
    #endregion
}
