/*
 * Shows the play queue held by the play-queue business as a grid and sends every change to the
 * queue through that business. After each change it reads the whole queue back through Refresh, so
 * the grid never keeps an order of its own. Moves go through the page, which moves the selected
 * rows and calls back with their indexes; removal, shuffle and queueing act on the grid's selected
 * items. The grid and the page's callbacks are set after construction, so every use of them is
 * guarded against null. The column layout is read from and written to a JSON file chosen by the
 * docking state, and a flag blocks saves until a load has finished.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using Helium.App.Dialogs;
using Helium.App.Features.ContextMenuDesigner;
using Helium.App.Features.TagEditor;
using Helium.App.Helpers;
using Helium.App.Models.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Telerik.Windows.Controls;
using ZalreLia.Abstractions.Types;

namespace Helium.App.ViewModels
{
    /// <summary>
    /// The play queue page: the queued tracks as the play-queue business holds them, their order and removal. The page
    /// moves the selected rows itself (<see cref="IPlayqueuePage"/>) and hands the row indexes to
    /// <see cref="MoveItemsUp"/>/<see cref="MoveItemsDown"/>.
    /// </summary>
    public class PlayQueueVm : ViewModelBase
    {
        /// <summary>
        /// The page owns the grid selection. Move commands and menu moves call into it rather than
        /// into the business, and it calls back into MoveItemsUp or MoveItemsDown.
        /// </summary>
        private readonly IPlayqueuePage _page;
        private ObservableCollection<HeliumTrack> _tracks;
        /// <summary>
        /// Taken once from the global setting when the view model is built; later changes go
        /// through the property so that bindings are notified.
        /// </summary>
        private bool _genreIsSingleLine = HeliumGlobal.Instance.GenreIsSingleLine;
        /// <summary>
        /// False until the first LoadColumns finishes and while a layout is being applied;
        /// SaveColumns does nothing while it is false.
        /// </summary>
        private bool _columnsLoaded;

        /// <summary>
        /// An expression-bodied property, so each use asks the service locator again rather than
        /// holding one instance.
        /// </summary>
        private static IPlayQueueBusiness PlayQueueBusiness => ServiceLocator.Instance.PlayQueueBusiness;

        /// <summary>
        /// Assigned by the page after construction; commands, column methods and SelectedTracks
        /// check it for null and treat a null grid as having no selection.
        /// </summary>
        public RadGridView GridView { get; set; }

        public RelayCommand MoveUpCommand { get; }
        public RelayCommand MoveDownCommand { get; }
        public RelayCommand RemoveCommand { get; }
        public RelayCommand RemoveAllCommand { get; }
        public RelayCommand TeCommand { get; }
        public RelayCommand AteCommand { get; }
        public RelayCommand DefaultTagEditorCommand { get; }
        public RelayCommand SelectColumnsCommand { get; }
        public RelayCommand AutoSizeColumnsCommand { get; }

        /// <summary>
        /// The handler of the play queue's context menu (built from the play-queue menu file).
        /// </summary>
        public RelayCommand MenuActionCommand { get; }

        /// <summary>
        /// Set by the page: sizes the columns after the queue was read again, when the option asks for it.
        /// </summary>
        public Action AutoSizeAction { get; set; }

        /// <summary>Set by the page: scrolls the active track to the middle of the grid.</summary>
        public Action CenterActiveTrackAction { get; set; }

        /// <summary>Set by the page: shows or hides the grid's column filters.</summary>
        public Action ToggleColumnFiltersAction { get; set; }

        public PlayQueueVm(IPlayqueuePage page)
        {
            _page = page;
            // Moving needs at least two rows; with one row or none, both move commands are
            // disabled.
            MoveUpCommand = new RelayCommand(_ => _page.MoveSelectedUp(), () => Tracks != null && Tracks.Count > 1);
            MoveDownCommand = new RelayCommand(_ => _page.MoveSelectedDown(), () => Tracks != null && Tracks.Count > 1);
            // Enabled only when the grid is attached and has a selection, which RemoveExecute
            // relies on because it reads GridView without checking it.
            RemoveCommand = new RelayCommand(RemoveExecute, () => GridView != null && GridView.SelectedItems.Count > 0);
            RemoveAllCommand = new RelayCommand(_ =>
            {
                // Clears the queue in the business first, then rebuilds Tracks from it, so the
                // grid shows the now empty queue.
                PlayQueueBusiness.ClearPlayQueue();
                Refresh();
            }, () => Tracks != null && Tracks.Count > 0);
            // The three tag-editor commands do the same thing and share the same tool check; each
            // key in BindShortcuts is mapped to its own command.
            TeCommand = new RelayCommand(_ => StartTagEditor(), () => GeneralAppHelpers.CanStartTool(AccessToolTypes.EditTags, false));
            AteCommand = new RelayCommand(_ => StartTagEditor(), () => GeneralAppHelpers.CanStartTool(AccessToolTypes.EditTags, false));
            DefaultTagEditorCommand = new RelayCommand(_ => StartTagEditor(), () => GeneralAppHelpers.CanStartTool(AccessToolTypes.EditTags, false));
            SelectColumnsCommand = new RelayCommand(_ => SelectColumns());
            AutoSizeColumnsCommand = new RelayCommand(_ => AutoSizeColumns());
            MenuActionCommand = new RelayCommand(ExecuteMenuAction);
            // The first read happens before the page can set AutoSizeAction, so this read never
            // auto-sizes.
            Refresh();
        }

        public ObservableCollection<HeliumTrack> Tracks
        {
            get { return _tracks; }
            set { _tracks = value; OnPropertyChanged(() => Tracks); }
        }

        public bool GenreIsSingleLine
        {
            get { return _genreIsSingleLine; }
            set { _genreIsSingleLine = value; OnPropertyChanged(() => GenreIsSingleLine); }
        }

        /// <summary>Reads the queue again from the business.</summary>
        public void Refresh()
        {
            // Replaces the whole collection rather than editing it, so the grid binds to a fresh
            // copy of the business order and the change notice makes bindings read it again.
            Tracks = new ObservableCollection<HeliumTrack>(PlayQueueBusiness.GetPlayQueue());
            AutoSizeAction?.Invoke();
        }

        /// <summary>Takes the stored data of one track into the queue again.</summary>
        public void RefreshTrack(int detailId)
        {
            // The business updates the stored track, then the whole queue is read again, so every
            // row with that detail id changes together.
            PlayQueueBusiness.UpdateSpecificTrack(detailId);
            Refresh();
        }

        /// <summary>
        /// The indexes are grid row positions worked out by the page; they match business positions
        /// because Tracks is always a copy of the business order.
        /// </summary>
        public void MoveItemsUp(List<int> selectedIndexes)
        {
            PlayQueueBusiness.MoveItemsUp(selectedIndexes);
            Refresh();
        }

        public void MoveItemsDown(List<int> selectedIndexes)
        {
            PlayQueueBusiness.MoveItemsDown(selectedIndexes);
            Refresh();
        }

        /// <summary>Brings the queue in line with the library after tracks changed elsewhere.</summary>
        public async void AutoAdjustTracks()
        {
            // Control returns to the caller at the await; the grid is read again only after the
            // business has finished adjusting.
            await PlayQueueBusiness.AutoAdjustTracks();
            Refresh();
        }

        public async void SavePlayQueue()
        {
            // Callers return before the save completes and get no result or error back from it.
            await PlayQueueBusiness.SavePlayQueueAsync();
        }

        /// <summary>Shows a track's new play count and last-played time in the queue's rows.</summary>
        public void PlayCounterUpdated(int detailId, DateTime lastPlayed, int playCounter)
        {
            // Before the first Refresh there is no collection to update.
            if (Tracks == null) return;
            // A track can be queued more than once, so every row with the detail id is updated,
            // not just the first one.
            foreach (var track in Tracks.Where(t => t.DetailId == detailId))
            {
                track.PlayCounter = playCounter;
                track.LastPlayed = lastPlayed;
            }
            // The row objects were changed in place rather than replaced, so the grid is rebound
            // to show the new values.
            GridView?.Rebind();
        }

        /// <summary>
        /// The tag-editor keys (and the menu's tag editor) act on the selected rows.
        /// </summary>
        public void BindShortcuts(UIElement element)
        {
            // The mappings are attached to the element the page passes in, so the keys work only
            // while focus is within it.
            KeyMapper.MapCommandToKeys(element, new Dictionary<AvailableKeyCommands, RelayCommand>
            {
                { AvailableKeyCommands.TagEditor, TeCommand },
                { AvailableKeyCommands.AdvancedTagEditor, AteCommand },
                { AvailableKeyCommands.DefaultTagEditor, DefaultTagEditorCommand }
            });
        }

        /// <summary>
        /// The docked and undocked play queue keep separate column layouts.
        /// </summary>
        private static string ActiveColumnFile => HeliumGlobal.Instance.PlayQueueIsDocked
            ? TalrofenHelpers.PlayqueueColumnsDockedFile
            : TalrofenHelpers.PlayqueueColumnsFile;

        /// <summary>
        /// A missing file, or any read or parse failure, leaves the layout declared in XAML unchanged.
        /// The layout is saved only once it is loaded: the width changes raised while it is applied
        /// would write a half-applied layout (columns still to be hidden as visible).
        /// </summary>
        public void LoadColumns()
        {
            // Cleared first so that width changes raised while SetColumns applies the layout are
            // not written back as a partial layout.
            _columnsLoaded = false;
            try
            {
                // An early return still runs the finally block, so saving is turned on even when
                // there is no layout file.
                if (GridView == null || !File.Exists(ActiveColumnFile)) return;
                // The file holds the JSON list of ColumnItem that SaveColumns writes for the same
                // docking state.
                var cols = JsonSerializer.Deserialize<List<ColumnItem>>(File.ReadAllText(ActiveColumnFile));
                ColumnHelpers.SetColumns(cols, GridView, true);
            }
            catch (Exception ex)
            {
                // Only the message is logged; the grid keeps whatever columns were applied before
                // the failure.
                ServiceLocator.Instance.Log.Warning($"PlayQueueVm.LoadColumns: {ex.Message}");
            }
            finally
            {
                // Runs after success, a missing file or a failure alike, so later width changes
                // are always saved.
                _columnsLoaded = true;
            }
        }

        /// <summary>
        /// Runs on every column reorder and width change, writing the whole layout to the file for the
        /// current docking state.
        /// </summary>
        public void SaveColumns()
        {
            // Nothing is written before the grid is attached or before a load has finished.
            if (GridView == null || !_columnsLoaded) return;
            var cols = ColumnHelpers.GetColumns(GridView, true);
            // The list read from the grid is reindexed before it is serialized, and the whole file
            // is rewritten on every call.
            ColumnHelpers.ReindexColumns(cols);
            File.WriteAllText(ActiveColumnFile, JsonSerializer.Serialize(cols));
        }

        /// <summary>
        /// Persists the current widths and order first, so cancelling the dialog still leaves the file
        /// matching the grid.
        /// </summary>
        private void SelectColumns()
        {
            if (GridView == null) return;
            SaveColumns();
            var dialog = new SelectColumns();
            // The dialog starts from the grid's current columns.
            dialog.Populate(ColumnHelpers.GetColumns(GridView, true));
            dialog.ShowDialog();
            // DialogResult is a nullable bool, and only an explicit true applies the choice;
            // closing the window any other way leaves the grid as it is.
            if (dialog.DialogResult == true)
            {
                // Applied without the third argument that LoadColumns passes, then saved so the
                // file follows the new choice.
                ColumnHelpers.SetColumns(dialog.GetResult(), GridView);
                SaveColumns();
            }
        }

        private void AutoSizeColumns()
        {
            if (GridView == null) return;
            foreach (var column in GridView.Columns)
            {
                // Auto sizes each column to its content; the new widths are then saved like any
                // other width change.
                column.Width = System.Windows.Controls.DataGridLength.Auto;
            }
            SaveColumns();
        }

        /// <summary>
        /// Builds a new list on each read, so a loop over it is not affected by later selection
        /// changes; with no grid it is an empty list.
        /// </summary>
        private List<HeliumTrack> SelectedTracks =>
            GridView == null ? new List<HeliumTrack>() : GridView.SelectedItems.Cast<HeliumTrack>().ToList();

        private void StartTagEditor()
        {
            // The file list is built from the selection; with nothing selected, no editor opens.
            var files = new IMFileList();
            files.Assign(SelectedTracks);
            if (files.FileList.Count == 0) return;
            NewTagEditorWindow.StartTagEditor(files);
        }

        /// <summary>
        /// The play-queue menu's actions on the selected rows; rating, favourite, release type, add to playlist, browse and
        /// properties do what the track list's menu does, with the same helpers.
        /// </summary>
        private async void ExecuteMenuAction(object parameter)
        {
            // Only MenuCommandArgs are handled; any other parameter, and any action not listed
            // below, does nothing.
            if (parameter is not MenuCommandArgs args) return;
            switch (args.Action)
            {
                case CustomContextMenuItemAction.SetRating:
                    // A value that is not an int skips the rating change.
                    if (args.Value is int rating) await SetRatingAsync(rating);
                    break;
                case CustomContextMenuItemAction.SetReleaseType:
                    // Party mode must be unlocked first; the int is narrowed to a byte before the
                    // cast to ReleaseTypes.
                    if (args.Value is int releaseType && GeneralAppHelpers.UnlockPartymode())
                        await GeneralAppHelpers.SetReleaseType((ReleaseTypes)(byte)releaseType, SelectedTracks.ToIMFileList());
                    break;
                case CustomContextMenuItemAction.SetFavourite:
                    // A missing or non-bool value sets the favourite; only an explicit false
                    // clears it.
                    await SetFavouriteAsync(args.Value is not bool fav || fav);
                    break;
                case CustomContextMenuItemAction.AddToPlaylist:
                    await AddToPlaylistAsync();
                    break;
                case CustomContextMenuItemAction.BrowseArtistInMusicExplorer:
                    // The browse actions use only the first selected track, and with no selection
                    // they receive null.
                    await GeneralAppHelpers.BrowseArtistInMusicExplorer(SelectedTracks.FirstOrDefault());
                    break;
                case CustomContextMenuItemAction.BrowseArtistInArtistView:
                    await GeneralAppHelpers.BrowseArtistInArtistView(SelectedTracks.FirstOrDefault());
                    break;
                case CustomContextMenuItemAction.BrowseArtistInSearch:
                    await GeneralAppHelpers.BrowseArtistInSearch(SelectedTracks.FirstOrDefault());
                    break;
                case CustomContextMenuItemAction.BrowseAlbumInMusicExplorer:
                    await GeneralAppHelpers.BrowseAlbumInMusicExplorer(SelectedTracks.FirstOrDefault());
                    break;
                case CustomContextMenuItemAction.BrowseAlbumInAlbumView:
                    await GeneralAppHelpers.BrowseAlbumInAlbumView(SelectedTracks.FirstOrDefault());
                    break;
                case CustomContextMenuItemAction.BrowseAlbumInSearch:
                    await GeneralAppHelpers.BrowseAlbumInSearch(SelectedTracks.FirstOrDefault());
                    break;
                case CustomContextMenuItemAction.BrowseTitleInMusicExplorer:
                    await GeneralAppHelpers.BrowseTitleInMusicExplorer(SelectedTracks.FirstOrDefault());
                    break;
                case CustomContextMenuItemAction.BrowseTitleInSearch:
                    await GeneralAppHelpers.BrowseTitleInSearch(SelectedTracks.FirstOrDefault());
                    break;
                case CustomContextMenuItemAction.BrowseGenreInMusicExplorer:
                    await GeneralAppHelpers.BrowseGenreInMusicExplorer(SelectedTracks.FirstOrDefault());
                    break;
                case CustomContextMenuItemAction.BrowseGenreInGenreView:
                    await GeneralAppHelpers.BrowseGenreInGenreView(SelectedTracks.FirstOrDefault());
                    break;
                case CustomContextMenuItemAction.BrowseYearInMusicExplorer:
                    await GeneralAppHelpers.BrowseYearInMusicExplorer(SelectedTracks.FirstOrDefault());
                    break;
                case CustomContextMenuItemAction.BrowseYearInYearView:
                    await GeneralAppHelpers.BrowseYearInYearView(SelectedTracks.FirstOrDefault());
                    break;
                case CustomContextMenuItemAction.BrowseLabelInMusicExplorer:
                    await GeneralAppHelpers.BrowseLabelInMusicExplorer(SelectedTracks.FirstOrDefault());
                    break;
                case CustomContextMenuItemAction.BrowseLabelInLabelView:
                    await GeneralAppHelpers.BrowseLabelInLabelView(SelectedTracks.FirstOrDefault());
                    break;
                case CustomContextMenuItemAction.BrowseFolderInMusicExplorer:
                    await GeneralAppHelpers.BrowseFolderInMusicExplorer(SelectedTracks.FirstOrDefault());
                    break;
                case CustomContextMenuItemAction.BrowseFolderInWindowsExplorer:
                    GeneralAppHelpers.BrowseFolderInWindowsExplorer(SelectedTracks.FirstOrDefault());
                    break;
                case CustomContextMenuItemAction.EditTags:
                case CustomContextMenuItemAction.TagEditor:
                case CustomContextMenuItemAction.AdvancedTagEditor:
                    StartTagEditor();
                    break;
                case CustomContextMenuItemAction.Remove:
                    // Checked first because RemoveExecute reads GridView.SelectedItems directly.
                    if (RemoveCommand.CanExecute(null)) RemoveCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.RemoveAll:
                    RemoveAllCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.MoveUp:
                    // The page works out the row indexes and calls back into MoveItemsUp or
                    // MoveItemsDown.
                    _page.MoveSelectedUp();
                    break;
                case CustomContextMenuItemAction.MoveDown:
                    _page.MoveSelectedDown();
                    break;
                case CustomContextMenuItemAction.Shuffle:
                    // Shuffle and the two queue actions change the business queue; the grid
                    // follows by reading it again.
                    PlayQueueBusiness.Shuffle();
                    Refresh();
                    break;
                case CustomContextMenuItemAction.QueueNext:
                    // The selected tracks are queued again right after the current one or at the
                    // end, and Refresh shows the new order.
                    PlayQueueBusiness.EnqueueNext(SelectedTracks);
                    Refresh();
                    break;
                case CustomContextMenuItemAction.QueueLast:
                    PlayQueueBusiness.EnqueueLast(SelectedTracks);
                    Refresh();
                    break;
                case CustomContextMenuItemAction.SelectColumns:
                    SelectColumns();
                    break;
                case CustomContextMenuItemAction.AutosizeColumns:
                    AutoSizeColumns();
                    break;
                case CustomContextMenuItemAction.CenterActiveTrack:
                    // These actions are set by the page, so while they are unset the menu item
                    // does nothing.
                    CenterActiveTrackAction?.Invoke();
                    break;
                case CustomContextMenuItemAction.ToggleColumnFilters:
                    ToggleColumnFiltersAction?.Invoke();
                    break;
                case CustomContextMenuItemAction.Properties:
                    await ShowPropertiesAsync();
                    break;
                case CustomContextMenuItemAction.CustomizeContextMenu:
                    ContextMenuBuilderUserControl.ShowContextMenuBuilderDialog(ContextMenuTypes.Playqueue);
                    break;
            }
        }

        private async Task SetRatingAsync(int rating)
        {
            // The menu hands half stars (0-10); the library holds 0-255.
            rating = TalrofenHelpers.UpsizeRating(rating);
            // Each track is stored through the track-view business before its row changes, so a
            // row never shows a rating that was not written.
            foreach (var track in SelectedTracks)
            {
                // Awaited one track at a time; if a call throws, the loop stops and the tracks
                // before it stay written.
                await ServiceLocator.Instance.TrackViewBusiness.UpdateRatingForTrack(track, rating);
                track.Rating = rating;
            }
            GridView?.Rebind();
        }

        private async Task SetFavouriteAsync(bool isFavourite)
        {
            // Nothing changes while party mode stays locked.
            if (!GeneralAppHelpers.UnlockPartymode()) return;
            foreach (var track in SelectedTracks)
            {
                var (updateOk, errorMessage) = await ServiceLocator.Instance.TrackViewBusiness.SetFavouriteAsync(track.DetailId, isFavourite);
                // A failed update is logged and its row is left unchanged; the remaining tracks
                // are still tried.
                if (!updateOk)
                {
                    ServiceLocator.Instance.Log.Warning("Could not set favourite: " + errorMessage);
                    continue;
                }
                track.IsFavourite = isFavourite;
            }
            GridView?.Rebind();
        }

        private async Task AddToPlaylistAsync()
        {
            // Adding tracks also needs party mode unlocked.
            if (!GeneralAppHelpers.UnlockPartymode()) return;
            var tracks = SelectedTracks;
            // No playlist picker opens without a selection; a cancelled pick returns null and adds
            // nothing.
            if (tracks.Count == 0) return;
            var playlist = SelectPlaylistWindow.SelectPlaylist();
            if (playlist == null) return;
            await ServiceLocator.Instance.PlaylistBusiness.AddTracksToPlaylistAsync(playlist.PlaylistId, tracks);
            // Other views learn of the new tracks from this event, which is published only after
            // the tracks were added.
            await ServiceLocator.Instance.EventAggregator.PublishAsync(new PlaylistChangedEvent { PlaylistId = playlist.PlaylistId });
        }

        /// <summary>Opens the file properties dialog on the selected tracks whose files exist.</summary>
        private async Task ShowPropertiesAsync()
        {
            // Tracks whose files are missing from disk are left out, and if none are left no
            // dialog opens.
            var tracks = SelectedTracks.Where(t => File.Exists(t.FullFilename)).ToList();
            if (tracks.Count == 0) return;
            var window = new Helium.App.Features.Properties.FilePropertiesDialog();
            // The dialog is set up with the tracks before ShowDialog, which blocks until it
            // closes.
            await window.InitializeToolAsync(tracks);
            window.ShowDialog();
        }

        private void RemoveExecute(object param)
        {
            // Copied into a list before DeleteTracks, and Refresh then replaces Tracks with the
            // queue that remains.
            var selected = GridView.SelectedItems.Cast<HeliumTrack>().ToList();
            PlayQueueBusiness.DeleteTracks(selected);
            Refresh();
        }
    }
}
