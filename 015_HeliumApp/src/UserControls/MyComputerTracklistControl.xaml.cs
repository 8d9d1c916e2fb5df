/*
 * Code-behind for a WPF user control that shows the tracks of the local computer in a Telerik
 * RadGridView and turns grid events into changes on the tracks and on a MyComputerViewModel. The
 * constructor gets its services from the service locator and subscribes to context-menu changes.
 * InitControl must then be called with the view model and the quick-tag control, because almost
 * every handler reads Vm or QuickTagUserControl. Cell edits write straight into HeliumTrack
 * properties and flag pending changes. Selection is pushed to both the view model and the
 * quick-tag control, and OnRefreshMyComputer and RadGridView_OnDataLoaded work as a pair to
 * restore it after a reload. Keyboard shortcuts and Delete bindings depend on whether the view
 * model is in edit mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;
using Helium.Abstractions.Models;
using Helium.Abstractions.Types;
using Helium.App.Classes;
using Helium.App.Classes.BassHelpers;
using Helium.App.Dialogs;
using Helium.App.Features.ContextMenuDesigner;
using Helium.App.Features.Editing;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.ViewModels;
using Helium.Business.Interfaces;
using Helium.Dal.Core.Helpers;
using ZalreLia.Abstractions.Types;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Helium.App.UserControls;

public partial class MyComputerTracklistControl
{
    /// <summary>
    /// Built in InitControl around the grid, with the view model's delete command. It is attached
    /// to the grid only while the grid has focus, and EditModeToggled keeps its IsEditing flag in
    /// step with the view model.
    /// </summary>
    public NeonKeyboardCommandProvider KeyboardCommandProvider { get; set; }
    private readonly IBassPlayer _player;
    private readonly IImLog _log;
    private readonly IArtistViewBusiness _artistViewBusiness;
    /// <summary>
    /// Stays null until InitControl runs. RebuildContextMenu and OnRefreshMyComputer check for
    /// that, but the grid event handlers assume it is already set.
    /// </summary>
    private MyComputerViewModel Vm { get; set; }
    private readonly IWordReplacerCapitalizer _wordReplacerCapitalizer;

    // Content filter support
    private static readonly IReadOnlySet<string> _naturalSortColumns =
        new HashSet<string>(StringComparer.Ordinal)
        {
            "Filename",
            "Path"
        };
    /// <summary>
    /// Holds exactly the descriptors that SetContentFilter added. They can then be removed by
    /// reference without touching other filters in the grid's FilterDescriptors collection.
    /// </summary>
    private readonly List<FilterDescriptor> _contentFilterDescriptors = new();
    private QuickTagUserControl QuickTagUserControl { get; set; }
    /// <summary>
    /// RegisterClassHandler attaches to every GridViewRow type-wide, so this flag keeps repeated
    /// InitControl calls on the same instance from adding the handler again.
    /// </summary>
    private bool EventsAreRegistered { get; set; }

    public MyComputerTracklistControl()
    {
        // Must come before any use of RadGridView, such as setting its Tag or the row height in
        // SetFontSize.
        InitializeComponent();
        _player = ServiceLocator.Instance.BassPlayer;
        _log = ServiceLocator.Instance.Log;
        _artistViewBusiness = ServiceLocator.Instance.ArtistViewBusiness;
        _wordReplacerCapitalizer = ServiceLocator.Instance.WordReplacerCapitalizer;

        RadGridView.Tag = "MyComputer";
        SetFontSize();

        // The event can arrive before InitControl; RebuildContextMenu then returns early because
        // Vm is still null.
        ServiceLocator.Instance.EventAggregator.Subscribe<MyComputerContextMenuChangedEvent>(OnMyComputerContextMenuChanged);
    }

    private void OnMyComputerContextMenuChanged(MyComputerContextMenuChangedEvent @event)
    {
        RebuildContextMenu();
    }

    /// <summary>
    /// Builds the menu from the menu file and routes item clicks to Vm.MenuActionCommand. It passes
    /// TrackMenuOpeningAction so that items are enabled against the view model's state each time
    /// the menu opens. Any previous menu on the grid is replaced.
    /// </summary>
    private void RebuildContextMenu()
    {
        if (Vm == null)
        {
            return;
        }
        RadContextMenu menu = ContextMenuBuilder.Build(
            TalrofenHelpers.MyComputerContextMenuFile,
            Vm.MenuActionCommand,
            ContextMenuTypes.MyComputer,
            TrackMenuOpeningAction);
        RadContextMenu.SetContextMenu(RadGridView, menu);
    }

    private void TrackMenuOpeningAction(RadContextMenu menu)
    {
        ContextMenuBuilder.EnableMyComputerTracklistItems(menu, Vm);
    }

    /// <summary>
    /// Full filenames of the selection, captured in grid Index order by OnRefreshMyComputer.
    /// RadGridView_OnDataLoaded uses them to select the same files again after the data reloads;
    /// while the list is empty, nothing is restored.
    /// </summary>
    private List<string> _selectedItems = new();

    #region Init control

    /// <summary>
    /// Set to true by OnRefreshMyComputer while files are refreshed. While it is true, the
    /// selection handlers mark the event handled and RadGridView_OnDataLoaded skips the selection
    /// restore.
    /// </summary>
    public bool BlockSelectionChangedEvent { get; set; }

    /// <summary>
    /// The order matters: Vm must be set before the keyboard provider reads Vm.DeleteCommand, and
    /// the view model receives the grid before LoadColumns and the context-menu build run.
    /// </summary>
    public void InitControl(MyComputerViewModel vm, QuickTagUserControl quickTagUserControl)
    {
        RowReorderBehavior.SetIsEnabled(RadGridView, true);
        Vm = vm;
        KeyboardCommandProvider = new(RadGridView)
        {
            DeleteCommand = Vm.DeleteCommand
        };
        QuickTagUserControl = quickTagUserControl;

        DataContext = Vm;
        Vm.GridView = RadGridView;
        Vm.LoadColumns();
        RebuildContextMenu();

        if (!EventsAreRegistered)
        {
            // The class handler fires for double clicks on rows of any RadGridView;
            // OnMouseDoubleClick filters out grids other than this one.
            EventManager.RegisterClassHandler(typeof(GridViewRow), MouseDoubleClickEvent,
                new RoutedEventHandler(OnMouseDoubleClick));
            EventsAreRegistered = true;
        }
    }
    #endregion

    #region Content filter (Find Duplicates hover support)

    /// <summary>
    /// Applies additional filter descriptors on top of the standard search filters.
    /// Pass an empty list to clear.
    /// </summary>
    public void SetContentFilter(IReadOnlyList<ContentFilterCriterion> criteria)
    {
        // Remove previous content filter descriptors
        foreach (FilterDescriptor fd in _contentFilterDescriptors)
        {
            // Removing only the stored instances leaves the standard search filters in place.
            RadGridView.FilterDescriptors.Remove(fd);
        }
        _contentFilterDescriptors.Clear();

        foreach (ContentFilterCriterion criterion in criteria)
        {
            // Each criterion becomes an equality filter on its field, combined with the search
            // filters by the collection's logical operator. For example, criteria for Artist and
            // Album add two descriptors. An empty list only clears the previous ones.
            var descriptor = new FilterDescriptor(criterion.Field, FilterOperator.IsEqualTo, criterion.Value);
            _contentFilterDescriptors.Add(descriptor);
            RadGridView.FilterDescriptors.Add(descriptor);
        }
    }

    #endregion

    #region Event handling

    public void SelectColumns_OnClick(object sender, RadRoutedEventArgs e)
    {
        Vm.SelectColumns();
    }

    private void AutoSizeRadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
    {
    }

    /// <summary>
    /// Does nothing if party mode can't be unlocked or no file is selected. The folder picked in
    /// the dialog is captured through the callback into selected and handed to the copy dialog
    /// together with the selected files.
    /// </summary>
    private void CopyToFolderRadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
    {
        if (!GeneralAppHelpers.UnlockPartymode())
        {
            return;
        }

        IMFileList fileList = Vm.SelectedFileList;
        if (fileList.FileList.Count == 0)
        {
            return;
        }

        var selected = string.Empty;
        GeneralToolHelpers.SelectFolder(string.Empty, folder => { selected = folder; }, "");

        CopyFilesDialog.CopyFiles(fileList, selected);
    }

    // Do not delete
    private void EditArtist_OnClick(object sender, RoutedEventArgs e)
    {
        // The button's Tag carries the row number as a boxed int, which is passed to the view
        // model's multi-artist editor.
        var button = (Button)sender;
        if (button == null)
        {
            return;
        }
        var row = (int)button.Tag;
        Vm.EditMultipleArtists(row);
    }

    private void RadContextMenu_OnInitialized(object sender, EventArgs e)
    {
        // Translates the menu captions once, when the menu is initialized.
        GeneralAppHelpers.TranslateContextMenu((RadContextMenu)sender);
    }

    private void RadContextMenu_OnOpened(object sender, RoutedEventArgs e)
    {
    }

    #endregion

    #region Selection

    /// <summary>
    /// Only the first selected cell counts. For a cell in the track with Index 5 in the Album
    /// column, SelectedRow becomes 5 and SelectedColumn becomes "Album". Any exception resets both
    /// to 0 and an empty string and logs a warning.
    /// </summary>
    private void Grid_SelectedCellsChanged(object sender, GridViewSelectedCellsChangedEventArgs e)
    {
        IList<GridViewCellInfo> selectedCells = RadGridView?.SelectedCells;
        if (selectedCells == null || selectedCells.Count == 0)
        {
            return;
        }
        try
        {
            GridViewCellInfo cell = selectedCells[0];
            if (cell == null)
            {
                return;
            }
            var track = cell.Item as HeliumTrack;
            if (track != null)
            {
                Vm.SelectedRow = track.Index;
                Vm.SelectedColumn = cell.Column.UniqueName;
            }
        }
        catch (Exception ex)
        {
            Vm.SelectedRow = 0;
            Vm.SelectedColumn = string.Empty;
            _log.Warning("MyComputer: grid_SelectedCellsChanged:" + ex.Message);
        }
    }

    private void RadGridView_GotFocus(object sender, RoutedEventArgs e)
    {
        // The provider, and with it the delete command it carries, acts only while the grid has
        // keyboard focus; LostFocus detaches it again.
        RadGridView.KeyboardCommandProvider = KeyboardCommandProvider;
    }

    private void RadGridView_LostFocus(object sender, RoutedEventArgs e)
    {
        RadGridView.KeyboardCommandProvider = null;
    }

    private void RadGridView_OnBeginningEdit(object sender, GridViewBeginningEditRoutedEventArgs e)
    {
        if (e.Cell == null)
        {
            return;
        }
        GridViewCell cell = e.Cell;
        // Whether a column is editable comes from TrackListHelpers.CanEdit on its unique name; the
        // multi-artist case below overrides it.
        var allowToEdit = TrackListHelpers.CanEdit(cell.Column.UniqueName);

        var track = (HeliumTrack)cell.DataContext;
        // A track with two or more artists opens a dialog instead of the inline editor. A track
        // with a single artist, or none, goes through the normal CanEdit path.
        if (cell.Column.UniqueName == "Artist" && track.Artists != null && track.Artists.Count > 1)
        {
            // Multiple artist
            var editMultArt = new Features.Editing.EditMultipleArtists();
            var mulArt = new MultipleArtists();
            foreach (HeliumArtistDetailItem itm in track.Artists)
            {
                // Copies each artist's function and name into the dialog model; the two remaining
                // fields are passed as empty strings.
                mulArt.AddItem(itm.Function, itm.Name, "", "");
            }
            editMultArt.MultipleArtists = mulArt;
            editMultArt.ShowDialog();
            // The artists are replaced only when the dialog returns OK. Cancelling leaves the
            // track untouched.
            if (editMultArt.DialogResult == true)
            {
                mulArt = editMultArt.GetResult;
                track.Artists.Clear();
                for (var i = 0; i < mulArt.Count; i++)
                {
                    MultipleArtistItem artistItem = mulArt.GetItem(i);
                    var heliumArtistDetailItem = new HeliumArtistDetailItem
                    {
                        Function = artistItem.Command,
                        Name = artistItem.Artist,
                        ArtistId = _artistViewBusiness.ArtistIdByNameFromCache(artistItem.Artist),
                        SortName = artistItem.ArtistSortOrder
                    };
                    track.Artists.Add(heliumArtistDetailItem);
                }
                track.Edited = true;
                // The track is marked edited and the grid rebound so the new artists show at once.
                RadGridView.Rebind();
            }
            // The inline edit is cancelled whatever the dialog returned, since the dialog has
            // already done the editing.
            allowToEdit = false;
        }
        e.Cancel = !allowToEdit;
    }

    private void RadGridView_OnCellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
    {
        // A cancelled edit leaves the track unchanged
        if (e.EditAction == GridViewEditAction.Cancel)
        {
            // Only committed edits reach the code below.
            return;
        }

        var unique = string.Empty;
        try
        {
            var track = (HeliumTrack)e.Cell.DataContext;
            // The column Tag is a string key, such as "TE_RATING", that selects the special combo
            // handling and the capitalization setting. The unique name is used as the track
            // property name.
            var tag = (string)e.Cell.Column.Tag;
            unique = e.Cell.Column.UniqueName;

            // The track and the view model are flagged as changed before branching, so the early
            // returns below still count as edits.
            track.SetPropValue("Edited", true);
            Vm.HasPendingChanges = true;
            if (e.EditingElement is RadComboBox combo)
            {
                // For an editable combo the typed text comes from its inner TextBox; without one,
                // text stays empty.
                TextBox comboTxt = combo.ChildrenOfType<TextBox>().FirstOrDefault();

                var text = string.Empty;
                if (comboTxt != null)
                {
                    text = comboTxt.Text;
                }

                if (tag == "TE_RATING")
                {
                    // Rating and popularity are stored as the selected index converted by the
                    // Upsize helpers, not as the displayed text.
                    track.Rating = HeliumHelpers.UpsizeRating(combo.SelectedIndex);
                    return;
                }

                if (tag == "TE_POPULARITY")
                {
                    track.Obscure = HeliumHelpers.UpsizeObscure(combo.SelectedIndex);
                    return;
                }

                if (tag == "TE_RELEASETYPE")
                {
                    var item = (AteReltypeItem)combo.SelectionBoxItem;
                    // The release type goes through byte on its way into the ReleaseTypes enum.
                    track.ReleaseType = (ReleaseTypes)(byte)item.ReleaseType;
                    return;
                }
                if (tag == "TE_TEMPERATURE")
                {
                    // The temperature changes only when the selection box holds an
                    // AteTemperatureItem; otherwise the track keeps its old value.
                    if (combo.SelectionBoxItem is AteTemperatureItem item)
                    {
                        track.Temperature = item.Temperature;
                    }
                    return;
                }
                //
                // Apply capitalization
                //
                if (HeliumGlobal.Instance.CapitalizerActive)
                {
                    CapitalizationType capType = CapitalizationFieldSettings.Instance.GetCapitalizationType(tag);
                    text = _wordReplacerCapitalizer.Process(text, capType);
                }

                // Some column names differ from the track properties they edit: Label maps to
                // Publisher and BandOrch maps to BandOrchestra.
                var tagName = unique;
                if (unique == "Label")
                {
                    tagName = "Publisher";
                }

                if (unique == "BandOrch")
                {
                    tagName = "BandOrchestra";
                }

                track.SetPropValue(tagName, text);

                // With auto sort order on, editing Title, Album, AlbumArtist or Artist also
                // recomputes that field's sort order from the new text. Other fields keep their
                // sort values.
                if (Vm.UseAutoSortOrder)
                {
                    switch (tagName)
                    {
                        case "Title":
                            track.TitleSortOrder = SortOrderHelper.GetSortOrder(text);
                            break;
                        case "Album":
                            track.AlbumSortOrder = SortOrderHelper.GetSortOrder(text);
                            break;
                        case "AlbumArtist":
                            track.AlbumArtistSortOrder = SortOrderHelper.GetSortOrder(text);
                            break;
                        case "Artist":
                            track.ArtistSortOrder = SortOrderHelper.GetSortOrder(text);
                            break;
                    }
                }

                // Editing Artist as text collapses the artist list to one entry. A name found in
                // the cache keeps its artist id and, unless auto sort is on, its stored sort name.
                // An unknown name gets ArtistId -1 and uses the text itself as its sort name.
                if (unique == "Artist")
                {
                    track.Artist = text;
                    HeliumArtist artist = _artistViewBusiness.GetArtistByNameFromCache(text);
                    if (artist != null)
                    {

                        // Creates the list if the track had none, so Clear and Add can't fail on
                        // null.
                        track.Artists ??= new();
                        track.Artists.Clear();
                        track.Artists.Add(new HeliumArtistDetailItem
                        {
                            ArtistId = artist.ArtistId,
                            Name = text,
                            SortName = Vm.UseAutoSortOrder ? SortOrderHelper.GetSortOrder(text) : artist.ArtistSortOrder
                        });
                    }
                    else
                    {
                        track.Artists ??= new();
                        track.Artists.Clear();
                        track.Artists.Add(new HeliumArtistDetailItem
                        {
                            ArtistId = -1,
                            Name = text,
                            SortName = Vm.UseAutoSortOrder ? SortOrderHelper.GetSortOrder(text) : text
                        });
                    }
                }
                if (unique == "Genre")
                {
                    // The detailed genre list is cleared, so the edited Genre string becomes the
                    // only genre value.
                    track.Genres?.Clear();
                    track.Genre = text;
                }
            }
            else
            {
                // Plain text columns get the same capitalization and Label-to-Publisher mapping as
                // combo columns, without the artist, genre and sort-order handling.
                if (e.EditingElement is TextBox txt)
                {
                    var text = txt.Text;

                    if (HeliumGlobal.Instance.CapitalizerActive)
                    {
                        CapitalizationType capType = CapitalizationFieldSettings.Instance.GetCapitalizationType(tag);
                        text = _wordReplacerCapitalizer.Process(text, capType);
                    }

                    var tagName = unique;
                    if (unique == "Label")
                    {
                        tagName = "Publisher";
                    }
                    
                    // Numeric fields need to be stored as int, not string
                    if (unique == "CurrentTrack" || unique == "TotalTracks")
                    {
                        // Track numbers are parsed as int. For example, "7" stores 7, while text
                        // like "7a" leaves the old value in place, though the track is still
                        // flagged as edited.
                        if (int.TryParse(text, out int intValue))
                        {
                            track.SetPropValue(tagName, intValue);
                        }
                    }
                    else
                    {
                        track.SetPropValue(tagName, text);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // unique is still empty in the log if the failure happened before the column name was
            // read.
            _log.Warning($"Could not handle (MYC)RadGridView_OnCellEditEnded:\nMessage:{ex.Message}\nStack:{ex.StackTrace}\nField:{e.Cell.Name}\nUnique:{unique}");
        }
    }

    // Do not delete
    private void RadGridView_OnSorting(object sender, GridViewSortingEventArgs e)
    {
        // Only Filename and Path are sorted here, with NaturalStringComparer. Every other column
        // falls through to the grid's built-in sorting.
        if (!_naturalSortColumns.Contains(e.Column.UniqueName))
        {
            return;
        }

        // Sorting by hand needs the items source to be a sequence of HeliumTrack; otherwise the
        // grid sorts as usual.
        IEnumerable<HeliumTrack> tracks = RadGridView.ItemsSource as IEnumerable<HeliumTrack>;
        if (tracks == null)
        {
            return;
        }

        var comparer = new NaturalStringComparer();

        // Clicks cycle the state None → Ascending → Descending → None.
        if (e.OldSortingState == SortingState.None)
        {
            e.NewSortingState = SortingState.Ascending;
            tracks = e.Column.UniqueName == "Path"
                ? tracks.OrderBy(x => x.Path, comparer)
                : tracks.OrderBy(x => x.Filename, comparer);
        }
        else if (e.OldSortingState == SortingState.Ascending)
        {
            e.NewSortingState = SortingState.Descending;
            tracks = e.Column.UniqueName == "Path"
                ? tracks.OrderByDescending(x => x.Path, comparer)
                : tracks.OrderByDescending(x => x.Filename, comparer);
        }
        else
        {
            // Leaving Descending only clears the state and keeps the current order, so no re-sort
            // happens on this click.
            e.NewSortingState = SortingState.None;
            e.Cancel = true;
            return;
        }

        // The ordered LINQ query becomes the new items source. Rebind then renumbers each track's
        // Index to its display position, and cancelling keeps the grid from applying its own sort
        // on top.
        RadGridView.ItemsSource = tracks;
        Rebind();
        e.Cancel = true;
    }

    private void RadGridView_OnSorted(object sender, GridViewSortedEventArgs e)
    {
        // After a built-in sort, Index values are renumbered to match the new row order.
        Rebind();
    }

    private void RadGridView_OnPasted(object sender, RadRoutedEventArgs e)
    {
        // Pasted cell values count as unsaved changes.
        Vm.HasPendingChanges = true;
    }

    private void RadGridView_OnColumnReordered(object sender, GridViewColumnEventArgs e)
    {
        // Column order and width changes are saved by the view model as soon as they happen.
        Vm.SaveColumns();
    }

    private void RadGridView_OnColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
    {
        Vm.SaveColumns();
    }

    /// <summary>
    /// When not blocked and a remembered selection exists, Index is renumbered in display order.
    /// The grid's selection is then cleared and rebuilt from the view model's tracks by matching
    /// full filenames, and the first selected track becomes current. Filenames that are no longer
    /// present are skipped.
    /// </summary>
    private void RadGridView_OnDataLoaded(object sender, EventArgs e)
    {
        if (BlockSelectionChangedEvent)
        {
            return;
        }
        _log.Info("RadGridView_OnDataLoaded");

        if (_selectedItems is { Count: > 0 })
        {
            for (var i = 0; i < RadGridView.Items.Count; i++)
            {
                if (RadGridView.Items[i] is HeliumTrack track)
                {
                    track.Index = i;
                }
            }

            RadGridView.SelectedItems.Clear();

            foreach (var item in _selectedItems)
            {
                HeliumTrack foundTrack = Vm.Tracks.FirstOrDefault(x => x.FullFilename == item);
                if (foundTrack != null)
                {
                    RadGridView.SelectedItems.Add(foundTrack);
                }
            }
            RadGridView.Focus();
            if (RadGridView.SelectedItems.Any())
            {
                RadGridView.CurrentItem = RadGridView.SelectedItems[0];
            }
        }
    }

    /// <summary>
    /// When not blocked, the same new list of selected tracks is given to the view model and the
    /// quick-tag control. The quick-tag control is enabled only when at least one track is
    /// selected, and the status bar is refreshed.
    /// </summary>
    private void RadGridView_OnSelectionChanged(object sender, SelectionChangeEventArgs e)
    {
        _log.Info("--RadGridView_OnSelectionChanged called");
        if (BlockSelectionChangedEvent)
        {
            _log.Info("--RadGridView_OnSelectionChanged blocked");
            e.Handled = true;
            return;
        }

        var no = RadGridView.SelectedItems?.Count ?? 0;
        _log.Info("RadGridView_OnSelectionChanged: " + no);

        var list = new List<HeliumTrack>();
        if (RadGridView.SelectedItems != null)
        {
            foreach (var item in RadGridView.SelectedItems)
            {
                list.Add((HeliumTrack)item);
            }
        }
        Vm.SelectedTracks = list;
        QuickTagUserControl.SelectedTracks = list;
        QuickTagUserControl.EnableControl(list.Count != 0);

        GeneralAppHelpers.GetMainWindow?.UpdateStatusBar("");
    }

    /// <summary>
    /// Runs before SelectionChanged, so the view model and the quick-tag control still hold the
    /// previous selection. Unsaved quick-tag data is therefore saved against the tracks it was
    /// entered for, but only when the matching global setting is on.
    /// </summary>
    private void RadGridView_OnSelectionChanging(object sender, SelectionChangingEventArgs e)
    {
        _log.Info("--RadGridView_OnSelectionChanging called");
        if (BlockSelectionChangedEvent)
        {
            _log.Info("--Selection is blocked, ignoring");
            e.Handled = true;
            return;
        }

        var no = RadGridView.SelectedItems?.Count ?? 0;
        var changed = QuickTagUserControl.DataIsChanged;
        _log.Info("RadGridView_OnSelectionChanging: " + no + " changed:" + changed);

        if (changed && HeliumGlobal.Instance.ApplyQuickTagChangesWhenDataDiffersMyComputer)
        {
            Vm.SaveChangesCommand.Execute(null);
			e.Handled = true;
		}        
    }

    #endregion

    /// <summary>
    /// Numbers the non-null items consecutively in grid order; items A, null, B get Index 0 and 1.
    /// The grid is then rebound, so Index matches what is shown.
    /// </summary>
    private void Rebind()
    {
        var selectedItems = RadGridView.SelectedItems;
        var row = 0;
        foreach (var track in RadGridView.Items)
        {
            if (track != null)
            {
                ((HeliumTrack)track).Index = row++;
            }
        }
        RadGridView.Rebind();
        _log.Info("RebindMyComputer");
    }

    /// <summary>
    /// Maps FontSizeChange to a row height: -3 gives 20, -2 gives 24, 0 gives 32 and 2 gives 36.
    /// Any other value leaves the row height as it is.
    /// </summary>
    private void SetFontSize()
    {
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
    }

    /// <summary>
    /// Class-wide handler: it ignores senders that aren't rows and rows that belong to another
    /// grid, then plays one track through the player.
    /// </summary>
    private void OnMouseDoubleClick(object sender, RoutedEventArgs e)
    {
        if (sender is not GridViewRow row)
        {
            return;
        }

        if (row.GridViewDataControl is not RadGridView grid)
        {
            return;
        }

        if (!grid.Equals(RadGridView))
        {
            return;
        }

        // In edit mode the track of the user's focus cell is played
        HeliumTrack track = RadGridView.SelectedItem as HeliumTrack;
        if (track != null && Vm.IsEditing)
        {
            track = (HeliumTrack)RadGridView.SelectedCells.First().Item;
        }
        if (track != null)
        {
            _player.PlayTrack(track);
        }
    }

    /// <summary>
    /// Sets the headers of the columns Custom1 to Custom10 from the user-defined field names; every
    /// other column is left as it is.
    /// </summary>
    public void UpdateColumnNames()
    {
        foreach (Telerik.Windows.Controls.GridViewColumn col in RadGridView.Columns)
        {
            switch (col.UniqueName)
            {
                case "Custom1":
                    col.Header = HeliumGlobal.Instance.CustomFieldName1;
                    break;
                case "Custom2":
                    col.Header = HeliumGlobal.Instance.CustomFieldName2;
                    break;
                case "Custom3":
                    col.Header = HeliumGlobal.Instance.CustomFieldName3;
                    break;
                case "Custom4":
                    col.Header = HeliumGlobal.Instance.CustomFieldName4;
                    break;
                case "Custom5":
                    col.Header = HeliumGlobal.Instance.CustomFieldName5;
                    break;
                case "Custom6":
                    col.Header = HeliumGlobal.Instance.CustomFieldName6;
                    break;
                case "Custom7":
                    col.Header = HeliumGlobal.Instance.CustomFieldName7;
                    break;
                case "Custom8":
                    col.Header = HeliumGlobal.Instance.CustomFieldName8;
                    break;
                case "Custom9":
                    col.Header = HeliumGlobal.Instance.CustomFieldName9;
                    break;
                case "Custom10":
                    col.Header = HeliumGlobal.Instance.CustomFieldName10;
                    break;
            }
        }
    }

    #region Public methods

    /// <summary>
    /// Captures the current selection as full filenames, in Index order, before the files are
    /// refreshed, so RadGridView_OnDataLoaded can select them again. With a payload, selection
    /// events are blocked first, so the refresh neither overwrites the view model's selection nor
    /// triggers quick-tag saves. With a null payload, only the selection is captured.
    /// </summary>
    public void OnRefreshMyComputer(RefreshMyComputerEvent data)
    {
        _log.Info("--OnRefreshMyComputer (MycTL)");
        if (Vm == null)
        {
            return;
        }

        List<object> list = [.. RadGridView.SelectedItems.OrderBy(x => ((HeliumTrack)x).Index)];
        _selectedItems = list.Select(x => ((HeliumTrack)x).FullFilename).ToList();

        // Payload is Dictionary<trackId,path>
        if (data.Payload != null)
        {
            _log.Info("--Refreshing from temp files");

            BlockSelectionChangedEvent = true;
            foreach (var id in data.Payload.Keys)
            {
                var updatedPath = data.Payload[id];
                Vm.RefreshFile(id, updatedPath, true);
            }
        }
    }
    #endregion

    #region Keyboard functions

    /// <summary>
    /// Does nothing before the view model has its grid. Entering edit mode removes the Delete
    /// bindings to RemoveTracksCommand, and leaving it adds bindings for Delete and Shift+Delete.
    /// </summary>
    public void EditModeToggled()
    {
        if (Vm.GridView == null)
        {
            return;
        }

        KeyboardCommandProvider.IsEditing = Vm.IsEditing;
        if (Vm.IsEditing)
        {
            TrackListHelpers.RemoveInputBinding(Vm.RemoveTracksCommand, Vm.GridView);
            TrackListHelpers.RemoveInputBinding(Vm.RemoveTracksCommand, Vm.GridView);
            return;
        }

        Vm.GridView.InputBindings.Add(new KeyBinding
        {
            Key = Key.Delete,
            Command = Vm.RemoveTracksCommand
        });
        Vm.GridView.InputBindings.Add(new KeyBinding
        {
            Key = Key.Delete,
            Modifiers = ModifierKeys.Shift,
            Command = Vm.RemoveTracksCommand
        });
    }

    /// <summary>
    /// Shortcuts depend on edit mode. Outside edit mode: Shift+F2 turns editing on, Delete removes
    /// tracks, Ctrl+P opens properties. In edit mode: Ctrl+D applies to the column, Ctrl+Shift+D
    /// applies down, Ctrl+T runs auto-track, Ctrl+Shift+H opens replace. Only matched keys are
    /// marked handled.
    /// </summary>
    private async void RadGridView_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        ModifierKeys modifier = Keyboard.Modifiers;

        if (e.Key == Key.F2 && Vm.IsEditing == false)
        {
            if ((modifier & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                Vm.ToggleEditModeCommand.Execute(null);
                e.Handled = true;
            }
        }
        else if (e.Key == Key.Delete && Vm.IsEditing == false)
        {
            Vm.RemoveTracksCommand.Execute(null);
            e.Handled = true;
        }
        else if (e.Key == Key.D && Vm.IsEditing)
        {
            if ((modifier & ModifierKeys.Control) == ModifierKeys.Control)
            {
                if ((modifier & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    Vm.ApplyDownCommand.Execute(null);
                    e.Handled = true;
                }
                else
                {
                    Vm.ApplyToColumnCommand.Execute(null);
                    e.Handled = true;
                }
            }
        }
        else if (e.Key == Key.P && !Vm.IsEditing)
        {
            if ((modifier & ModifierKeys.Control) == ModifierKeys.Control)
            {
                Vm.PropertiesCommand.Execute(null);
                e.Handled = true;
            }
        }
        else if (e.Key == Key.T && Vm.IsEditing)
        {
            if ((modifier & ModifierKeys.Control) == ModifierKeys.Control)
            {
                // AutoTrackCommand is awaited before the key is marked handled.
                await Vm.AutoTrackCommand.ExecuteAsync();
                e.Handled = true;
            }
        }
        else if (e.Key == Key.H && Vm.IsEditing && (modifier & ModifierKeys.Control) == ModifierKeys.Control && (modifier & ModifierKeys.Shift) == ModifierKeys.Shift)
        {
            Vm.ReplaceCommand.Execute(null);
            e.Handled = true;
        }
    }

    #endregion

}
