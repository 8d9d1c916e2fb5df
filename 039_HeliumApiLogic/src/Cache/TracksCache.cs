using System;
using System.Collections.Generic;
using System.Linq;
using Helium.Api.Models.Interfaces.Cache;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.ViewModels;
using Streamer.Models.Api;

namespace Helium.Api.Logic.Cache;

/// <summary>
/// All tracks of the library as view models (with their artists and genres), cached per user
/// because ratings and favourites are per user. Built from the data layer on a miss and kept for
/// the cache expiry.
/// </summary>
public class TracksCache : ITracksCache
{
    private readonly ICacheProvider _cacheProvider;
    private readonly ITrackDataAccess _trackDataAccess;
    private readonly IHeliumUser _heliumUser;

    public TracksCache(ICacheProvider cacheProvider, ITrackDataAccess trackDataAccess, IHeliumUser heliumUser)
    {
        _cacheProvider = cacheProvider;
        _trackDataAccess = trackDataAccess;
        _heliumUser = heliumUser;
    }

    private string CacheKey => "TRACKS_" + _heliumUser.Id;

    /// <summary>
    /// The tracks of the given ids in the order of the ids; ids not in the library are skipped. The
    /// count is the number of tracks returned.
    /// </summary>
    public Tuple<IEnumerable<TrackViewModel>, int> GetByIdList(ICollection<int> idList)
    {
        var tracks = GetOrCacheTracks();
        var list = idList.Where(tracks.ContainsKey).Select(id => tracks[id]).ToList();
        return new Tuple<IEnumerable<TrackViewModel>, int>(list, list.Count);
    }

    public Tuple<IEnumerable<TrackViewModel>, int> GetAll()
    {
        var tracks = GetOrCacheTracks();
        return new Tuple<IEnumerable<TrackViewModel>, int>(tracks.Values.ToList(), tracks.Count);
    }

    /// <summary>
    /// Replaces the cached copy of the track, when the cache holds the tracks.
    /// </summary>
    public void UpdateTrack(TrackViewModel track)
    {
        if (_cacheProvider.TryGet(CacheKey, out Dictionary<int, TrackViewModel> tracks) && tracks != null)
        {
            lock (tracks)
            {
                tracks[track.Id] = track;
            }
        }
    }

    public void Invalidate()
    {
        _cacheProvider.Invalidate(CacheKey);
    }

    private Dictionary<int, TrackViewModel> GetOrCacheTracks()
    {
        return _cacheProvider.Get(CacheKey, CacheProvider.CacheExpiry, LoadTracks);
    }

    private Dictionary<int, TrackViewModel> LoadTracks()
    {
        var artists = _trackDataAccess.GetMultipleArtists2();
        var genres = _trackDataAccess.GetMultipleGenres2();
        var tracks = new Dictionary<int, TrackViewModel>();
        foreach (var track in _trackDataAccess.GetAll())
        {
            var viewModel = AutoMapperConfiguration.Mapper.Map<TrackViewModel>(track);
            viewModel.Artists = artists != null && artists.TryGetValue(track.Id, out var trackArtists) ? trackArtists : new List<Helium.Api.Models.Types.MultipleArtist>();
            viewModel.Genres = genres != null && genres.TryGetValue(track.Id, out var trackGenres) ? trackGenres : new List<Helium.Api.Models.Types.TrackGenre>();
            // The first track of a duplicated id is kept.
            tracks.TryAdd(track.Id, viewModel);
        }

        return tracks;
    }
}
