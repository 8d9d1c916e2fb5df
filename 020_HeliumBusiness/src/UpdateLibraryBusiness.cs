/*
 * Wraps a library-update data layer by forwarding folder and path queries, and running updates
 * whose reported deletions of artists, tracks, subtracks and albums are then mirrored into the
 * in-memory caches. Callers set Cancellation and ProgressUpdater, directly or through
 * BindInterfaces, before an update, because RunUpdate passes them to the data layer before
 * starting. After a run, DeletedFiles, AffectedAlbumIds and AffectedTrackIds describe that run.
 * RenameFiles renames through the data layer, then reads album paths from the album cache and
 * hands them back so picture paths can follow the rename.
 */
using Helium.Abstractions.Interfaces;
using Helium.Business.Interfaces;
using Helium.Abstractions.Interfaces.Dal;
using Helium.Abstractions.Models;
using Helium.Abstractions.Types;
using Helium.App.Interfaces;
using Helium.App.Models.Types;
using Helium.Business.Caches;
using Helium.Models;
using Helium.Models.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Helium.Business
{
    public class UpdateLibraryBusiness : IUpdateLibraryBusiness
    {
        private readonly IUpdateLibrary _dal = null;
        private readonly ILog _log = null;
        private readonly Helium.App.Dal.Interfaces.IHeliumArtistCache _artistCache;
        public List<string> PathToUpdate { get; set; }
        public IProgressUpdater ProgressUpdater { get; set; }
        public ICancellation Cancellation { get; set; }
        public HashSet<int> AffectedAlbumIds { get;  private set; }
        public List<int> AffectedTrackIds { get; private set; }
        public UpdateLibraryBusiness(ILog log, IUpdateLibrary dal, Helium.App.Dal.Interfaces.IHeliumArtistCache artistCache)
        {
            _log = log;
            _dal = dal;
            _artistCache = artistCache;
        }

        public List<AddToDbFolder> GetSyncFolders()
        {
            return _dal.GetSyncFolders();
        }

        public Task<List<AddToDbFolder>> GetSyncFoldersAsync() => Task.Run(() => _dal.GetSyncFolders());

        public void BindInterfaces(ICancellation cancellation, IProgressUpdater progressUpdater)
        {
            Cancellation = cancellation;
            ProgressUpdater = progressUpdater;
        }

        public int DeletedFiles { get; private set; }
        public Task<List<string>> PerformUpdate(List<string> paths, List<string> filters) => PerformUpdate(paths, filters, null);

        public Task<List<string>> PerformUpdate(List<string> paths, List<string> filters, Func<string, bool> isInQueue) =>
            RunUpdate(() => _dal.PerformUpdate(paths, filters, isInQueue));

        public Task<List<string>> PerformUpdateFiles(List<string> files, List<string> filters, Func<string, bool> isInQueue) =>
            RunUpdate(() => _dal.PerformUpdateFiles(files, filters, isInQueue));

        /// <summary>
        /// Both PerformUpdate overloads and PerformUpdateFiles go through here. Any exception is
        /// logged and not rethrown, so the caller gets an empty list if the update itself failed,
        /// or the update's result if a later cache step failed. In either case, DeletedFiles and
        /// the affected-id properties keep whatever values they held before.
        /// </summary>
        private async Task<List<string>> RunUpdate(Func<Task<List<string>>> update)
        {
            _dal.BindInterfaces(Cancellation, ProgressUpdater);

            var res = new List<string>();
            try
            {
                res = await update();

                if (_dal.DeletedArtists != null)
                {
                    foreach (var artist in _dal.DeletedArtists)
                    {
                        // The data layer reports deleted artists by name, but the cache is keyed
                        // by artist id, so look up the id first; an artist not in the cache has nothing to remove.
                        var itemToRemove = _artistCache.GetPairByExpression(x => x.Value.ArtistName.Equals(artist));
                        if (itemToRemove.Value != null) _artistCache.Remove(itemToRemove.Key);
                    }
                }

                if (_dal.DeletedTracks != null)
                {
                    foreach (var detailId in _dal.DeletedTracks)
                    {
                        // Deleted tracks arrive as detail ids, which are the keys of
                        // TracksCache.Tracks.
                        TracksCache.Tracks.Remove(detailId);
                    }

                    // Only deleted tracks are counted here; subtracks removed below do not add to
                    // DeletedFiles.
                    DeletedFiles = _dal.DeletedTracks.Count;
                }
                else
                {
                    DeletedFiles = 0;
                }

                if (_dal.DeletedSubtracks != null)
                {
                    foreach (var detailId in _dal.DeletedSubtracks)
                    {
                        // Subtracks are found by their ParentDetailId matching a deleted id.
                        // ToList snapshots the matches, so entries are not removed while the cache
                        // is still being enumerated.
                        var subtracks = TracksCache.Tracks.Where(x => x.Value.ParentDetailId == detailId).ToList();
                        foreach (var item in subtracks)
                            TracksCache.Tracks.Remove(item.Key);
                    }
                }


                if (_dal.DeletedAlbums != null)
                {
                    foreach (var albumId in _dal.DeletedAlbums)
                    {
                        AlbumCache.Albums.Remove(albumId);
                    }
                }

                // These references are taken from the data layer as they are, and replace the
                // previous run's values.
                AffectedAlbumIds = _dal.AffectedAlbumIds;
                AffectedTrackIds = _dal.AffectedTrackIds;
            }
            catch (Exception ex)
            {
                _log.Error($"Error updating library: {ex.Message} st:{ex.StackTrace}", false);
            }

            return res;
        }

        public IEnumerable<int> RenameFiles(IEnumerable<RenamedFile> files)
        {
            // Only entries with a positive Id are renamed. Album ids below come only from these
            // entries.
            var realRenamedFiles = files.Where(x => x.Id > 0).ToList();

            // Rename
            _dal.RenameFiles(realRenamedFiles);
            var ids = new List<int>();

            // Get Album IDs
            foreach (var item in realRenamedFiles)
            {
                var track = TracksCache.Tracks[item.Id];
                // Each album id is kept once, in first-seen order. For example, renamed tracks
                // from albums 5, 5 and 8 give [5, 8].
                if (ids.IndexOf(track.AlbumId) == -1)
                    ids.Add(track.AlbumId);
            }

            // Get new album paths.
            var newPaths = new List<string>();
            var oldPicPaths = new List<string>();

            foreach (var id in ids)
            {
                try
                {
                    // An album missing from the cache is skipped by the empty catch. The two path
                    // lists stay paired with each other, one entry per album found, and may be
                    // shorter than ids.
                    var album = AlbumCache.Albums[id];
                    oldPicPaths.Add(album.AlbumPicturePath);
                    newPaths.Add(album.AlbumPath);
                }
                catch
                {
                }
            }

            _dal.UpdateAlbumPicturePathsAfterRename(realRenamedFiles, oldPicPaths, newPaths, ids);
            return ids;
        }

        public List<string> GetRootPaths => _dal.GetRootPaths;

        public Task<List<string>> GetRootPathsAsync() => Task.Run(() => _dal.GetRootPaths);

        public Task<List<string>> GetChildPathsAsync(string path) => Task.Run(() => _dal.GetChildPaths(path));

        public List<string> GetChildPaths(string path)
        {
            return _dal.GetChildPaths(path);
        }
    }
}
