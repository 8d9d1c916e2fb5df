using Helium.Api.Models.Exceptions;
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Common.Ai.Tools;

/// <summary>
/// One artist's ranking figures across the whole library.
/// </summary>
/// <param name="Artist">The artist's name.</param>
/// <param name="TrackCount">Tracks credited to the artist in the library.</param>
/// <param name="PlayCount">Total plays across those tracks.</param>
/// <param name="FavouriteCount">Tracks among them marked as a favourite.</param>
/// <param name="AverageRating">Mean of the rated stars across those tracks, rounded; null if none are rated.</param>
public sealed record AiArtistRank(string Artist, int TrackCount, int PlayCount, int FavouriteCount, double? AverageRating);

/// <summary>
/// The whole library's artists under one ranking.
/// </summary>
/// <param name="TotalArtists">Artists in the library, before the <paramref name="Artists"/> cut.</param>
/// <param name="TotalTracks">Tracks in the library across them all.</param>
/// <param name="RankedBy">The ranking that ordered <paramref name="Artists"/> - one of <see cref="AiArtistRanking.RankByNames"/>.</param>
/// <param name="Artists">The top of the ranking, best first.</param>
public sealed record AiArtistRankList(int TotalArtists, int TotalTracks, string RankedBy, IReadOnlyList<AiArtistRank> Artists);

/// <summary>
/// Ranks the whole library's artists under one ranking in a single call.
/// </summary>
public static class AiArtistRanking
{
    /// <summary>
    /// The ranking names, as a user would phrase them - the exact set <see cref="Rank"/> accepts.
    /// </summary>
    public const string RankByNames = "tracks, plays, rating, favourites";

    /// <summary>
    /// Orders the artists in the given library by the named ranking.
    /// </summary>
    /// <param name="tracks">The library's tracks.</param>
    /// <param name="rankBy">What to order by - one of <see cref="RankByNames"/>, defaulting to <c>tracks</c>.</param>
    /// <param name="limit">How many artists to return from the top of the ranking.</param>
    /// <exception cref="ArgumentException">Thrown when <paramref name="rankBy"/> isn't a name <see cref="RankByNames"/> lists.</exception>
    public static AiArtistRankList Rank(IEnumerable<TrackViewModel> tracks, string rankBy, int limit)
    {
        // Blank or null means tracks; other names are trimmed and lowercased before matching, so "
        // Plays " is accepted.
        var key = string.IsNullOrWhiteSpace(rankBy) ? "tracks" : rankBy.Trim().ToLowerInvariant();

        // Tracks with no artist are left out of both the grouping and TotalTracks.
        var withArtist = tracks.Where(t => !string.IsNullOrWhiteSpace(t.Artist)).ToList();

        // Names that differ only in case or surrounding spaces merge into one artist, keyed by the
        // first trimmed spelling seen.
        var ranked = withArtist.GroupBy(t => t.Artist.Trim(), StringComparer.CurrentCultureIgnoreCase)
            .Select(g =>
            {
                // Only ratings above zero stars count, so unrated tracks don't drag the average
                // down.
                var ratings = g.Select(t => AiRating.ToStars(t.Rating)).Where(r => r > 0).ToList();

                // Negative play counters count as zero, so a bad counter can't lower an artist's
                // total.
                return new AiArtistRank(g.Key, g.Count(), g.Sum(t => Math.Max(t.PlayCounter, 0)), g.Count(t => t.IsFavourite),
                    ratings.Count > 0 ? Math.Round(ratings.Average(), 2) : null);
            });

        // Every ranking repeats the track count as the tie-break, so a tie in plays or rating still falls back to the bigger discography.
        IOrderedEnumerable<AiArtistRank> ordered = key switch
        {
            "tracks" => ranked.OrderByDescending(r => r.TrackCount),
            "plays" => ranked.OrderByDescending(r => r.PlayCount),
            "rating" => ranked.OrderByDescending(r => r.AverageRating ?? 0),
            "favourites" => ranked.OrderByDescending(r => r.FavouriteCount),
            _ => throw new ArgumentException("rankBy must be one of: tracks, plays, rating, favourites.")
        };

        // The name is the last tie-break, so equal figures still give a stable order; tracks
        // ranking repeats its own key here harmlessly.
        var all = ordered.ThenByDescending(r => r.TrackCount)
                         .ThenBy(r => r.Artist, StringComparer.CurrentCultureIgnoreCase)
                         .ToList();

        // TotalArtists counts every artist before the cut; a limit of zero or less returns an
        // empty list.
        return new AiArtistRankList(all.Count, withArtist.Count, key,
            all.Take(limit).ToList());
    }
}
