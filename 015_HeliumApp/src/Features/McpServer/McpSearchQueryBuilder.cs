/*
 * Turns McpSearchCriteria into a flat list of advanced-search holders, each joined with AND, so
 * every criterion that is supplied narrows the result further. Text criteria become trimmed
 * Contains tests. Year and BPM become a range or a single-bound comparison, and rating is
 * converted to half steps. Temperature values are clamped to 0–10, and a named missing field
 * becomes an IsEmpty test. The field definitions are static and shared across calls, while each
 * criterion gets a fresh holder. MatchesText is a separate in-memory text check on a track.
 */
using System.Collections.Generic;
using Helium.Abstractions.Types;

namespace Helium.App.Features.McpServer;

public static class McpSearchQueryBuilder
{
    private static readonly AdvancedSearchField ArtistField = Textual("Artist", "tblartists.artistname");
    private static readonly AdvancedSearchField TitleField = Textual("Title", "tbldetail.title");
    private static readonly AdvancedSearchField AlbumField = Textual("Album", "tblalbums.albumname");
    private static readonly AdvancedSearchField GenreField = Textual("Genre", "tblgenres.genrename");
    private static readonly AdvancedSearchField CountryField = Textual("Country", "tblcountries.countryname");
    private static readonly AdvancedSearchField ReleaseYearField = Numeric("ReleaseYear", "tbldetail.relyear");
    private static readonly AdvancedSearchField BpmField = Numeric("Bpm", "tbldetail.bpm");
    private static readonly AdvancedSearchField RatingField = new()
    {
        Name = "Rating", DbField = "tblrating.rating", FieldType = AdvancedSearchType.Rating
    };
    private static readonly AdvancedSearchField TemperatureField = new()
    {
        Name = "Temperature", DbField = "tbldetail.temperature", FieldType = AdvancedSearchType.Temperature
    };

    /// <summary>
    /// Used only in the error message for an unknown missingField, so it must be kept in step with
    /// the keys of MissingFields by hand. The Genre entry there reads tbldetail.genre, while the
    /// Genre Contains filter reads tblgenres.genrename.
    /// </summary>
    public const string MissingFieldNames =
        "ReleaseYear, Bpm, Genre, Album, Composer, InitialKey, Mood, Temperature";

    // Fields for "which tracks still miss tag X" queries.
    private static readonly Dictionary<string, AdvancedSearchField> MissingFields = new(
        System.StringComparer.OrdinalIgnoreCase)
    {
        ["ReleaseYear"] = ReleaseYearField,
        ["Bpm"] = BpmField,
        ["Genre"] = Textual("Genre", "tbldetail.genre"),
        ["Album"] = AlbumField,
        ["Composer"] = Textual("Composer", "tbldetail.composer"),
        ["InitialKey"] = Textual("InitialKey", "tbldetail.tkey"),
        ["Mood"] = Textual("Mood", "tbldetail.mood"),
        ["Temperature"] = TemperatureField
    };

    /// <summary>
    /// Null or blank criteria add nothing, so empty criteria return an empty list. Holders appear
    /// in the order the checks below run.
    /// </summary>
    public static List<AdvancedSearchFieldHolder> Build(McpSearchCriteria criteria)
    {
        // Each holder carries its own AND combination.
        var holders = new List<AdvancedSearchFieldHolder>();

        AddContains(holders, ArtistField, criteria.Artist);
        AddContains(holders, TitleField, criteria.Title);
        AddContains(holders, AlbumField, criteria.Album);
        AddContains(holders, GenreField, criteria.Genre);
        AddContains(holders, CountryField, criteria.Country);

        AddRange(holders, ReleaseYearField, criteria.YearFrom, criteria.YearTo);
        AddRange(holders, BpmField, criteria.BpmMin, criteria.BpmMax);

        // The pattern rejects both null and values of zero or below, so no rating holder is added
        // for them.
        if (criteria.MinRating is > 0)
        {
            // The rating is clamped to 0–5 and doubled into half steps, for example 3.5 gives 7
            // and 9 is clamped to 5, giving 10. Both parameters carry the same value because
            // IsAtLeast needs only one bound.
            var halves = (int)System.Math.Round(System.Math.Clamp(criteria.MinRating.Value, 0, 5) * 2);
            holders.Add(new AdvancedSearchFieldHolder
            {
                AdvancedSearchField = RatingField,
                ExpressionCombineField = And(),
                RatingOperator = new RatingArgumentField { Operator = RatingOperators.IsAtLeast },
                RatingParam1 = halves,
                RatingParam2 = halves
            });
        }

        // Min and max become two separate holders joined with AND, and the values are not swapped
        // if they are reversed.
        if (criteria.TemperatureMin != null)
        {
            holders.Add(TemperatureHolder(TemperatureOperators.IsAtLeast,
                criteria.TemperatureMin.Value));
        }

        if (criteria.TemperatureMax != null)
        {
            holders.Add(TemperatureHolder(TemperatureOperators.IsAtMost,
                criteria.TemperatureMax.Value));
        }

        // A level outside 1–10 is skipped silently, whereas min and max are clamped inside
        // TemperatureHolder.
        if (criteria.TemperatureLevel is >= 1 and <= 10)
        {
            holders.Add(TemperatureHolder(TemperatureOperators.Is,
                criteria.TemperatureLevel.Value));
        }

        if (!string.IsNullOrWhiteSpace(criteria.MissingField))
        {
            // The name is trimmed and matched case-insensitively, so " bpm " finds Bpm. An unknown
            // name throws an exception that lists the allowed names.
            if (!MissingFields.TryGetValue(criteria.MissingField.Trim(), out var missingField))
            {
                throw new System.ArgumentException(
                    "missingField must be one of: " + MissingFieldNames + ".");
            }

            // The empty test is chosen by field type: Numeric fields use the value IsEmpty test,
            // Temperature uses its own operator, and every other field falls through to a text
            // IsEmpty test with an empty parameter.
            holders.Add(missingField.FieldType switch
            {
                AdvancedSearchType.Numeric => NumericHolder(missingField, ValueOperators.IsEmpty, 0, 0),
                AdvancedSearchType.Temperature => TemperatureHolder(TemperatureOperators.IsEmpty, 0),
                _ => TextHolder(missingField, TextOperators.IsEmpty, string.Empty)
            });
        }

        return holders;
    }

    /// <summary>
    /// Values are clamped to 0–10, so 14 becomes 10 and -3 becomes 0.
    /// </summary>
    private static AdvancedSearchFieldHolder TemperatureHolder(TemperatureOperators op, int value) => new()
    {
        AdvancedSearchField = TemperatureField,
        ExpressionCombineField = And(),
        TemperatureOperator = new TemperatureArgumentField { Operator = op },
        TemperatureParam = System.Math.Clamp(value, 0, 10)
    };

    private static void AddContains(List<AdvancedSearchFieldHolder> holders,
        AdvancedSearchField field, string? value)
    {
        // Blank or null text adds no filter, and other values are trimmed before the Contains
        // test.
        if (!string.IsNullOrWhiteSpace(value))
            holders.Add(TextHolder(field, TextOperators.Contains, value.Trim()));
    }

    private static void AddRange(List<AdvancedSearchFieldHolder> holders,
        AdvancedSearchField field, int? from, int? to)
    {
        if (from != null && to != null)
        {
            // Reversed bounds are swapped, so YearFrom 2000 with YearTo 1990 becomes IsInTheRange
            // 1990–2000.
            var low = from.Value <= to.Value ? from.Value : to.Value;
            var high = from.Value <= to.Value ? to.Value : from.Value;
            holders.Add(NumericHolder(field, ValueOperators.IsInTheRange, low, high));
        }
        else if (from != null)
        {
            // A single bound is passed as both parameters.
            holders.Add(NumericHolder(field, ValueOperators.IsAtLeast, from.Value, from.Value));
        }
        else if (to != null)
        {
            holders.Add(NumericHolder(field, ValueOperators.IsAtMost, to.Value, to.Value));
        }
    }

    private static AdvancedSearchFieldHolder TextHolder(AdvancedSearchField field,
        TextOperators op, string value) => new()
    {
        AdvancedSearchField = field,
        ExpressionCombineField = And(),
        TextualOperator = new TextualArgumentField { Operator = op },
        TextualParam = value
    };

    private static AdvancedSearchFieldHolder NumericHolder(AdvancedSearchField field,
        ValueOperators op, int p1, int p2) => new()
    {
        AdvancedSearchField = field,
        ExpressionCombineField = And(),
        NumericalOperator = new NumericalArgumentField { Operator = op },
        ValueParam1 = p1,
        ValueParam2 = p2
    };

    /// <summary>
    /// A new AND instance is created for each holder instead of sharing one.
    /// </summary>
    private static ExpressionCombineField And() => new()
    {
        Name = "AND", CombineType = ExpressionCombineType.And
    };

    private static AdvancedSearchField Textual(string name, string dbField) => new()
    {
        Name = name,
        DbField = dbField,
        FieldType = AdvancedSearchType.Textual
    };

    private static AdvancedSearchField Numeric(string name, string dbField) => new()
    {
        Name = name,
        DbField = dbField,
        FieldType = AdvancedSearchType.Numeric
    };

    public static bool MatchesText(Helium.App.Models.Types.HeliumTrack track, string text)
    {
        // Null fields count as no match because of the ?. and == true. The comparison is
        // case-insensitive under the current culture.
        return new[] { track.Artist, track.Title, track.Album }
            .Any(v => v?.Contains(text, System.StringComparison.CurrentCultureIgnoreCase) == true);
    }
}
