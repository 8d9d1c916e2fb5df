/*
 * Serves playlist and smart-playlist requests for the business layer by forwarding nearly every
 * call unchanged to the injected IPlaylistDal. Only two methods do more than forward.
 * GetTracksForPlaylist takes the track ids stored for a playlist, matches them against the
 * in-memory TracksCache, and returns clones of the matched tracks. GetSmartPlaylistById reads a
 * smart playlist's stored JSON and turns it into a SmartPlaylistContainer.
 */
using System.Collections.Generic;
using System.Linq;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.Business.Caches;
using Helium.Business.Interfaces;
using Helium.Dal.Interfaces;
using Helium.Models;
using Helium.Models.Types;
using Newtonsoft.Json;

namespace Helium.Business
{
    public partial class PlaylistBusiness : IPlaylistBusiness
    {
        /// <summary>
        /// Data layer that every operation below delegates to; assigned once in the constructor and
        /// never replaced.
        /// </summary>
        private readonly IPlaylistDal _dal;

        /// <summary>
        /// The log only receives the class name here and is not kept in a field.
        /// </summary>
        public PlaylistBusiness(IPlaylistDal dal, ILog log)
        {
            _dal = dal;
            log.SetClassName("PlaylistBusiness");
        }

        public List<HeliumPlaylist> GetPlaylists()
        {
            return _dal.GetPlaylists();
        }

        public List<HeliumPlaylistFolder> GetPlaylistFolders()
        {
            return _dal.GetPlaylistFolders();
        }

        /// <summary>
        /// Ids come from the data layer in playlist order and may repeat. The join walks those ids
        /// in order, so the result keeps playlist order and repeats a track once per occurrence.
        /// Ids with no cached track are dropped without error. Example: ids [7, 3, 7, 9] with
        /// tracks 3 and 7 cached give tracks 7, 3, 7, and 9 is dropped.
        /// </summary>
        public List<HeliumTrack> GetTracksForPlaylist(int playlistId)
        {
            var ids = _dal.GetTrackIdsForPlaylist(playlistId);

            // Narrows the whole cache to the entries this playlist references before joining. The
            // filter tests the dictionary key, while the join below matches on DetailId.
            var trackCache = TracksCache.Tracks.Where(x => ids.Contains(x.Key)).Select(y => y.Value).ToList();

            var results = from i in ids
                          join o in trackCache on i equals o.DetailId
                          select o;

            var returnList = new List<HeliumTrack>();

            foreach (var item in results)
            {
                returnList.Add(item.Clone());
            }

            return returnList;
        }

        /// <summary>
        /// Hands back whatever integer the data layer returns for the new playlist under the given
        /// parent folder.
        /// </summary>
        public int CreatePlaylist(string name, int parentFolder)
        {
            return _dal.CreatePlaylist(name, parentFolder);
        }

        public void AddTracksToPlaylist(int playlistId, List<HeliumTrack> tracks)
        {
            _dal.AddTracksToPlaylist(playlistId, tracks);
        }

        public void CreateFolder(string name, int parentFolder)
        {
            _dal.CreateFolder(name, parentFolder);
        }

        public void DeleteFolder(int folderId)
        {
            _dal.DeleteFolder(folderId);
        }

        public void DeletePlaylist(int playlistId)
        {
            _dal.DeletePlaylist(playlistId);
        }

        public List<string> GetFoldersInFolder(int folderId)
        {
            return _dal.GetFoldersInFolder(folderId);
        }

        public void RenamePlaylistFolder(int folderId, string name)
        {
            _dal.RenamePlaylistFolder(folderId, name);
        }

        public List<string> GetPlaylistNamesInFolder(int folderId)
        {
            return _dal.GetPlaylistNamesInFolder(folderId);
        }

        public void RenamePlaylist(int playlistId, string name)
        {
            _dal.RenamePlaylist(playlistId, name);
        }

        public void RemoveFromPlaylist(int playlistId, int orderId)
        {
            _dal.RemoveFromPlaylist(playlistId, orderId);
        }


        /// <summary>
        /// newConnection is forwarded as given and defaults to false when callers leave it out.
        /// </summary>
        public void ClearPlaylist(int playlistId, bool newConnection = false)
        {
            _dal.ClearPlaylist(playlistId, newConnection);
        }

        public void AddTracksFromDetailIds(int playlistId, List<int> detailIds, bool newConnection = false)
        {
            // Any exception from the data layer is passed on to the caller, so a failed add is
            // reported rather than silently ignored.
            try
            {
                _dal.AddTracksFromDetailIds(playlistId, detailIds, newConnection);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// data is stored as given. GetSmartPlaylistById later parses it as JSON into
        /// SmartPlaylistContainer, so it must be written in that shape or the later read will fail.
        /// </summary>
        public void CreateSmartPlaylist(string name, string data, int folderId)
        {
            _dal.CreateSmartPlaylist(name, data, folderId);
        }

        /// <summary>
        /// Replaces the stored definition text that GetSmartPlaylistById later deserializes.
        /// </summary>
        public void UpdateSmartPlaylist(int id, string data)
        {
            _dal.UpdateSmartPlaylist(id, data);
        }

        public List<HeliumPlaylist> GetSmartPlaylists()
        {
            return _dal.GetSmartPlaylists();
        }

        public List<HeliumPlaylistFolder> GetSmartPlaylistFolders()
        {
            return _dal.GetSmartPlaylistFolders();
        }

        public SmartPlaylistContainer GetSmartPlaylistById(int id)
        {
            var results = _dal.GetSmartPlaylistById(id);
            // Json.NET maps the stored text onto SmartPlaylistContainer. Malformed JSON makes it
            // throw, and that exception reaches the caller because nothing here catches it.
            return JsonConvert.DeserializeObject<SmartPlaylistContainer>(results);
        }

        public List<string> GetSmpFoldersInFolder(int folderId)
        {
            return _dal.GetSmpFoldersInFolder(folderId);
        }

        public void CreateSmpFolder(string name, int parentFolder)
        {
            _dal.CreateSmpFolder(name, parentFolder);
        }

        public void DeleteSmpFolder(int folderId)
        {
            _dal.DeleteSmpFolder(folderId);
        }

        public void DeleteSmartPlaylist(int playlistId)
        {
            _dal.DeleteSmartPlaylist(playlistId);
        }

        public void RenameSmartPlaylistFolder(int folderId, string name)
        {
            _dal.RenameSmartPlaylistFolder(folderId, name);
        }

        public List<string> GetSmartPlaylistNamesInFolder(int folderId)
        {
            return _dal.GetSmartPlaylistNamesInFolder(folderId);
        }

        public void RenameSmartPlaylist(int playlistId, string name)
        {
            _dal.RenameSmartPlaylist(playlistId, name);
        }

        /// <summary>
        /// Paste and Cut take the same arguments, a playlist and a target folder. Any difference
        /// between them lies entirely in the data layer.
        /// </summary>
        public void PastePlaylist(int playlistId, int folderId)
        {
            _dal.PastePlaylist(playlistId, folderId);
        }

        public void CutPlaylist(int playlistId, int folderId)
        {
            _dal.CutPlaylist(playlistId, folderId);
        }

        public void PasteSmartPlaylist(int playlistId, int folderId)
        {
            _dal.PasteSmartPlaylist(playlistId, folderId);
        }

        public void CutSmartPlaylist(int playlistId, int folderId)
        {
            _dal.CutSmartPlaylist(playlistId, folderId);
        }

        public string GetSmartPlaylistNameById(int id)
        {
            return _dal.GetSmartPlaylistNameById(id);
        }

        /// <summary>
        /// Lets callers check existence before GetSmartPlaylistById, which deserializes whatever
        /// the data layer returns for the id.
        /// </summary>
        public bool SmartPlaylistExists(int id)
        {
            return _dal.SmartPlaylistExists(id);
        }

        /// <summary>
        /// Looks a playlist up by its name within one folder. The value returned when nothing
        /// matches is decided by the data layer.
        /// </summary>
        public int GetPlaylistIdByAttributes(string name, int folderId)
        {
            return _dal.GetPlaylistIdByAttributes(name, folderId);
        }

        public void ShufflePlaylist(int playlistId)
        {
            _dal.ShufflePlaylist(playlistId);
        }

        /// <summary>
        /// includeNowPlaying defaults to true and is forwarded unchanged to the data layer.
        /// </summary>
        public List<PlaylistContainer> PlaylistsForItem(int detailId, bool includeNowPlaying = true)
        {
            return _dal.PlaylistsForItem(detailId, includeNowPlaying);
        }

        public void RemoveFileFromPlaylist(int playlistId, int detailid)
        {
            _dal.RemoveFileFromPlaylist(playlistId, detailid);
        }

        public void RemoveDuplicates(int playlistId)
        {
            _dal.RemoveDuplicates(playlistId);
        }

        /// <summary>
        /// Returns the count reported by the data layer rather than loading the tracks, so no cache
        /// lookup or cloning happens here.
        /// </summary>
        public int ItemsInPlaylist(int playlistId)
        {
            return _dal.ItemsInPlaylist(playlistId);
        }

        public string GetPlaylistFolderNameById(int folderId)
        {
            return _dal.GetPlaylistFolderNameById(folderId);
        }

        public string GetSmpFolderNameById(int folderId)
        {
            return _dal.GetSmpFolderNameById(folderId);
        }
    }
}
