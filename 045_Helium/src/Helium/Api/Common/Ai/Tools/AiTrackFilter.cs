/*
 * Filters track view models in memory against an AiTrackCriteria, checking criteria one after
 * another and rejecting a track at the first one it fails. Apply runs Matches lazily, so the input
 * order is kept and nothing is evaluated until the result is enumerated. Missing-field checks come
 * from a case-insensitive table of predicates that ValidateMissingField also consults. ParseBpm
 * turns a comma into a decimal point, so "128,5" reads as 128.5 for both range filters and the
 * missing-BPM check.
 */
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Common.Ai.Tools;

/// <summary>Applies <see cref="AiTrackCriteria"/> to track view models - in memory, without touching the database.</summary>
public static class AiTrackFilter
{
    /// <summary>The values accepted by <see cref="AiTrackCriteria.MissingField"/>.</summary>
    public const string MissingFieldNames = "ReleaseYear, Bpm, Genre, Album, InitialKey, Temperature, Comment";

    /// <summary>
    /// Keys compare ignoring case, so "bpm" selects the Bpm predicate; each predicate is true when
    /// the value is absent, treating non-positive numbers, blank text and a genre list without a
    /// non-blank name as missing.
    /// </summary>
    private static readonly Dictionary<string, Func<TrackViewModel, bool>> IsMissing =
        new(StringComparer.OrdinalIgnoreCase)
        {
            ["ReleaseYear"] = t => t.ReleaseYear <= 0,
            ["Bpm"] = t => !ParseBpm(t.Bpm).HasValue,
            ["Genre"] = t => t.Genres == null || !t.Genres.Any(g => !string.IsNullOrWhiteSpace(g.Name)),
            ["Album"] = t => string.IsNullOrWhiteSpace(t.AlbumName),
            ["InitialKey"] = t => string.IsNullOrWhiteSpace(t.InitialKey),
            ["Temperature"] = t => t.Temperature <= 0,
            ["Comment"] = t => string.IsNullOrWhiteSpace(t.Comment)
        };

    /// <summary>Throws for an unknown <see cref="AiTrackCriteria.MissingField"/> value.</summary>
    public static void ValidateMissingField(string field)
    {
        // Trimmed the same way as the lookup in Matches, so " Bpm " is accepted here and also
        // found there.
        if (!IsMissing.ContainsKey(field.Trim()))
        {
            throw new ArgumentException($"missingField must be one of: {MissingFieldNames}.");
        }
    }

    /// <summary>The tracks matching <paramref name="criteria"/>, in their original order.</summary>
    public static IEnumerable<TrackViewModel> Apply(IEnumerable<TrackViewModel> tracks, AiTrackCriteria criteria)
        => tracks.Where(t => Matches(t, criteria));

    /// <summary>Whether one track matches <paramref name="criteria"/>.</summary>
    public static bool Matches(TrackViewModel track, AiTrackCriteria c)
    {
        // Rejects only when neither the main artist text nor any collaborator name contains the
        // term; a null Artists list counts as no match through the != true test.
        if (c.Artist is not null && !Contains(track.Artist, c.Artist)
            && track.Artists?.Any(a => Contains(a.Name, c.Artist)) != true)
        {
            return false;
        }

        if (c.Title is not null && !Contains(track.Name, c.Title))
        {
            return false;
        }

        if (c.Album is not null && !Contains(track.AlbumName, c.Album))
        {
            return false;
        }

        if (c.Genre is not null && track.Genres?.Any(g => Contains(g.Name, c.Genre)) != true)
        {
            return false;
        }

        if (c.InitialKey is not null
            && !string.Equals(track.InitialKey?.Trim(), c.InitialKey.Trim(), StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        if (c.YearFrom is { } from && track.ReleaseYear < from)
        {
            return false;
        }

        // A year of 0 or less would pass a plain upper-bound test, so unset years are excluded
        // explicitly; for YearFrom a positive bound already excludes them.
        if (c.YearTo is { } to && (track.ReleaseYear <= 0 || track.ReleaseYear > to))
        {
            return false;
        }

        if (c.BpmMin.HasValue || c.BpmMax.HasValue)
        {
            // Parsed only when a bound is set; an unparsable or non-positive BPM becomes null,
            // which InRange rejects.
            var bpm = ParseBpm(track.Bpm);
            if (!InRange(bpm, c.BpmMin, c.BpmMax))
            {
                return false;
            }
        }

        if (c.MinRating is { } minRating && AiRating.ToStars(track.Rating) < minRating)
        {
            return false;
        }

        if (c.TemperatureMin.HasValue || c.TemperatureMax.HasValue)
        {
            // Zero or less means unset, so it becomes null and fails any range.
            double? temperature = track.Temperature > 0 ? track.Temperature : null;
            if (!InRange(temperature, c.TemperatureMin, c.TemperatureMax))
            {
                return false;
            }
        }

        if (c.FavouritesOnly && !track.IsFavourite)
        {
            return false;
        }

        if (c.NotPlayed && track.PlayCounter > 0)
        {
            return false;
        }

        if (c.ArtistIds is { } ids && track.Artists?.Any(a => ids.Contains(a.ArtistId)) != true)
        {
            return false;
        }

        if (c.AddedTrackIds is { } added && !added.Contains(track.Id))
        {
            return false;
        }

        // Rounds away from zero, so 2.5 is level 3 and 2.49 is level 2; unset temperatures never
        // match.
        if (c.TemperatureLevel is { } level
            && (track.Temperature <= 0 || (int)Math.Round(track.Temperature, MidpointRounding.AwayFromZero) != level))
        {
            return false;
        }

        // An unknown field name finds no predicate and adds no filter here; ValidateMissingField
        // is what rejects such names.
        if (c.MissingField is { } missing && IsMissing.TryGetValue(missing.Trim(), out var predicate) && !predicate(track))
        {
            return false;
        }

        return true;
    }

    /// <summary>The BPM value, or null when unset, not positive or not a number.</summary>
    public static double? ParseBpm(string? bpm)
        => double.TryParse(bpm?.Replace(',', '.'),
            System.Globalization.NumberStyles.Float,
            System.Globalization.CultureInfo.InvariantCulture,
            out var value) && value > 0 ? value : null;

    /// <summary>
    /// A null value fails even with no bounds; Matches calls this only when at least one bound is
    /// set.
    /// </summary>
    private static bool InRange(double? value, double? min, double? max)
        => value is { } v && (!min.HasValue || v >= min.Value) && (!max.HasValue || v <= max.Value);

    /// <summary>
    /// Trims only the search term, not the track text; a null track value never matches.
    /// </summary>
    private static bool Contains(string? value, string part)
        => value?.Contains(part.Trim(), StringComparison.CurrentCultureIgnoreCase) == true;
}
