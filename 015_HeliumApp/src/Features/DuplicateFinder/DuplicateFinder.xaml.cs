/*
 * Runs the duplicate-finder window, which switches between track and album results, persists the
 * track grid's column layout and window placement, and carries out play, tag-edit, compare and
 * delete actions on the selected matches. The view model is created only in the Loaded handler, so
 * every handler that touches _viewModel relies on Loaded having run first; the match-rate handler
 * is the only one that checks for null. The delete flows share one order of steps: confirm in a
 * modal dialog, mark the main window and the view model busy, do the work on a background task,
 * then publish refresh events and rerun the search so the grids drop the removed rows.
 */
#pragma warning disable CA2101, CS8625

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.Business.Interfaces;
using Helium.App.Dialogs;
using Helium.App.Features.Properties;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Models.Types.DuplicateFinder;
using Helium.App.Types;
using Helium.App.UserControls;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Helium.App.Features.DuplicateFinder;

public partial class DuplicateFinder : ImBaseWindow
{
    private DuplicateFinderVm _viewModel;

    /// <summary>
    /// Business services are fetched once from the service locator in the constructor and reused by
    /// the delete and album actions below.
    /// </summary>
    private ITrackViewBusiness TrackViewBusiness { get; }
    private IPlayQueueBusiness PlayQueueBusiness { get; }
    private IAlbumViewBusiness AlbumViewBusiness { get; }
    private IArtistViewBusiness ArtistViewBusiness { get; }

    public DuplicateFinder()
    {
        InitializeComponent();
        TrackViewBusiness = ServiceLocator.Instance.TrackViewBusiness;
        PlayQueueBusiness = ServiceLocator.Instance.PlayQueueBusiness;
        AlbumViewBusiness = ServiceLocator.Instance.AlbumViewBusiness;
        ArtistViewBusiness = ServiceLocator.Instance.ArtistViewBusiness;

        Owner = System.Windows.Application.Current.MainWindow;

        // The two target buttons act as a radio pair: selecting one sets the view model's target
        // and clears the other's selection. These lambdas write to _viewModel, which is still null
        // until the Loaded handler assigns it.
        TracksButton.OnSelected += (_, _) =>
        {
            _viewModel.FinderTarget = DuplicateFinderTarget.Tracks;
            TracksButton.IsSelected = true;
            AlbumsButton.IsSelected = false;
        };

        AlbumsButton.OnSelected += (_, _) =>
        {
            _viewModel.FinderTarget = DuplicateFinderTarget.Albums;
            TracksButton.IsSelected = false;
            AlbumsButton.IsSelected = true;
        };
    }

    private static string ActiveColumnFile => TalrofenHelpers.DuplicateFinderColumnFile;

    /// <summary>
    /// Only the track grid's column layout is persisted; when the file does not exist yet, the grid
    /// keeps the columns declared in XAML.
    /// </summary>
    private void LoadColumns()
    {
        if (!File.Exists(ActiveColumnFile)) return;
        var json = File.ReadAllText(ActiveColumnFile);
        var columns = JsonSerializer.Deserialize<List<ColumnItem>>(json);

        ColumnHelpers.SetColumns(columns, RadGridViewTracks, true);
    }

    /// <summary>
    /// Writes the track grid's current column layout to the same file LoadColumns reads,
    /// overwriting it on every close.
    /// </summary>
    private void SaveColumns()
    {
        var columns = ColumnHelpers.GetColumns(RadGridViewTracks, true);
        ColumnHelpers.ReindexColumns(columns);
        var json = JsonSerializer.Serialize(columns);
        File.WriteAllText(ActiveColumnFile, json);
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        // A null tri-state value from the checkbox is stored as false, so only an explicit true
        // keeps exact matching on for the next session.
        HeliumGlobal.Instance.DuplicateFinderUseExactMatch =
            _viewModel.UseExactMatches.HasValue && _viewModel.UseExactMatches.Value;
        Close();
    }

    /// <summary>
    /// Order matters here: the view model must exist before the columns are loaded and before the
    /// DataContext is set, and SelectedIndex = 0 fires the combo handler, which writes to the view
    /// model. The search runs last so it sees the initial file type.
    /// </summary>
    private async void DuplicateFinder_OnLoaded(object sender, RoutedEventArgs e)
    {
        GeneralAppHelpers.RestoreWindowState(this, GetType().Name);
        _viewModel = new DuplicateFinderVm(ServiceLocator.Instance.DuplicateFinderBusiness);
        _viewModel.SetAnimationState += _ => { };

        LoadColumns();

        DataContext = _viewModel;
        FileTypeComboBox.SelectedIndex = 0;

        await _viewModel.ExecuteSearch();
    }

    private void DuplicateFinder_OnPreviewClosed(object sender, WindowPreviewClosedEventArgs e)
    {
        // Publishes a player event before the window closes; the columns and window state are
        // saved later, in the Closed handler.
        ServiceLocator.Instance.EventAggregator.Publish(new PlayerEvents());
    }

    private void DuplicateFinder_OnClosed(object sender, WindowClosedEventArgs e)
    {
        SaveColumns();
        GeneralAppHelpers.SaveWindowState(this, GetType().Name);
    }

    private void RadGridView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
    }

    private void RadGridView_OnColumnReordered(object? sender, GridViewColumnEventArgs e)
    {
    }

    private void RadGridView_OnSorted(object? sender, GridViewSortedEventArgs e)
    {
    }

    private void RadGridView_OnColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
    {
    }

    /// <summary>
    /// Together with the two GroupRowIsExpandedChanging handlers, which cancel every expand or
    /// collapse, this keeps every group of whichever grid matches the current target permanently
    /// expanded after each load.
    /// </summary>
    private void RadGridView_OnDataLoaded(object? sender, EventArgs e)
    {
        if (_viewModel.FinderTarget == DuplicateFinderTarget.Tracks)
        {
            RadGridViewTracks.ExpandAllGroups();
        } else
        {
            RadGridViewAlbums.ExpandAllGroups();
        }
    }

    /// <summary>
    /// Finds the drop-down button to close: either the ancestor of the clicked menu item or, when
    /// there is no such ancestor, the event source itself, then closes it.
    /// </summary>
    private void DDButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        RadDropDownButton? ddb = (e.Source as RadMenuItem)?.ParentOfType<RadDropDownButton>();

        // check if hosted in a radmenuitem
        if (ddb == null)
        {
            RadDropDownButton? r = e.Source as RadDropDownButton;
            if (r != null)
            {
                ddb = r;
            }
        }

        if (ddb != null)
        {
            ddb.IsOpen = false;
        }

        RadDropDownButton? rdDropDownButton = e.Source as RadDropDownButton;
        if (rdDropDownButton != null)
        {
            rdDropDownButton.IsOpen = false;
        }
    }

    /// <summary>
    /// A menu item click closes its hosting drop-down button, if it has one.
    /// </summary>
    private void MenuBase_OnItemClick(object sender, RadRoutedEventArgs e)
    {
        RadDropDownButton? ddb = (e.Source as RadMenuItem)?.ParentOfType<RadDropDownButton>();
        if (ddb != null)
        {
            ddb.IsOpen = false;
        }
    }

    /// <summary>
    /// Match-rate menu items behave as a radio group keyed by the integer in CommandParameter:
    /// every item with a different value is unchecked. For example, checking the item whose
    /// parameter is "90" unchecks the others and filters the view model at 90. Every item in
    /// FilterMenu must carry a numeric string parameter, or int.Parse throws.
    /// </summary>
    private void MatchRate_OnChecked(object sender, RoutedEventArgs e)
    {
        RadMenuItem cb = (RadMenuItem)sender;
        int val = int.Parse((string)cb.CommandParameter);
        foreach (var item in FilterMenu.Items)
        {
            cb = (RadMenuItem)item;
            int val2 = int.Parse((string)cb.CommandParameter);
            if (val2 != val)
            {
                cb.IsChecked = false;
            }
        }

        // The null check covers Checked events that arrive before Loaded has created the view
        // model.
        if (_viewModel != null)
        {
            _viewModel.FilterValue = val;
            _viewModel.FilterResults();
        }            
    }

    private void MatchRate_OnUnchecked(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Plays only a single selected track, and only in track mode; album mode does nothing.
    /// </summary>
    private void PlayButton_OnClick(object sender, RoutedEventArgs e)
    {
        if (_viewModel.FinderTarget == DuplicateFinderTarget.Tracks)
        {
            if (RadGridViewTracks.SelectedItem is DupeFinderMatchItem track)
            {
                GeneralAppHelpers.PlayFileInMainPlayer(
                    Path.Combine(track.Path, track.Filename));
            }
        }        
    }

    private void AlbumPaneButton_OnClick(object sender, RoutedEventArgs e)
    {
        _viewModel.RightSidebarVisible = !_viewModel.RightSidebarVisible;
    }

    private void RadGridViewTracks_OnGroupRowIsExpandedChanging(object? sender, GroupRowCancelEventArgs e)
    {
        // ignore manual group collapse/expand
        e.Cancel = true;
    }

    private void RadGridViewAlbums_OnGroupRowIsExpandedChanging(object? sender, GroupRowCancelEventArgs e)
    {
        // ignore manual group collapse/expand
        e.Cancel = true;
    }

    private void FileTypeComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The combo's selected index is cast straight to the enum, so the order of the XAML items
        // must match the DuplicateFileTypes values.
        _viewModel.DuplicateFileType = (DuplicateFileTypes)FileTypeComboBox.SelectedIndex;
    }

    private void SettingsButton_OnClick(object sender, RoutedEventArgs e)
    {
        // The search reruns only when the settings dialog reports a confirmed change.
        if (DuplicateFinderSettingsWindow.ShowDuplicateFinderSettings())
        {
            _viewModel.SearchCommand.Execute(null);
        }
    }

    /// <summary>
    /// Builds lightweight tracks carrying only Path, Filename and DetailId from the highlighted
    /// grid rows, which is what the properties dialog is given.
    /// </summary>
    private async void Properties_Click(object? sender, RadRoutedEventArgs e)
    {
        List<HeliumTrack> lst = [];
        foreach (DupeFinderMatchItem item in RadGridViewTracks.SelectedItems)
        {
            lst.Add(new HeliumTrack
            {
                Path = item.Path, Filename = item.Filename, DetailId = item.DetailId
            });
        }

        if (lst.Count > 0)
        {
            var dlg = new FilePropertiesDialog();
            await dlg.InitializeToolAsync(lst);
            dlg.ShowDialog();
        } else
        {
            MessageBoxWindow.ShowMessage("No tracks selected", "");
        }
    }

    private void EditTags_Click(object? sender, RadRoutedEventArgs e)
    {
        var fl = new IMFileList();
        foreach (DupeFinderMatchItem item in RadGridViewTracks.SelectedItems)
        {
            fl.AddItem(Path.Combine(item.Path, item.Filename), item.DetailId, true);
        }

        // The editor is chosen by a global setting; the search reruns only when the editor returns
        // true, because edited tags can change which tracks match.
        if (fl.Files.Count > 0)
        {
            bool? ret = HeliumGlobal.Instance.UseAdvancedTagEditor
                ? GeneralAppHelpers.StartAteModal(fl, true)
                : GeneralAppHelpers.StartTagEditorModal(fl, true, false);

            if (ret != null && ret.Value)
            {
                _viewModel.SearchCommand.Execute(null);
            }
        } else
        {
            MessageBoxWindow.ShowMessage("No tracks selected", "");
        }
    }

    private void CompareByAcoustId_Click(object? sender, RadRoutedEventArgs e)
    {
        List<HeliumTrack> lst = [];
        foreach (DupeFinderMatchItem item in RadGridViewTracks.SelectedItems)
        {
            lst.Add(new HeliumTrack
            {
                Path = item.Path, Filename = item.Filename, DetailId = item.DetailId
            });
        }

        if (lst.Count > 0)
        {
            // IsBusy is held for the whole time the modal comparison dialog is open.
            _viewModel.IsBusy = true;
            var dlg = new CompareByAcoustId();
            dlg.Populate(lst);
            dlg.ShowDialog();
            _viewModel.IsBusy = false;
        }
        else
        {
            MessageBoxWindow.ShowMessage("No tracks selected", "");
        }
    }

    /// <summary>
    /// Dispatches on the current target; the two paths use the IsSelected flags on the view model's
    /// items, not the grid's highlighted rows.
    /// </summary>
    private async void RemoveSelected_Click(object? sender, RoutedEventArgs e)
    {
        if (_viewModel.FinderTarget == DuplicateFinderTarget.Tracks)
        {
            await InternalRemoveSelectedTracks();
        } else
        {
            await InternalRemoveSelectedAlbums();
        }
    }

    /// <summary>
    /// Removes the checked track matches from the play queue, the library and, when the dialog asks
    /// for it, the disk. Nothing happens when there are no matches, none are checked, or the dialog
    /// is cancelled.
    /// </summary>
    private async Task InternalRemoveSelectedTracks()
    {
        if (_viewModel.MatchItems == null || !_viewModel.MatchItems.Any())
        {
            return;
        }

        var lst = _viewModel.MatchItems.Where(x => x.IsSelected).ToList();
        if (lst.Count == 0)
        {
            return;
        }

        var dlg = new DeleteDialog();
        dlg.Populate(lst.Count);
        dlg.ShowDialog();
        if (dlg.DialogResult.GetValueOrDefault())
        {
            List<HeliumTrack> processList = GetSelectedTracksToRemove(lst);
            GeneralAppHelpers.GetMainWindow.SetBusy(true);

            // Queue removal happens on the UI thread before the background work; when it reports
            // that items were removed, playback is force-stopped.
            if (PlayQueueBusiness.RemoveItemsByDetailId(processList))
            {
                // In case the current track is in the list, stop it
                GeneralAppHelpers.GetMainWindow.ForceStopPlayback();
            }

            // The delete type is read into a local before Task.Run so the background lambda does
            // not touch the dialog.
            DeleteType deleteType = dlg.DeleteType;

            _viewModel.IsBusy = true;
            ProgressRing.IsIndeterminate = false;
            ProgressRing.UpdateProgress(1, processList.Count);

            // Library removal always runs first; disk deletion runs only for LibraryAndDisc, and
            // its failure message is marshalled back to the UI thread.
            await Task.Run(async () =>
            {
                await InternalPerformRemoveSelectedTracks(processList);

                if (deleteType == DeleteType.LibraryAndDisc &&
                    !InternalPerformRemoveSelectedTracksFromDisk(processList))
                {
                    GeneralAppHelpers.InvokeOnUiThread(() =>
                    {
                        MessageBoxWindow.ShowMessage(
                            "One or more files could not be deleted. See log for details.", "");
                    });
                }
            });

            // After the background work, the progress ring returns to indeterminate mode, busy
            // flags are cleared, other views are told to refresh, and the search reruns.
            ProgressRing.IsIndeterminate = true;
            _viewModel.IsBusy = false;
            HeliumGlobal.Instance.StatusBarHelper.IsSet = false;

            await ServiceLocator.Instance.EventAggregator.PublishAsync(new RefreshPlayqueueEvent());
            await ServiceLocator.Instance.EventAggregator.PublishAsync(new TracksRemovedEvent());

            GeneralAppHelpers.GetMainWindow.UpdateStatusBar();
            GeneralAppHelpers.GetMainWindow.SetBusy(false);

            _viewModel.SearchCommand.Execute(null);
        }
    }

    /// <summary>
    /// Remove selected tracks from the library
    /// </summary>
    private async Task InternalPerformRemoveSelectedTracks(List<HeliumTrack> removeList)
    {
        try
        {
            // Any exception from the library removal is logged as a warning and swallowed, so the
            // disk step and the refresh still run.
            await TrackViewBusiness.RemoveTracksEx(removeList);
        }
        catch (Exception ex)
        {
            ServiceLocator.Instance.Log.Warning($"Error when removing items: {ex.Message}");
        }
    }

    /// <summary>
    /// Remove selected tracks from the disk
    /// </summary>
    private bool InternalPerformRemoveSelectedTracksFromDisk(List<HeliumTrack> removeList)
    {
        // Each file goes to the recycle bin; a failure is logged and turns the return value false,
        // while the loop carries on with the remaining files.
        bool retval = true;

        int update = 0;
        foreach (var item in removeList)
        {
            item.MarkedForDelete = true;

            // remove the track from disk
            try
            {
                Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(item.FullFilename,
                    Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs,
                    Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
            }
            catch (Exception ex)
            {
                GeneralAppHelpers.InvokeOnUiThread(() =>
                {
                    ServiceLocator.Instance.Log.Warning($"Error when removing file: {item.FullFilename}, {ex.Message}");
                    retval = false;
                });
            }

            // next UI update
            update++;
            if ((update & 7) == 0)
            {
                int update2 = update + 1;
                GeneralAppHelpers.InvokeOnUiThread(() => { ProgressRing.UpdateProgress(update2, removeList.Count); });
            }
        }

        return retval;
    }

    /// <summary>
    /// Copies only DetailId, Path and Filename into new tracks, which are the fields used by the
    /// queue, library and disk removal steps.
    /// </summary>
    private static List<HeliumTrack> GetSelectedTracksToRemove(List<DupeFinderMatchItem> lst)
    {
        List<HeliumTrack> retval = [];
        foreach (var item in lst)
        {
            retval.Add(new HeliumTrack()
            {
                DetailId = item.DetailId, Path = item.Path, Filename = item.Filename
            });
        }

        return retval;
    }

    /// <summary>
    /// Remove selected albums from the library
    /// </summary>
    private async Task InternalRemoveSelectedAlbums()
    {
        // Mirrors the track flow for albums, but the delete dialog runs in album mode and each
        // album is deleted through the album business service.
        if (_viewModel.AlbumMatchItems == null || !_viewModel.AlbumMatchItems.Any())
        {
            return;
        }

        var albumsToDelete = _viewModel.AlbumMatchItems.Where(x => x.IsSelected).ToList();
        if (albumsToDelete.Count == 0)
        {
            return;
        }

        var dlg = new DeleteDialog();
        dlg.SetAlbumMode();
        dlg.ShowDialog();
        if (dlg.DialogResult.GetValueOrDefault())
        {
            // Every processed album id is collected, whether or not its deletion reported an
            // error, and published in AlbumsDeletedEvent once all albums are done.
            List<int> deletedAlbumIds = [];
            var connectionProps = ServiceLocator.Instance.Resolve<Helium.Abstractions.Interfaces.IConnectionProps>();
            GeneralAppHelpers.GetMainWindow.SetBusy(true);

            _viewModel.IsBusy = true;
            ProgressRing.IsIndeterminate = false;
            ProgressRing.UpdateProgress(1, albumsToDelete.Count);

            bool deleteFromDisk = dlg.DeleteType == DeleteType.LibraryAndDisc;
            bool result = true;
            await Task.Run(async () =>
            {
                foreach (var album in albumsToDelete)
                {
                    // The error callback logs the message and clears result, which later triggers
                    // a single warning box for the whole batch.
                    bool resDelAlbum = await AlbumViewBusiness.DeleteAlbum(album.AlbumId, PlayQueueBusiness,
                        ArtistViewBusiness, TrackViewBusiness, deleteFromDisk,
                        (s) =>
                        {
                            ServiceLocator.Instance.Log.Warning($"Error when deleting album: {album.AlbumId}, {s}");
                            result = false;
                        },
                        connectionProps);

                    // Playback is force-stopped whenever DeleteAlbum returns true.
                    if (resDelAlbum)
                    {
                        GeneralAppHelpers.GetMainWindow.ForceStopPlayback();
                    }

                    deletedAlbumIds.Add(album.AlbumId);
                }
            });

            ProgressRing.IsIndeterminate = true;
            _viewModel.IsBusy = false;

            if (!result)
            {
                GeneralAppHelpers.InvokeOnUiThread(() =>
                {
                    MessageBoxWindow.ShowMessage(
                        "One or more files could not be deleted. See log for details.", "");
                });
            }

            HeliumGlobal.Instance.StatusBarHelper.IsSet = false;

            await ServiceLocator.Instance.EventAggregator.PublishAsync(
                new AlbumsDeletedEvent() { AlbumIds = deletedAlbumIds });

            GeneralAppHelpers.GetMainWindow.UpdateStatusBar();
            GeneralAppHelpers.GetMainWindow.SetBusy(false);

            _viewModel.SearchCommand.Execute(null);
        }
    }

    private void ViewAlbum_Click(object? sender, RadRoutedEventArgs e)
    {
        var selectedItem = RadGridViewAlbums.SelectedItem as DupeFinderMatchAlbumItem;
        if (selectedItem == null) return;

        Features.TagDownloader.ViewHeliumAlbumWindow.ViewAlbum(selectedItem.AlbumId);
    }

    private void ToolsMenu_OnOpening(object sender, RadRoutedEventArgs e)
    {
        ViewAlbumItem.Visibility =
            _viewModel.FinderTarget == DuplicateFinderTarget.Albums ? Visibility.Visible : Visibility.Collapsed;;
    }

    private void RadGridViewAlbums_OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        var selectedItem = RadGridViewAlbums.SelectedItem as DupeFinderMatchAlbumItem;
        if (selectedItem == null) return;

        Features.TagDownloader.ViewHeliumAlbumWindow.ViewAlbum(selectedItem.AlbumId);
    }

    private void CompareAlbums_Click(object sender, RoutedEventArgs e)
    {
        // The comparison scope depends on how many rows are highlighted. For example, highlighting
        // one album with id 5 in a group holding ids 5, 7 and 9 compares 5 with [7, 9].
        // Highlighting albums 5 and 12 from different groups compares 5 with [12].
        if (_viewModel.AlbumMatchItems == null) return;

        var highlighted = RadGridViewAlbums.SelectedItems.OfType<DupeFinderMatchAlbumItem>().ToList();
        if (highlighted.Count == 0)
        {
            MessageBoxWindow.ShowMessage("No albums selected", "");
            return;
        }

        // If a single album is highlighted, compare within its group only.
        // If multiple albums are highlighted, compare across the highlighted albums only.
        var scopeItems = highlighted.Count == 1
            ? _viewModel.AlbumMatchItems.Where(x => x.Group == highlighted[0].Group).ToList()
            : _viewModel.AlbumMatchItems.Where(x => highlighted.Contains(x)).ToList();

        var firstAlbum = highlighted[0];
        // Distinct removes repeated ids, and the first album is excluded; if nothing remains,
        // there is nothing to compare.
        var comparisonIds = scopeItems
            .Where(x => x.AlbumId != firstAlbum.AlbumId)
            .Select(x => x.AlbumId)
            .Distinct()
            .ToList();

        if (comparisonIds.Count == 0)
        {
            MessageBoxWindow.ShowMessage("Select at least two albums to compare", "");
            return;
        }

        // A null result means no album was chosen for deletion, so no flags change.
        int? deleteAlbumId = CompareAlbumsWindow.CompareAlbums(firstAlbum.AlbumId, comparisonIds);

        if (deleteAlbumId == null) return;

        // Within the scope, the returned album gets IsSelected false and every other album gets
        // IsSelected true.
        foreach (var item in scopeItems)
        {
            item.IsSelected = item.AlbumId != deleteAlbumId;
        }

        // Navigate to the first album of the next group
        var groupsInOrder = _viewModel.AlbumMatchItems
            .Select(x => x.Group)
            .Distinct()
            .OrderBy(g => g, System.StringComparer.CurrentCulture)
            .ToList();

        string? nextGroup = groupsInOrder
            .SkipWhile(g => g != firstAlbum.Group)
            .Skip(1)
            .FirstOrDefault();

        var nextAlbum = _viewModel.AlbumMatchItems.FirstOrDefault(x => x.Group == nextGroup);

        if (nextAlbum == null) return;

        RadGridViewAlbums.SelectedItem = nextAlbum;
        RadGridViewAlbums.ScrollIntoView(nextAlbum);
    }
}
