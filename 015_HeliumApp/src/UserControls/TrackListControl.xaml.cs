using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.Abstractions.Interfaces.TagToFilename;
using Helium.App.Classes;
using Helium.App.Dialogs;
using Helium.App.Features;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Helpers;
using Helium.App.Types;
using Helium.FilenameToTag;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Helium.App.UserControls;

/// <summary>
/// The tag editor's track grid (tag editor, embedded editor, subtracks, splitter, tag download,
/// CD ripper download, filename to tag): one row a <see cref="TagItem"/> of
/// <see cref="ViewModel"/>.Tags. The view mode picks the column layout file and drops the
/// columns the mode does not support; the rows' data work is the view model's.
/// </summary>
public partial class TrackListControl : UserControl
{
    public TrackListControl()
    {
        InitializeComponent();

        ViewModel = new TagEditorVm(grid,
            ServiceLocator.Instance.Resolve<ITagToString>(),
            ServiceLocator.Instance.Resolve<IPictureCache>(),
            ServiceLocator.Instance.Resolve<IMusicKeyEngine>(),
            ServiceLocator.Instance.BassPlayer,
            ServiceLocator.Instance.WordReplacerCapitalizer,
            ServiceLocator.Instance.Resolve<IFilenameToTagSettingsService>());
        grid.ItemsSource = ViewModel.Tags;
        FilenameToTagMenuItem.Header = TranslationHelper.GetString("FilenameToTag");
    }

    public TagEditorVm ViewModel { get; }

    /// <summary>
    /// The same view model, under the name the CD ripper download windows read it by.
    /// </summary>
    public TagEditorVm TracksViewModel => ViewModel;

    public TracklistViewMode ViewMode { get; private set; }

    /// <summary>
    /// The rows as subtracks of the file (subtrack editor).
    /// </summary>
    public ObservableCollection<TagItem> Subtracks => ViewModel.Tags;

    /// <summary>
    /// Raised after a cell edit was committed (the splitter redraws its markers).
    /// </summary>
    public EventHandler OnCellChangedEvent { get; set; }

    /// <summary>
    /// Opens the host's filename-to-tag pane for the selected row.
    /// </summary>
    public Action<TagItem> OnShowFilenameToTagEmbeddedAction { get; set; }

    /// <summary>
    /// Refreshes the host's filename-to-tag pane when the selection moves while it is shown.
    /// </summary>
    public Action OnUpdateFilenameToTag { get; set; }

    public Func<object> GetAlbumPictureAction { get; set; }

    public bool FilenameToTagVisible { get; set; }

    public void SetDownloadInfoAction(Action action)
    {
        ViewModel.LsbDownloadAction = action;
    }

    private string ActiveColumnFile => ViewMode switch
    {
        TracklistViewMode.Splitter => TalrofenHelpers.SplitterColumnsFile,
        TracklistViewMode.Subtracks => TalrofenHelpers.SubtracksColumnsFile,
        TracklistViewMode.Download => TalrofenHelpers.DownloadColumnsFile,
        TracklistViewMode.CdRipper => TalrofenHelpers.CdRipperColumnsFile,
        TracklistViewMode.FilenameToTag => TalrofenHelpers.FilenameToTagColumnsFile,
        _ => TalrofenHelpers.TagEditorColumnsFile
    };

    /// <summary>
    /// Applies the mode's saved column layout (upgraded first) and removes the columns the mode
    /// does not support.
    /// </summary>
    public void SetViewMode(TracklistViewMode viewMode)
    {
        ViewMode = viewMode;
        TrackListControlHelpers.ConvertColumns(ActiveColumnFile, viewMode);
        TrackListControlHelpers.LoadColumns(grid, ActiveColumnFile);
        TrackListControlHelpers.RemoveUnsupportedColumns(grid, viewMode);
    }

    /// <summary>
    /// The column chooser; the chosen layout is applied and saved for the mode.
    /// </summary>
    public void SelectColumns()
    {
        TrackListControlHelpers.SaveColumns(grid, ActiveColumnFile);
        var dialog = new SelectColumns();
        dialog.Populate(ColumnHelpers.GetColumns(grid), false);
        dialog.ShowDialog();
        if (dialog.DialogResult == true)
        {
            ColumnHelpers.SetColumnsTracklist(dialog.GetResult(), grid);
            TrackListControlHelpers.SaveColumns(grid, ActiveColumnFile);
        }
    }

    public void EnableGain()
    {
        SetColumnVisible("AlbumGainColumn");
        SetColumnVisible("TrackGainColumn");
    }

    public void EnableAllColumns()
    {
        foreach (var column in grid.Columns)
        {
            column.IsVisible = true;
        }
    }

    public void AutoSizeColumns()
    {
        foreach (var column in grid.Columns)
        {
            column.Width = DataGridLength.Auto;
        }
    }

    private void SetColumnVisible(string uniqueName)
    {
        var column = grid.Columns[uniqueName];
        if (column != null)
        {
            column.IsVisible = true;
        }
    }

    public void SelectAll()
    {
        foreach (var tag in ViewModel.Tags)
        {
            tag.IsSelected = true;
        }
    }

    public void SelectNone()
    {
        foreach (var tag in ViewModel.Tags)
        {
            tag.IsSelected = false;
        }
    }

    public void SelectFirstItem()
    {
        var first = ViewModel.Tags.FirstOrDefault();
        if (first != null)
        {
            grid.SelectedItem = first;
            grid.ScrollIntoView(first);
        }
    }

    /// <summary>
    /// Removes the selected rows from the list.
    /// </summary>
    public void DeleteSelectedTracks()
    {
        foreach (var tag in grid.SelectedItems.OfType<TagItem>().ToList())
        {
            ViewModel.Tags.Remove(tag);
        }
    }

    /// <summary>
    /// The start of the selected subtrack in seconds, 0 when none is selected.
    /// </summary>
    public int GetOffsetToSelectedTrack()
    {
        return grid.SelectedItem is TagItem tag ? (int)tag.StartOffset.TimeOfDay.TotalSeconds : 0;
    }

    public void AddTrack(string filename) => ViewModel.AddTrack(filename);

    public void AddSoleTrack() => ViewModel.AddSoleTrack();

    public void AddTracksFromCueFile(string cueFile, string filename) => ViewModel.AddTracksFromCueFile(cueFile, filename);

    public void LoadSubtracks(string filename) => ViewModel.LoadSubtracks(filename);

    public Task LoadSubtracksAsync(string filename) => ViewModel.LoadSubtracksAsync(filename);

    public void AddPluginTracks<T>(List<T> trackList, bool cdRipMode = false)
    {
        ViewModel.AddPluginTracks(trackList, cdRipMode);
        grid.Rebind();
    }

    private void Grid_OnSelectionChanged(object sender, SelectionChangeEventArgs e)
    {
        ViewModel.SelectedRows = grid.SelectedItems.OfType<TagItem>().Select(x => ViewModel.Tags.IndexOf(x)).ToList();
        if (FilenameToTagVisible)
        {
            OnUpdateFilenameToTag?.Invoke();
        }
    }

    private void FilenameToTagMenuItem_OnClick(object sender, RoutedEventArgs e)
    {
        if (grid.SelectedItem is TagItem tag)
        {
            OnShowFilenameToTagEmbeddedAction?.Invoke(tag);
        }
    }

    private void Grid_OnCellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
    {
        OnCellChangedEvent?.Invoke(this, EventArgs.Empty);
        MarkComparedCell(e.Cell);
    }

    private Func<TagItem, string, bool> _compareSource;

    /// <summary>
    /// Marks each cell for which compare (row, column name) reports a difference (the tag
    /// downloader's details step compares the edited rows with the downloaded ones), again after
    /// each edit.
    /// </summary>
    public void SetCompareSource(Func<TagItem, string, bool> compare)
    {
        _compareSource = compare;
        grid.CellLoaded -= Grid_OnCompareCellLoaded;
        grid.CellLoaded += Grid_OnCompareCellLoaded;
    }

    private void Grid_OnCompareCellLoaded(object sender, CellEventArgs e)
    {
        MarkComparedCell(e.Cell as GridViewCell);
    }

    private void MarkComparedCell(GridViewCell cell)
    {
        if (_compareSource == null || cell?.Item is not TagItem item)
        {
            return;
        }

        cell.Background = _compareSource(item, cell.Column?.UniqueName) ? System.Windows.Media.Brushes.Gold : null;
    }

    private void Grid_OnColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
    {
        TrackListControlHelpers.SaveColumns(grid, ActiveColumnFile);
    }
}
