/*
 * Lists the playlists and playlist folders held by the playlist business, either one folder level
 * at a time or, with a filter, the matching playlists of every folder. It also feeds the chosen
 * playlist's tracks to the page's track view. Playlists and _folders hold the whole tree and
 * UpdateActualView builds Items from them, so after a change PopulateAsync has to run before
 * UpdateActualView. Order edits in the track view are kept per playlist id by QueuePlaylistChange
 * and written by SavePlaylistChanges. Creating, renaming and deleting go through the data layer
 * and announce the change with an event rather than updating these lists directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Dal.Interfaces;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels
{
    /// <summary>
    /// The playlist page: the playlists and folders of the current folder as the playlist business holds them, the
    /// tracks of the selected playlist in the page's track view, and the edits made there, queued per playlist until
    /// they are saved.
    /// </summary>
    public class PlaylistsVm : ViewModelBase
    {
        /// <summary>
        /// The page whose SelectedItem the remove and rename commands act on.
        /// </summary>
        private readonly IPlaylistPage _page;
        /// <summary>
        /// Holds the shown playlist, its tracks and the dirty flag that QueuePlaylistChange reads.
        /// </summary>
        private readonly IPlaylistTrackView _trackView;
        /// <summary>
        /// Every folder at every level; each names its parent, and 0 is the top level.
        /// </summary>
        private List<HeliumPlaylistFolder> _folders = new List<HeliumPlaylistFolder>();
        private ObservableCollection<object> _items = new ObservableCollection<object>();
        /// <summary>
        /// Maps a playlist id to its full track order (detail id and added date) waiting to be
        /// written; a later edit of the same playlist replaces its entry.
        /// </summary>
        private readonly Dictionary<int, List<IdAddedDateHolder>> _queuedChanges = new Dictionary<int, List<IdAddedDateHolder>>();
        /// <summary>
        /// 0 is the top level, which gets no parent entry in Items.
        /// </summary>
        private int _folderId;
        private bool _hasQueuedChanges;

        private static IPlaylistBusiness PlaylistBusiness => ServiceLocator.Instance.PlaylistBusiness;
        /// <summary>
        /// Resolved from the service locator on every use.
        /// </summary>
        private static IPlaylistDal PlaylistDal => ServiceLocator.Instance.Resolve<IPlaylistDal>();

        /// <summary>
        /// Set by the page; called after counts or names change so the list is redrawn.
        /// </summary>
        public Action RefreshPlaylistAction { get; set; }
        public Action ForceRefreshTracksAction { get; set; }

        public RelayCommand PlayCommand { get; }
        public RelayCommand EnqueueNextCommand { get; }
        public RelayCommand EnqueueLastCommand { get; }
        public RelayCommand NewPlaylistCommand { get; }
        public RelayCommand NewFolderCommand { get; }
        public RelayCommand RemoveItemCommand { get; }
        public RelayCommand RenameCommand { get; }
        public RelayCommand ImportPlaylistsCommand { get; }
        public RelayCommand ExportPlaylistsCommand { get; }
        public RelayCommand ImportPlaylistsSpotifyCommand { get; }

        public PlaylistsVm(IPlaylistPage page, IPlaylistTrackView trackView, string filterString = "")
        {
            _page = page;
            _trackView = trackView;
            FilterString = filterString ?? string.Empty;

            // Play, queue next and queue last act on every track in the track view, not on a
            // selection, and are disabled when it has none.
            PlayCommand = new RelayCommand(_ => GeneralAppHelpers.PlayTracks(_trackView.Tracks), HasTracks);
            EnqueueNextCommand = new RelayCommand(_ => GeneralAppHelpers.PlayTracksNext(_trackView.Tracks), HasTracks);
            EnqueueLastCommand = new RelayCommand(_ => GeneralAppHelpers.PlayTracksLast(_trackView.Tracks), HasTracks);
            NewPlaylistCommand = new RelayCommand(async _ =>
            {
                // NewPlaylist returns false when nothing was created, and the lists are then left
                // alone.
                if (!GeneralAppHelpers.NewPlaylist(_folderId))
                    return;
                await PopulateAsync();
                UpdateActualView();
            });
            NewFolderCommand = new RelayCommand(async _ => await NewFolderAsync());
            // Enabled only for a playlist or folder, so the parent entry and an empty selection
            // disable remove and rename.
            RemoveItemCommand = new RelayCommand(async _ => await RemoveItemAsync(), () => _page.SelectedItem is HeliumPlaylist || _page.SelectedItem is HeliumPlaylistFolder);
            RenameCommand = new RelayCommand(_ => Rename(), () => _page.SelectedItem is HeliumPlaylist || _page.SelectedItem is HeliumPlaylistFolder);
            ImportPlaylistsCommand = new RelayCommand(async _ => await ImportPlaylistsAsync());
            // Export needs at least one playlist in any folder.
            ExportPlaylistsCommand = new RelayCommand(async _ => await ExportPlaylistsAsync(), () => Playlists.Count > 0);
            ImportPlaylistsSpotifyCommand = new RelayCommand(async _ =>
            {
                // The lists are read again once the Spotify import returns, whatever it imported.
                Helium.App.Features.SpotifyImport.ImportFromSpotifyDialog.ImportFromSpotify();
                await PopulateAsync();
                UpdateActualView();
            });
        }

        private bool HasTracks() => _trackView.Tracks != null && _trackView.Tracks.Count > 0;

        /// <summary>All playlists of the user, of every folder.</summary>
        public List<HeliumPlaylist> Playlists { get; private set; } = new List<HeliumPlaylist>();

        /// <summary>What the list shows: the parent entry, the folders and playlists of <see cref="FolderId"/>.</summary>
        public ObservableCollection<object> Items
        {
            get { return _items; }
            set { _items = value; OnPropertyChanged(() => Items); }
        }

        /// <summary>
        /// Counts playlists only, so folders without any playlists still give false.
        /// </summary>
        public bool HasItems => Playlists.Count > 0;

        public object SelectedItem { get; set; }

        public string FilterString { get; set; }

        /// <summary>The folder shown; setting it shows that folder's contents.</summary>
        public int FolderId
        {
            get { return _folderId; }
            // Setting it rebuilds Items at once but raises no change notice for FolderId itself.
            set { _folderId = value; UpdateActualView(); }
        }

        public bool HasQueuedChanges
        {
            get { return _hasQueuedChanges; }
            set { _hasQueuedChanges = value; OnPropertyChanged(() => HasQueuedChanges); }
        }

        /// <summary>Reads the playlists and folders again from the business.</summary>
        public async Task PopulateAsync()
        {
            // Both lists are replaced rather than merged; Items is not rebuilt here, so callers
            // follow with UpdateActualView.
            Playlists = await PlaylistBusiness.GetPlaylistsAsync();
            _folders = await PlaylistBusiness.GetPlaylistFoldersAsync();
        }

        /// <summary>
        /// Fills <see cref="Items"/>: with a filter, the matching playlists of all folders; else the current folder.
        /// </summary>
        public void UpdateActualView()
        {
            var items = new List<object>();
            // With a filter, folders and the parent entry are not listed. Only playlist names are
            // matched, as case-insensitive substrings: "rock" matches "Hard Rock", and playlists
            // with no name never match.
            if (!string.IsNullOrEmpty(FilterString))
            {
                items.AddRange(Playlists.Where(x => x.Name != null && x.Name.IndexOf(FilterString, StringComparison.OrdinalIgnoreCase) >= 0)
                    .OrderBy(x => x.Name));
            }
            else
            {
                // Below the top level a parent entry comes first and points to the current
                // folder's parent; if the current folder is not in _folders, it points to the top.
                if (_folderId != 0)
                {
                    var current = _folders.FirstOrDefault(x => x.FolderId == _folderId);
                    items.Add(new HeliumPlaylistParentFolder { ParentFolderId = current?.ParentFolderId ?? 0 });
                }
                // Folders come first, sorted by name, followed by the playlists sorted by name.
                items.AddRange(_folders.Where(x => x.ParentFolderId == _folderId).OrderBy(x => x.FolderName));
                items.AddRange(Playlists.Where(x => x.FolderId == _folderId).OrderBy(x => x.Name));
            }
            // A new collection is built each time, so bindings see the whole list replaced.
            Items = new ObservableCollection<object>(items);
        }

        public void RefreshWithFilter()
        {
            // Reads FilterString, which the caller sets beforehand.
            UpdateActualView();
        }

        public void GoUp()
        {
            var current = _folders.FirstOrDefault(x => x.FolderId == _folderId);
            // Goes through the FolderId setter, so Items is rebuilt; from an unknown folder it
            // returns to the top.
            FolderId = current?.ParentFolderId ?? 0;
        }

        public void ClearTracks()
        {
            _trackView.ClearTracksPlaylist();
        }

        public async Task UpdateTracksAsync(HeliumPlaylist playlist)
        {
            await _trackView.UpdateTracksFromPlaylistAsync(playlist);
        }

        /// <summary>
        /// Keeps the edited track order of the playlist shown so far (the track view is dirty), to be saved by
        /// <see cref="SavePlaylistChanges"/>.
        /// </summary>
        public void QueuePlaylistChange()
        {
            var playlist = _trackView.SelectedPlaylist;
            // Only the playlist the track view shows is queued, and only when it was edited.
            if (playlist == null || !_trackView.IsDirty || _trackView.Tracks == null)
                return;

            // The whole order is stored, not the single edit. For example, after the third of five
            // tracks is dragged to the top, all five entries are kept in their new order with
            // their added dates.
            _queuedChanges[playlist.PlaylistId] = _trackView.Tracks
                .Select(x => new IdAddedDateHolder { Id = x.DetailId, Added = x.Added })
                .ToList();
            // Clearing the flag means a second call without new edits queues nothing more.
            _trackView.IsDirty = false;
            HasQueuedChanges = true;
        }

        /// <summary>Writes the queued playlists; with <paramref name="refresh"/> the shown tracks are read again.</summary>
        public void SavePlaylistChanges(bool refresh)
        {
            foreach (var change in _queuedChanges)
            {
                // Each playlist is written through the data layer and its count set from the
                // queued list; five queued entries give Count 5.
                PlaylistDal.UpdatePlaylistWithFallback(change.Key, change.Value);
                var playlist = Playlists.FirstOrDefault(x => x.PlaylistId == change.Key);
                if (playlist != null)
                    playlist.Count = change.Value.Count;
            }
            // Reached only after every write; if a write throws, the queue is kept as it was.
            _queuedChanges.Clear();
            HasQueuedChanges = false;
            // The list is always redrawn; the tracks are read again only when refresh is true.
            RefreshPlaylistAction?.Invoke();
            if (refresh)
                ForceRefreshTracksAction?.Invoke();
        }

        /// <summary>Sets the count of the playlist shown from the track view.</summary>
        public void UpdateDefaultPlaylistCounter()
        {
            var playlist = _trackView.SelectedPlaylist;
            if (playlist == null || _trackView.Tracks == null)
                return;
            // The count is the number of rows in the track view, unsaved edits included.
            UpdateCountForPlaylist(playlist.PlaylistId, _trackView.Tracks.Count);
        }

        public void UpdateCountForPlaylist(int playlistId, int count)
        {
            var playlist = Playlists.FirstOrDefault(x => x.PlaylistId == playlistId);
            // An id that is not in Playlists is ignored.
            if (playlist == null)
                return;
            playlist.Count = count;
            RefreshPlaylistAction?.Invoke();
        }

        /// <summary>Reads one playlist again (count, lock) after its tracks changed elsewhere.</summary>
        public async Task UpdatePlaylistAsync(int playlistId)
        {
            var stored = await PlaylistBusiness.GetPlaylistByIdAsync(playlistId);
            var playlist = Playlists.FirstOrDefault(x => x.PlaylistId == playlistId);
            // If either the stored or the listed playlist is missing, nothing changes; otherwise
            // name, count and lock are copied onto the listed object.
            if (stored == null || playlist == null)
                return;
            playlist.Name = stored.Name;
            playlist.Count = stored.Count;
            playlist.IsLocked = stored.IsLocked;
            RefreshPlaylistAction?.Invoke();
        }

        public void UpdatePlaylistsAfterPlaylistRename(int playlistId, string name)
        {
            var playlist = Playlists.FirstOrDefault(x => x.PlaylistId == playlistId);
            if (playlist != null)
                playlist.Name = name;
            // Items is rebuilt so the new name is sorted into its place.
            UpdateActualView();
        }

        public void UpdateFoldersAfterFolderRename(int folderId, string name)
        {
            var folder = _folders.FirstOrDefault(x => x.FolderId == folderId);
            if (folder != null)
                folder.FolderName = name;
            // Items is rebuilt so the renamed folder is sorted into its place.
            UpdateActualView();
        }

        public async Task RefreshAfterFolderCreatedAsync()
        {
            // Only folders are read again, since creating a folder leaves the playlists unchanged.
            _folders = await PlaylistBusiness.GetPlaylistFoldersAsync();
            UpdateActualView();
        }

        /// <summary>A deleted folder takes its playlists with it; the view returns to the top when its folder is gone.</summary>
        public async Task RefreshFoldersAfterFolderDeleteAsync()
        {
            await PopulateAsync();
            // If the folder being shown no longer exists, the view falls back to the top; the
            // field is set directly, so Items is rebuilt only once, below.
            if (_folderId != 0 && _folders.All(x => x.FolderId != _folderId))
                _folderId = 0;
            UpdateActualView();
        }

        private async Task NewFolderAsync()
        {
            // The names already in the current folder are passed to the dialog so it can check the
            // new name against them.
            var window = new RenameWindow
            {
                RenameMode = RenameMode.New,
                ExistingNames = await PlaylistDal.GetFoldersInFolderAsync(_folderId)
            };
            // A cancelled dialog or a blank name creates nothing; the name is trimmed before it is
            // stored.
            if (window.ShowDialog() != true || string.IsNullOrWhiteSpace(window.TextBox.Text))
                return;
            PlaylistDal.CreateFolder(window.TextBox.Text.Trim(), _folderId);
            // Nothing is read again here; the new folder appears once
            // RefreshAfterFolderCreatedAsync or PopulateAsync runs.
            await ServiceLocator.Instance.EventAggregator.PublishAsync(new PlaylistFolderCreatedEvent());
        }

        private void Rename()
        {
            var window = new RenameWindow { RenameMode = RenameMode.Rename };
            // A parent entry or an empty selection matches neither case, so the window is never
            // shown.
            switch (_page.SelectedItem)
            {
                case HeliumPlaylist playlist:
                    // The names checked are those of the playlists in the same folder.
                    window.ExistingNames = Playlists.Where(x => x.FolderId == playlist.FolderId).Select(x => x.Name).ToList();
                    window.TextBox.Text = playlist.Name;
                    if (window.ShowDialog() != true || string.IsNullOrWhiteSpace(window.TextBox.Text))
                        return;
                    PlaylistDal.RenamePlaylist(playlist.PlaylistId, window.TextBox.Text.Trim());
                    // This view's lists are not changed here; UpdatePlaylistsAfterPlaylistRename
                    // takes in the new name.
                    ServiceLocator.Instance.EventAggregator.Publish(new PlaylistRenamedEvent { PlaylistId = playlist.PlaylistId, Name = window.TextBox.Text.Trim() });
                    break;
                case HeliumPlaylistFolder folder:
                    // The names checked are those of the sibling folders under the same parent.
                    window.ExistingNames = _folders.Where(x => x.ParentFolderId == folder.ParentFolderId).Select(x => x.FolderName).ToList();
                    window.TextBox.Text = folder.FolderName;
                    if (window.ShowDialog() != true || string.IsNullOrWhiteSpace(window.TextBox.Text))
                        return;
                    PlaylistDal.RenamePlaylistFolder(folder.FolderId, window.TextBox.Text.Trim());
                    ServiceLocator.Instance.EventAggregator.Publish(new PlaylistFolderRenamedEvent { PlaylistFolderId = folder.FolderId, Name = window.TextBox.Text.Trim() });
                    break;
            }
        }

        /// <summary>
        /// Each M3U/M3U8/PLS file the user picks becomes a playlist of the folder shown, named after the file, with the
        /// library tracks of its entries (entries relative to the playlist's folder are read from there, as the
        /// exporters write them); what was found is shown per playlist.
        /// </summary>
        private async Task ImportPlaylistsAsync()
        {
            // Several files can be picked; a cancelled dialog changes nothing.
            if (!GeneralToolHelpers.OpenFileDialogNewMulti(out var files, "Playlists|*.m3u;*.m3u8;*.pls", string.Empty, ".m3u"))
                return;

            var results = new List<Helium.App.Features.ImportPlaylists.PlaylistImportResult>();
            foreach (var file in files)
            {
                List<string> entries;
                // The extension is compared without regard to case; any picked file that is not
                // .pls is read as M3U.
                if (Path.GetExtension(file).Equals(".pls", StringComparison.OrdinalIgnoreCase))
                {
                    var pls = new Helium.App.Classes.PlsPlaylistReader();
                    pls.LoadPlaylist(file);
                    entries = pls.Files;
                }
                else
                {
                    var m3u = new Helium.App.Classes.M3UPlaylistReader();
                    m3u.LoadPlaylist(file);
                    entries = m3u.Files;
                }

                var folder = Path.GetDirectoryName(file);
                // Blank entries and entries containing "://" are dropped; the rest make up the
                // total shown in the summary.
                var local = entries.Select(x => x.Trim()).Where(x => x.Length > 0 && !x.Contains("://")).ToList();
                // Relative entries are resolved against the playlist file's folder and absolute
                // ones are kept, so "music\a.mp3" in "D:\lists\x.m3u" becomes
                // "D:\lists\music\a.mp3". Ids of 0 or below mean no library track and are dropped.
                var detailIds = local.Select(x => ServiceLocator.Instance.TrackViewBusiness.GetDetailIdByFilename(Path.GetFullPath(x, folder)))
                    .Where(x => x > 0).ToList();
                var name = Path.GetFileNameWithoutExtension(file);
                // A playlist is created even when no entry matched; it is named after the file
                // without its extension.
                var playlistId = PlaylistBusiness.CreatePlaylist(name, _folderId);
                PlaylistBusiness.AddTracksFromDetailIds(playlistId, detailIds);
                // For example, 8 of 10 local entries found appears as "name: 8 / 10" in the
                // summary.
                results.Add(new Helium.App.Features.ImportPlaylists.PlaylistImportResult(name, detailIds.Count, local.Count));
            }

            // The lists are read again once, after all files have been imported.
            await PopulateAsync();
            UpdateActualView();
            MessageBoxWindow.ShowMessage(string.Join(Environment.NewLine, results.Select(x => $"{x.Name}: {x.Matched} / {x.Total}")));
        }

        /// <summary>All playlists, in their folders, with their tracks, into one Rekordbox XML file.</summary>
        private async Task ExportPlaylistsAsync()
        {
            if (!GeneralToolHelpers.SaveFileDialogNew(out var file, string.Empty, string.Empty, "Rekordbox XML files|*.xml", ".xml"))
                return;

            var items = new List<Helium.App.Classes.RekordboxPlaylistItem>();
            // Every playlist is exported, not only the ones shown, and its tracks are fetched one
            // playlist at a time.
            foreach (var playlist in Playlists)
                items.Add(new Helium.App.Classes.RekordboxPlaylistItem
                {
                    PlaylistName = playlist.Name,
                    FolderId = playlist.FolderId,
                    Tracks = await PlaylistBusiness.GetTracksForPlaylistAsync(playlist.PlaylistId)
                });
            // The folders are passed along with each item's FolderId so the exporter can place the
            // playlists in their folders.
            new Helium.App.Classes.RekordboxXmlExporter().ExportPlaylists(file, items, _folders);
        }

        private async Task RemoveItemAsync()
        {
            switch (_page.SelectedItem)
            {
                case HeliumPlaylist playlist:
                    PlaylistDal.DeletePlaylist(playlist.PlaylistId);
                    // Queued edits of the deleted playlist are dropped so a later save does not
                    // write them.
                    _queuedChanges.Remove(playlist.PlaylistId);
                    HasQueuedChanges = _queuedChanges.Count > 0;
                    // The track view is cleared so it no longer shows the deleted playlist.
                    ClearTracks();
                    await ServiceLocator.Instance.EventAggregator.PublishAsync(new PlaylistDeletedEvent { PlaylistId = playlist.PlaylistId });
                    break;
                case HeliumPlaylistFolder folder:
                    // Nothing is read again here; RefreshFoldersAfterFolderDeleteAsync is the
                    // method that rereads once a folder is gone.
                    await PlaylistDal.DeleteFolderAsync(folder.FolderId);
                    await ServiceLocator.Instance.EventAggregator.PublishAsync(new PlaylistFolderDeletedEvent());
                    break;
            }
        }
    }
}
