using System.Linq;

using Helium.Api.Models.ViewModels;

namespace Helium.Api.Common.Ai.Tools;

/// <summary>
/// Envelope for collection-style AI tool results: the (possibly truncated) list, plus how many tracks were returned
/// and how many would have matched without the size cap.
/// </summary>
/// <param name="Count">Number of tracks returned in <see cref="Tracks"/> (after the size cap).</param>
/// <param name="TotalMatches">Number of tracks that would have matched without the size cap.</param>
/// <param name="Truncated">Whether <see cref="Tracks"/> is only a subset of all matching tracks.</param>
/// <param name="Tracks">The matching tracks, up to the requested limit.</param>
public sealed record AiTrackList(int Count, int TotalMatches, bool Truncated,
    IReadOnlyList<AiTrackSummary> Tracks)
{
    /// <summary>Builds an envelope from an already-filtered list, capping the output at <paramref name="limit"/> entries.</summary>
    public static AiTrackList From(IEnumerable<TrackViewModel>? tracks, int limit)
    {
        // Materialised once so the count, the cap and the slice all read the same snapshot. A null
        // source yields an empty envelope with zero counts and no truncation. Example: 250 matches
        // with limit 100 gives Count 100, TotalMatches 250, Truncated true.
        var all = tracks?.ToList() ?? [];
        return new AiTrackList(
            Count: Math.Min(all.Count, limit),
            TotalMatches: all.Count,
            Truncated: all.Count > limit,
            Tracks: all.Take(limit).Select(AiTrackSummary.From).ToList());
    }

    /// <summary>
    /// Builds an envelope from a response object's track list plus its <c>Pagination.TotalItems</c>
    /// (whichever is larger).
    /// </summary>
    public static AiTrackList From(TrackListViewModel? list, int limit)
    {
        // The list returned by the server may itself be one page, so the local count can
        // understate the real total.
        var envelope = From(list?.Tracks, limit);
        // Takes the larger of the server total and the local count, so a missing or stale
        // pagination value never reports fewer matches than were actually received. Example: 50
        // tracks on the page, TotalItems 1200, limit 20 gives TotalMatches 1200.
        int total = Math.Max(list?.Pagination?.TotalItems ?? 0, envelope.TotalMatches);
        // Truncation is recomputed against the server total, so a full page that fits under the
        // limit still reports true when more pages exist.
        return envelope with { TotalMatches = total, Truncated = total > envelope.Count };
    }
}
