/*
 * Code-behind for a WPF user control that shows HeliumTrack rows in a Telerik RadGridView and
 * connects the grid's events to the Vm object passed to InitControl. InitControl must run first,
 * because it stores Vm and the grouping menu items, loads the saved column layout, builds the
 * keyboard command provider and context menu, and registers the shared row double-click handler.
 * Grid events feed back into Vm. Selection changes copy the selected tracks into Vm and
 * QuickTagUserControl, committed cell edits write values onto the track and set pending changes,
 * and custom or natural sorting replaces ItemsSource with a LINQ-ordered sequence. The selection
 * is remembered as a list of FullFilename strings and reapplied in DataLoaded after the source is
 * rebound, with ForceNoSelectionUpdates and AvoidSelectionUpdates stopping the selection handler
 * from undoing that work. Column order and width are saved through TracksPageHelper after
 * reorders, resizes and the column dialog.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Helium.App.Classes;
using Helium.App.Classes.BassHelpers;
using Helium.App.Dal.Interfaces;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.ViewModels;
using Helium.Abstractions;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;
using Helium.Abstractions.Types;
using Helium.App.UserControls.Views;
using Helium.Abstractions.Models;
using Helium.App.Features.Editing;
using Helium.App.Features.ContextMenuDesigner;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.Business.Interfaces;
using ZalreLia.Abstractions.Types;
using Telerik.Windows;
using Telerik.Windows.Controls;
using GridViewColumn = Telerik.Windows.Controls.GridViewColumn;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Telerik.Windows.Input.Touch;

#pragma warning disable BL0005
#pragma warning disable CS0136

namespace Helium.App.UserControls
{
    /// <summary>
    /// Interaction logic for TracksPageTrackUserControl.xaml
    /// </summary>
    public partial class TracksPageTrackUserControl 
    {
        /// <summary>
        /// Taken from the service locator in the constructor and used only by the double-click
        /// handler, to start the play queue's active track after tracks are enqueued.
        /// </summary>
        private readonly IBassPlayer _player;
        /// <summary>
        /// Called in place of the column dialog when Vm.TrackViewMode is AlbumDetails. If nothing
        /// is assigned, that request does nothing.
        /// </summary>
        public Action SelectAlbumViewColumns { get; set; }
        /// <summary>
        /// Scroll position waiting to be applied. RefreshItems and PrimeScrollRestore set it, the
        /// next DataLoaded scrolls to it, and it is then reset to 0 so later loads do not jump
        /// back.
        /// </summary>
        private double _savedScrollOffset;
        /// <summary>
        /// Timings below 250 ms are not logged. The selection change, selection restore and
        /// RebindHard paths share this limit.
        /// </summary>
        private const long SelectionLogThresholdMs = 250L;
        /// <summary>
        /// Stopwatch timestamp taken when Ctrl+A or SelectAll starts a selection, so the time the
        /// grid spends selecting can be measured. 0 means no measurement is pending, and
        /// LogSelectionTiming resets it to 0.
        /// </summary>
        private long _selectionStartTimestamp;
        
        private TracksVm Vm { get; set; }
        private NeonKeyboardCommandProvider KeyboardCommandProvider { get; set; }
        private QuickTagUserControl QuickTagUserControl { get; set; }
        private RadMenuItem AutoTrackToolsMenuItem { get; set; }
        private RadMenuItem GroupingMenuItem { get; set; }
        private RadMenuItem CdGrouping { get; set; }
        private RadMenuItem NoGrouping { get; set; }
        /// <summary>
        /// Tag of the grouping menu item last applied. ReapplyGroupingIfNeeded uses it to group
        /// again after ItemsSource is replaced. "None" means no grouping is restored.
        /// </summary>
        private string _activeGroupingTag = "None";
        /// <summary>
        /// Set by SetReadOnlyMode. RadContextMenu_OnOpening copies it into e.Handled, which keeps
        /// the menu from opening.
        /// </summary>
        private bool NoContextMenu { get; set; }
        /// <summary>
        /// The last sort state and column seen by RadGridView_OnSorting. RestoreSorting replays
        /// them after the items source has been replaced, because a new source carries no sort.
        /// </summary>
        private SortingState _currentSortingState;
        private GridViewColumn _currentSortingColumn;
        /// <summary>
        /// While true, RadGridView_OnSelectionChanged returns at once and DataLoaded skips
        /// selection restore. It is set around code that changes SelectedItems itself, so the
        /// handler runs no per-item work during those changes.
        /// </summary>
        private bool ForceNoSelectionUpdates { get; set; }
        /// <summary>
        /// While true, selection handlers still push the selection into Vm but leave _selectedItems
        /// alone, so the remembered list is not overwritten while it is being reapplied.
        /// </summary>
        private bool AvoidSelectionUpdates { get; set; }
        /// <summary>
        /// Makes the next RadGridView_OnSorting call take the manual ordering path even for a
        /// column the grid could sort itself. RestoreSorting sets it, and OnSorting clears it once
        /// the items source check passes, so it lasts for one sort.
        /// </summary>
        private bool ForceCustomSorting { get; set; }
        /// <summary>
        /// Value returned by TracksPageHelper.LoadColumns. InitControl compares it with the active
        /// column file to skip reloading the same layout. While it is null or empty,
        /// HasLoadedColumns is false and the autosize paths load columns first.
        /// </summary>
        private string LoadedColumns { get; set; }
        public bool HasLoadedColumns => !string.IsNullOrEmpty(LoadedColumns);
        public bool InitLoadedColumns { get; set; }
        /// <summary>
        /// When true, DataLoaded does not pull keyboard focus into the grid, so a containing
        /// control that has focus keeps it.
        /// </summary>
        public bool OwnerHasFocus { get; set; }
        /// <summary>
        /// Set by SetLockMode. It turns off row drag reordering and disables the Rearrange context
        /// item when the menu opens.
        /// </summary>
        private bool _isLockMode;

        private Views.TracklistType _tracklistType;
        public Views.TracklistType TracklistType
        {
            get => _tracklistType;
            // The setter also writes into Vm, so it may only be assigned after InitControl has set
            // Vm; before that Vm is null.
            set
            {
                _tracklistType = value;
                Vm.TracklistType = _tracklistType;
            }
        }

        public object SelectedItem => RadGridView.SelectedItem;
        public System.Windows.Media.Brush GridBackgrund => RadGridView.Background;

        /// <summary>
        /// FullFilename of each selected track. Selection is restored from these paths because a
        /// rebind can hand the grid different row objects for the same files.
        /// </summary>
        private List<string> _selectedItems = [];
        /// <summary>
        /// Holds the descriptors that SetContentFilter added, so the next call removes only those
        /// and leaves other filters on the grid in place.
        /// </summary>
        private readonly List<FilterDescriptor> _contentFilterDescriptors = [];

        public TracksPageTrackUserControl()
        {
            // InitializeComponent creates RadGridView, so it must run before the handlers below
            // are attached. Cell load and unload are passed to SearchDockPanel so the search panel
            // follows cells as the grid creates and recycles them.
            InitializeComponent();

            _player = ServiceLocator.Instance.BassPlayer;
            RadGridView.CellLoaded += Grid_CellLoaded;
            RadGridView.CellUnloaded += Grid_CellUnloaded;

            // The event can arrive before InitControl. RebuildContextMenu returns early while Vm
            // is null, so such an event changes nothing.
            ServiceLocator.Instance.EventAggregator.Subscribe<TracklistContextMenuChangedEvent>(OnTracklistContextMenuChanged);
        }

        /// <summary>
        /// Must be called once before the grid is used. Vm is assigned first because SetGridView,
        /// the two actions, the column load and the keyboard provider all read it. The menu items
        /// kept here are needed later by grouping and auto-track enabling.
        /// </summary>
        public void InitControl(TracksVm vm, QuickTagUserControl quickTagUserControl, RadMenuItem autoTrackToolsMenuItem, RadMenuItem groupingMenuItem, RadMenuItem cdGrouping, RadMenuItem noGrouping)
        {
            Vm = vm;
            // Default tag that names this grid. SetTag and GetTag read and change it later.
            RadGridView.Tag = "TracksPageTrackUserControl";
            Vm.SetGridView(RadGridView);

            QuickTagUserControl = quickTagUserControl;
            AutoTrackToolsMenuItem = autoTrackToolsMenuItem;
            GroupingMenuItem = groupingMenuItem;
            CdGrouping = cdGrouping;
            NoGrouping = noGrouping;

            // Assigned onto vm so it can start autosizing. Columns are loaded first if none have
            // been loaded yet. The sizing itself is queued at Render priority, so it runs after
            // dispatcher work queued at higher priority instead of inside the current call.
            vm.AutoSizeColumnsAction = () =>
            {
                if (!HasLoadedColumns) //happens on show new album page after initial album detail reached
                    LoadColumns();
                GeneralAppHelpers.CurrentDispatcher.BeginInvoke(
                    new Action(() => { GeneralAppHelpers.AutoSizeColumns(RadGridView, SaveColumnsDelegate, Vm.Tracks); }), DispatcherPriority.Render);
            };

            // Same flow as SelectColumns_OnClick. The current layout is saved before the dialog
            // opens so the dialog lists the columns as they are now. It is saved again only when
            // the dialog returns true.
            vm.SelectColumnsAction = () =>
            {
                if (Vm.TrackViewMode == TrackViewModes.AlbumDetails)
                {
                    SelectAlbumViewColumns?.Invoke();
                    return;
                }

                TracksPageHelper.SaveColumns(_tracklistType, RadGridView);
                var selectColumns = new SelectColumns();
                selectColumns.Populate(ColumnHelpers.GetColumns(RadGridView, true), false);
                selectColumns.ShowDialog();
                if (selectColumns.DialogResult.GetValueOrDefault())
                {
                    ColumnHelpers.SetColumns(selectColumns.GetResult(), RadGridView, false);
                    TracksPageHelper.SaveColumns(_tracklistType, RadGridView);
                }
            };

            // Columns are loaded only when the active column file for the current tracklist type
            // differs from the one loaded last. Calling InitControl again with the same layout
            // therefore keeps the existing columns.
            if (LoadedColumns != TracksPageHelper.ActiveColumnFile(_tracklistType))
                LoadColumns();

            // Built once here but attached to the grid only while the grid has focus (see
            // RadGridView_OnGotFocus and RadGridView_OnLostFocus). Its move and delete keys call
            // these Vm commands.
            KeyboardCommandProvider = new NeonKeyboardCommandProvider(RadGridView)
            {
                MoveUpCommand = Vm.MoveUpCommand,
                MoveDownCommand = Vm.MoveDownCommand,
                MoveFirstCommand = Vm.MoveFirstCommand,
                MoveLastCommand = Vm.MoveLastCommand,
                DeleteCommand = Vm.DeleteCommand
            };

            // Row height follows the global font size offset, and the column filter row follows
            // the global ShowColumnFilters setting at the time of this call.
            SetFontSize();
            ShowColumnFilters(HeliumGlobal.Instance.ShowColumnFilters);
            // A class handler receives double-clicks from every GridViewRow in the application.
            // It is registered once and forwards each double-click to the control that hosts the
            // row's grid. OnMouseDoubleClick also ignores rows that do not belong to this grid.
            if (!_rowDoubleClickHandlerRegistered)
            {
                _rowDoubleClickHandlerRegistered = true;
                EventManager.RegisterClassHandler(typeof(GridViewRow), MouseDoubleClickEvent, new RoutedEventHandler(OnRowMouseDoubleClick));
            }

            // Bindings inside the grid's XAML resolve against Vm from here on.
            RadGridView.DataContext = Vm;
            TouchManager.SetTouchMode(RadGridView, TouchMode.Hybrid);

            // Row drag reordering starts enabled. SetLockMode can switch it off later.
            RowReorderBehavior.SetIsEnabled(RadGridView, true);

            // The search panel gets the grid to search and a callback that collapses it when it is
            // closed.
            SearchDockPanel.InitControl(CloseSearchAction, RadGridView);
            RebuildContextMenu();
        }

        /// <summary>
        /// Builds the context menu from the tracklist menu definition file and binds its items to
        /// Vm.MenuActionCommand. Any previously set menu on the grid is replaced.
        /// TrackMenuOpeningAction is handed to the builder so item enablement can be updated
        /// against the current Vm when the menu opens.
        /// </summary>
        private void RebuildContextMenu()
        {
            if (Vm == null) return;
            var rootMenu = ContextMenuBuilder.Build(
                TalrofenHelpers.TrackListContextMenuFile,
                Vm.MenuActionCommand,
                ContextMenuTypes.Tracklist,
                TrackMenuOpeningAction);
            RadContextMenu.SetContextMenu(RadGridView, rootMenu);
        }

        /// <summary>
        /// Static, so it is shared by all instances. Only the first InitControl in the process
        /// registers the class handler, which prevents duplicate calls per double-click.
        /// </summary>
        private static bool _rowDoubleClickHandlerRegistered;

        /// <summary>
        /// Walks up from the row's grid to the TracksPageTrackUserControl that contains it.
        /// Controls whose Vm is still null (InitControl not called) are skipped. Rows outside this
        /// control type do nothing.
        /// </summary>
        private static void OnRowMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if (sender is GridViewRow { GridViewDataControl: RadGridView grid } &&
                grid.ParentOfType<TracksPageTrackUserControl>() is { Vm: not null } owner)
                owner.OnMouseDoubleClick(sender, e);
        }

        /// <summary>
        /// Given to ContextMenuBuilder in RebuildContextMenu. It lets the builder enable or disable
        /// tracklist items against the current Vm state when the menu opens.
        /// </summary>
        private void TrackMenuOpeningAction(RadContextMenu menu)
        {
            ContextMenuBuilder.EnableTracklistItems(menu, Vm);
        }

        private void CloseSearchAction()
        {
            SearchDockPanel.Visibility = Visibility.Collapsed;
        }

        public void SetTag(string tag)
        {
            RadGridView.Tag = tag;
        }

        public string GetTag()
        {
            // Returns an empty string when Tag is null or holds something other than a string.
            return RadGridView.Tag is string tag ? tag : string.Empty;
        }

        /// <summary>
        /// Maps the global font size offset to a row height. For example, -2 gives 24 and 0 gives
        /// 32. Offsets not listed, such as -1 or 1, keep the current RowHeight.
        /// </summary>
        private void SetFontSize()
        {
            RadGridView.RowHeight = HeliumGlobal.Instance.FontSizeChange switch
            {
                -3 => 20,
                -2 => 24,
                0 => 32,
                2 => 36,
                _ => RadGridView.RowHeight
            };
        }

        private void Grid_CellLoaded(object sender, CellEventArgs e)
        {
            SearchDockPanel.Grid_CellLoaded(sender, e);
        }

        private void Grid_CellUnloaded(object sender, CellEventArgs e)
        {
            SearchDockPanel.Grid_CellUnloaded(sender, e);
        }

        /// <summary>
        /// The keyboard command provider is attached only while the grid has focus, so its move and
        /// delete keys act only on the focused grid.
        /// </summary>
        private void RadGridView_OnGotFocus(object sender, RoutedEventArgs e)
        {
            RadGridView.KeyboardCommandProvider = KeyboardCommandProvider;
        }

        /// <summary>
        /// Removing the provider when focus leaves gives the keys back to the grid's default
        /// handling.
        /// </summary>
        private void RadGridView_OnLostFocus(object sender, RoutedEventArgs e)
        {
            RadGridView.KeyboardCommandProvider = null;
        }

        /// <summary>
        /// Column order is saved right away after each reorder.
        /// </summary>
        private void RadGridView_OnColumnReordered(object sender, GridViewColumnEventArgs e)
        {
            TracksPageHelper.SaveColumns(_tracklistType, RadGridView);
        }

        /// <summary>
        /// Each width change starts its own one-shot 450 ms timer. Elapsed fires on a thread-pool
        /// thread, which is why the save is sent back to the UI thread. A drag that raises several
        /// changes leads to several saves, each 450 ms after its change.
        /// </summary>
        private void RadGridView_OnColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            var delay = new System.Timers.Timer(450);
            delay.Elapsed += (_, _) =>
            {
                delay.Stop();
                GeneralAppHelpers.InvokeOnUiThread(() => { TracksPageHelper.SaveColumns(_tracklistType, RadGridView); });
            };
            delay.Start();
        }

        /// <summary>
        /// A paste changes track data outside the cell edit path, so pending changes are set here.
        /// </summary>
        private void RadGridView_OnPasted(object sender, RadRoutedEventArgs e)
        {
            Vm.HasPendingChanges = true;
        }

        /// <summary>
        /// Decides whether a cell may enter inline editing. Subtrack views cancel all edits. An
        /// Artist cell of a track with more than one artist opens the multiple-artists dialog
        /// instead, and inline editing is cancelled whether or not the dialog is confirmed. Other
        /// cells follow TrackListHelpers.CanEdit for the column.
        /// </summary>
        private void RadGridView_OnBeginningEdit(object sender, GridViewBeginningEditRoutedEventArgs e)
        {
            if (e?.Cell is not { } cell) return;
            if (Vm.IsSubtrack)
            {
                e.Cancel = true;
                return;
            }
            var canEdit = TrackListHelpers.CanEdit(cell.Column.UniqueName);
            // If the row is not a HeliumTrack, the method returns without setting e.Cancel, so the
            // grid's default decision stands.
            if (((FrameworkElement)cell).DataContext is not HeliumTrack item) return;
            if (cell.Column.UniqueName == "Artist" && item.Artists is { Count: > 1 })
            {
                var multipleArtists = new Features.Editing.EditMultipleArtists();
                // The dialog gets a copy of the current artists as function and name pairs, with
                // empty strings for the last two values.
                var currentArtists = new MultipleArtists();
                foreach (var mItem in item.Artists)
                {
                    currentArtists.AddItem(mItem.Function, mItem.Name, "", "");
                }

                multipleArtists.MultipleArtists = currentArtists;
                multipleArtists.ShowDialog();
                if (multipleArtists.DialogResult.GetValueOrDefault())
                {
                    // On confirmation the track's whole Artists list is replaced with the dialog
                    // result. Each artist id is looked up in the artist cache by name.
                    var artistViewBusiness = ServiceLocator.Instance.ArtistViewBusiness;
                    var result = multipleArtists.GetResult;
                    item.Artists.Clear();
                    for (var i = 0; i < result.Count; i++)
                    {
                        var mItem = result.GetItem(i);
                        var artistDetailItem = new HeliumArtistDetailItem
                        {
                            Function = mItem.Command,
                            Name = mItem.Artist,
                            ArtistId = artistViewBusiness.ArtistIdByNameFromCache(mItem.Artist),
                            SortName = mItem.ArtistSortOrder
                        };
                        item.Artists.Add(artistDetailItem);
                    }

                    // The track is marked edited, and the grid is rebound so rows show the new
                    // artist data.
                    item.Edited = true;
                    RadGridView.Rebind();
                }

                canEdit = false;
            }

            // For a multi-artist Artist cell, canEdit was forced to false above, so inline editing
            // is cancelled after the dialog.
            e.Cancel = !canEdit;
        }

        /// <summary>
        /// Runs after a cell edit is committed. A cancelled edit changes nothing. Otherwise the
        /// track is marked Edited and Vm gets pending changes. Only combo-box editors go further
        /// here: their text is written back, capitalized, used for sort order, and for Artist and
        /// Genre also applied to the artist and genre data. Other editor types stop after marking
        /// the track.
        /// </summary>
        private void RadGridView_OnCellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
        {
            try
            {
                if (e.EditAction == GridViewEditAction.Cancel) return;
                if (e.Cell.DataContext is not HeliumTrack item) return;
                var tag = (string)e.Cell.Column.Tag;
                var columnName = e.Cell.Column.UniqueName;
                ObjectHelpers.SetPropValue(item, "Edited", true);
                Vm.HasPendingChanges = true;
                if (e.EditingElement is not RadComboBox ctrl) return;
                // The text comes from the TextBox inside the combo box, so typed text that matches
                // no list entry is still picked up. If no TextBox is found, the text stays empty.
                var rawText = ctrl.ChildrenOfType<TextBox>().FirstOrDefault();
                var text = string.Empty;
                if (rawText != null)
                {
                    text = rawText.Text;
                }

                // Fields set from a selected index or item (Rating, Popularity, ReleaseType,
                // Temperature) are handled inside and return skipCapitalizer true, which ends
                // processing here. Other fields are written onto the track by property name, and
                // the mapped property name comes back.
                var (convertedName, skipCapitalizer) = UpdateSpecficFields(columnName, item, ctrl, text, tag);
                if (skipCapitalizer) return;

                // This pass changes only the local text. That text then feeds the sort order and
                // the Artist and Genre writes below. The property already written in
                // UpdateSpecficFields keeps the text it was given there.
                if (Vm.UseCapitalizer)
                {
                    var capitalize = ServiceLocator.Instance.WordReplacerCapitalizer;
                    var capitalizationType = CapitalizationFieldSettings.Instance.GetCapitalizationType(tag);
                    text = capitalize.Process(text, capitalizationType);
                }

                UpdateAutoSortOrder(convertedName, item, text);

                if (columnName == "Artist")
                {
                    // An edited Artist cell replaces the track's Artists list with a single entry
                    // built from the text.
                    UpdateArtistsForItem(item, text);
                }

                if (columnName == "Genre")
                {
                    // Clears the Genres list, if any, and sets Genre to the edited text.
                    item.Genres?.Clear();
                    item.Genre = text;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown. Steps that ran before the failure, such
                // as the Edited flag and pending changes, stay applied.
                ServiceLocator.Instance.Log.Error("RadGridView_OnCellEditEnded: " + ex.Message + ", st:" + ex.StackTrace);
            }
        }

        /// <summary>
        /// For header cells in a document export, the header is replaced with plain text: the
        /// TextBlock's text when the header is a TextBlock, otherwise the column's UniqueName.
        /// Non-header elements are left unchanged.
        /// </summary>
        private void RadGridView_ElementExportingToDocument(object sender, GridViewElementExportingToDocumentEventArgs e)
        {
            if (e.Element == ExportElement.HeaderCell)
            {
                var cell = e as GridViewCellExportingEventArgs;
                if (cell is not { Column: GridViewDataColumn column })
                    return;

                if (column.Header is TextBlock textBlock)
                {
                    e.Value = textBlock.Text;
                }
                else
                {
                    e.Value = column.UniqueName;
                }
            }
        }

        /// <summary>
        /// Columns that are always ordered with NaturalStringComparer, even when the grid's custom
        /// sorting is off. The match on UniqueName is ordinal and case-sensitive.
        /// </summary>
        private static readonly IReadOnlySet<string> _naturalSortColumns =
            new HashSet<string>(StringComparer.Ordinal) { "Filename", "Path" };

        /// <summary>
        /// Runs after the grid has sorted by itself. Rows are renumbered and the selection is
        /// cleared. In the playlists view the new order is pushed to Vm and marked dirty so it can
        /// be saved. In album details, grouping by CD is applied when there is more than one CD and
        /// removed otherwise.
        /// </summary>
        private void RadGridView_OnSorted(object sender, GridViewSortedEventArgs e)
        {
            Rebind(true, true);
            if (GlobalViewStates.ActiveViewType == ViewTypes.Playlists)
            {
                Vm.ForcePushTracks();
                Vm.IsDirty = true;
            }

            ColumnHelpers.SetViewColumnSorting(RadGridView.SortDescriptors);
            if (GlobalViewStates.ActiveViewType == ViewTypes.AlbumDetails)
            {
                if (Vm.NumberOfCds > 1)
                {
                    GroupByCd();
                    RadGridView.ExpandAllGroups();
                }
                else
                {
                    RemoveGrouping();
                }
            }
        }

        /// <summary>
        /// Columns without custom sorting, outside the natural-sort set and not forced take the
        /// first branch: the column and state are remembered and the grid sorts as usual. All other
        /// columns are ordered here and the grid's own sort is cancelled. Each call moves the state
        /// None → Ascending → Descending → None. For example, a first click on "Bpm" has
        /// OldSortingState None, so the state becomes Ascending and the items are ordered by Bpm.
        /// </summary>
        private void RadGridView_OnSorting(object sender, GridViewSortingEventArgs e)
        {
            if (!e.Column.IsCustomSortingEnabled && !ForceCustomSorting && !_naturalSortColumns.Contains(e.Column.UniqueName))
            {
                _currentSortingColumn = e.Column;
                _currentSortingState = e.NewSortingState;
                // RoutedEvent is null when RestoreSorting builds the event args by hand, so
                // Handled is only changed for events the grid actually raised.
                if (e.RoutedEvent != null)
                    e.Handled = false;
                return;
            }

            // The manual orderings need HeliumTrack items. Any other source cancels the sort and
            // leaves the items as they are.
            if (e.DataControl.ItemsSource is not IEnumerable<HeliumTrack> originalItemSource)
            {
                e.Cancel = true;
                return;
            }
            // Cleared here so a sort forced by RestoreSorting applies to this call only.
            ForceCustomSorting = false;
            if (e.OldSortingState == SortingState.None)
            {
                e.NewSortingState = SortingState.Ascending;
                if (_naturalSortColumns.Contains(e.Column.UniqueName))
                {
                    var naturalComparer = new NaturalStringComparer();
                    // Path and Filename are compared with NaturalStringComparer and not with the
                    // default string order.
                    originalItemSource = e.Column.UniqueName == "Path"
                        ? originalItemSource.OrderBy(x => x.Path, naturalComparer)
                        : originalItemSource.OrderBy(x => x.Filename, naturalComparer);
                }
                else if (TracksPageHelper.IsIntColumn(e.Column.UniqueName))
                {
                    // Int column names are mapped to track properties; some names differ, e.g.
                    // "RelYear" uses ReleaseYear and "Popularity" uses Obscure. A name that
                    // IsIntColumn accepts but this switch does not list keeps the current order.
                    originalItemSource = e.Column.UniqueName switch
                    {
                        "CurrentTrack" => originalItemSource.OrderBy(x => x.CurrentTrack),
                        "Bitrate" => originalItemSource.OrderBy(x => x.Bitrate),
                        "RelYear" => originalItemSource.OrderBy(x => x.ReleaseYear),
                        "RecYear" => originalItemSource.OrderBy(x => x.RecordingYear),
                        "Length" => originalItemSource.OrderBy(x => x.Songlength),
                        "Bpm" => originalItemSource.OrderBy(x => x.Bpm),
                        "PlayCounter" => originalItemSource.OrderBy(x => x.PlayCounter),
                        "CurrentCd" => originalItemSource.OrderBy(x => x.CurrentCd),
                        "TotalCds" => originalItemSource.OrderBy(x => x.TotalCds),
                        "OrgYear" => originalItemSource.OrderBy(x => x.OrgYear),
                        "Pics" => originalItemSource.OrderBy(x => x.Pics),
                        "Popularity" => originalItemSource.OrderBy(x => x.Obscure),
                        "Quality" => originalItemSource.OrderBy(x => x.Quality),
                        "BitsPerSample" => originalItemSource.OrderBy(x => x.BitsPerSample),
                        _ => originalItemSource
                    };
                }
                else
                {
                    // Any other column is ordered by reflection, using the property named by the
                    // column's data member. That name must match a property on the track's runtime
                    // type.
                    originalItemSource = originalItemSource.OrderBy(x =>
                        x.GetType().GetProperty(((e.Column as GridViewDataColumn)!).GetDataMemberName())!.GetValue(x, null));
                }
            }
            else if (e.OldSortingState == SortingState.Ascending)
            {
                // Second click: same column mapping as the ascending branch, in descending order.
                e.NewSortingState = SortingState.Descending;
                if (_naturalSortColumns.Contains(e.Column.UniqueName))
                {
                    var naturalComparer = new NaturalStringComparer();
                    originalItemSource = e.Column.UniqueName == "Path"
                        ? originalItemSource.OrderByDescending(x => x.Path, naturalComparer)
                        : originalItemSource.OrderByDescending(x => x.Filename, naturalComparer);
                }
                else if (TracksPageHelper.IsIntColumn(e.Column.UniqueName))
                {
                    originalItemSource = e.Column.UniqueName switch
                    {
                        "CurrentTrack" => originalItemSource.OrderByDescending(x => x.CurrentTrack),
                        "Bitrate" => originalItemSource.OrderByDescending(x => x.Bitrate),
                        "RelYear" => originalItemSource.OrderByDescending(x => x.ReleaseYear),
                        "RecYear" => originalItemSource.OrderByDescending(x => x.RecordingYear),
                        "Length" => originalItemSource.OrderByDescending(x => x.Songlength),
                        "Bpm" => originalItemSource.OrderByDescending(x => x.Bpm),
                        "PlayCounter" => originalItemSource.OrderByDescending(x => x.PlayCounter),
                        "CurrentCd" => originalItemSource.OrderByDescending(x => x.CurrentCd),
                        "TotalCds" => originalItemSource.OrderByDescending(x => x.TotalCds),
                        "OrgYear" => originalItemSource.OrderByDescending(x => x.OrgYear),
                        "Pics" => originalItemSource.OrderByDescending(x => x.Pics),
                        "Popularity" => originalItemSource.OrderByDescending(x => x.Obscure),
                        "Quality" => originalItemSource.OrderByDescending(x => x.Quality),
                        "BitsPerSample" => originalItemSource.OrderByDescending(x => x.BitsPerSample),
                        _ => originalItemSource
                    };
                }
                else
                {
                    originalItemSource = originalItemSource.OrderByDescending(x =>
                        x.GetType().GetProperty(((e.Column as GridViewDataColumn)!).GetDataMemberName())!.GetValue(x, null));
                }
            }
            else
            {
                // A third click clears the sort indicator. The items keep whatever order they
                // already have, because originalItemSource is still the current ItemsSource.
                e.NewSortingState = SortingState.None;
            }

            // The column and new state are remembered so RestoreSorting can replay this sort after
            // a later rebind.
            _currentSortingColumn = e.Column;
            _currentSortingState = e.NewSortingState;
            // The LINQ ordering is deferred. The grid runs it when it enumerates the new source.
            e.DataControl.ItemsSource = originalItemSource;
            // Cancelling stops the grid from applying its own sort descriptor on top of the order
            // supplied above.
            e.Cancel = true;
            Rebind(true, true);
            // Grouping is also reapplied while HeliumGlobal.Instance.ChangeToAlbumDetails is set,
            // not only when album details is the active view. This is the same CD rule as in
            // RadGridView_OnSorted.
            if (GlobalViewStates.ActiveViewType == ViewTypes.AlbumDetails ||
                HeliumGlobal.Instance.ChangeToAlbumDetails)
            {
                if (Vm.NumberOfCds > 1)
                {
                    GroupByCd();
                    RadGridView.ExpandAllGroups();
                }
                else
                {
                    RemoveGrouping();
                }
            }
        }

        /// <summary>
        /// When a new grouping on the CurrentCd column is requested (for example from the group
        /// panel), the column grouping is cancelled. A typed descriptor is added instead: it groups
        /// on the integer CurrentCd, orders groups by the first track's CurrentCdString, keeps the
        /// requested direction and shows CurrentCdString as the group header. Other groupings pass
        /// through.
        /// </summary>
        private void RadGridView_OnGrouping(object sender, GridViewGroupingEventArgs e)
        {
            if (e.Action == GroupingEventAction.New)
            {
                if (e.GroupDescriptor is ColumnGroupDescriptor columnGroupDes)
                {
                    if (columnGroupDes.Column.UniqueName == "CurrentCd")
                    {
                        e.Cancel = true;
                        var desc = new GroupDescriptor<HeliumTrack, int, string>();
                        desc.GroupingExpression = o => o.CurrentCd;
                        desc.GroupSortingExpression = group => group.ElementAt(0).CurrentCdString; //!!!! IEnumerable<CustomType> group
                        desc.SortDirection = e.GroupDescriptor.SortDirection;
                        desc.DisplayContent = "CurrentCdString";
                        RadGridView.GroupDescriptors.Add(desc);
                    }
                }
            }
        }
        
        /// <summary>
        /// After filtering, the status bar is refreshed and rows are renumbered in filtered order,
        /// which also clears the selection.
        /// </summary>
        private void RadGridView_OnFiltered(object sender, GridViewFilteredEventArgs e)
        {
            GeneralAppHelpers.GetMainWindow!.UpdateStatusBar();
            Rebind(true, true);
        }

        /// <summary>
        /// Copies the grid selection into a HeliumTrack list, hands it to Vm and
        /// QuickTagUserControl, enables Quick Tag only when something is selected, and refreshes
        /// the status bar. Each phase is timed and passed to LogSelectionTiming. Returns early
        /// while selection updates are suppressed or before InitControl has supplied Vm and
        /// QuickTagUserControl.
        /// </summary>
        private void RadGridView_OnSelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            if (ForceNoSelectionUpdates) return;
            if (Vm == null || RadGridView?.SelectedItems == null || QuickTagUserControl == null) return;

            // Time between the Ctrl+A or SelectAll call and this handler, or 0 when no timestamp
            // was taken.
            var gridSelectMs = _selectionStartTimestamp == 0 ? 0 : (long)Stopwatch.GetElapsedTime(_selectionStartTimestamp).TotalMilliseconds;
            var sw = Stopwatch.StartNew();
            List<HeliumTrack> items = [];
            foreach (var x in RadGridView.SelectedItems)
            {
                items.Add((HeliumTrack)x);
            }

            // While a selection restore is running, the remembered path list is kept as it is.
            if (!AvoidSelectionUpdates)
            {
                _selectedItems = RadGridView.SelectedItems.Select(x => ((HeliumTrack)x).FullFilename).ToList();
            }

            Vm.SelectedTracks = items;
            var copyMs = sw.ElapsedMilliseconds;
            QuickTagUserControl.SelectedTracks = items;
            QuickTagUserControl.EnableControl(items.Count != 0);
            // Phase times come from subtracting earlier readings of one stopwatch. For example, if
            // copying ended at 5 ms and Quick Tag at 40 ms, quickTagMs is 35.
            var quickTagMs = sw.ElapsedMilliseconds - copyMs;
            GeneralAppHelpers.GetMainWindow.UpdateStatusBar();
            var statusBarMs = sw.ElapsedMilliseconds - copyMs - quickTagMs;
            LogSelectionTiming(items.Count, gridSelectMs, copyMs, quickTagMs, statusBarMs, sw);
        }

        /// <summary>
        /// The timestamp is reset first, so the next selection change is not measured from the same
        /// Ctrl+A. Nothing is logged unless grid time plus handler time reaches 250 ms; for
        /// example, 200 + 60 = 260 logs and 200 + 40 does not. A second entry queued at
        /// ApplicationIdle logs the total again once the dispatcher is idle. sw is still running
        /// then, so that figure includes later layout and rendering work.
        /// </summary>
        private void LogSelectionTiming(int count, long gridSelectMs, long copyMs, long quickTagMs, long statusBarMs, Stopwatch sw)
        {
            _selectionStartTimestamp = 0;
            if (gridSelectMs + sw.ElapsedMilliseconds < SelectionLogThresholdMs) return;

            var log = ServiceLocator.Instance.Log;
            log.Info($"Selection changed: {count} tracks. Grid select: {gridSelectMs} ms, copy: {copyMs} ms, Quick Tag: {quickTagMs} ms, status bar: {statusBarMs} ms.");
            GeneralAppHelpers.CurrentDispatcher.BeginInvoke(
                new Action(() => { log.Info($"Selection changed: UI idle after {gridSelectMs + sw.ElapsedMilliseconds} ms."); }), DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// The first selected cell sets Vm.SelectedRow from the track's Index (kept in view order
        /// by Rebind and Reindex) and Vm.SelectedColumn from its column. The auto-track menu item
        /// is enabled only for columns TrackListHelpers.CanAutoTrack accepts.
        /// </summary>
        private void Grid_SelectedCellsChanged(object sender, GridViewSelectedCellsChangedEventArgs e)
        {
            var cells = RadGridView.SelectedCells;
            if (cells is not { Count: > 0 }) return;
            var cell = cells[0];
            if (cell.Item is HeliumTrack item)
            {
                Vm.SelectedRow = item.Index;
                Vm.SelectedColumn = cell?.Column.UniqueName;
                Vm.AutoTrackCommand.CanExecute();
                AutoTrackToolsMenuItem.IsEnabled = TrackListHelpers.CanAutoTrack(Vm.SelectedColumn);
            }
        }

        /// <summary>
        /// Handle some PreviewKeyDown events for each user control individually to avoid to use same ctrl+T for tracks and playlistlist
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void RadGridView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Modifiers are read once. Most cases below test single bits, so extra modifiers do
            // not block them. Ctrl+A requires exactly Control.
            var modifier = Keyboard.Modifiers;

            // Only an exact Ctrl+A starts the timing. The key is not handled here, so the grid
            // still performs the select-all.
            if (e.Key == Key.A && modifier == ModifierKeys.Control)
            {
                _selectionStartTimestamp = Stopwatch.GetTimestamp();
            }

            switch (e.Key)
            {
                // Outside edit mode, Shift+F2 toggles edit mode and plain F2 renames the file. In
                // edit mode F2 is left unhandled and goes on to the grid.
                case Key.F2:
                {
                    if (Vm.IsEditing == false)
                    {
                        if ((modifier & ModifierKeys.Shift) == ModifierKeys.Shift)
                        {
                            Vm.ToggleEditModeCommand.Execute(null);
                        }
                        else
                        {
                            Vm.RenameFileCommand.Execute(null);
                        }

                        e.Handled = true;
                    }

                    break;
                }
                // Delete removes tracks only outside edit mode. In edit mode the key is left to
                // the grid and its editors.
                case Key.Delete:
                {
                    if (Vm.IsEditing == false)
                    {
                        Vm.RemoveTracksCommand.Execute(null);
                        e.Handled = true;
                    }

                    break;
                }
                // Ctrl+D works only in edit mode: with Shift it runs ApplyDown, otherwise
                // ApplyToColumn.
                case Key.D:
                {
                    if (Vm.IsEditing && (modifier & ModifierKeys.Control) == ModifierKeys.Control)
                    {
                        if ((modifier & ModifierKeys.Shift) == ModifierKeys.Shift)
                        {
                            Vm.ApplyDownCommand.Execute(null);
                        }
                        else
                        {
                            Vm.ApplyToColumnCommand.Execute(null);
                        }

                        e.Handled = true;
                    }

                    break;
                }
                // Ctrl+P opens properties, but only outside edit mode.
                case Key.P:
                {
                    if (Vm.IsEditing == false && (modifier & ModifierKeys.Control) == ModifierKeys.Control)
                    {
                        Vm.PropertiesCommand.Execute(null);
                        e.Handled = true;
                    }

                    break;
                }
                case Key.T:
                {
                    if (Vm.IsEditing && (modifier & ModifierKeys.Control) == ModifierKeys.Control)
                    {
                        // The handler is async void, so e.Handled is set before the await while
                        // the key event is still routing.
                        e.Handled = true;
                        try
                        {
                            // Exceptions from the awaited command are caught and logged here. In
                            // an async void handler an uncaught exception would be rethrown on the
                            // dispatcher.
                            await Vm.AutoTrackCommand.ExecuteAsync();
                        }
                        catch (Exception ex)
                        {
                            ServiceLocator.Instance.Log.Error("RadGridView_PreviewKeyDown: " + ex.Message + ", st:" + ex.StackTrace);
                        }
                    }

                    break;
                }
                // Ctrl+Shift+H opens replace, and only in edit mode.
                case Key.H:
                {
                    if (Vm.IsEditing && (modifier & ModifierKeys.Control) == ModifierKeys.Control &&
                        (modifier & ModifierKeys.Shift) == ModifierKeys.Shift)
                    {
                        Vm.ReplaceCommand.Execute(null);
                        e.Handled = true;
                    }

                    break;
                }
                // F3 moves to the next search hit only when the search panel is visible and a
                // search is active. Otherwise Handled is set to false so the key goes on.
                case Key.F3:
                {
                    if (Vm.IsEditing == false)
                    {
                        if (SearchDockPanel.Visibility == Visibility.Visible && SearchDockPanel.IsSearchActive)
                        {
                            e.Handled = true;
                            SearchDockPanel.SearchNext();
                        }
                        else
                        {
                            e.Handled = false;
                        }
                    }
                    break;
                }

                // Ctrl+F toggles the search panel outside edit mode. SetFocus is delayed by a 100
                // ms DispatcherTimer that stops itself on the first tick, giving the panel that
                // time after its visibility changes. The delayed SetFocus runs whether the panel
                // was just shown or just hidden.
                case Key.F:
                {
                    if (Vm.IsEditing == false && (modifier & ModifierKeys.Control) == ModifierKeys.Control)
                    {
                        e.Handled = true;
                        SearchDockPanel.Visibility = SearchDockPanel.Visibility == Visibility.Collapsed
                            ? Visibility.Visible
                            : Visibility.Collapsed;
                        SearchDockPanel.Focus();
                        var timer = new DispatcherTimer
                        {
                            Interval = TimeSpan.FromMilliseconds(100)
                        };
                        timer.Tick += (s, _) =>
                        {
                            timer.Stop();
                            SearchDockPanel.SetFocus();
                        };
                        timer.Start();
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// After the grid loads data, a pending scroll offset is applied first. Then, unless
        /// updates are suppressed, the remembered selection is reapplied by file path. Vm and Quick
        /// Tag get one update, and focus moves into the grid unless the owner has it.
        /// </summary>
        private void RadGridView_OnDataLoaded(object sender, EventArgs e)
        {
            if (_savedScrollOffset > 0)
            {
                GetScrollViewer()?.ScrollToVerticalOffset(_savedScrollOffset);
                // The offset is cleared at Background priority, after this load has used it, so
                // later loads do not scroll back.
                Dispatcher.BeginInvoke(() => _savedScrollOffset = 0, DispatcherPriority.Background);
            }

            if (ForceNoSelectionUpdates) return;
            if (_selectedItems is { Count: > 0 })
            {
                // Only counts are compared. When the grid already holds as many selected rows as
                // there are remembered paths, the restore is skipped.
                if (RadGridView.SelectedItems.Count == _selectedItems.Count)
                    return; //no need to restore selection if it's already restored
                var sw = Stopwatch.StartNew();
                // Both flags stay set while SelectedItems is changed below. The selection handler
                // then does no work per added row and leaves _selectedItems untouched.
                AvoidSelectionUpdates = true;
                ForceNoSelectionUpdates = true;

                RadGridView.SelectedItems.Clear();
                // One pass over Vm.Tracks builds a path-to-row map, and the loop stops once each
                // remembered path has been found. For example, with 3 remembered paths among
                // 10,000 tracks, it stops at the row holding the third match. TryAdd keeps the
                // first row when two rows share a path.
                var itemSet = _selectedItems.ToHashSet();
                // Build path→row map in a single pass over the full track list (bounded early-exit).
                var pathToRow = new Dictionary<string, HeliumTrack>(itemSet.Count);
                foreach (var row in Vm.Tracks)
                {
                    var path = row.FullFilename;
                    if (itemSet.Contains(path) && pathToRow.TryAdd(path, row) && pathToRow.Count == itemSet.Count)
                        break;
                }

                // Rows are added in the order the paths were remembered. Paths no longer present
                // in Vm.Tracks are skipped.
                foreach (var path in _selectedItems)
                {
                    if (pathToRow.TryGetValue(path, out var row) && !RadGridView.SelectedItems.Contains(row))
                        RadGridView.SelectedItems.Add(row);
                }
                var restoreMs = sw.ElapsedMilliseconds;

                ForceNoSelectionUpdates = false;
                AvoidSelectionUpdates = false;
                // After the flags are cleared, Vm and Quick Tag receive the restored selection in
                // a single update.
                UpdateWholeSelection();

                if (sw.ElapsedMilliseconds >= SelectionLogThresholdMs)
                {
                    var log = ServiceLocator.Instance.Log;
                    log.Info($"[Perf] DataLoaded selection restore: {_selectedItems.Count} selected of {Vm.Tracks?.Count ?? 0} tracks. " + $"Restore: {restoreMs} ms, update selection: {sw.ElapsedMilliseconds - restoreMs} ms.");
                }

                // Focus moves into the grid unless the owner has it. CurrentItem is set to the
                // first selected row so keyboard navigation continues from there.
                if (!OwnerHasFocus)
                    RadGridView.Focus();
                if (RadGridView.SelectedItems.Any())
                    RadGridView.CurrentItem = RadGridView.SelectedItems[0];
                AvoidSelectionUpdates = false;
            }
            else
            {
                if (!OwnerHasFocus)
                    RadGridView.Focus();
            }
        }

        /// <summary>
        /// A grouping change alters the display order, so rows are renumbered and the selection is
        /// cleared.
        /// </summary>
        private void RadGridView_Grouped(object sender, GridViewGroupedEventArgs e)
        {
            Rebind(true, true);
        }

        /// <summary>
        /// Prepares the menu when it opens. Right-clicking a row outside the selection selects only
        /// that row. With Shift held, the row is added to the selection. A right-click inside the
        /// current selection leaves it unchanged.
        /// </summary>
        private void RadContextMenu_OnOpened(object sender, RoutedEventArgs e)
        {
            // The edit-mode toggle is shown only when Vm.CanEditTags() returns true, and Rearrange
            // is disabled in lock mode.
            Tracklist_ToggleEditMode.Visibility = Vm.CanEditTags() ? Visibility.Visible : Visibility.Collapsed;
            RearrangeItem.IsEnabled = !_isLockMode;
            if (RadContextMenu.GetClickedElement<GridViewRow>() is { } row)
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    RadGridView.SelectedItems.Add(row.Item);
                }
                else if (!RadGridView.SelectedItems.Contains(row.Item))
                {
                    RadGridView.SelectedItem = row.Item;
                }
            }

            var menu = (RadContextMenu)sender;
            if (menu != null)
            {
                // The release-type submenu is rebuilt each time the menu opens, so it is bound to
                // Vm.SetReleaseTypeCommand with the current entries.
                foreach (RadMenuItem manualControl in menu.Items)
                {
                    if (manualControl.Name.Equals("SetReleaseTypeMenu", StringComparison.CurrentCultureIgnoreCase))
                    {
                        MenuBuilder.BuildReleaseTypeMenu(manualControl, Vm.SetReleaseTypeCommand);
                    }
                }
            }

            // The edit submenu is enabled only in edit mode. Headers are translated again, and the
            // scripts and external apps submenus are rebuilt on each opening so later changes
            // appear.
            EditMenu.IsEnabled = Vm.IsEditing;
            SetAsFav.Header = TranslationHelper.GetString("SetAsFavourite");
            UnSetAsFav.Header = TranslationHelper.GetString("UnsetAsFavourite");
            MenuBuilder.BuildScriptsMenu(ScriptsItem, Vm.ExecScriptCommand);
            MenuBuilder.BuildExternalAppsMenu(ExternalAppsMenuItem);
            ExploreNoDotsMi.Header = TranslationHelper.GetString("ExploreNoDots");
        }

        /// <summary>
        /// Runs once when the menu is created. The whole menu is translated, then the headers of a
        /// few named items are set from their own translation keys.
        /// </summary>
        private void RadContextMenu_OnInitialized(object sender, EventArgs e)
        {
            GeneralAppHelpers.TranslateContextMenu((RadContextMenu)sender);
            SetReleaseTypeMenu.Header = TranslationHelper.GetString("SetReleaseType");
            ExploreNoDotsMi.Header = TranslationHelper.GetString("ExploreNoDots");
            ExportToExcelMenu.Header = TranslationHelper.GetString("ExportToExcelMenu");
        }

        /// <summary>
        /// Removes the grid's ContextMenu and sets NoContextMenu, so RadContextMenu_OnOpening also
        /// cancels the Telerik context menu.
        /// </summary>
        public void SetReadOnlyMode()
        {
            NoContextMenu = true;
            RadGridView.ContextMenu = null;
        }

        /// <summary>
        /// Writes a combo-box edit onto the track. Rating and Popularity store the converted
        /// selected index. ReleaseType and Temperature store the selected item's value when it has
        /// the expected type. These four return skipCapitalizer true. Other columns are written as
        /// text by property name, with "Label" mapped to "Publisher" and "BandOrch" to
        /// "BandOrchestra"; for example, "Title" stays "Title".
        /// </summary>
        private static (string convertedText, bool skipCapitalizer) UpdateSpecficFields(string uniqueName, HeliumTrack item, RadComboBox ctrl, string text, string tag)
        {
            if (uniqueName == "Rating")
            {
                item.Rating = TalrofenHelpers.UpsizeRating(ctrl.SelectedIndex);
                return (string.Empty, true);
            }

            if (uniqueName == "Popularity")
            {
                item.Obscure = TalrofenHelpers.UpsizeObscure(ctrl.SelectedIndex);
                return (string.Empty, true);
            }

            if (uniqueName == "ReleaseType")
            {
                if (ctrl.SelectionBoxItem is AteReltypeItem reltypeItem)
                {
                    // The item's release type is converted to byte first, then to the track's
                    // ReleaseTypes enum.
                    item.ReleaseType = (ReleaseTypes)(byte)reltypeItem.ReleaseType;
                }
                return (string.Empty, true);
            }

            if (uniqueName == "Temperature")
            {
                if (ctrl.SelectionBoxItem is AteTemperatureItem temp)
                {
                    item.Temperature = temp.Temperature;
                }
                return (string.Empty, true);
            }

            // This capitalization uses the global CapitalizerActive switch and the column tag. It
            // runs before the property is set, unlike the Vm.UseCapitalizer pass in
            // RadGridView_OnCellEditEnded.
            if (HeliumGlobal.Instance.CapitalizerActive)
            {
                var capitalize = ServiceLocator.Instance.WordReplacerCapitalizer;
                var capitalizationType = CapitalizationFieldSettings.Instance.GetCapitalizationType(tag);
                text = capitalize.Process(text, capitalizationType);
            }

            var convertedName = uniqueName == "Label" ? "Publisher" : uniqueName;
            if (uniqueName == "BandOrch")
                convertedName = "BandOrchestra";

            // The mapped name must match a string property on HeliumTrack for the value to be set.
            ObjectHelpers.SetPropValue(item, convertedName, text);

            return (convertedName, false);
        }

        /// <summary>
        /// With auto sort order on, editing Title, Album, AlbumArtist or Artist recomputes the
        /// matching sort-order field from the new text. Other property names change nothing.
        /// </summary>
        private void UpdateAutoSortOrder(string convertedName, HeliumTrack item, string text)
        {
            if (Vm.UseAutoSortOrder)
            {
                switch (convertedName)
                {
                    case "Title":
                        item.TitleSortOrder = SortOrderHelper.GetSortOrder(text);
                        break;
                    case "Album":
                        item.AlbumSortOrder = SortOrderHelper.GetSortOrder(text);
                        break;
                    case "AlbumArtist":
                        item.AlbumArtistSortOrder = SortOrderHelper.GetSortOrder(text);
                        break;
                    case "Artist":
                        item.ArtistSortOrder = SortOrderHelper.GetSortOrder(text);
                        break;
                }
            }
        }

        /// <summary>
        /// Sets Artist to the edited text and replaces Artists with a single entry. A name found in
        /// the artist cache keeps its id. Otherwise the id is -1. The sort name is computed from
        /// the text when auto sort order is on; if it is off, a known artist keeps its cached sort
        /// name and an unknown one uses the text.
        /// </summary>
        private void UpdateArtistsForItem(HeliumTrack item, string text)
        {
            item.Artist = text;
            var artist = ServiceLocator.Instance.ArtistViewBusiness.GetArtistByNameFromCache(text);
            if (artist != null)
            {
                item.Artists.Clear();
                item.Artists.Add(new HeliumArtistDetailItem()
                {
                    ArtistId = artist.ArtistId,
                    Name = text,
                    SortName = Vm.UseAutoSortOrder ? SortOrderHelper.GetSortOrder(text) : artist.ArtistSortOrder
                });
            }
            else
            {
                item.Artists.Clear();
                item.Artists.Add(new HeliumArtistDetailItem()
                {
                    ArtistId = -1,
                    Name = text,
                    SortName = Vm.UseAutoSortOrder ? SortOrderHelper.GetSortOrder(text) : text
                });
            }
        }
        
        /// <summary>
        /// Simulates a click on the CD grouping menu item, so CdGrouping from InitControl must be
        /// set. RemoveGrouping below does the same with NoGrouping.
        /// </summary>
        public void GroupByCd()
        {
            GroupingMenuItem_OnClick(CdGrouping, new RadRoutedEventArgs());
        }

        public void RemoveGrouping()
        {
            GroupingMenuItem_OnClick(NoGrouping, new RadRoutedEventArgs());
        }

        /// <summary>
        /// Copies the current grid selection into Vm and QuickTagUserControl, and into
        /// _selectedItems unless AvoidSelectionUpdates is set. DataLoaded uses it to push a
        /// restored selection in one step.
        /// </summary>
        private void UpdateWholeSelection()
        {
            if (AvoidSelectionUpdates == false)
            {
                _selectedItems = RadGridView.SelectedItems.Select(x => ((HeliumTrack)x).FullFilename).ToList();
            }

            var items = RadGridView.SelectedItems.Cast<HeliumTrack>().ToList();
            Vm.SelectedTracks = items;
            QuickTagUserControl.SelectedTracks = items;
            QuickTagUserControl.EnableControl(items.Count != 0);
        }

        /// <summary>
        /// Does nothing while the grid has no items source. On the UI thread it unchecks all
        /// grouping items, checks the clicked one, remembers its tag and clears existing group
        /// descriptors. "None" stops there. "CurrentCdString" groups by the CD text but orders
        /// groups by the first track's integer CurrentCd, so group order is numeric and not
        /// textual. Any other tag groups by the member of that name, ascending. The result is then
        /// reindexed and expanded.
        /// </summary>
        public void GroupingMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            if (RadGridView.ItemsSource == null) return;
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                foreach (RadMenuItem item in GroupingMenuItem.Items)
                {
                    item.IsChecked = false;
                }

                var mi = (RadMenuItem)sender;
                var tag = (string)mi.Tag;
                // Remembered so ReapplyGroupingIfNeeded can apply the same grouping after
                // ItemsSource is replaced.
                _activeGroupingTag = tag;

                RadGridView.GroupDescriptors.Clear();
                mi.IsChecked = true;

                if (tag == "None")
                {
                    return;
                }

                if (tag == "CurrentCdString")
                {
                    var desc = new GroupDescriptor<HeliumTrack, string, int>();
                    desc.GroupingExpression = o => o.CurrentCdString;
                    desc.GroupSortingExpression = group => group.ElementAt(0).CurrentCd; //!!!! IEnumerable<CustomType> group
                    desc.SortDirection = ListSortDirection.Ascending;
                    desc.DisplayContent = "CurrentCdString";

                    RadGridView.GroupDescriptors.Add(desc);
                }
                else
                {
                    var desc = new GroupDescriptor { Member = tag, SortDirection = ListSortDirection.Ascending };
                    RadGridView.GroupDescriptors.Add(desc);
                }

                Rebind(true, true);

                // Groups are expanded only when the grid has rows.
                if (RadGridView.Items.Count > 0)
                    RadGridView.ExpandAllGroups();
            });
        }

        /// <summary>
        /// Menu version of SelectColumnsAction. Album details use SelectAlbumViewColumns; other
        /// views save the layout, show the dialog, and apply and save the chosen columns only on
        /// confirmation.
        /// </summary>
        private void SelectColumns_OnClick(object sender, RadRoutedEventArgs e)
        {
            if (Vm.TrackViewMode == TrackViewModes.AlbumDetails)
            {
                SelectAlbumViewColumns?.Invoke();
                return;
            }

            TracksPageHelper.SaveColumns(_tracklistType, RadGridView);
            var selectColumns = new SelectColumns();
            selectColumns.Populate(ColumnHelpers.GetColumns(RadGridView, true), false);
            selectColumns.ShowDialog();
            if (selectColumns.DialogResult.GetValueOrDefault())
            {
                ColumnHelpers.SetColumns(selectColumns.GetResult(), RadGridView, false);
                TracksPageHelper.SaveColumns(_tracklistType, RadGridView);
            }
        }

        /// <summary>
        /// Menu version of AutoSizeColumnsAction: columns are loaded if none are loaded yet, then
        /// sizing is queued at Render priority.
        /// </summary>
        public void AutoSizeRadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            if (!HasLoadedColumns) //happens on show new album page after initial album detail reached
                LoadColumns();
            GeneralAppHelpers.CurrentDispatcher.BeginInvoke(
                new Action(() => { GeneralAppHelpers.AutoSizeColumns(RadGridView, SaveColumnsDelegate, Vm.Tracks); }), DispatcherPriority.Render);
        }

        /// <summary>
        /// Stores the result so HasLoadedColumns and the check in InitControl know which layout is
        /// loaded.
        /// </summary>
        public void LoadColumns()
        {
            LoadedColumns = TracksPageHelper.LoadColumns(_tracklistType, RadGridView);
        }

        /// <summary>
        /// Passed to GeneralAppHelpers.AutoSizeColumns so the new widths can be saved after sizing.
        /// </summary>
        private void SaveColumnsDelegate()
        {
            TracksPageHelper.SaveColumns(_tracklistType, RadGridView);
        }

        /// <summary>
        /// Uses the first selected track and sends its DetailId to BrowseTitleCommand. Nothing
        /// happens when no row is selected.
        /// </summary>
        private void TrackDetails_OnClick(object sender, RadRoutedEventArgs e)
        {
            if (RadGridView.SelectedItems.FirstOrDefault() is not { } item) return;
            var track = (HeliumTrack)item;
            Vm.BrowseTitleCommand.Execute(track.DetailId);
        }

        private void EditArtist_OnClick(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            if (button == null) return;
            // The button's Tag is the row's track, whose artists the editor opens.
            Vm.EditMultipleArtists(button.Tag);
        }

        /// <summary>
        /// Replays the last sort seen by RadGridView_OnSorting after a rebind. Playlists are
        /// skipped so their manual order stays. OnSorting moves the state one step forward, so the
        /// step before is passed in: a remembered Descending is passed as Ascending and comes out
        /// Descending, while a remembered Ascending is passed as None and comes out Ascending. A
        /// remembered None is also passed as None and comes out Ascending. ForceCustomSorting makes
        /// the call order the items itself.
        /// </summary>
        public void RestoreSorting()
        {
            if (Vm.TracklistType == Views.TracklistType.Playlist) return;
            if (_currentSortingColumn != null)
            {
                ForceCustomSorting = true;
                var currentState = SortingState.None;
                var lastState = _currentSortingState;
                if (_currentSortingState == SortingState.Descending)
                    currentState = SortingState.Ascending;
                var sortEvent = new GridViewSortingEventArgs(_currentSortingColumn, currentState, lastState);
                RadGridView_OnSorting(RadGridView, sortEvent);
            }
        }

        public void EditModeToggledAction()
        {
            // Entering edit mode removes the Enter, Delete and F2 bindings so those keys reach the
            // cell editors. Leaving edit mode adds them back: Enter plays now, Delete and
            // Shift+Delete remove tracks, and F2 renames.
            KeyboardCommandProvider.IsEditing = Vm.IsEditing;
            if (Vm.IsEditing)
            {
                TrackListHelpers.RemoveInputBinding(Vm.PlayNowCommand, RadGridView);
                TrackListHelpers.RemoveInputBinding(Vm.RemoveTracksCommand, RadGridView);
                TrackListHelpers.RemoveInputBinding(Vm.RemoveTracksCommand, RadGridView);
                TrackListHelpers.RemoveInputBinding(Vm.RenameFileCommand, RadGridView);
            }
            else
            {
                // Binding for play now
                var kb0 = new KeyBinding() { Key = Key.Enter, Command = Vm.PlayNowCommand };
                RadGridView.InputBindings.Add(kb0);
                //Binding removal
                var kb1 = new KeyBinding() { Key = Key.Delete, Command = Vm.RemoveTracksCommand };
                RadGridView.InputBindings.Add(kb1);
                //Binding removal
                var kb2 = new KeyBinding() { Key = Key.Delete, Modifiers = ModifierKeys.Shift, Command = Vm.RemoveTracksCommand };
                RadGridView.InputBindings.Add(kb2);
                // Binding for rename file
                var kb3 = new KeyBinding() { Key = Key.F2, Command = Vm.RenameFileCommand };
                RadGridView.InputBindings.Add(kb3);
            }
        }

        /// <summary>
        /// Both the per-column sort indicators and the grid's sort descriptors are cleared.
        /// </summary>
        public void ClearSortDescriptions()
        {
            foreach (var column in RadGridView.Columns)
            {
                column.SortingState = SortingState.None;
            }

            RadGridView.SortDescriptors.Clear();
        }

        /// <summary>
        /// Setting ItemsSource to null and back makes the grid rebuild from Vm.Tracks. A fresh
        /// source has no custom order, so saveSorting replays the last sort through RestoreSorting.
        /// Slow rebinds of 250 ms or more are logged.
        /// </summary>
        public void RebindHard(bool saveSorting = false)
        {
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                var sw = Stopwatch.StartNew();
                RadGridView.ItemsSource = null;
                RadGridView.ItemsSource = Vm.Tracks;
                if (saveSorting)
                {
                    RestoreSorting();
                }

                if (sw.ElapsedMilliseconds >= SelectionLogThresholdMs)
                {
                    var log = ServiceLocator.Instance.Log;
                    log.Info($"[Perf] RebindHard: {Vm.Tracks?.Count ?? 0} tracks, sort descriptors: {RadGridView.SortDescriptors.Count}, {sw.ElapsedMilliseconds} ms.");
                }
            });
        }

        /// <summary>
        /// Sets IsFavourite on rows with the given DetailId and renumbers Index in the current view
        /// order along the way.
        /// </summary>
        public void UpdateFavourite(int detailId, bool isFav)
        {
            if (RadGridView == null) return;
            if (RadGridView.Items.Count > 0)
            {
                var index = 0;
                foreach (HeliumTrack row in RadGridView.Items)
                {
                    if (row.DetailId == detailId)
                    {
                        row.IsFavourite = isFav;
                    }

                    row.Index = index++;
                }
            }
        }

        /// <summary>
        /// Reindexes all items in grid, changes sort index or activeTrackId and refreshes grid later
        /// </summary>
        public void Rebind(bool reindex = true, bool clear = true)
        {
            // Numbers rows in display order, which follows sorting, filtering and grouping. For
            // example, after a descending sort the top row gets Index 0. The active track id is
            // then copied from global state. On the UI thread, the selection list is cleared when
            // clear is true, and the status bar is refreshed.
            if (RadGridView == null) return;

            if (reindex && RadGridView.Items != null && RadGridView.Items.Count > 0)
            {
                var index = 0;
                foreach (HeliumTrack row in RadGridView.Items)
                {
                    row.Index = index++;
                }
            }

            Vm.ActiveTrackId = HeliumGlobal.Instance.ActiveTrackId;
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                if (clear)
                {
                    if (Vm?.SelectedTracks != null)
                    {
                        Vm.SelectedTracks.Clear();
                        QuickTagUserControl?.EnableControl(false);
                    }
                }

                GeneralAppHelpers.GetMainWindow?.UpdateStatusBar();
            });
        }

        /// <summary>
        /// Checking double-click on row in grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // Ignored in edit mode and for rows whose grid is not this control's grid. With
            // AddSingleTrackOnDoubleClick on, only the track of the first selected cell is
            // enqueued and played. Otherwise the clicked track and the ones after it are queued.
            // The play queue is cleared first if ClearPlayQueueOnDoubleClick is set.
            if (Vm.IsEditing) return;

            Stopwatch sw = new();
            sw.Start();
            var row = (GridViewRow)sender;
            var grid = (RadGridView)row.GridViewDataControl;
            if (grid == null || !grid.Equals(RadGridView)) return;
            HeliumTrack item = (HeliumTrack)RadGridView.SelectedItem;
            if (Vm.IsEditing)
            {
                item = (HeliumTrack)RadGridView.SelectedCells.First()?.Item;
            }

            // If this block throws, a warning is logged and execution continues to the multi-track
            // path below with the item found so far.
            if (HeliumGlobal.Instance.AddSingleTrackOnDoubleClick)
            {
                try
                {
                    if (RadGridView.SelectedItems.Any() == false) return;
                    if (RadGridView.SelectedCells.First() == null) return;
                    item = (HeliumTrack)RadGridView.SelectedCells.First()?.Item;
                    if (item == null) return;
                    if (HeliumGlobal.Instance.ClearPlayQueueOnDoubleClick)
                    {
                        GeneralAppHelpers.GetMainWindow.ClearPlayQueue();
                    }

                    var pb = ServiceLocator.Instance.PlayQueueBusiness;
                    var items = new List<HeliumTrack>()
                    {
                        item
                    };
                    if (items.Count == 0) return;
                    pb.EnqueueAndPlay(items);
                    ServiceLocator.Instance.EventAggregator.Publish(new RefreshPlayqueueEvent());
                    _player.PlayTrack(pb.ActiveTrack, false);
                    // Rebind(false) keeps the current Index values and clears the selection.
                    Rebind(false);
                    return;
                }
                catch (Exception ex)
                {
                    ServiceLocator.Instance.Log.Warning($"TracksPageUserControl:OnMouseDoubleClick(Single): {ex.Message}, mode:{HeliumGlobal.Instance.AddSingleTrackOnDoubleClick} st:{ex.StackTrace}");
                }
            }

            if (item != null)
            {
                try
                {
                    // Queues the rest of the view starting at the clicked track, unless more than
                    // 100 rows remain. For example, with 1,000 rows, a click at index 950 leaves
                    // 50, so 50 tracks are queued; a click at index 10 leaves 990, so only the
                    // clicked track is queued.
                    int index = RadGridView.Items.IndexOf(item);
                    List<HeliumTrack> itemsToAdd = [];
                    var maxItems = 100;
                    if (RadGridView.Items.Count - index > maxItems)
                    {
                        itemsToAdd.Add((HeliumTrack)RadGridView.Items[index]);
                    }
                    else
                    {
                        for (int i = index; i < RadGridView.Items.Count; i++)
                        {
                            itemsToAdd.Add((HeliumTrack)RadGridView.Items[i]);
                        }
                    }

                    if (HeliumGlobal.Instance.ClearPlayQueueOnDoubleClick)
                    {
                        GeneralAppHelpers.GetMainWindow.ClearPlayQueue();
                    }

                    var pb = ServiceLocator.Instance.PlayQueueBusiness;
                    sw.Restart();
                    pb.EnqueueAndPlay(itemsToAdd);
                    sw.Restart();
                    ServiceLocator.Instance.EventAggregator.Publish(new RefreshPlayqueueEvent());
                    sw.Restart();
                    _player.PlayTrack(pb.ActiveTrack, false);
                    // Index values and the selection are both kept; only the active track id and
                    // status bar are refreshed.
                    Rebind(false, false);
                    sw.Restart();
                }
                catch (Exception ex)
                {
                    ServiceLocator.Instance.Log.Warning("TracksPageUserControl:OnMouseDoubleClick: " + ex.Message + ", st:" +
                                                        ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// FullFilename of the grid's current SelectedItem, or an empty string when nothing is
        /// selected or the item is not a HeliumTrack.
        /// </summary>
        public string SelectedFile
        {
            get
            {
                if (RadGridView.SelectedItem is HeliumTrack track)
                    return track.FullFilename;
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns a list of selected tracks. If only one row is selected, it returns a list with the track else the list of selected tracks.
        /// </summary>
        public List<HeliumTrack> SelectedTracks => RadGridView.GetSelectedList();

        /// <summary>
        /// RadGridView.Items is the grid's view, so the list has the filtered rows in their
        /// displayed order.
        /// </summary>
        public List<HeliumTrack> GetFilteredTracks()
        {
            List<HeliumTrack> items = [];
            foreach (var item in RadGridView.Items)
            {
                items.Add(item as HeliumTrack);
            }

            return items;
        }

        /// <summary>
        /// Keeps tracks whose first artist is found in the artist cache. The cache is looked up by
        /// id, or by exact name match on the track's Artist text when the first id is -1 or Artists
        /// is empty. Tracks with a null Artists list are not included.
        /// </summary>
        public List<HeliumTrack> GetFilteredTracksByArtists()
        {
            List<HeliumTrack> items = [];
            var cache = ServiceLocator.Instance.ArtistCache;

            foreach (var item in RadGridView.Items)
            {
                if (item is HeliumTrack track && track.Artists != null)
                {
                    var firstArtistId = track.Artists?.FirstOrDefault()?.ArtistId ?? -1;
                    var first = firstArtistId == -1 ? cache.Data.Values.FirstOrDefault(x => x.ArtistName.Equals(track.Artist)) : cache.GetById(firstArtistId);
                    if (first != null)
                    {
                        items.Add(item as HeliumTrack);
                    }
                }
            }

            return items;
        }

        public void SetFocusToListView()
        {
            ServiceLocator.Instance.Log.Info("TracksPageTrackUserControl: SetFocusToListView");
            // Makes the grid a focus scope before focusing it, so it keeps its own logical focus.
            FocusManager.SetIsFocusScope(RadGridView, true);
            RadGridView.Focus();
        }

        public int SelectedItemsCount => RadGridView.SelectedItems.Count;
        public int ItemsCount => RadGridView.Items.Count;
        public bool HasItems => ItemsCount > 0;
        public bool HasSelectedItems => SelectedItemsCount > 0;

        /// <summary>
        /// Does nothing when the grid is empty. Otherwise it records the start time that
        /// RadGridView_OnSelectionChanged reports as grid select time.
        /// </summary>
        public void SelectAll()
        {
            if (!RadGridView.HasItems) return;

            _selectionStartTimestamp = Stopwatch.GetTimestamp();
            RadGridView.SelectAll();
        }

        /// <summary>
        /// Locking turns off row drag reordering. The flag also disables Rearrange when the context
        /// menu opens.
        /// </summary>
        public void SetLockMode(bool isLocked)
        {
            _isLockMode = isLocked;
            RowReorderBehavior.SetIsEnabled(RadGridView, !_isLockMode, strings => { foreach (var @string in strings) { } });
        }

        /// <summary>
        /// Suppresses the selection handler while the source is removed, so the emptied selection
        /// is not pushed into Vm and Quick Tag.
        /// </summary>
        public void ClearItemsSource()
        {
            ForceNoSelectionUpdates = true;
            RadGridView.ItemsSource = null;
            ForceNoSelectionUpdates = false;
        }

        /// <summary>
        /// Replacing the source drops the group descriptors, so the last chosen grouping is applied
        /// again.
        /// </summary>
        public void SetItemSource(ObservableCollection<HeliumTrack> items)
        {
            RadGridView.ItemsSource = items;
            ReapplyGroupingIfNeeded();
        }

        /// <summary>
        /// Removes the descriptors added by the previous call, then adds one IsEqualTo descriptor
        /// per criterion on its field. An empty list just removes the earlier content filters.
        /// </summary>
        public void SetContentFilter(IReadOnlyList<ContentFilterCriterion> criteria)
        {
            foreach (var d in _contentFilterDescriptors)
                RadGridView.FilterDescriptors.Remove(d);
            _contentFilterDescriptors.Clear();
            foreach (var c in criteria)
            {
                var d = new FilterDescriptor(c.Field, FilterOperator.IsEqualTo, c.Value);
                _contentFilterDescriptors.Add(d);
                RadGridView.FilterDescriptors.Add(d);
            }
        }

        /// <summary>
        /// Reapplies the remembered grouping through the menu click path when one was chosen and
        /// the grid has no group descriptors. If no menu item has that tag, nothing happens.
        /// </summary>
        private void ReapplyGroupingIfNeeded()
        {
            if (_activeGroupingTag == "None" || RadGridView.GroupDescriptors.Count > 0)
                return;

            var item = GroupingMenuItem.Items.Cast<RadMenuItem>()
                .FirstOrDefault(i => (string)i.Tag == _activeGroupingTag);
            if (item != null)
                GroupingMenuItem_OnClick(item, new RadRoutedEventArgs());
        }

        /// <summary>
        /// Returns 0 when no ScrollViewer is found in the grid's visual tree.
        /// </summary>
        public double GetTracklistScrollOffset() => GetScrollViewer()?.VerticalOffset ?? 0;

        /// <summary>
        /// Offsets of 0 or below are ignored.
        /// </summary>
        public void SetTracklistScrollOffset(double offset)
        {
            if (offset > 0) GetScrollViewer()?.ScrollToVerticalOffset(offset);
        }

        /// <summary>
        /// The offset is applied by the next RadGridView_OnDataLoaded and then cleared.
        /// </summary>
        public void PrimeScrollRestore(double offset)
        {
            _savedScrollOffset = offset;
        }

        /// <summary>
        /// Order matters here. The selection paths and scroll offset are captured before Vm reloads
        /// its tracks, so DataLoaded can restore both after the new source is bound. The stored
        /// column sorting is then reapplied, with a reindex when it reports a change, and Vm gets
        /// the grid's current selection.
        /// </summary>
        public void RefreshItems()
        {
            _selectedItems = RadGridView.SelectedItems.Select(x => ((HeliumTrack)x).FullFilename).ToList();
            _savedScrollOffset = GetScrollViewer()?.VerticalOffset ?? 0;   // persist in field, not on Vm
            Vm.RefreshItemsFromCache();
            RadGridView.ItemsSource = Vm.Tracks;
            RadGridView.Items.Refresh();
            if (ColumnHelpers.ApplyColumnSortingForView(RadGridView))
                Rebind(true, true);

            Vm.SelectedTracks = [.. RadGridView.SelectedItems.Select(x => x as HeliumTrack)];
        }

        /// <summary>
        /// Chooses the dark or light row style selector based on the theme setting and gives the
        /// grid a fixed ARGB background.
        /// </summary>
        public void SetTransparentSelector()
        {
            System.Windows.Controls.StyleSelector styleSelector = FindResource("TrackBackgroundSelectorBgDark") as System.Windows.Controls.StyleSelector;
            if (HeliumGlobal.Instance.UseLightTheme)
            {
                styleSelector = FindResource("TrackBackgroundSelectorBgLight") as System.Windows.Controls.StyleSelector;
            }
            RadGridView.RowStyleSelector = styleSelector;
            RadGridView.Background = new System.Windows.Media.SolidColorBrush(
                System.Windows.Media.Color.FromArgb(0x2, 0x1E, 0x1E, 0x1E)
            );
        }

        /// <summary>
        /// Goes back to the default row style selector and a background from the Telerik
        /// VisualStudio2013 palette's main color.
        /// </summary>
        public void SetOpaqueSelector()
        {
            RadGridView.RowStyleSelector = FindResource("TrackBackgroundSelector") as System.Windows.Controls.StyleSelector;
            RadGridView.Background = new SolidColorBrush(Telerik.Windows.Controls.VisualStudio2013Palette.Palette.MainColor);
        }
        #region Misc

        /// <summary>
        /// Shows or hides the grid's filtering UI.
        /// </summary>
        public void ShowColumnFilters(bool isVisible)
        {
            RadGridView.IsFilteringAllowed = isVisible;
        }

        public void RefreshGridViewItems()
        {
            RadGridView.Items.Refresh();
        }

        /// <summary>
        /// Records each selected track's position in Vm.Tracks and its UniqueId, lets Vm move them,
        /// rebinds the source, and reselects by UniqueId because positions have changed.
        /// ForceNoSelectionUpdates stays set the whole time, so the selection handler does not run.
        /// For example, selected positions 3 and 4 are passed to MoveItemsUp and the same two
        /// tracks are selected again wherever they end up.
        /// </summary>
        public void MoveSelectedUp()
        {
            ForceNoSelectionUpdates = true;
            List<int> indexes = [];
            List<Guid> ids = [];
            foreach (var item in RadGridView.SelectedItems)
            {
                // The index is taken from Vm.Tracks, not from the sorted or filtered view, because
                // that is the list Vm reorders.
                indexes.Add(Vm.Tracks.IndexOf((HeliumTrack)item));
                ids.Add(((HeliumTrack)item).UniqueId);
            }

            Vm.MoveItemsUp(indexes);
            RadGridView.ItemsSource = Vm.Tracks;
            foreach (var id in ids)
            {
                var toSelect = Vm.Tracks.FirstOrDefault(x => x.UniqueId.Equals(id));
                RadGridView.SelectedItems.Add(toSelect);
            }

            RadGridView.Focus();
            ForceNoSelectionUpdates = false;

            // After reselecting, the grid scrolls so the moved selection is visible.
            if (RadGridView.SelectedItem != null)
            {
                RadGridView.ScrollIntoView(RadGridView.SelectedItem);
            }
        }

        /// <summary>
        /// Same collect, move, rebind and reselect-by-UniqueId steps as MoveSelectedUp, using
        /// MoveItemsDown.
        /// </summary>
        public void MoveSelectedDown()
        {
            ForceNoSelectionUpdates = true;
            List<int> indexes = [];
            List<Guid> ids = [];
            foreach (var item in RadGridView.SelectedItems)
            {
                indexes.Add(Vm.Tracks.IndexOf((HeliumTrack)item));
                ids.Add(((HeliumTrack)item).UniqueId);
            }

            Vm.MoveItemsDown(indexes);
            RadGridView.ItemsSource = Vm.Tracks;
            foreach (var id in ids)
            {
                var toSelect = Vm.Tracks.FirstOrDefault(x => x.UniqueId.Equals(id));
                RadGridView.SelectedItems.Add(toSelect);
            }

            RadGridView.Focus();
            ForceNoSelectionUpdates = false;
            if (RadGridView.SelectedItem != null)
            {
                RadGridView.ScrollIntoView(RadGridView.SelectedItem);
            }
        }

        /// <summary>
        /// Same steps as MoveSelectedUp, using MoveItemsFirst.
        /// </summary>
        public void MoveSelectedFirst()
        {
            ForceNoSelectionUpdates = true;
            List<int> indexes = [];
            List<Guid> ids = [];
            foreach (var item in RadGridView.SelectedItems)
            {
                indexes.Add(Vm.Tracks.IndexOf((HeliumTrack)item));
                ids.Add(((HeliumTrack)item).UniqueId);
            }

            Vm.MoveItemsFirst(indexes);
            RadGridView.ItemsSource = Vm.Tracks;
            foreach (var id in ids)
            {
                var toSelect = Vm.Tracks.FirstOrDefault(x => x.UniqueId.Equals(id));
                RadGridView.SelectedItems.Add(toSelect);
            }

            RadGridView.Focus();
            ForceNoSelectionUpdates = false;
            if (RadGridView.SelectedItem != null)
            {
                RadGridView.ScrollIntoView(RadGridView.SelectedItem);
            }
        }

        /// <summary>
        /// Same steps as MoveSelectedUp, using MoveItemsLast.
        /// </summary>
        public void MoveSelectedLast()
        {
            ForceNoSelectionUpdates = true;
            List<int> indexes = [];
            List<Guid> ids = [];
            foreach (var item in RadGridView.SelectedItems)
            {
                indexes.Add(Vm.Tracks.IndexOf((HeliumTrack)item));
                ids.Add(((HeliumTrack)item).UniqueId);
            }

            Vm.MoveItemsLast(indexes);
            RadGridView.ItemsSource = Vm.Tracks;
            foreach (var id in ids)
            {
                var toSelect = Vm.Tracks.FirstOrDefault(x => x.UniqueId.Equals(id));
                RadGridView.SelectedItems.Add(toSelect);
            }

            RadGridView.Focus();
            ForceNoSelectionUpdates = false;
            if (RadGridView.SelectedItem != null)
            {
                RadGridView.ScrollIntoView(RadGridView.SelectedItem);
            }
        }

        #region new stuff

        /// <summary>
        /// Applies the stored column sorting for the active view, and reindexes and clears the
        /// selection when ColumnHelpers reports a change.
        /// </summary>
        public void ApplySortingToGrid()
        {
            if (ColumnHelpers.ApplyColumnSortingForView(RadGridView))
                Rebind(true, true);
        }

        public void BindShortCuts()
        {
            // All input bindings are removed first, including any that EditModeToggledAction
            // added. Then the configured shortcut keys are mapped to these Vm commands.
            RadGridView.InputBindings.Clear();
            Dictionary<AvailableKeyCommands, RelayCommand> boundControls = new()
            {
                { AvailableKeyCommands.TagEditor, Vm.TeCommand },
                { AvailableKeyCommands.AdvancedTagEditor, Vm.AteCommand },
                { AvailableKeyCommands.DefaultTagEditor, Vm.DefaultTagEditorCommand },
                { AvailableKeyCommands.PlayNow, Vm.PlayNowCommand },
                { AvailableKeyCommands.QueueNext, Vm.EnqueueNextCommand },
                { AvailableKeyCommands.QueueLast, Vm.EnqueueLastCommand },
                { AvailableKeyCommands.AddToPlaylist, Vm.AddToPlaylistCommand },
                { AvailableKeyCommands.Properties, Vm.PropertiesCommand },
                { AvailableKeyCommands.AddToLastPlaylist, Vm.AddToLastPlaylistCommand },
                { AvailableKeyCommands.ExploreInWindowsExplorer, Vm.ExploreFolderCommand }
            };
            KeyMapper.MapCommandToKeys(RadGridView, boundControls);

        }

        /// <summary>
        /// The try covers only queueing the work. An exception raised later while the queued sizing
        /// runs goes to the dispatcher and not to this catch.
        /// </summary>
        public void AutoSizeColumns()
        {
            try
            {
                GeneralAppHelpers.CurrentDispatcher.BeginInvoke(
                    new Action(() => { GeneralAppHelpers.AutoSizeColumns(RadGridView, SaveColumnsDelegate, Vm.Tracks); }), DispatcherPriority.Render);
            }
            catch (Exception e)
            {
                ServiceLocator.Instance.Log.Warning($"Error in AutoSizeColumns: {e.Message}");
            }
        }

        /// <summary>
        /// Unlike SelectColumns_OnClick, this opens the column dialog without checking for album
        /// details mode.
        /// </summary>
        public void SelectColumns()
        {
            TracksPageHelper.SaveColumns(_tracklistType, RadGridView);
            var selectColumns = new SelectColumns();
            selectColumns.Populate(ColumnHelpers.GetColumns(RadGridView, true), false);
            selectColumns.ShowDialog();
            if (selectColumns.DialogResult.GetValueOrDefault())
            {
                ColumnHelpers.SetColumns(selectColumns.GetResult(), RadGridView, false);
                TracksPageHelper.SaveColumns(_tracklistType, RadGridView);
            }
        }

        public static void SetAlbumDetailsMode()
        {
        }

        public void SetPlaylistMode()
        {
            // Playlist mode shows the add-to-playlist menu item and lets the grid accept drops.
            AddToPlaylistMenuItem.Visibility = Visibility.Visible; // Only in Playlist mode
            RadGridView.AllowDrop = true;
        }

        public void SetThickness(Thickness thickness)
        {
            RadGridView.Margin = thickness;
        }

        public void SetBackground(SolidColorBrush brush)
        {
            RadGridView.Background = brush;
        }

        public void SetRowStyleSelector(System.Windows.Controls.StyleSelector rowStyleSelector)
        {
            RadGridView.RowStyleSelector = rowStyleSelector;
        }

        public void ExpandAllGroups()
        {
            RadGridView.ExpandAllGroups();
        }

        public void CollapseAllGroups()
        {
            RadGridView.CollapseAllGroups();
        }

        public void ScrollIntoSelectedItem()
        {
            if (RadGridView.SelectedItem != null)
            {
                RadGridView.ScrollIntoView(RadGridView.SelectedItem);
            }
        }

        #endregion new stuff

        #endregion

        /// <summary>
        /// Marking the event handled when NoContextMenu is set stops the menu from opening.
        /// </summary>
        private void RadContextMenu_OnOpening(object sender, RadRoutedEventArgs e)
        {
            e.Handled = NoContextMenu;
        }

        /// <summary>
        /// Numbers rows 0, 1, 2, … in current display order without touching the selection, unlike
        /// Rebind.
        /// </summary>
        public void Reindex()
        {
            var index = 0;
            foreach (HeliumTrack row in RadGridView.Items)
            {
                row.Index = index++;
            }
        }

        /// <summary>
        /// Queued at Render priority: renumber the rows, refresh the grid's view and force a layout
        /// pass so the rows show the new values.
        /// </summary>
        public void HardRefresh()
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                Reindex();
                RadGridView.Items.Refresh();
                RadGridView.UpdateLayout();
            }, DispatcherPriority.Render);
        }

        /// <summary>
        /// Calls Rebind with its defaults, so rows are renumbered and the selection is cleared.
        /// </summary>
        private void RadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            Rebind();
        }

        /// <summary>
        /// Rebuilds this tracklist's context menu when the tracklist context menu definition has changed.
        /// </summary>
        /// <param name="data">The event data.</param>
        private void OnTracklistContextMenuChanged(TracklistContextMenuChangedEvent data)
        {
            // Rebuilds the menu when its definition changes. Before InitControl this does nothing.
            RebuildContextMenu();
        }

        private ScrollViewer GetScrollViewer()
        {
            // Finds the first ScrollViewer in the grid's visual tree. It is null until the grid's
            // template has been applied.
            return FindVisualChild<ScrollViewer>(RadGridView);
        }

        /// <summary>
        /// Depth-first search that returns the first descendant of type T. Each child's subtree is
        /// searched before the next sibling is checked. Returns null when none is found.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T t) return t;
                var result = FindVisualChild<T>(child);
                if (result != null) return result;
            }
            return null;
        }
    }
}
#pragma warning restore BL0005
