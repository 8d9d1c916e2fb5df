/*
 * Collects, for one country, the artists the data layer lists under it and then, artist by artist,
 * their albums and their tracks' genre names, awaiting each call in turn. GetInsight folds these
 * into totals and breakdowns, merging albums shared by several of the country's artists by id.
 * GetRandomReleases repeats only the album walk. Both share Breakdown for case-insensitive name
 * counts and Shuffle for random order, and neither keeps state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Logic.Services;

/// <summary>
/// Per-country overview built from the artists whose country matches: their releases (as album
/// artist or artist), the labels, genres and decades of those releases, and a few random releases.
/// </summary>
public class CountryInsightService : ICountryInsightService
{
    /// <summary>
    /// Cap on the TopArtists list; the releases in the insight are capped separately at 8.
    /// </summary>
    private const int TopArtistCount = 10;

    private readonly IArtistDataAccess _artistDataAccess;
    private readonly IAlbumService _albumService;
    private readonly ITrackService _trackService;

    public CountryInsightService(IArtistDataAccess artistDataAccess, IAlbumService albumService, ITrackService trackService)
    {
        _artistDataAccess = artistDataAccess;
        _albumService = albumService;
        _trackService = trackService;
    }

    public async Task<CountryInsightViewModel> GetInsight(string country)
    {
        // Duplicate ids from the data layer are dropped, so TotalArtists and the per-artist loop
        // count each artist once. A country with no artists gives an empty list, so every total is
        // 0 and every breakdown is empty.
        var artistIds = _artistDataAccess.GetByCountry(country).Distinct().ToList();
        var artists = (await _artistDataAccess.GetSimpleByIdList(artistIds)).ToList();

        var albumsByArtist = new Dictionary<int, List<AlbumViewModel>>();
        var genres = new List<string>();
        foreach (var artistId in artistIds)
        {
            // Album counts per artist are kept before the merge by id, so TopArtists credits a
            // shared album to each of its artists. A null Albums list counts as none.
            albumsByArtist[artistId] = (await _albumService.GetByArtist(artistId)).Albums?.ToList() ?? new List<AlbumViewModel>();
            // PageSize int.MaxValue asks for every track of the artist in one page. Genre names
            // are gathered per track and per artist without merging, so a track listed under two
            // of the country's artists adds its genres twice.
            var tracks = await _trackService.GetByArtist(artistId, new TrackFilter { PageSize = int.MaxValue });
            genres.AddRange((tracks?.Tracks ?? Enumerable.Empty<TrackViewModel>())
                .SelectMany(t => t.Genres ?? Enumerable.Empty<Helium.Api.Models.Types.TrackGenre>())
                .Select(g => g.Name)
                .Where(n => !string.IsNullOrWhiteSpace(n)));
        }

        // An album with several artists from the country counts once.
        var releases = albumsByArtist.Values.SelectMany(a => a).GroupBy(a => a.Id).Select(g => g.First()).ToList();
        // Computed once because it feeds both TopGenreName and GenreBreakdown. TopGenreName is its
        // first and most frequent entry, or null when there are no genres.
        var genreBreakdown = Breakdown(genres);

        // TotalArtists counts ids, while TopArtists lists only the artists GetSimpleByIdList
        // returned, ties broken by name. Decades use integer division: ReleaseYear 1987 becomes
        // 1987 / 10 * 10 = 1980, named "1980s", and years of 0 or less are left out. Labels are
        // counted without regard to case, so "Warp" and "WARP" are one label.
        return new CountryInsightViewModel
        {
            CountryName = country,
            TotalArtists = artistIds.Count,
            TotalAlbums = releases.Count,
            TotalLabels = releases.Select(a => a.AlbumLabel).Where(l => !string.IsNullOrWhiteSpace(l)).Distinct(StringComparer.CurrentCultureIgnoreCase).Count(),
            TopGenreName = genreBreakdown.FirstOrDefault()?.Name,
            TopArtists = artists
                .Select(a => new CountryArtistViewModel { ArtistId = a.Id, ArtistName = a.Name, AlbumCount = albumsByArtist.TryGetValue(a.Id, out var albums) ? albums.Count : 0 })
                .OrderByDescending(a => a.AlbumCount)
                .ThenBy(a => a.ArtistName)
                .Take(TopArtistCount)
                .ToList(),
            LabelsBreakdown = Breakdown(releases.Select(a => a.AlbumLabel)),
            GenreBreakdown = genreBreakdown,
            DecadesBreakdown = releases
                .Where(a => a.ReleaseYear > 0)
                .GroupBy(a => a.ReleaseYear / 10 * 10)
                .OrderBy(g => g.Key)
                .Select(g => new NameCount { Name = g.Key + "s", Count = g.Count() })
                .ToList(),
            Releases = Shuffle(releases).Take(8).ToList()
        };
    }

    /// <summary>
    /// Runs the same album walk as GetInsight but skips genres. TryAdd keeps the first album seen
    /// for each id, and a count above the number of releases returns them all.
    /// </summary>
    public async Task<IEnumerable<AlbumViewModel>> GetRandomReleases(string country, int count = 8)
    {
        var releases = new Dictionary<int, AlbumViewModel>();
        foreach (var artistId in _artistDataAccess.GetByCountry(country).Distinct())
        {
            foreach (var album in (await _albumService.GetByArtist(artistId)).Albums ?? Enumerable.Empty<AlbumViewModel>())
            {
                releases.TryAdd(album.Id, album);
            }
        }

        return Shuffle(releases.Values).Take(count).ToList();
    }

    /// <summary>
    /// Counts non-blank names without regard to case, and each group takes the first spelling met
    /// as its name. The most frequent comes first and ties go by name, e.g. [Rock, rock, Jazz]
    /// gives Rock 2 then Jazz 1.
    /// </summary>
    private static List<NameCount> Breakdown(IEnumerable<string> names)
    {
        return names
            .Where(n => !string.IsNullOrWhiteSpace(n))
            .GroupBy(n => n, StringComparer.CurrentCultureIgnoreCase)
            .Select(g => new NameCount { Name = g.Key, Count = g.Count() })
            .OrderByDescending(n => n.Count)
            .ThenBy(n => n.Name)
            .ToList();
    }

    /// <summary>
    /// Each album gets one random key from the shared thread-safe generator and the sequence is
    /// sorted by it. The result is lazy, so every enumeration shuffles anew.
    /// </summary>
    private static IEnumerable<AlbumViewModel> Shuffle(IEnumerable<AlbumViewModel> albums)
    {
        return albums.OrderBy(_ => Random.Shared.Next());
    }
}
