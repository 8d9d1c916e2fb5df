/*
 * Implements the asynchronous playlist members by forwarding them to a second playlist repository
 * held beside the older one. It adds only a few small steps of its own: a folder lookup that scans
 * all folders, the mapping of stored track ids onto the shared track cache, and the JSON reading
 * of smart playlist definitions. Results of the forwarded calls come back exactly as the
 * repository returns them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.App.Models.Types;
using Helium.Business.Caches;
using Newtonsoft.Json;
using AppPlaylistDal = Helium.App.Dal.Interfaces.IPlaylistDal;

namespace Helium.Business
{
    /// <summary>
    /// The asynchronous playlist members the desktop calls, over the newer playlist repository (049 Helium.App.Dal),
    /// which works on the same tables as the older one.
    /// </summary>
    public partial class PlaylistBusiness
    {
        private readonly AppPlaylistDal _playlistDal;

        /// <summary>
        /// Chains to the two-argument constructor for the older repository and the log, then keeps
        /// the newer repository for the members below.
        /// </summary>
        public PlaylistBusiness(Helium.Dal.Interfaces.IPlaylistDal dal, AppPlaylistDal playlistDal, ILog log) : this(dal, log)
        {
            _playlistDal = playlistDal;
        }

        public Task<List<HeliumPlaylist>> GetPlaylistsAsync() => _playlistDal.GetPlaylistsAsync();

        public Task<List<HeliumPlaylistFolder>> GetPlaylistFoldersAsync() => _playlistDal.GetPlaylistFoldersAsync();

        public Task<HeliumPlaylist> GetPlaylistByIdAsync(int id) => _playlistDal.GetPlaylistByIdAsync(id);

        /// <summary>
        /// Null when no playlist folder has that id.
        /// </summary>
        public async Task<HeliumPlaylistFolder> GetFolderByIdAsync(int folderId)
        {
            // Loads every folder and scans the list in memory, so each lookup costs a full folder
            // read.
            var folders = await _playlistDal.GetPlaylistFoldersAsync();
            return folders.FirstOrDefault(x => x.FolderId == folderId);
        }

        public Task<int> GetPlaylistFolderByPlaylistIdAsync(int id) => _playlistDal.GetPlaylistFolderByPlaylistIdAsync(id);

        /// <summary>
        /// As GetTracksForPlaylist: the playlist's order, a track listed twice comes back twice, ids not in the
        /// track cache are left out.
        /// </summary>
        public async Task<List<HeliumTrack>> GetTracksForPlaylistAsync(int playlistId, bool clone = true)
        {
            // Example: stored ids 5, 9, 5, 12, where 12 is absent from TracksCache, give tracks 5,
            // 9, 5. With clone false the cached instances themselves are returned, so changes to
            // them show wherever the cache is read.
            var ids = await _playlistDal.GetTrackIdsForPlaylistAsync(playlistId);
            var result = new List<HeliumTrack>();
            foreach (var id in ids)
            {
                if (TracksCache.Tracks.TryGetValue(id.Id, out var track))
                    result.Add(clone ? track.Clone() : track);
            }

            return result;
        }

        public Task<List<string>> GetKeysForPlaylistAsync(int playlistId) => _playlistDal.GetKeysForPlaylistAsync(playlistId);

        public Task<List<PlaylistLookup>> GetAllPlaylistLookupsAsync() => _playlistDal.GetAllPlaylistLookupsAsync();

        /// <summary>
        /// Has no default values of its own; only callers going through the interface get -1 and
        /// false.
        /// </summary>
        public int CreatePlaylist(string name, int parentFolder, bool shared) => _playlistDal.CreatePlaylist(name, parentFolder, shared);

        public Task<bool> AddTracksToPlaylistAsync(int playlistId, List<HeliumTrack> tracks) => _playlistDal.AddTracksToPlaylistAsync(playlistId, tracks);

        public void MovePlaylistToFolder(int playlistId, int folderId) => _playlistDal.MovePlaylistToFolder(playlistId, folderId);

        public Task<List<HeliumPlaylist>> GetSmartPlaylistsAsync() => _playlistDal.GetSmartPlaylistsAsync();

        public Task<List<HeliumPlaylistFolder>> GetSmartPlaylistFoldersAsync() => _playlistDal.GetSmartPlaylistFoldersAsync();

        public Task<List<string>> GetSmartPlaylistNamesInFolderAsync(int folderId) => _playlistDal.GetSmartPlaylistNamesInFolderAsync(folderId);

        public async Task<SmartPlaylistContainer> GetSmartPlaylistByIdAsync(int id)
        {
            var definition = await _playlistDal.GetSmartPlaylistByIdAsync(id);
            // The repository hands back the stored definition as a JSON string. Text that Json.NET
            // cannot read as a SmartPlaylistContainer makes this call throw.
            return JsonConvert.DeserializeObject<SmartPlaylistContainer>(definition);
        }
    }
}
