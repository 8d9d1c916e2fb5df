/*
 * Exposes read-only MCP tools that answer questions about a music library by reading the track,
 * artist, genre and statistics services and a cached track list. A track search turns the tool
 * arguments into an AiTrackCriteria and resolves country and added-date arguments into id sets
 * first. It then takes candidates from either a text search or the whole cache, filters them with
 * AiTrackFilter and trims the result to a clamped limit. An ArgumentException raised while
 * resolving arguments is rethrown as McpException, so the caller sees its message. Artist ranking
 * uses the same criteria and filter path over the whole cache, and the class keeps no mutable
 * state between calls.
 */
using System.ComponentModel;
using System.Globalization;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.ViewModels;
using Helium.Api.Models.Interfaces.Cache;
using Helium.Api.Models.Interfaces.Services;
using ModelContextProtocol;
using ModelContextProtocol.Server;

namespace Helium.Api.Common.Ai.Tools;

/// <summary>
/// Read-only MCP tools over the user's music library.
/// </summary>
[McpServerToolType]
public sealed class AiLibraryTools(
    ITrackService trackService,
    ITracksCache tracksCache,
    IGenreService genreService,
    IArtistService artistService,
    IStatisticsService statisticsService)
{
    /// <summary>
    /// These are the default and upper bound for result counts: EffectiveLimit maps null to 25, 0
    /// to 1 and 500 to 200.
    /// </summary>
    public const int DefaultLimit = 25;
    public const int MaxLimit = 200;

    /// <summary>
    /// This is the page size for the text search, so at most this many text matches reach the
    /// remaining criteria.
    /// </summary>
    private const int MaxCandidates = 10000;
    /// <summary>
    /// This caps the ids per get_track_metadata call and is also quoted in that tool's error
    /// message.
    /// </summary>
    public const int MaxMetadataTracks = 50;
    /// <summary>
    /// This sets the length of the top genre and artist lists in the stats, and the default count
    /// for top_artists.
    /// </summary>
    private const int TopListSize = 10;

    [McpServerTool(Name = "search_tracks", ReadOnly = true, Idempotent = true, OpenWorld = false)]
    [Description("Search the user's music library. All supplied criteria are combined with AND; text criteria match partially. Returns compact track summaries; use get_track_metadata for full tags. For the user's favourites use favouritesOnly=true; never infer favourites from rating.")]
    public async Task<AiTrackList> SearchTracks(
        [Description("Free text matched against artist, title and album.")] string? text = null,
        [Description("Artist name (partial match), including featured artists.")] string? artist = null,
        [Description("Track title (partial match).")] string? title = null,
        [Description("Album name (partial match).")] string? album = null,
        [Description("Genre (partial match).")] string? genre = null,
        [Description("Country of the track's artist, e.g. \"Sweden\". Use list_countries for the stored names.")] string? country = null,
        [Description("Earliest release year, inclusive.")] int? yearFrom = null,
        [Description("Latest release year, inclusive.")] int? yearTo = null,
        [Description("Minimum BPM, inclusive.")] double? bpmMin = null,
        [Description("Maximum BPM, inclusive.")] double? bpmMax = null,
        [Description("Minimum rating in stars (0-5).")] double? minRating = null,
        [Description("Minimum temperature (energy level 1-10).")] double? temperatureMin = null,
        [Description("Maximum temperature (energy level 1-10).")] double? temperatureMax = null,
        [Description("Initial (musical) key exactly as tagged, e.g. \"8A\" or \"Am\".")] string? initialKey = null,
        [Description("Temperature label exactly as shown in Helium. One of: Ambient, Chillout, Downtempo, Laid Back, Groovy, Uptempo, Energetic, Peak Time, Intense, Full Party")] string? temperatureLabel = null,
        [Description("Only tracks where this field is empty. One of: ReleaseYear, Bpm, Genre, Album, InitialKey, Temperature, Comment")] string? missingField = null,
        [Description("Only the user's favourite (heart-marked) tracks.")] bool favouritesOnly = false,
        [Description("Only tracks that have never been played.")] bool notPlayed = false,
        [Description("Only tracks added in the last N calendar days, counting today (1 = added today, 7 = the past week). Uses the Streamer computer's local date.")] int? addedInLastDays = null,
        [Description("Earliest added date, inclusive, as yyyy-MM-dd.")] string? addedFrom = null,
        [Description("Latest added date, inclusive, as yyyy-MM-dd.")] string? addedTo = null,
        [Description("Return the matches in random order, e.g. to pick N random tracks.")] bool shuffle = false,
        [Description("Maximum number of tracks to return.")] int? limit = null)
    {
        // The variable is declared outside the try so that it stays usable after the catch has
        // converted argument errors.
        AiTrackCriteria criteria;
        try
        {
            // Blank text arguments become null so they do not count as criteria. The temperature
            // label is mapped to a level and the missing-field name is validated while the
            // criteria are built.
            criteria = new AiTrackCriteria
            {
                Artist = NullIfBlank(artist),
                Title = NullIfBlank(title),
                Album = NullIfBlank(album),
                Genre = NullIfBlank(genre),
                InitialKey = NullIfBlank(initialKey),
                YearFrom = yearFrom,
                YearTo = yearTo,
                BpmMin = bpmMin,
                BpmMax = bpmMax,
                MinRating = minRating,
                TemperatureMin = temperatureMin,
                TemperatureMax = temperatureMax,
                TemperatureLevel = NullIfBlank(temperatureLabel) is { } label ? AiTemperatureLabels.GetLevel(label) : null,
                MissingField = ValidMissingField(missingField),
                FavouritesOnly = favouritesOnly,
                NotPlayed = notPlayed,
            };

            // The country becomes the set of ids of artists with tracks whose stored country
            // contains the name. An unmatched country gives an empty set, not null.
            if (NullIfBlank(country) is { } countryName)
            {
                criteria.ArtistIds = await GetArtistIdsInCountry(countryName);
            }

            // The added-date arguments become an inclusive date range and then the set of track
            // ids added in it. With no date arguments this stays null. A bad date string or an
            // addedInLastDays below 1 throws ArgumentException from ResolveAddedRange.
            criteria.AddedTrackIds = ResolveAddedRange(addedInLastDays, addedFrom, addedTo) is { } addedRange
                ? trackService.GetIdListByAddedRange(addedRange.From, addedRange.To).ToHashSet()
                : null;
        }
        catch (ArgumentException ex)
        {
            // Rethrowing as McpException carries the validation message back to the tool caller.
            throw new McpException(ex.Message);
        }

        var searchText = NullIfBlank(text);
        // Free text counts as a criterion on its own. Without it, empty criteria are rejected.
        if (searchText is null && criteria is { IsEmpty: true })
        {
            throw new McpException("Supply at least one search criterion.");
        }

        // Without text, the whole cached list is the candidate pool. With text, the search's page
        // of up to MaxCandidates is used, and a null Tracks result becomes an empty array.
        IEnumerable<TrackViewModel> candidates = searchText is null
            ? tracksCache.GetAll().Item1
            : trackService.GetByExpression(searchText, new SearchTrackFilter { PageSize = MaxCandidates }).Tracks
              ?? Array.Empty<TrackViewModel>();

        // The field criteria apply to the candidates in both cases, so text and field criteria
        // combine with AND.
        IEnumerable<TrackViewModel> matches = AiTrackFilter.Apply(candidates, criteria);
        if (shuffle)
        {
            // Ordering by a random key drawn for each element shuffles the matches, giving a new
            // order on every call.
            matches = matches.OrderBy(_ => Random.Shared.Next());
        }

        // The possibly lazy sequence is handed over together with the clamped limit.
        return AiTrackList.From(matches, EffectiveLimit(limit));
    }

    [McpServerTool(Name = "list_artists", ReadOnly = true, Idempotent = true, OpenWorld = false)]
    [Description("List artists in the library, optionally filtered by country, name or favourites. Use this for questions like \"artists from Sweden\" instead of guessing from your own knowledge.")]
    public async Task<AiArtistList> ListArtists(
        [Description("Country exactly or partially as stored, e.g. \"Sweden\". Use list_countries for the stored names.")] string? country = null,
        [Description("Artist name (partial match).")] string? name = null,
        [Description("Only the user's favourite artists.")] bool favouritesOnly = false,
        [Description("Maximum number of artists to return.")] int? limit = null)
    {
        // Only artists with tracks are listed, and the filters below chain onto this sequence.
        IEnumerable<ArtistViewModel> artists = await GetArtistsWithTracks();

        string? countryName = NullIfBlank(country);
        if (countryName is not null)
        {
            // An artist with a null country never matches. The comparison is a partial,
            // case-insensitive match under the current culture.
            artists = artists.Where(a => a.Country?.Contains(countryName, StringComparison.CurrentCultureIgnoreCase) ?? false);
        }

        string? artistName = NullIfBlank(name);
        if (artistName is not null)
        {
            // The name filter uses the same partial, case-insensitive rule as the country filter
            // above.
            artists = artists.Where(a => a.Name?.Contains(artistName, StringComparison.CurrentCultureIgnoreCase) ?? false);
        }

        if (favouritesOnly)
        {
            artists = artists.Where(a => a.IsFavourite);
        }

        return AiArtistList.From(artists, EffectiveLimit(limit));
    }

    [McpServerTool(Name = "get_track_metadata", ReadOnly = true, Idempotent = true, OpenWorld = false)]
    [Description("Get all main tag fields for up to 50 tracks by id.")]
    public IReadOnlyList<AiTrackDetails> GetTrackMetadata(
        [Description("Track ids from search_tracks.")] int[] trackIds)
    {
        // An empty id array is rejected before any lookup.
        if (trackIds.Length == 0)
        {
            throw new McpException("Supply at least one track id.");
        }

        // More than MaxMetadataTracks ids are rejected outright, not truncated.
        if (trackIds.Length > MaxMetadataTracks)
        {
            throw new McpException($"At most {MaxMetadataTracks} track ids per call.");
        }

        // Duplicate ids collapse to one, keeping the order of first occurrence. Ids for which
        // GetSimple returns null are dropped silently, and every id that remains is then loaded in
        // full through Get.
        return trackIds
            .Distinct()
            .Where(id => trackService.GetSimple(id) is not null)
            .Select(id => AiTrackDetails.From(trackService.Get(id)))
            .ToList();
    }

    [McpServerTool(Name = "list_genres", ReadOnly = true, Idempotent = true, OpenWorld = false)]
    [Description("List all genres in the library with their track counts, sorted alphabetically.")]
    public IReadOnlyList<AiNamedCount> ListGenres()
    {
        // Genres with blank names are left out, which is why the null-forgiving Name below holds.
        // Sorting is case-insensitive under the current culture.
        return genreService.GetAll()
            .Where(g => !string.IsNullOrWhiteSpace(g.Name))
            .OrderBy(g => g.Name, StringComparer.CurrentCultureIgnoreCase)
            .Select(g => new AiNamedCount(g.Name!, g.NumberOfTracks))
            .ToList();
    }

    [McpServerTool(Name = "list_countries", ReadOnly = true, Idempotent = true, OpenWorld = false)]
    [Description("List the country names stored on artists in the library, sorted alphabetically.")]
    public AiNameList ListCountries()
    {
        // Country names that differ only in case are merged, keeping the first one seen. The count
        // is taken after that merge.
        var countries = artistService.GetCountries()
            .Where(c => !string.IsNullOrWhiteSpace(c))
            .Distinct(StringComparer.CurrentCultureIgnoreCase)
            .OrderBy(c => c, StringComparer.CurrentCultureIgnoreCase)
            .ToList();

        return new AiNameList(countries.Count, countries);
    }

    [McpServerTool(Name = "get_library_stats", ReadOnly = true, Idempotent = true, OpenWorld = false)]
    [Description("Library totals (tracks, artists, releases, genres, labels, total playtime) plus the top genres and artists by track count.")]
    public AiLibraryStats GetLibraryStats()
    {
        // The playtime string is built from separate day, hour and minute fields, so 3, 4 and 15
        // give "3d 4h 15m".
        var general = statisticsService.GetGeneralStatistics();

        return new AiLibraryStats
        {
            Tracks = general.NumberOfTracks,
            Artists = general.NumberOfArtists,
            Releases = general.NumberOfReleases,
            Genres = general.NumberOfGenres,
            Labels = general.NumberOfLabels,
            TotalPlaytime = $"{general.TotalPlaytimeDays}d {general.TotalPlaytimeHours}h {general.TotalPlaytimeMinutes}m",
            TopGenres = AiLibraryStats.Pairs(statisticsService.GetTopGenres(), TopListSize),
            TopArtists = AiLibraryStats.Pairs(statisticsService.GetTopArtists(), TopListSize),
        };
    }

    public static int EffectiveLimit(int? limit) => Math.Clamp(limit ?? DefaultLimit, 1, MaxLimit);

    private async Task<IEnumerable<ArtistViewModel>> GetArtistsWithTracks()
    {
        // The large page size asks for every artist with tracks in a single page, and a null
        // Artists list becomes an empty array.
        var result = await artistService.GetAll(new ArtistFilter { OnlyWithTracks = true, PageSize = 100000 });
        return result.Artists ?? Array.Empty<ArtistViewModel>();
    }

    private async Task<IReadOnlySet<int>> GetArtistIdsInCountry(string country)
    {
        var artists = await GetArtistsWithTracks();

        // This uses the same partial country match as list_artists and returns the ids as a set
        // for the artist criterion.
        return artists
            .Where(a => a.Country?.Contains(country, StringComparison.CurrentCultureIgnoreCase) ?? false)
            .Select(a => a.Id)
            .ToHashSet();
    }

    [McpServerTool(Name = "top_artists", ReadOnly = true, Idempotent = true, OpenWorld = false)]
    [Description("Rank artists over ALL matching tracks (no track limit), e.g. \"my top 10 artists from Sweden\". Each artist has track count, total plays, favourite count and average rating. Artists are grouped by the track's artist name, so \"A feat. B\" is its own entry.")]
    public async Task<AiArtistRankList> TopArtists(
        [Description("Ranking: tracks, plays, rating, favourites. Default tracks. For \"artists I like the most\" prefer favourites or rating.")] string? rankBy = null,
        [Description("Only artists from this country (partial match). Use list_countries for the stored names.")] string? country = null,
        [Description("Only tracks in this genre (partial match).")] string? genre = null,
        [Description("Only the user's favourite tracks.")] bool favouritesOnly = false,
        [Description("Earliest release year, inclusive.")] int? yearFrom = null,
        [Description("Latest release year, inclusive.")] int? yearTo = null,
        [Description("Number of artists to return (default 10).")] int? limit = null)
    {
        // Only genre, year range and favourites are taken from the arguments, and the country is
        // added below.
        var criteria = new AiTrackCriteria
        {
            Genre = NullIfBlank(genre),
            YearFrom = yearFrom,
            YearTo = yearTo,
            FavouritesOnly = favouritesOnly,
        };

        // Unlike in SearchTracks, this lookup sits outside the try block.
        if (NullIfBlank(country) is { } countryName)
        {
            criteria.ArtistIds = await GetArtistIdsInCountry(countryName);
        }

        try
        {
            var tracks = AiTrackFilter.Apply(tracksCache.GetAll().Item1, criteria);
            // The whole cache is filtered with no candidate cap. The limit defaults to TopListSize
            // rather than DefaultLimit and is clamped to 1..MaxLimit, and rankBy is interpreted by
            // AiArtistRanking.
            return AiArtistRanking.Rank(tracks, rankBy, Math.Clamp(limit ?? TopListSize, 1, MaxLimit));
        }
        catch (ArgumentException ex)
        {
            throw new McpException(ex.Message);
        }
    }

    /// <summary>
    /// The value is trimmed, so "  Sweden " becomes "Sweden", and whitespace alone becomes null.
    /// </summary>
    private static string? NullIfBlank(string? value) => string.IsNullOrWhiteSpace(value) ? null : value.Trim();

    private static string? ValidMissingField(string? field)
    {
        var name = NullIfBlank(field);
        if (name is null)
        {
            return null;
        }

        // Validation is left to AiTrackFilter, and the trimmed name is then passed on unchanged.
        AiTrackFilter.ValidateMissingField(name);
        return name;
    }

    /// <summary>
    /// Resolves the added-date criteria into an inclusive range. addedInLastDays counts calendar
    /// days including today, so 1 is "today" and 7 is "the last week".
    /// </summary>
    public static (DateOnly From, DateOnly To)? ResolveAddedRange(int? addedInLastDays, string? addedFrom, string? addedTo, DateOnly? today = null)
    {
        // The optional today argument fixes the reference date; otherwise the local clock's date
        // is used.
        var now = today ?? DateOnly.FromDateTime(DateTime.Now);

        // When addedInLastDays is set it wins, and addedFrom and addedTo are ignored.
        if (addedInLastDays is { } days)
        {
            if (days < 1)
            {
                throw new ArgumentException("addedInLastDays must be 1 or greater.");
            }

            // With today D, days = 7 gives D-6 through D, which is seven days inclusive, and days
            // = 1 gives D through D.
            return (now.AddDays(1 - days), now);
        }

        // Null means no added-date filter at all.
        if (NullIfBlank(addedFrom) is null && NullIfBlank(addedTo) is null)
        {
            return null;
        }

        // Open ends are filled in: a missing start becomes DateOnly.MinValue and a missing end
        // becomes today. So supplying only addedTo covers everything up to that date.
        var from = ParseDate(addedFrom, nameof(addedFrom)) ?? DateOnly.MinValue;
        var to = ParseDate(addedTo, nameof(addedTo)) ?? now;
        return (from, to);
    }

    private static DateOnly? ParseDate(string? value, string name)
    {
        var text = NullIfBlank(value);
        if (text is null)
        {
            return null;
        }

        // The format must match exactly under the invariant culture, so single-digit months or
        // days and other separators fail.
        if (!DateOnly.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
        {
            throw new ArgumentException($"{name} must be a date as yyyy-MM-dd.");
        }

        return date;
    }
}
