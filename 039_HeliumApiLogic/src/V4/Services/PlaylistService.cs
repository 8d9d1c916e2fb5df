/*
 * Manages playlists, playlist folders and the play queue on top of the playlist data access. Reads
 * combine data-access results with tracks fetched from the track service. Writes pass straight to
 * the data access, and several of them then report a feature-usage event through the
 * IExceptionLess service. That event is sent only after the data call returns, so a failed write
 * records nothing.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Helium.Api.Logic.V4.Services
{
    public class PlaylistService : IPlaylistService
    {
        public PlaylistService(
            IPlaylistDataAccess playlistDataAccess,
            ITrackService trackService,
            IExceptionLess exceptionLess)
        {
            _playlistDataAccess = playlistDataAccess;
            _trackService = trackService;
            _exceptionLess = exceptionLess;
        }

        /// <summary>
        /// A null folderId leaves Current null and passes null to both list queries. Both lists are
        /// sorted by name here rather than in the data layer.
        /// </summary>
        public PlaylistFolderViewModel GetByFolder(int? folderId = null)
        {
            PlaylistFolder? folder = null;
            if (folderId != null)
            {
                folder = _playlistDataAccess.GetFolder(folderId.Value);
            }

            IOrderedEnumerable<Playlist> playlists = _playlistDataAccess.GetByFolder(folderId).OrderBy(playlist => playlist.Name);
            IOrderedEnumerable<PlaylistFolder> playlistFolders = _playlistDataAccess.GetFoldersByParent(folderId).OrderBy(folder => folder.Name);

            return new PlaylistFolderViewModel
            {
                Current = folder,
                Playlists = playlists,
                SubFolders = playlistFolders,
            };
        }

        /// <summary>
        /// Wraps the shared playlists in a made-up folder with Id -1 and no parent, so the result
        /// has the same shape as a real folder view. SubFolders is null rather than empty, so
        /// callers must check for null.
        /// </summary>
        public PlaylistFolderViewModel GetPlaylistsSharedWithMe()
        {
            PlaylistFolder folder = new()
            {
                Id = -1,
                ParentId = null,
                Name = "sharedwithme"
            };

            var playlists = _playlistDataAccess.GetPlaylistsSharedWithMe();

            return new PlaylistFolderViewModel
            {
                Current = folder,
                Playlists = playlists,
                SubFolders = null
            };
        }

        /// <summary>
        /// Passes the track ids through unchanged and records no usage event, unlike AddTracks.
        /// </summary>
        public void UpdatePlaylist(int playlistId, ICollection<int> tracks)
        {
            _playlistDataAccess.UpdatePlaylist(playlistId, tracks);
        }

        public Playlist Add(NewPlaylistOrFolderRequest newPlaylistOrFolderRequest)
        {
            // The returned playlist is built from the request and the new id rather than read
            // back, so only Id, Name and Shared are set on it.
            int id = _playlistDataAccess.AddPlaylist(newPlaylistOrFolderRequest.Name, newPlaylistOrFolderRequest.FolderId, "", newPlaylistOrFolderRequest.Shared);

            return new Playlist
            {
                Id = id,
                Name = newPlaylistOrFolderRequest.Name,
                Shared = newPlaylistOrFolderRequest.Shared
            };
        }

        public PlaylistFolderViewModel AddFolder(NewPlaylistOrFolderRequest folderOrFolderRequest)
        {
            int id = _playlistDataAccess.AddFolder(folderOrFolderRequest.Name, folderOrFolderRequest.FolderId);

            // The nested initializer sets Id and Name on the Current object the view model already
            // holds instead of assigning a new folder. FolderId from the request is not copied
            // into it.
            PlaylistFolderViewModel viewmodel = new()
            {
                Current =
                {
                    Id = id,
                    Name = folderOrFolderRequest.Name
                }
            };

            return viewmodel;
        }

        public void Delete(int playlistId)
        {
            _playlistDataAccess.Delete(playlistId);
            // The tags name the areas the event belongs to. AddTracks tags both Playlist and
            // Track.
            _exceptionLess.CreateFeatureUsage("Delete playlist", new string[] { "Playlist" });
        }

        public void Update(PlaylistRequest playlistRequest)
        {
            _playlistDataAccess.Update(playlistRequest.Id, playlistRequest.Name, playlistRequest.Shared);
        }

        public void DeleteFolder(int folderId)
        {
            _playlistDataAccess.DeleteFolder(folderId);
            _exceptionLess.CreateFeatureUsage("Delete playlist folder", new string[] { "Playlist" });
        }

        public void RenameFolder(PlaylistRequest folder)
        {
            _playlistDataAccess.RenameFolder(folder.Id, folder.Name);
            _exceptionLess.CreateFeatureUsage("Rename playlist folder", new string[] { "Playlist" });
        }

        public void AddTracks(List<int> trackIds, int playlistId)
        {
            _playlistDataAccess.AddTracks(trackIds, playlistId);
            _exceptionLess.CreateFeatureUsage("Add track(s) to playlist", new string[] { "Playlist", "Track" });
        }

        public void Move(int playlistId, int? folderId)
        {
            _playlistDataAccess.Move(playlistId, folderId);
            _exceptionLess.CreateFeatureUsage("Move playlist", new string[] { "Playlist" });
        }

        public void MoveFolder(int sourceFolderId, int? destinationFolderId)
        {
            _playlistDataAccess.MoveFolder(sourceFolderId, destinationFolderId);
            _exceptionLess.CreateFeatureUsage("Move playlist folder", new string[] { "Playlist" });
        }

        public void Clear(int playlistId)
        {
            _playlistDataAccess.Clear(playlistId);
            _exceptionLess.CreateFeatureUsage("Clear playlist", new string[] { "Playlist" });
        }

        public void UpdatePlayQueue(List<PlayQueueEntry> tracks)
        {
            _playlistDataAccess.UpdatePlayQueue(tracks);
        }

        public void ClearPlayQueue()
        {
            _playlistDataAccess.ClearPlayQueue();
            _exceptionLess.CreateFeatureUsage("Clear play queue", new string[] { "PlayQueue" });
        }

        public PlaylistViewModel Get(int id)
        {
            Playlist playlist = _playlistDataAccess.Get(id) ?? throw new Exception("Playlist not found.");
            // A PageSize of int.MaxValue requests every track of the playlist on one page. A
            // missing playlist throws before any tracks are fetched.
            TrackListViewModel tracksViewModel = _trackService.GetByPlaylist(playlist.Id, new TrackFilter { PageSize = int.MaxValue });

            return new PlaylistViewModel
            {
                Id = playlist.Id,
                Name = playlist.Name,
                Tracks = tracksViewModel.Tracks
            };
        }

        public PlaylistViewModel GetPlayQueue()
        {
            // The play queue is handled as a playlist: its tracks come from the same track lookup,
            // it is returned in the same view model, and its absence throws.
            Playlist playlist = _playlistDataAccess.GetPlayQueue() ?? throw new Exception("No play queue was found.");
            TrackListViewModel tracksViewModel = _trackService.GetByPlaylist(playlist.Id, new TrackFilter { PageSize = int.MaxValue });

            return new PlaylistViewModel
            {
                Id = playlist.Id,
                Name = playlist.Name,
                Tracks = tracksViewModel.Tracks
            };
        }

        public IEnumerable<Playlist> GetAll()
        {
            return _playlistDataAccess.GetAll();
        }

        /// <summary>
        /// Each field is set once in the constructor and shared by every method. _trackService is
        /// used only by the two single-playlist reads.
        /// </summary>
        private IPlaylistDataAccess _playlistDataAccess;
        private ITrackService _trackService;
        private IExceptionLess _exceptionLess;
    }
}
