/*
 * Drives the smart playlist browser. PopulateAsync or Populate loads every smart playlist and
 * folder into memory, and UpdateActualView builds Items from them. Items holds the current
 * folder's contents, or a flat name search across all folders when FilterString is set.
 * SmpFolderId is the navigation state, and setting it rebuilds the view at once. Choosing a
 * playlist hands its stored query to the track view, which owns the tracks the play and enqueue
 * commands act on. Creating a folder or playlist goes through a naming dialog and then reloads
 * everything.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Dal.Interfaces;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels
{
    /// <summary>
    /// The smart playlists of the playlist page: smart playlists and their folders as the playlist business holds
    /// them; a selected smart playlist's stored query is handed to the track view, which runs it.
    /// </summary>
    public class SmpVm : ViewModelBase
    {
        private readonly IPlaylistPage _page;
        private readonly IPlaylistTrackView _trackView;
        /// <summary>
        /// In-memory copies of every smart playlist and folder; the view is built only from these,
        /// so they must be reloaded after any change to the store.
        /// </summary>
        private List<HeliumPlaylist> _smartPlaylists = new List<HeliumPlaylist>();
        private List<HeliumPlaylistFolder> _folders = new List<HeliumPlaylistFolder>();
        private ObservableCollection<object> _items = new ObservableCollection<object>();
        /// <summary>
        /// Id of the folder being shown; zero is the top level.
        /// </summary>
        private int _smpFolderId;

        private static IPlaylistBusiness PlaylistBusiness => ServiceLocator.Instance.PlaylistBusiness;
        private static IPlaylistDal PlaylistDal => ServiceLocator.Instance.Resolve<IPlaylistDal>();

        public Action RefreshPlaylistAction { get; set; }

        public RelayCommand PlayCommand { get; }
        public RelayCommand EnqueueNextCommand { get; }
        public RelayCommand EnqueueLastCommand { get; }
        public RelayCommand NewFolderCommand { get; }
        public RelayCommand NewSmartPlaylistCommand { get; }

        public SmpVm(IPlaylistPage page, IPlaylistTrackView trackView)
        {
            _page = page;
            _trackView = trackView;
            // The play commands read the track view's tracks at the moment they run, and are
            // enabled only while it holds at least one track.
            PlayCommand = new RelayCommand(_ => GeneralAppHelpers.PlayTracks(_trackView.Tracks), HasTracks);
            EnqueueNextCommand = new RelayCommand(_ => GeneralAppHelpers.PlayTracksNext(_trackView.Tracks), HasTracks);
            EnqueueLastCommand = new RelayCommand(_ => GeneralAppHelpers.PlayTracksLast(_trackView.Tracks), HasTracks);
            NewFolderCommand = new RelayCommand(async _ => await NewFolderAsync());
            NewSmartPlaylistCommand = new RelayCommand(async _ => await NewSmartPlaylistAsync());
        }

        private bool HasTracks() => _trackView.Tracks != null && _trackView.Tracks.Count > 0;

        /// <summary>True until the smart playlists are first read, and again after a change the page must show.</summary>
        public bool NeedsRefresh { get; set; } = true;

        public object SelectedSmpItem { get; set; }

        /// <summary>
        /// Setting this raises no notification and rebuilds nothing; call RefreshWithFilter
        /// afterwards.
        /// </summary>
        public string FilterString { get; set; } = string.Empty;

        public ObservableCollection<object> Items
        {
            get { return _items; }
            set { _items = value; OnPropertyChanged(() => Items); }
        }

        public int SmpFolderId
        {
            get { return _smpFolderId; }
            set { _smpFolderId = value; UpdateActualView(); }
        }

        public async Task PopulateAsync()
        {
            _smartPlaylists = await PlaylistBusiness.GetSmartPlaylistsAsync();
            _folders = await PlaylistBusiness.GetSmartPlaylistFoldersAsync();
            NeedsRefresh = false;
            UpdateActualView();
        }

        /// <summary>The same as <see cref="PopulateAsync"/> for the pages that wait on it.</summary>
        public void Populate()
        {
            _smartPlaylists = PlaylistDal.GetSmartPlaylistsSync();
            _folders = PlaylistDal.GetSmartPlaylistFoldersSync();
            NeedsRefresh = false;
            UpdateActualView();
        }

        private void UpdateActualView()
        {
            var items = new List<object>();
            if (!string.IsNullOrEmpty(FilterString))
            {
                // A search ignores folders: matching playlists from any folder are listed flat by
                // name, with no folders and no back entry.
                items.AddRange(_smartPlaylists.Where(x => x.Name != null && x.Name.IndexOf(FilterString, StringComparison.OrdinalIgnoreCase) >= 0)
                    .OrderBy(x => x.Name));
            }
            else
            {
                if (_smpFolderId != 0)
                {
                    var current = _folders.FirstOrDefault(x => x.FolderId == _smpFolderId);
                    // Below the top level the first row is a back entry pointing to the current
                    // folder's parent; if the current folder is not in the list it points to the
                    // top level.
                    items.Add(new HeliumPlaylistParentFolder { ParentFolderId = current?.ParentFolderId ?? 0 });
                }
                // Subfolders come before playlists, and each group is sorted by name.
                items.AddRange(_folders.Where(x => x.ParentFolderId == _smpFolderId).OrderBy(x => x.FolderName));
                items.AddRange(_smartPlaylists.Where(x => x.FolderId == _smpFolderId).OrderBy(x => x.Name));
            }
            Items = new ObservableCollection<object>(items);
        }

        public void RefreshWithFilter()
        {
            UpdateActualView();
        }

        public void GoUp()
        {
            var current = _folders.FirstOrDefault(x => x.FolderId == _smpFolderId);
            // Setting the property rather than the field rebuilds the view; an unknown current
            // folder leads back to the top level.
            SmpFolderId = current?.ParentFolderId ?? 0;
        }

        public void ClearTracks()
        {
            _trackView.ClearTracksPlaylist();
        }

        /// <summary>Reads the smart playlist's stored query and lets the track view run it.</summary>
        public async Task UpdateTracks(HeliumPlaylist playlist)
        {
            // The selection is set on the track view before the stored query is read and run.
            _trackView.SelectedSmartPlaylist = playlist;
            var smp = await PlaylistBusiness.GetSmartPlaylistByIdAsync(playlist.PlaylistId);
            await _trackView.UpdateTracksFromSmartPlaylist(smp);
        }

        private async Task NewFolderAsync()
        {
            var window = new RenameWindow
            {
                RenameMode = RenameMode.New,
                ExistingNames = await PlaylistDal.GetSmpFoldersInFolderAsync(_smpFolderId)
            };
            // A cancelled dialog or a blank name creates nothing; otherwise the trimmed name is
            // created in the current folder.
            if (window.ShowDialog() != true || string.IsNullOrWhiteSpace(window.TextBox.Text))
                return;
            PlaylistDal.CreateSmpFolder(window.TextBox.Text.Trim(), _smpFolderId);
            // Reloading everything keeps the in-memory lists in step with the store, so the new
            // folder appears.
            await PopulateAsync();
        }

        /// <summary>Creates a smart playlist with no rules yet in the current folder.</summary>
        private async Task NewSmartPlaylistAsync()
        {
            // The dialog receives the names already used in this folder; the trimmed name is
            // created here and the lists are reloaded so the new playlist shows.
            var window = new RenameWindow
            {
                RenameMode = RenameMode.New,
                ExistingNames = await PlaylistBusiness.GetSmartPlaylistNamesInFolderAsync(_smpFolderId)
            };
            if (window.ShowDialog() != true || string.IsNullOrWhiteSpace(window.TextBox.Text))
                return;
            PlaylistBusiness.CreateSmartPlaylist(window.TextBox.Text.Trim(), string.Empty, _smpFolderId);
            await PopulateAsync();
        }
    }
}
