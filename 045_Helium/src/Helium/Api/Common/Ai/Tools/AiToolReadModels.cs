using System.ComponentModel;
using System.Text.Json.Serialization;
using Helium.Api.Models.Entities;
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Common.Ai.Tools;

/// <summary>
/// The shapes the built-in Helium AI tools return to the language model.
/// Each is a deliberately slim projection of an existing domain model: the
/// model never receives the full entity graph.
/// </summary>
[Description("An artist: a person, band or ensemble that recording contributors can credit.")]
public sealed record AiArtistSummary(
    [property: Description("The artist's identifier.")]
    int Id,
    [property: Description("The artist's name.")]
    string Name,
    [property: Description("The two-letter country code of the artist's origin, when known.")]
    string Country,
    [property: Description("True when the artist belongs to the caller's favourites.")]
    bool IsFavourite);

/// <summary>
/// Count is the listed size, not the number that matched; the latter is not carried.
/// </summary>
[Description("A capped list of artists, carrying how many are listed and whether it was cut short.")]
public sealed record AiArtistList(
    [property: Description("How many artists are listed below.")]
    int Count,
    [property: Description("True when more artists matched than are listed below.")]
    bool Truncated,
    [property: Description("The matching artists, at most the requested limit.")]
    IReadOnlyList<AiArtistSummary> Artists)
{
    /// <summary>
    /// Projects artist view models, keeping at most <paramref name="limit"/>.
    /// </summary>
    public static AiArtistList From(IEnumerable<ArtistViewModel> artists, int limit)
    {
        // Materialised once so the source is enumerated a single time, yet its full count is still
        // known for the Truncated flag.
        var all = artists.ToList();
        var shown = all
            .Take(limit)
            .Select(a => new AiArtistSummary(a.Id, a.Name ?? string.Empty, a.Country ?? string.Empty,
                a.IsFavourite))
            .ToList();
        // Truncated compares the full match count with the limit, so it is false when exactly the
        // limit matched; a zero or negative limit lists nothing and reports truncation whenever
        // any artist matched.
        return new AiArtistList(shown.Count, all.Count > limit, shown);
    }
}

/// <summary>
/// One bucket of a library breakdown: a name with a track count.
/// </summary>
public sealed record AiNamedCount(string Name, int Count);

/// <summary>
/// Headline library totals plus its top genres and artists, to answer
/// "what do I have?" without listing it all.
/// </summary>
public sealed record AiLibraryStats
{
    public int Tracks { get; init; }

    public int Artists { get; init; }

    public int Releases { get; init; }

    public int Genres { get; init; }

    public int Labels { get; init; }

    /// <summary>
    /// Starts empty rather than null, so serialisation always emits a string even when no playtime
    /// was set.
    /// </summary>
    public string TotalPlaytime { get; init; } = string.Empty;

    public IReadOnlyList<AiNamedCount> TopGenres { get; init; } = [];

    public IReadOnlyList<AiNamedCount> TopArtists { get; init; } = [];

    /// <summary>
    /// Flattens a name/value series pair, keeping at most
    /// <paramref name="limit"/> buckets.
    /// </summary>
    public static IReadOnlyList<AiNamedCount> Pairs(StatisticsViewModel? statistics, int limit)
    {
        var labels = statistics?.Labels;
        var data = statistics?.Data;
        if (labels is null || data is null)
        {
            // Missing statistics, or either series absent, yield an empty list instead of null, so
            // callers can always enumerate the result.
            return new List<AiNamedCount>();
        }

        // Zip stops at the shorter series, so a name without a value, or a value without a name,
        // is dropped rather than paired with a default.
        return labels.Zip(data, (name, count) => new AiNamedCount(name, count))
            .Take(limit)
            .ToList();
    }
}

/// <summary>
/// A saved playlist.
/// </summary>
public sealed record AiPlaylistSummary(
    [property: Description("The playlist's identifier. Pass it to modify_playlist to change the playlist.")]
    int Id,
    [property: Description("The playlist's name.")]
    string Name,
    [property: Description("How many tracks the playlist holds.")]
    int TrackCount,
    [property: Description("True when the playlist is shared with other accounts.")]
    bool Shared)
{
    /// <summary>
    /// Projects a domain playlist.
    /// </summary>
    public static AiPlaylistSummary From(Playlist playlist) => new(
        playlist.Id,
        playlist.Name ?? string.Empty,
        playlist.NumberOfTracks,
        playlist.Shared);
}

/// <summary>
/// A Helium smart playlist: a named set of track-query rules.
/// </summary>
/// <remarks>
/// Deliberately carries nothing of the rules themselves.
/// </remarks>
public sealed record AiSmartPlaylistSummary(
    [property: Description(
        "The smart playlist's identifier. Pass it to modify_playlist to change the playlist.")]
    int Id,
    [property: Description("The smart playlist's name.")]
    string Name);

/// <summary>
/// Expresses a Helium rating in stars (half-star steps, 0 to 5).
/// </summary>
/// <remarks>
/// Helium keeps ratings as 0 to 255 values, 255 being 5 stars.
/// </remarks>
public static class AiRating
{
    /// <summary>
    /// One star spans 51 units, so a half star is 25.5; ToStars rounds the clamped value to the
    /// nearest half step, e.g. 128 / 25.5 ≈ 5.02 → 5 half steps → 2.5 stars, and 255 → 10 → 5.0.
    /// Math.Round uses banker's rounding, so an exact midpoint goes to the even step.
    /// </summary>
    private const double UnitsPerHalfStar = 255.0 / 10.0;

    /// <summary>
    /// Converts a Helium rating byte to its star value.
    /// </summary>
    public static double ToStars(int heliumRating) =>
        Math.Round(Math.Clamp(heliumRating, 0, 255) / UnitsPerHalfStar) / 2.0;
}

/// <summary>
/// A newly created smart playlist.
/// </summary>
public sealed record AiSmartPlaylistCreated(
    [property: Description("The new smart playlist's identifier.")]
    int Id,
    [property: Description("The smart playlist's name.")]
    string Name,
    [property: Description("How many tracks matched the rules at creation time.")]
    int TrackCount);
