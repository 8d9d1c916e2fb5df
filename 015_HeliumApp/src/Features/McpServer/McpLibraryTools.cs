/*
 * Exposes the Helium music library as read-only MCP tools: track search, tag lookup by id, genre,
 * country and artist listings, artist ranking and library statistics. Structured criteria are
 * turned into advanced-search holders by McpSearchQueryBuilder. When there are any, they are set
 * as QueryData on the shared query engine, and the query it builds is run against the track
 * business layer. Otherwise tracks come from the cache or a plain text search. Favourites, folder,
 * play state, added date and shuffle are then applied in memory. List sizes are capped by the
 * configured MaxResults, and argument errors are rethrown as McpException so the client sees the
 * message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Helpers;
using Helium.Business.Interfaces;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.App.Models.Types;
using ModelContextProtocol;
using ModelContextProtocol.Server;

namespace Helium.App.Features.McpServer;

/// <summary>
/// MCP tools over the Helium library.
/// </summary>
[McpServerToolType]
public sealed class McpLibraryTools
{
    private readonly ITrackViewBusiness _trackViewBusiness;
    private readonly IGenreViewBusiness _genreViewBusiness;
    private readonly IArtistViewBusiness _artistViewBusiness;
    /// <summary>
    /// Holds state between calls: every path that queries assigns QueryData immediately before
    /// calling GetQuery, so the query it builds reflects that call's criteria.
    /// </summary>
    private readonly IQueryEngine _queryEngine;
    private readonly IMcpStatisticsService _statisticsService;
    /// <summary>
    /// Supplies MaxResults, the upper bound for every returned list in this class.
    /// </summary>
    private readonly McpServerSettings _settings;

    public McpLibraryTools(
        ITrackViewBusiness trackViewBusiness,
        IGenreViewBusiness genreViewBusiness,
        IArtistViewBusiness artistViewBusiness,
        IQueryEngine queryEngine,
        IMcpStatisticsService statisticsService,
        McpServerSettings settings)
    {
        _trackViewBusiness = trackViewBusiness;
        _genreViewBusiness = genreViewBusiness;
        _artistViewBusiness = artistViewBusiness;
        _queryEngine = queryEngine;
        _statisticsService = statisticsService;
        _settings = settings;
    }

    [McpServerTool(Name = "search_tracks", ReadOnly = true, Idempotent = true, OpenWorld = false)]
    [Description(
        "Search the user's Helium music library. All supplied criteria are combined with AND. " +
        "Text criteria match partially (contains). Returns compact track summaries; use " +
        "get_track_metadata for full tags. For the user's favourites use favouritesOnly=true; " +
        "never infer favourites from rating.")]
    public async Task<McpTrackList> SearchTracks(
        [Description("Only the active Helium user's favourite (heart-marked) tracks.")] bool favouritesOnly = false,
        [Description("Free text matched against artist, title and album.")] string? text = null,
        [Description("Artist name (partial match).")] string? artist = null,
        [Description("Track title (partial match).")] string? title = null,
        [Description("Album name (partial match).")] string? album = null,
        [Description("Genre (partial match).")] string? genre = null,
        [Description("Country of the track's artist (partial match), e.g. \"Sweden\". Use list_countries for the names stored in the library.")] string? country = null,
        [Description("Earliest release year, inclusive.")] int? yearFrom = null,
        [Description("Latest release year, inclusive.")] int? yearTo = null,
        [Description("Minimum BPM, inclusive.")] int? bpmMin = null,
        [Description("Maximum BPM, inclusive.")] int? bpmMax = null,
        [Description("Minimum rating in stars (0-5).")] double? minRating = null,
        [Description("Minimum temperature (energy level 1-10, e.g. 1 = Ambient, 10 = Full Party).")] int? temperatureMin = null,
        [Description("Maximum temperature (energy level 1-10).")] int? temperatureMax = null,
        [Description("Temperature label exactly as shown in Helium. One of: Ambient, Chillout, Downtempo, Laid Back, Groovy, Uptempo, Energetic, Peak Time, Intense, Full Party")] string? temperatureLabel = null,
        [Description("Only tracks where this field is empty. One of: ReleaseYear, Bpm, Genre, Album, Composer, InitialKey, Mood, Temperature")] string? missingField = null,
        [Description("Only tracks in this folder, e.g. \"D:\\Music\\Psy\".")] string? folder = null,
        [Description("With folder: include tracks in subfolders.")] bool includeSubfolders = true,
        [Description("Only tracks that have never been played.")] bool notPlayed = false,
        [Description("Only tracks added to the library in the last N calendar days, counting today (1 = added today, 7 = the past week). Uses the local date of the Helium computer; prefer this for relative questions like \"today\" or \"this week\".")] int? addedInLastDays = null,
        [Description("Earliest added date, inclusive, as yyyy-MM-dd.")] string? addedFrom = null,
        [Description("Latest added date, inclusive, as yyyy-MM-dd.")] string? addedTo = null,
        [Description("Return the matches in random order, e.g. to pick N random tracks.")] bool shuffle = false,
        [Description("Maximum number of tracks to return.")] int? limit = null)
    {
        // Only these fields become query holders; text, favourites, folder, play state and added
        // date are handled separately below. An unknown temperature label or invalid criterion
        // throws here, before any tracks are loaded.
        var holders = BuildHolders(new McpSearchCriteria
        {
            Artist = artist,
            Title = title,
            Album = album,
            Genre = genre,
            Country = country,
            YearFrom = yearFrom,
            YearTo = yearTo,
            BpmMin = bpmMin,
            BpmMax = bpmMax,
            MinRating = minRating,
            TemperatureMin = temperatureMin,
            TemperatureMax = temperatureMax,
            TemperatureLevel = ResolveTemperatureLabel(temperatureLabel),
            MissingField = missingField
        });

        // Trimming makes whitespace-only text or folder count as absent in the criterion check
        // below.
        var freeText = text?.Trim() ?? string.Empty;
        var folderPath = folder?.Trim() ?? string.Empty;
        var addedRange = ResolveAddedRange(addedInLastDays, addedFrom, addedTo);

        // Shuffle, limit and includeSubfolders alone do not count as criteria, so a call with only
        // those is rejected.
        if (holders.Count == 0 && freeText.Length == 0 && !favouritesOnly && folderPath.Length == 0
            && !notPlayed && addedRange is null)
        {
            throw new McpException("Supply at least one search criterion.");
        }

        List<HeliumTrack> tracks;
        // With no holders and no text, the whole cache is read, passing favouritesOnly through
        // with empty strings and null filters for the other arguments.
        if (holders.Count == 0 && freeText.Length == 0)
        {
            tracks = _trackViewBusiness.GetTracksFromCache(string.Empty, favouritesOnly, 0, string.Empty, null, null, "").ToList();
        }
        else if (holders.Count == 0)
        {
            // Text only, with no structured criteria, uses the library's own text search instead
            // of the query engine.
            tracks = await _trackViewBusiness.GetTracksFromSearch(freeText);
        }
        else
        {
            // QueryData must be assigned before GetQuery, or the query would be built from the
            // previous call's holders.
            _queryEngine.QueryData = holders;
            tracks = await _trackViewBusiness.GetTracksFromQuery(_queryEngine.GetQuery());

            if (freeText.Length > 0)
            {
                // When text is combined with structured criteria, it is matched in memory against
                // the query results, so both conditions must hold.
                tracks = tracks.Where(t => McpSearchQueryBuilder.MatchesText(t, freeText)).ToList();
            }
        }

        if (favouritesOnly)
        {
            // Applied on every path, because the text search and query paths do not receive the
            // favourites flag.
            tracks = tracks.Where(t => t.IsFavourite).ToList();
        }

        if (folderPath.Length > 0)
        {
            tracks = McpFolderFilter.InFolder(tracks, folderPath, includeSubfolders).ToList();
        }

        if (notPlayed)
        {
            // A track counts as unplayed only if its counter is zero or less and it has no
            // last-played date.
            tracks = tracks.Where(t => t.PlayCounter <= 0 && !t.LastPlayed.HasValue).ToList();
        }

        // The pattern matches only a non-null range and deconstructs it. Comparing AddedDate.Date
        // ignores the time of day, so the end date is fully included. Matches are ordered newest
        // first, an order that a later shuffle replaces.
        if (addedRange is (var addedStart, var addedEnd))
        {
            tracks = tracks.Where(t => t.AddedDate.Date >= addedStart && t.AddedDate.Date <= addedEnd)
                .OrderByDescending(t => t.AddedDate)
                .ToList();
        }

        if (shuffle)
        {
            // Each track gets a random sort key, which gives a random permutation before the limit
            // is applied.
            tracks = tracks.OrderBy(_ => System.Random.Shared.Next()).ToList();
        }

        // The limit is applied last, after all filters and shuffling. For example, with MaxResults
        // 100, a limit of 500 returns at most 100 tracks and a limit of 0 returns 1.
        return McpTrackList.From(tracks, EffectiveLimit(limit));
    }

    [McpServerTool(Name = "get_track_metadata", ReadOnly = true, Idempotent = true, OpenWorld = false)]
    [Description("Get all main tag fields for up to 50 tracks by id.")]
    public IReadOnlyList<McpTrackDetails> GetTrackMetadata(
        [Description("Track ids from search_tracks.")] int[] trackIds)
    {
        // An empty id array is rejected rather than returning an empty list.
        if (trackIds.Length == 0)
        {
            throw new McpException("Supply at least one track id.");
        }

        if (trackIds.Length > 50)
        {
            throw new McpException($"At most {50} track ids per call.");
        }

        // Duplicate ids are removed before lookup, so each track appears once in the result.
        var tracks = _trackViewBusiness.GetTracksFromIdList(trackIds.Distinct().ToList());
        return tracks.Select(McpTrackDetails.From).ToList();
    }

    [McpServerTool(Name = "list_genres", ReadOnly = true, Idempotent = true, OpenWorld = false)]
    [Description("List all genre names in the library, sorted alphabetically. Useful for spotting inconsistent spellings.")]
    public McpNameList ListGenres()
    {
        // Distinct uses a case-sensitive comparer while sorting ignores case, so spellings like
        // "Techno" and "techno" both survive and sort next to each other, which exposes
        // inconsistent spellings.
        var names = _genreViewBusiness.GetGenres()
            .Select(g => g.Genre)
            .Where(g => !string.IsNullOrWhiteSpace(g))
            .Distinct(StringComparer.CurrentCulture)
            .OrderBy(g => g, StringComparer.CurrentCultureIgnoreCase)
            .ToList();

        // The full list is returned, so the truncation flag is always false.
        return new McpNameList(names.Count, false, names);
    }

    [McpServerTool(Name = "list_countries", ReadOnly = true, Idempotent = true, OpenWorld = false)]
    [Description("List the country names stored on artists in the library, sorted alphabetically. Use these exact names with the country filter of search_tracks and list_artists.")]
    public async Task<McpNameList> ListCountries()
    {
        var countries = await _artistViewBusiness.CountriesAsync();
        var names = countries
            .Select(c => c.DisplayName)
            .Where(n => !string.IsNullOrWhiteSpace(n))
            .Distinct(StringComparer.CurrentCultureIgnoreCase)
            .OrderBy(n => n, StringComparer.CurrentCultureIgnoreCase)
            .ToList();

        return new McpNameList(names.Count, false, names);
    }

    [McpServerTool(Name = "list_artists", ReadOnly = true, Idempotent = true, OpenWorld = false)]
    [Description("List artist names in the library, optionally filtered by name (partial match) and/or the artist's country.")]
    public async Task<McpNameList> ListArtists(
        [Description("Optional partial artist name filter.")] string? filter = null,
        [Description("Only artists from this country (partial match), e.g. \"Sweden\". Use list_countries for the stored names.")] string? country = null,
        [Description("Maximum number of names to return.")] int? limit = null)
    {
        // Without a country, names come from the artist records. With a country, they come from
        // the artist field of the tracks that match the country query.
        var names = string.IsNullOrWhiteSpace(country)
            ? (await _artistViewBusiness.GetAllArtists()).Select(a => a.ArtistName)
            : await GetTrackArtistNamesAsync(country);

        // The filter text is trimmed and matched as a case-insensitive substring, and blank names
        // are dropped.
        var filtered = names
            .Distinct(StringComparer.CurrentCultureIgnoreCase)
            .Where(n => !string.IsNullOrWhiteSpace(n)
                        && (string.IsNullOrWhiteSpace(filter) || n.Contains(filter.Trim(), StringComparison.CurrentCultureIgnoreCase)))
            .OrderBy(n => n, StringComparer.CurrentCultureIgnoreCase)
            .ToList();

        var effective = EffectiveLimit(limit);
        // The count is the total number of matches before truncation, and the flag is true only
        // when the limit cut the list.
        return new McpNameList(filtered.Count, filtered.Count > effective, filtered.Take(effective).ToList());
    }

    [McpServerTool(Name = "top_artists", ReadOnly = true, Idempotent = true, OpenWorld = false)]
    [Description(
        "Rank artists over ALL matching tracks (no track limit), e.g. \"my top 10 artists from Sweden\". " +
        "Each artist has track count, total plays, favourite count and average rating. " +
        "Artists are grouped by the track's artist name, so \"A feat. B\" is its own entry.")]
    public async Task<McpArtistRankList> TopArtists(
        [Description("Ranking: tracks, plays, rating, favourites. Default tracks. For \"artists I like the most\" prefer favourites or rating.")] string? rankBy = null,
        [Description("Only artists from this country (partial match). Use list_countries for the stored names.")] string? country = null,
        [Description("Only tracks in this genre (partial match).")] string? genre = null,
        [Description("Only the active Helium user's favourite tracks.")] bool favouritesOnly = false,
        [Description("Earliest release year, inclusive.")] int? yearFrom = null,
        [Description("Latest release year, inclusive.")] int? yearTo = null,
        [Description("Number of artists to return (default 10).")] int? limit = null)
    {
        // Only country, genre and year range go into the query. The favourites flag is applied
        // afterwards, so ranking covers every matching track without a track limit.
        var holders = BuildHolders(new McpSearchCriteria
        {
            Country = country,
            Genre = genre,
            YearFrom = yearFrom,
            YearTo = yearTo
        });

        List<HeliumTrack> tracks;
        if (holders.Count == 0)
        {
            // With no structured criteria, every cached track is ranked, with favouritesOnly
            // passed through to the cache read.
            tracks = _trackViewBusiness.GetTracksFromCache(string.Empty, favouritesOnly, 0, string.Empty, null, null, "").ToList();
        }
        else
        {
            _queryEngine.QueryData = holders;
            tracks = await _trackViewBusiness.GetTracksFromQuery(_queryEngine.GetQuery());
        }

        if (favouritesOnly)
        {
            tracks = tracks.Where(t => t.IsFavourite).ToList();
        }

        try
        {
            // The artist count defaults to 10, unlike the other limits which default to
            // MaxResults, and is clamped to 1 through MaxResults. An ArgumentException from
            // ranking becomes an McpException with the same message.
            return McpArtistRanking.Rank(tracks, rankBy, Math.Clamp(limit ?? 10, 1, _settings.MaxResults));
        }
        catch (ArgumentException ex)
        {
            throw new McpException(ex.Message);
        }
    }

    [McpServerTool(Name = "get_library_stats", ReadOnly = true, Idempotent = true, OpenWorld = false)]
    [Description("Library overview: number of tracks, albums, artists, labels, genres, total playtime, and the top genres, artists and years.")]
    public Task<McpLibraryStats> GetLibraryStats()
    {
        // Returns the statistics service's task directly, without awaiting it here.
        return _statisticsService.GetOverviewAsync();
    }

    /// <summary>
    /// Reuses the shared query engine with a country-only criterion, which overwrites any QueryData
    /// set earlier. Artist names may repeat once per track, and the caller removes duplicates.
    /// </summary>
    private async Task<IEnumerable<string>> GetTrackArtistNamesAsync(string country)
    {
        _queryEngine.QueryData = BuildHolders(new McpSearchCriteria { Country = country });
        var tracks = await _trackViewBusiness.GetTracksFromQuery(_queryEngine.GetQuery());
        return tracks.Select(t => t.Artist);
    }

    /// <summary>
    /// A blank label means no temperature filter. Any other label must resolve to a level through
    /// TemperatureLabels.ForValue, or the call fails with the list of accepted labels.
    /// </summary>
    private static int? ResolveTemperatureLabel(string? label)
    {
        if (string.IsNullOrWhiteSpace(label))
        {
            return null;
        }

        if (McpTemperatureLabels.TryGetLevel(label, l => TemperatureLabels.ForValue(l), out var level))
        {
            return level;
        }

        throw new McpException(
            $"Unknown temperature label '{label}'. Use one of: Ambient, Chillout, Downtempo, Laid Back, Groovy, Uptempo, Energetic, Peak Time, Intense, Full Party.");
    }

    /// <summary>
    /// Resolves the added-date criteria into an inclusive date range, or null when unset.
    /// "Last N days" counts calendar days including today, measured on the Helium
    /// computer's local date so it matches what the user sees in the library.
    /// </summary>
    private static (DateTime Start, DateTime End)? ResolveAddedRange(int? inLastDays, string? from, string? to)
    {
        if (inLastDays is null && string.IsNullOrWhiteSpace(from) && string.IsNullOrWhiteSpace(to))
        {
            return null;
        }

        // The pattern matches only a non-null value below 1, so a null inLastDays passes this
        // check.
        if (inLastDays is < 1)
        {
            throw new McpException("addedInLastDays must be 1 or greater.");
        }

        // A missing bound leaves that side open. If the start ends up after the end, the range is
        // kept and simply matches no tracks.
        var start = ParseDate(from, "addedFrom") ?? DateTime.MinValue;
        var end = ParseDate(to, "addedTo") ?? DateTime.MaxValue.Date;

        if (inLastDays is int days)
        {
            // Counting today as day one: with days 7 and today on the 10th, AddDays(-6) gives the
            // 4th, so the 4th through the 10th is seven days. With days 1 the start is today.
            var fromRelative = DateTime.Today.AddDays(1 - days);
            // When both a relative window and addedFrom are given, the later start wins, so each
            // setting can only narrow the range.
            if (fromRelative > start)
            {
                start = fromRelative;
            }
        }

        return (start, end);
    }

    private static DateTime? ParseDate(string? value, string parameterName)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return null;
        }

        // Only exactly yyyy-MM-dd is accepted, parsed with the invariant culture, and the result
        // has a midnight time.
        if (DateTime.TryParseExact(
                value.Trim(),
                "yyyy-MM-dd",
                System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None,
                out var date))
        {
            return date;
        }

        throw new McpException($"{parameterName} must be a date in yyyy-MM-dd format.");
    }

    private int EffectiveLimit(int? limit)
    {
        // A missing limit means MaxResults. Any value is clamped into 1 through MaxResults, so
        // zero or negative limits return a single item.
        return Math.Clamp(limit ?? _settings.MaxResults, 1, _settings.MaxResults);
    }

    /// <summary>
    /// Wraps the query builder so its ArgumentException reaches the MCP client as an McpException
    /// with the same message.
    /// </summary>
    private static List<AdvancedSearchFieldHolder> BuildHolders(McpSearchCriteria criteria)
    {
        try
        {
            return McpSearchQueryBuilder.Build(criteria);
        }
        catch (ArgumentException ex)
        {
            throw new McpException(ex.Message);
        }
    }
}
