/*
 * Serves smart playlists. It lists them by folder with name-sorted results, creates them by
 * storing their filter as serialized JSON, and loads a single playlist with its tracks. The ids of
 * the matching tracks come from the track data access and are resolved to track objects through
 * the tracks cache; the name comes from the playlist data access.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Interfaces.Cache;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.ViewModels;
using Newtonsoft.Json;

namespace Helium.Api.Logic.V4.Services
{
    public class SmartPlaylistService : ISmartPlaylistService
    {
        private ISmartPlaylistDataAccess smartPlaylistDataAccess;
        private ITrackDataAccess trackDataAccess;
        private ITracksCache tracksCache;

        public SmartPlaylistService(ISmartPlaylistDataAccess smartPlaylistDataAccess, ITrackDataAccess trackDataAccess, ITracksCache tracksCache)
        {
            this.smartPlaylistDataAccess = smartPlaylistDataAccess;
            this.trackDataAccess = trackDataAccess;
            this.tracksCache = tracksCache;
        }

        /// <summary>
        /// A null folderId leaves Current null and passes null straight to both folder queries.
        /// </summary>
        public SmartPlaylistFolderViewModel GetByFolder(int? folderId = null)
        {
            PlaylistFolder currentFolder = null;
            if (folderId.HasValue)
            {
                currentFolder = this.smartPlaylistDataAccess.GetFolder(folderId.Value);
            }

            // OrderBy is deferred: the data access calls run here, but the sorting runs each time
            // Playlists or SubFolders is enumerated.
            var smartPlaylists =
                this.smartPlaylistDataAccess.GetByFolder(folderId).OrderBy(playlist => playlist.Name);
            var playlistFolders =
                this.smartPlaylistDataAccess.GetFoldersByParent(folderId).OrderBy(folder => folder.Name);

            SmartPlaylistFolderViewModel viewModel = new SmartPlaylistFolderViewModel
            {
                Current = currentFolder,
                Playlists = smartPlaylists,
                SubFolders = playlistFolders
            };

            return viewModel;
        }

        /// <summary>
        /// Stores the filter as the playlist's JSON definition (as the desktop reads it back) and
        /// returns the new playlist without tracks.
        /// </summary>
        public SmartPlaylist Create(string name, Helium.Abstractions.Types.SmartPlaylistContainer filter)
        {
            // The filter is serialized with default Newtonsoft settings; the id returned by Add
            // becomes the new playlist's Id.
            int id = this.smartPlaylistDataAccess.Add(name, JsonConvert.SerializeObject(filter));

            return new SmartPlaylist
            {
                Id = id,
                Name = name
            };
        }

        public IEnumerable<SmartPlaylist> GetAll()
        {
            return this.smartPlaylistDataAccess.GetAll();
        }

        public async Task<SmartPlaylist> Get(int id)
        {
            // Track ids are awaited first; only then is the cache asked to resolve them.
            var ids = await this.trackDataAccess.GetIdListBySmartPlaylist(id);
            var data = this.tracksCache.GetByIdList(ids);
            // Only the first tuple item, the resolved tracks, is used; the second item is
            // discarded.
            var tracks = data.Item1;

            var playlist = this.smartPlaylistDataAccess.Get(id);

            // Id echoes the requested id, while Name comes from the stored playlist.
            return new SmartPlaylist
            {
                Id = id,
                Name = playlist.Name,
                Tracks = tracks
            };
        }
    }
}
