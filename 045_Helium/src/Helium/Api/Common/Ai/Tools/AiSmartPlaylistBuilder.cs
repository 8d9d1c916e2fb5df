/*
 * Turns a flat set of optional playlist filters into a smart-playlist container. Build passes each
 * filter to a small helper that appends one AND-combined holder to a shared list when the filter
 * is set and skips it when it is not. The static field descriptors pair a display name with a
 * column and a search type, and every call reuses them. Once the list is filled, Build rejects an
 * empty list and then attaches a limiter built from the track cap and the selection mode.
 */
using Helium.Abstractions.Types;

namespace Helium.Api.Common.Ai.Tools;

/// <summary>
/// Every filter is optional. A value that is null, blank, false or, for MinRating, not above zero
/// adds no clause, and at least one filter must add a clause or Build throws.
/// </summary>
public sealed record AiSmartPlaylistCriteria
{
    // Contains-matched fields blend with the rest via AND.
    public string? Artist { get; init; }
    public string? Title { get; init; }
    public string? Album { get; init; }
    public string? Genre { get; init; }
    public string? Country { get; init; }

    // Range fields — supply one bound or both; both bounds use the engine's Between operator.
    public int? YearFrom { get; init; }
    public int? YearTo { get; init; }
    public int? BpmMin { get; init; }
    public int? BpmMax { get; init; }
    public double? MinRating { get; init; }

    public int? TemperatureMin { get; init; }
    public int? TemperatureMax { get; init; }

    // Favourite flags that are set add an AND true clause.
    public bool FavouriteTracks { get; init; }
    public bool FavouriteArtists { get; init; }
    public bool FavouriteAlbums { get; init; }

    // List-size control exposed to the model.
    // null means do not apply a limiter.
    public int? MaxTracks { get; init; }

    // How to keep the chosen limit.
    // Must be one of LimitToSelectedByType names.
    public string SelectedBy { get; init; } = nameof(LimitToSelectedByType.Random);
}

/// <summary>
/// Converts simple, AI-friendly playlist criteria into the engine's smart-playlist
/// criteria tree (<see cref="SmartPlaylistContainer"/>). Each criterion becomes one
/// field holder, all combined with AND. The rating maps onto the engine's
/// "is at least" rating operator, so the tier and every higher one match.
/// </summary>
public static class AiSmartPlaylistBuilder
{
    /// <summary>
    /// Stored as the limiter's Number even when MaxTracks is null and the limiter is switched off.
    /// </summary>
    private const int DefaultLimitNumber = 25;
    /// <summary>
    /// Parsed once from the same names as SelectableByList. BuildLimiter checks membership here, so
    /// it refuses enum members that are not listed even though Enum.TryParse accepts them.
    /// </summary>
    private static readonly LimitToSelectedByType[] SelectableBy =
        "Random, HighestRating, LowestRating, MostPlayed, LeastPlayed, MostRecentlyPlayed, LeastRecentlyPlayed, MostRecentlyAdded, LeastRecentlyAdded, Artist, Album, Title, Genre"
            .Split(", ")
            .Select(Enum.Parse<LimitToSelectedByType>)
            .ToArray();

    /// <summary>
    /// Public so the text can be shown to the model, and BuildLimiter quotes it in its error
    /// message.
    /// </summary>
    public const string SelectableByList =
        "Random, HighestRating, LowestRating, MostPlayed, LeastPlayed, MostRecentlyPlayed, LeastRecentlyPlayed, MostRecentlyAdded, LeastRecentlyAdded, Artist, Album, Title, Genre";

    private static readonly AdvancedSearchField ArtistField = Textual("Artist", "tblartists.artistname");
    private static readonly AdvancedSearchField TitleField = Textual("Title", "tbldetail.title");
    private static readonly AdvancedSearchField AlbumField = Textual("Album", "tblalbums.albumname");
    private static readonly AdvancedSearchField GenreField = Textual("Genre", "tblgenres.genrename");
    private static readonly AdvancedSearchField CountryField = Textual("Country", "tblcountries.countryname");
    private static readonly AdvancedSearchField ReleaseYearField = Numeric("Release year", "tbldetail.relyear");
    private static readonly AdvancedSearchField BpmField = Numeric("BPM", "tbldetail.bpm");
    /// <summary>
    /// Rating and temperature have their own search types, so they are built inline rather than
    /// through the Textual, Numeric or Boolean helpers.
    /// </summary>
    private static readonly AdvancedSearchField RatingField = new()
    {
        Name = "Rating", DbField = "tblrating.rating", FieldType = AdvancedSearchType.Rating,
    };

    private static readonly AdvancedSearchField TemperatureField = new()
    {
        Name = "Temperature", DbField = "tbldetail.temperature", FieldType = AdvancedSearchType.Temperature,
    };
    private static readonly AdvancedSearchField FavouriteTrackField = Boolean("Is favourite track", "tblrating.isfavourite");
    private static readonly AdvancedSearchField FavouriteArtistField = Boolean("Is favourite artist", "tblartistrating.isfavourite");
    private static readonly AdvancedSearchField FavouriteAlbumField = Boolean("Is favourite album", "tblalbumrating.isfavourite");

    /// <summary>
    /// The helper order sets the order of holders in Items: text fields, then year and BPM, then
    /// rating, temperature and favourites. Throws ArgumentException when nothing was added or when
    /// the limiter inputs are invalid.
    /// </summary>
    public static SmartPlaylistContainer Build(AiSmartPlaylistCriteria criteria)
    {
        var holders = new List<AdvancedSearchFieldHolder>();

        AddContains(holders, ArtistField, criteria.Artist);
        AddContains(holders, TitleField, criteria.Title);
        AddContains(holders, AlbumField, criteria.Album);
        AddContains(holders, GenreField, criteria.Genre);
        AddContains(holders, CountryField, criteria.Country);
        AddRange(holders, ReleaseYearField, criteria.YearFrom, criteria.YearTo);
        AddRange(holders, BpmField, criteria.BpmMin, criteria.BpmMax);


        // Ratings are held in half-star steps; round the tier to the nearest step.
        if (criteria.MinRating is > 0)
        {
            // Clamps to 0..5, then doubles and rounds to half-star steps, e.g. 3.7 gives 7.4,
            // stored as 7; 5.5 clamps to 5 and gives 10. The at-least operator reads the first
            // param only.
            var minimum = (int)Math.Round(Math.Clamp(criteria.MinRating.Value, 0.0, 5.0) * 2);
            // Both params get the same value. For example, 3.25 doubles to 6.5, which Math.Round
            // sends to the even 6, while 3.75 gives 7.5 and rounds to 8.
            holders.Add(new AdvancedSearchFieldHolder
            {
                AdvancedSearchField = RatingField,
                ExpressionCombineField = And(),
                RatingOperator = new RatingArgumentField { Operator = RatingOperators.IsAtLeast },
                RatingParam1 = minimum,
                RatingParam2 = minimum,
            });
        }

        // Temperature is a 0-10 integer; each supplied bound becomes its own clause.
        if (criteria.TemperatureMin.HasValue)
        {
            // Bounds are clamped inside TemperatureHolder, so -3 becomes 0 and 14 becomes 10.
            holders.Add(TemperatureHolder(TemperatureOperators.IsAtLeast, criteria.TemperatureMin.Value));
        }

        if (criteria.TemperatureMax.HasValue)
        {
            holders.Add(TemperatureHolder(TemperatureOperators.IsAtMost, criteria.TemperatureMax.Value));
        }

        AddIsTrue(holders, FavouriteTrackField, criteria.FavouriteTracks);
        AddIsTrue(holders, FavouriteArtistField, criteria.FavouriteArtists);
        AddIsTrue(holders, FavouriteAlbumField, criteria.FavouriteAlbums);

        // Only filter holders count here, so MaxTracks or SelectedBy given alone do not pass the
        // check.
        if (holders.Count == 0)
        {
            throw new ArgumentException("Supply at least one criterion.");
        }

        // Called after the empty check, so a request with no filters reports that error rather
        // than a bad selectedBy.
        var limiter = BuildLimiter(criteria.MaxTracks, criteria.SelectedBy);

        return new SmartPlaylistContainer
        {
            Items = holders,
            Limiter = limiter
        };
    }

    private static SmartPlaylistLimiter BuildLimiter(int? maxTracks, string selectedBy)
    {
        // Validate selectedBy
        if (!Enum.TryParse<LimitToSelectedByType>(selectedBy.Trim(), ignoreCase: true, out var sel) || !SelectableBy.Contains(sel))
        {
            throw new ArgumentException($"selectedBy must be one of: {SelectableByList}.");
        }

        // Zero and negative caps are refused. Null passes and switches the limiter off below.
        if (maxTracks is { } mxt && mxt < 1)
        {
            throw new ArgumentException("maxTracks must be 1 or greater.");
        }

        // UseLimitor follows whether a cap was given. For example, null gives UseLimitor false
        // with Number 25, while 40 gives true with 40. The limit always counts songs.
        var limiter = new SmartPlaylistLimiter
        {
            UseLimitor = maxTracks.HasValue,
            Number = maxTracks ?? DefaultLimitNumber,
            LimitToType = LimitToType.Songs,
            LimitToSelectedByType = sel
        };

        return limiter;
    }

    /// <summary>
    /// Each call yields one AND clause with the value clamped to 0..10.
    /// </summary>
    private static AdvancedSearchFieldHolder TemperatureHolder(TemperatureOperators op, int value) =>
        new()
        {
            AdvancedSearchField = TemperatureField,
            ExpressionCombineField = And(),
            TemperatureOperator = new TemperatureArgumentField { Operator = op },
            TemperatureParam = Math.Clamp(value, 0, 10),
        };

    private static void AddContains(
        List<AdvancedSearchFieldHolder> holders, AdvancedSearchField field, string? value)
    {
        // Null, empty and whitespace-only values add nothing. Other values are trimmed, so "  rock
        // " matches on "rock".
        if (string.IsNullOrWhiteSpace(value))
        {
            return;
        }

        holders.Add(new AdvancedSearchFieldHolder
        {
            AdvancedSearchField = field,
            ExpressionCombineField = And(),
            TextualOperator = new TextualArgumentField { Operator = TextOperators.Contains },
            TextualParam = value.Trim(),
        });
    }

    private static void AddIsTrue(
        List<AdvancedSearchFieldHolder> holders, AdvancedSearchField field, bool enabled)
    {
        if (!enabled)
        {
            return;
        }

        // No value is set here; the clause relies on the True operator alone to mean "is true".
        holders.Add(new AdvancedSearchFieldHolder
        {
            AdvancedSearchField = field,
            ExpressionCombineField = And(),
            BoolOperator = new BoolArgumentField { Operator = BoolOperators.True },
        });
    }

    private static void AddRange(
        List<AdvancedSearchFieldHolder> holders, AdvancedSearchField field, int? from, int? to)
    {
        if (from is null && to is null)
        {
            return;
        }

        // Reversed bounds are reordered, so from 2000 and to 1990 becomes IsInTheRange 1990..2000.
        // A single bound fills both params with the same value; for example, to 120 alone gives
        // IsAtMost with 120 and 120.
        var (op, a, b) = (from, to) switch
        {
            (var f, var t) when f is not null && t is not null =>
            (ValueOperators.IsInTheRange, Math.Min(f.Value, t.Value), Math.Max(f.Value, t.Value)),

            (var f, null) => (ValueOperators.IsAtLeast, f!.Value, f.Value),
            (null, var t) => (ValueOperators.IsAtMost, t!.Value, t.Value),

            _ => throw new InvalidOperationException(),
        };

        holders.Add(new AdvancedSearchFieldHolder
        {
            AdvancedSearchField = field,
            ExpressionCombineField = And(),
            NumericalOperator = new NumericalArgumentField { Operator = op },
            ValueParam1 = a,
            ValueParam2 = b,
        });
    }

    /// <summary>
    /// Each call creates a new combiner, so no two holders share one instance.
    /// </summary>
    private static ExpressionCombineField And() =>
        new() { Name = "AND", CombineType = ExpressionCombineType.And };

    private static AdvancedSearchField Textual(string name, string dbField) =>
        new() { Name = name, DbField = dbField, FieldType = AdvancedSearchType.Textual };

    private static AdvancedSearchField Boolean(string name, string dbField) =>
        new() { Name = name, DbField = dbField, FieldType = AdvancedSearchType.Boolean };

    private static AdvancedSearchField Numeric(string name, string dbField) =>
        new() { Name = name, DbField = dbField, FieldType = AdvancedSearchType.Numeric };
}
