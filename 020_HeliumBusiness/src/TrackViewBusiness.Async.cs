using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.App.Models.Types;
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
        public Task<int> GetRatingForTrackAsync(int detailId) => Task.FromResult(GetRatingForTrack(detailId));

        public Task<ObservableCollection<TrackGenre>> GenresAsync() => Task.FromResult(Genres);

        public Task<List<HeliumTrack>> GetAllTracksStartupAsync() => Task.FromResult(GetAllTracksStartup());

        public Task<List<HeliumTrack>> GetTracksFromArtistAsync(int artistId) => Task.Run(() => GetTracksFromArtist(artistId));

        public Task<List<HeliumTrack>> GetTracksFromArtistUsingCacheAsync(int artistId) => Task.Run(() => GetTracksFromArtistUsingCache(artistId));

        public async Task<(bool, string query)> SetFavouriteAsync(int detailId, bool isFavourite)
        {
            await Task.Run(() => SetFavourite(detailId, isFavourite));
            return (true, string.Empty);
        }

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
            updateProgressAction?.Invoke();
        }

        public int GetAbsoluteDetailIdFromCache(string filename) => GetAbsoluteDetailId(filename);
    }
}
