/*
 * Adds the async-shaped track view members and the in-memory work that goes with them. Reads and
 * searches run over the shared TracksCache, ArtistCache and the two volume caches. Writes go to
 * the track-view repository first and then patch those caches, so later cache reads see the
 * change. Many members only wrap a synchronous member of this class: Task.FromResult runs it on
 * the caller's thread, and Task.Run queues it on the thread pool. PopulateVolumeCollectionsAsync
 * has to fill the volume caches before RemapVolumes can find any volume.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.Dal.Core.Types;
using BrateRix.Abstractions.Entities.Enums;
using Helium.Abstractions.Models;
using Helium.Abstractions.Interfaces.TagToFilename;
using Helium.App.Dal.Interfaces;
using AppTrackViewDal = Helium.App.Dal.Interfaces.ITrackViewDal;
using RemoveTracksHolder = Helium.App.Dal.Interfaces.RemoveTracksHolder;
using Helium.Business.Caches;
using Helium.Business.Interfaces;
using Helium.Models;

namespace Helium.Business
{
    /// <summary>
    /// The ITrackViewBusiness members in the form the desktop calls them (async names), over the synchronous
    /// members of this class and the track-view repository (049 Helium.Dal.Repositories.TrackViewRepository).
    /// </summary>
    public partial class TrackViewBusiness
    {
        private readonly AppTrackViewDal _trackViewDal;
        private readonly ICollectionVolumeCache _collectionVolumeCache;
        private readonly IVolumeDetailCache _volumeDetailCache;
        /// <summary>
        /// Holds the artists removed by the latest RemoveTracksOpt and is refilled on each call.
        /// DeletedArtistIds exposes this same list object, so callers see it change.
        /// </summary>
        private readonly List<int> _deletedArtistIds = new List<int>();

        /// <summary>
        /// The older repository, log, smart playlist and settings go to the chained constructor.
        /// The track and genre caches are not kept in fields; they are set on the static
        /// TracksCache and GenreCache holders, so every reader of those holders uses them, and a
        /// later instance replaces them.
        /// </summary>
        public TrackViewBusiness(Helium.Dal.Interfaces.ITrackViewDal dal, AppTrackViewDal trackViewDal, ICollectionVolumeCache collectionVolumeCache,
            IHeliumTracksCache tracksCache, IHeliumGenreCache genreCache,
            IVolumeDetailCache volumeDetailCache, ILog log, ISmartPlaylist smartPlaylist, IGeneralSettings generalSettings)
            : this(dal, log, smartPlaylist, generalSettings)
        {
            _trackViewDal = trackViewDal;
            _collectionVolumeCache = collectionVolumeCache;
            _volumeDetailCache = volumeDetailCache;
            Caches.TracksCache.Cache = tracksCache;
            Caches.GenreCache.Cache = genreCache;
        }

        public List<int> DeletedArtistIds
        {
            get { return _deletedArtistIds; }
        }

        public async Task UpdateTagsOnFiles(IMFileList fileList, Action<string, int, System.Data.IDbConnection, System.Data.IDbTransaction> updateAlbumPictureAction,
            IConnectionProps connectionProps)
        {
            await _trackViewDal.UpdateTagsOnFiles(fileList, updateAlbumPictureAction, null);
            // The repository records what the tag update touched. Copying those sets lets callers
            // read the affected detail, album, artist and label ids from this instance after the
            // await.
            AffectedDetailIds = _trackViewDal.AffectedDetailIds;
            AffectedAlbumIds = _trackViewDal.AffectedAlbumIds;
            AffectedArtists = _trackViewDal.AffectedArtists;
            AffectedLabels = _trackViewDal.AffectedLabels;
        }

        /// <summary>
        /// The artist mappings are read again on the next MapArtistsToTracksAsync (after an optimise or a sync).
        /// </summary>
        public void InvalidateTrackMappings()
        {
            _startupMappingsComplete = false;
            ArtistCache.ArtistDetailMappings.Clear();
        }

        public void MarkStartupMappingsComplete()
        {
            _startupMappingsComplete = true;
        }

        /// <summary>
        /// Set by MarkStartupMappingsComplete, and cleared by InvalidateTrackMappings together with
        /// the cached artist mappings.
        /// </summary>
        private bool _startupMappingsComplete;

        /// <summary>
        /// Searches the cached tracks: a track matches when the filter occurs, ignoring case, in one of the fields
        /// (the HeliumTrack property of the field's name).
        /// </summary>
        public ObservableCollection<HeliumTrack> GetTracksFromCache(string filter, List<SimpleSearchField> searchFields)
        {
            // Without any search fields, the search falls back to the overload that applies the
            // filter itself.
            if (searchFields == null || searchFields.Count == 0) return GetTracksFromCache(filter, false, 0, string.Empty);

            // Field names with no matching HeliumTrack property are dropped, so when none match, a
            // non-empty filter finds nothing.
            var properties = searchFields.Select(f => typeof(HeliumTrack).GetProperty(f.ToString())).Where(p => p != null).ToList();
            // An empty or null filter keeps every cached track. A null property value is read as
            // empty text and never matches a non-empty filter. Example: the filter "lo" matches
            // the field value "Hello", ignoring case.
            var matches = TracksCache.Tracks.Values.Where(t => string.IsNullOrEmpty(filter) || properties.Any(p =>
                (p.GetValue(t)?.ToString() ?? string.Empty).IndexOf(filter, StringComparison.InvariantCultureIgnoreCase) > -1)).ToList();
            return GetTracksFromCache(string.Empty, false, 0, string.Empty, matches);
        }

        public void CalculateAllUserTrackFieldsOpt(ITagToString tagToString) => CalculateAllUserTrackFields(tagToString);

        public void CalculateUserTrackFieldsNoCacheSingleFile(ITagToString tagToString, HeliumTrack? tracks)
        {
            if (tracks != null) CalculateUserTrackFieldsNoCache(tagToString, new List<HeliumTrack> { tracks });
        }

        public async Task UpdateFiletypeByFilenameAsync(byte itemType, List<RenamedFile> fileList)
        {
            foreach (RenamedFile file in fileList)
            {
                // An Id above 0 is used as is; otherwise the detail id is looked up by file name.
                // Files are updated one at a time, each awaited before the next.
                int detailId = file.Id > 0 ? file.Id : _dal.GetDetailIdByFilename(file.Filename);
                await _trackViewDal.UpdateFiletypeByIdAsync(detailId, itemType);
            }
        }

        public void AssignTracksToVolume(int volumeId, List<HeliumTrack> tracks)
        {
            foreach (HeliumTrack track in tracks)
            {
                // For each track the repository write comes first. The volume's cache entry is
                // created on first use, and a detail id is added at most once, so assigning a
                // track again leaves no duplicate.
                _trackViewDal.AddTrackToVolume(volumeId, track.DetailId);
                if (!_volumeDetailCache.Exists(volumeId)) _volumeDetailCache.Add(volumeId);
                if (!_volumeDetailCache.VolumeDetailItems[volumeId].Contains(track.DetailId)) _volumeDetailCache.VolumeDetailItems[volumeId].Add(track.DetailId);
            }
        }

        public Task ClearVolumeForTracksAsync(List<HeliumTrack> tracks)
        {
            // Runs on the thread pool and returns at once, so the volume cache lists are changed
            // from that thread.
            return Task.Run(() =>
            {
                foreach (HeliumTrack track in tracks)
                {
                    _trackViewDal.RemoveTrackFromVolume(track.DetailId);
                    // The id is taken out of every volume's list. List.Remove drops only the first
                    // copy, but the adds in AssignTracksToVolume and RemapVolumes check for the id
                    // first.
                    foreach (List<int> ids in _volumeDetailCache.VolumeDetailItems.Values) ids.Remove(track.DetailId);
                }
            });
        }

        public async Task PopulateVolumeCollectionsAsync()
        {
            // Fills the volume cache first, then the per-volume detail ids, both from the
            // repository.
            _collectionVolumeCache.Assign(await _trackViewDal.GetVolumeCacheAsync());
            _volumeDetailCache.Assign(await _trackViewDal.GetVolumeDetailItemsAsync());
        }

        /// <summary>
        /// After a move or rename, the track belongs to the volumes whose path holds its new file name.
        /// </summary>
        public void RemapVolumes(int detailId, string filename)
        {
            // A zero detail id or an empty file name leaves both the repository and the cache
            // untouched.
            if (detailId == 0 || string.IsNullOrEmpty(filename)) return;
            // Matching is a case-insensitive prefix test on the volume path; for example, a volume
            // at D:\Music takes D:\music\a.flac. Volumes without a path never match, and one track
            // may land in several volumes.
            HashSet<int> volumes = new HashSet<int>(_collectionVolumeCache.CollectionVolume.Values
                .Where(v => !string.IsNullOrEmpty(v.Path) && filename.StartsWith(v.Path, StringComparison.InvariantCultureIgnoreCase))
                .Select(v => v.Id));
            _trackViewDal.AssignTrackToVolumes(detailId, volumes, false);
            // The cache follows the new set. The id is added to matched volumes that already have
            // a cache entry and removed from all others; a matched volume with no cache entry gets
            // none here.
            foreach (KeyValuePair<int, List<int>> item in _volumeDetailCache.VolumeDetailItems)
            {
                if (volumes.Contains(item.Key)) { if (!item.Value.Contains(detailId)) item.Value.Add(detailId); }
                else item.Value.Remove(detailId);
            }
        }

        /// <summary>
        /// A linear scan of all cached tracks; each album member below runs it once per call.
        /// </summary>
        private List<HeliumTrack> AlbumTracks(int albumId) => TracksCache.Tracks.Values.Where(t => t.AlbumId == albumId).ToList();

        public int BitrateForAlbum(int albumId)
        {
            var tracks = AlbumTracks(albumId);
            // The average is truncated toward zero: 320, 256 and 193 average 256.33 and give 256.
            // An album with no cached tracks gives 0.
            return tracks.Count == 0 ? 0 : (int)tracks.Average(t => t.Bitrate);
        }

        public string SamplerateForAlbum(int albumId)
        {
            // Joins the distinct positive frequencies in ascending order with "/". Example: 48000,
            // 44100, 44100, 0 give "44100/48000"; an album with none gives an empty string.
            return string.Join("/", AlbumTracks(albumId).Select(t => t.Frequency).Where(f => f > 0).Distinct().OrderBy(f => f));
        }

        public int BitsPerSecondForAlbum(int albumId)
        {
            var tracks = AlbumTracks(albumId);
            // Gives the largest BitsPerSample among the album's cached tracks, or 0 when there are
            // none.
            return tracks.Count == 0 ? 0 : tracks.Max(t => t.BitsPerSample);
        }

        /// <summary>
        /// The tracks the artist (or, with useGroupMembers, a group the artist is a member of) performs, and the
        /// tracks the artist remixed.
        /// </summary>
        public (List<HeliumTrack> worksAs, List<HeliumTrack> worksWith) AllTracksFromArtistGrouped(string artistName, bool useGroupMembers)
        {
            StringComparison sc = StringComparison.InvariantCultureIgnoreCase;
            // Names are compared ignoring case, so the group names added below match tracks
            // whatever their casing.
            HashSet<string> names = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase) { artistName };
            if (useGroupMembers)
            {
                // Groups are found through the repository from the artist's id, but their names
                // come from ArtistCache, so a group missing from that cache adds nothing.
                int artistId = _trackViewDal.GetArtistIdByName(artistName);
                foreach (int groupId in _trackViewDal.GetArtistForGroupMember(artistId))
                {
                    if (ArtistCache.Artists.TryGetValue(groupId, out HeliumArtist group)) names.Add(group.ArtistName);
                }
            }

            // A track counts when its main artist, or any of its listed artists, equals one of the
            // names. A null name is compared as empty text.
            List<HeliumTrack> worksAs = TracksCache.Tracks.Values.Where(t => names.Contains(t.Artist ?? string.Empty) ||
                (t.Artists != null && t.Artists.Any(a => names.Contains(a.Name ?? string.Empty)))).ToList();
            // Remixes match only the given artist's own name, never a group name, as a
            // case-insensitive substring of Remix. Tracks already in worksAs are left out, so the
            // two lists never overlap.
            List<HeliumTrack> worksWith = TracksCache.Tracks.Values.Where(t => !string.IsNullOrEmpty(t.Remix) &&
                t.Remix.IndexOf(artistName, sc) > -1 && !worksAs.Contains(t)).ToList();
            return (worksAs, worksWith);
        }

        public List<HeliumTrack> AllTracksFromArtist(string artistName, bool includeRemix, bool useGroupMembers)
        {
            var (worksAs, worksWith) = AllTracksFromArtistGrouped(artistName, useGroupMembers);
            // The list returned is worksAs itself, with the remixes appended at its end.
            if (includeRemix) worksAs.AddRange(worksWith);
            return worksAs;
        }

        public (string? discogsid, string? discogsurlclean) DiscogsIdForTrack(int detailId)
        {
            var ids = ExternalIdsForTrack(detailId);
            ids.TryGetValue(PluginExternalIds.DiscogsReleaseTrackId, out string? trackId);
            ids.TryGetValue(PluginExternalIds.DiscogsReleaseId, out string? releaseId);
            // The track-level id wins over the release id when both are present, and either may be
            // missing.
            string? discogsId = string.IsNullOrEmpty(trackId) ? releaseId : trackId;
            // The second value is null when there is no release id; otherwise it is the fixed
            // release page prefix followed by that id.
            return (discogsId, string.IsNullOrEmpty(releaseId) ? null : "https://www.discogs.com/release/" + releaseId);
        }

        /// <summary>
        /// The credits are the track's artist entries that carry a function (tblArtist_x_detail.ArtistFunction).
        /// </summary>
        public Task<List<TrackCredit>> GetCreditsForTrackAsync(int detailId)
        {
            List<TrackCredit> credits = new List<TrackCredit>();
            // Reads only the cached artist mappings. A track with no cached mapping, for instance
            // after InvalidateTrackMappings cleared them, gives an empty list.
            if (ArtistCache.ArtistDetailMappings.TryGetValue(detailId, out List<HeliumArtistDetailItem> items))
            {
                int order = 0;
                foreach (HeliumArtistDetailItem item in items.Where(i => !string.IsNullOrEmpty(i.Function)))
                    credits.Add(new TrackCredit(HeliumCreditType.InvolvedPeople, item.Function, item.ArtistId, item.Name, order++));
            }
            return Task.FromResult(credits);
        }

        public Task UpdateBpmForTrack(HeliumTrack track, int newBpm) => _trackViewDal.UpdateBpmForTrack(track, newBpm);

        public Task UpdateTemperatureForTrack(HeliumTrack track, float temperature) => _trackViewDal.UpdateTemperatureForTrack(track, temperature);

        public Task UpdateInitialKeyForTrack(HeliumTrack track, string initialKey) => _trackViewDal.UpdateInitialKeyForTrack(track, initialKey);

        public Task UpdateMoodForTrackAsync(HeliumTrack track, string mood) => _trackViewDal.UpdateMoodForTrackAsync(track, mood);

        public Task<List<HeliumTrack>> GetDirtyBpmItemsAsync() => _trackViewDal.GetDirtyBpmItemsAsync();

        public ExtraMetaDataForScripts GetExtraDataForTrack(int detailId) => _trackViewDal.GetExtraDataForTrack(detailId);

        public Task<Dictionary<int, ExtraMetaDataForScripts>> GetExtraDataForTracksAsync(IEnumerable<int> detailIds) => _trackViewDal.GetExtraDataForTracksAsync(detailIds);

        public void UpdateLastModifiedForFilename(string filename) => _trackViewDal.UpdateLastModifiedForFilename(filename);

        public async Task<HeliumTrack> GetParentTrackForSubtrackAsync(int parentId) => await _trackViewDal.GetParentTrackForSubtrackAsync(parentId);

        public Dictionary<PluginExternalIds, string> ExternalIdsForTrack(int detailId) => _trackViewDal.ExternalIdsForTrack(detailId);

        public void UpdateReplayGain(int detailId, double trackGain, double albumGain) => _trackViewDal.UpdateReplayGain(detailId, trackGain, albumGain);

        public void UpdateMetadata(int detailId, string filename, HeliumTrack track) => _trackViewDal.UpdateMetadata(detailId, filename, track);

        public Task UpdateLyricsAsync(int detailId, string lyrics) => _trackViewDal.UpdateLyricsAsync(detailId, lyrics);

        public Dictionary<int, List<int>> GetGroupArtistIdsForMembers(IEnumerable<int> memberArtistIds) => _trackViewDal.GetGroupArtistIdsForMembers(memberArtistIds);

        public async Task<RemoveTracksHolder> RemoveTracksOpt(List<HeliumTrack> tracks, Action updateProgressAction)
        {
            RemoveTracksHolder holder = await _trackViewDal.RemoveTracksOpt(tracks, updateProgressAction);
            // The cache is pruned only once the repository removal has completed, so a removal
            // that throws leaves the cached tracks in place.
            foreach (HeliumTrack trk in tracks) TracksCache.Tracks.Remove(trk.DetailId);
            // DeletedArtistIds is replaced, not added to. It holds just this call's removed
            // artists, or nothing when the holder reports none.
            _deletedArtistIds.Clear();
            if (holder.RemovedArtists != null) _deletedArtistIds.AddRange(holder.RemovedArtists);
            return holder;
        }

        public async Task<List<HeliumTrack>> GetTracksFromSearch(string expr, List<SimpleSearchField> searchFields)
        {
            List<int> ids = await _trackViewDal.GetTracksFromSearchAsync(expr, searchFields);
            // The repository search yields detail ids, which GetTracksFromIdList turns into
            // tracks.
            return GetTracksFromIdList(ids);
        }

        /// <summary>
        /// The Task.FromResult wrappers run the synchronous member on the caller's thread and wrap
        /// its result in a completed task.
        /// </summary>
        public Task<int> GetRatingForTrackAsync(int detailId) => Task.FromResult(GetRatingForTrack(detailId));

        public Task<ObservableCollection<TrackGenre>> GenresAsync() => Task.FromResult(Genres);

        public Task<List<HeliumTrack>> GetAllTracksStartupAsync() => Task.FromResult(GetAllTracksStartup());

        /// <summary>
        /// The Task.Run wrappers queue the synchronous member on the thread pool and return at
        /// once, so the work can run alongside the caller and other such calls.
        /// </summary>
        public Task<List<HeliumTrack>> GetTracksFromArtistAsync(int artistId) => Task.Run(() => GetTracksFromArtist(artistId));

        public Task<List<HeliumTrack>> GetTracksFromArtistUsingCacheAsync(int artistId) => Task.Run(() => GetTracksFromArtistUsingCache(artistId));

        public async Task<(bool updateOk, string errorMessage)> SetFavouriteAsync(int detailId, bool isFavourite)
        {
            var result = await _trackViewDal.SetFavouriteAsync(detailId, isFavourite);
            // Whenever the track is cached, its flag is set to the requested value. The
            // repository's result is passed back to the caller unchanged.
            if (TracksCache.Tracks.TryGetValue(detailId, out HeliumTrack track)) track.IsFavourite = isFavourite;
            return result;
        }

        /// <summary>
        /// An explicit implementation, reachable only through an ITrackViewBusiness reference.
        /// </summary>
        Task ITrackViewBusiness.CacheAllTracks() => Task.Run(CacheAllTracks);

        public Task CacheAllTracksStartupAsync() => Task.Run(CacheAllTracksStartup);

        public Task MapArtistsToTracksAsync(List<int> detailIds) => Task.Run(() => MapArtistsToTracks(detailIds));

        public Task RecacheTracksAsync(List<int> ids, bool forceUseInStatement = false) => Task.Run(() => RecacheTracks(ids, forceUseInStatement));

        public Task UpdateGainForFileAsync(int detailId, double trackGain, double albumGain) => Task.Run(() => UpdateGainForFile(detailId, trackGain, albumGain));

        public Task<int> GetAlbumIdForDetailItemAsync(int detailId) => Task.Run(() => GetAlbumIdForDetailItem(detailId));

        public Task<List<DateTime>> PlayedDatesAsync(int detailId) => Task.Run(() => PlayedDates(detailId));

        public Task<List<HeliumTrack>> GetSimilarTracksAsync(HeliumTrack track, int limit = 0) => Task.Run(() => GetSimilarTracks(track, limit));

        public Task<int> PlayCounterAsync(int detailId) => Task.Run(() => PlayCounter(detailId));

        public Task<DateTime?> LastPlayedAsync(int detailId) => Task.Run(() => LastPlayed(detailId));

        public Task<ObservableCollection<TrackStatisticsItem>> GetTrackStatisticsForAlbumAsync(HeliumAlbum album) => Task.Run(() => GetTrackStatisticsForAlbum(album));

        public Task<List<int>> SubtracksForFileAsync(string filename) => Task.Run(() => SubtracksForFile(filename));

        public Task<List<HeliumTrack>> GetDirtyItemsAsync() => Task.Run(() => GetDirtyItems);

        public Task ClearDirtyItemsAsync() => Task.Run(ClearDirtyItems);

        public Task<int> GetPlayCountAsync(int id) => Task.Run(() => GetPlayCount(id));

        public int GetPlayCountSync(int id) => GetPlayCount(id);

        public Task<List<TrackHolder>> GetAllFilesInPathAsync(string rootPath) => Task.Run(() => GetAllFilesInPath(rootPath));

        public Task UpdateFilenameAndTypeByIdAsync(int detailId, string filename, byte itemType, int bitrate, int sampleRate, int vbrCbr, bool hasSubtracks, long duration)
            => Task.Run(() => UpdateFilenameAndTypeById(detailId, filename, itemType, bitrate, sampleRate, vbrCbr, hasSubtracks, duration));

        public Task<List<TrackHolder>> GetFilesFromArtistAsync(int artistId) => Task.Run(() => GetFilesFromArtist(artistId));

        public Task<List<TrackHolder>> GetFilesFromAlbumAsync(int albumId) => Task.Run(() => GetFilesFromAlbum(albumId));

        public Task UpdateArtistTagsOnFilesAsync(IMFileList fileList) => Task.Run(() => UpdateArtistTagsOnFiles(fileList));

        public Task MoveTracksToAlbumAsync(List<HeliumTrack> tracks, int albumId) => Task.Run(() => MoveTracksToAlbum(tracks, albumId));

        public Task<List<HeliumTrack>> AllTracksForLabelAsync(int labelId) => Task.Run(() => AllTracksForLabel(labelId));

        public Task<List<HeliumTrack>> GetTracksForYear(int year, bool includeRecYear = false) => GetTracksForYear(year);

        public async Task RemoveTracksEx(List<HeliumTrack> tracks, Action updateProgressAction)
        {
            await RemoveTracksEx(tracks);
            // Progress is reported once, after all the tracks are removed, not once per track. A
            // null action is skipped.
            updateProgressAction?.Invoke();
        }

        public int GetAbsoluteDetailIdFromCache(string filename) => GetAbsoluteDetailId(filename);
    }
}
