/*
 * Groups tracks by artist name, trimmed and compared case-insensitively, and builds one
 * McpArtistRank per artist with track count, summed plays, favourite count and average star
 * rating. It orders the artists by the chosen metric, then breaks ties by track count and then by
 * name. The totals are taken before the limit cuts the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Helium.App.Models.Types;

namespace Helium.App.Features.McpServer;

/// <summary>
/// Full ranking response, including supply context against the caller's filter.
/// </summary>
public sealed record McpArtistRankList(
	int TotalArtists,
	int TotalTracks,
	string RankedBy,
	IReadOnlyList<McpArtistRank> Artists
);

public static class McpArtistRanking {

	public const string RankByNames = "tracks, plays, rating, favourites";

	/// <summary>
	/// Groups already-filtered tracks by artist and ranks them.
	/// </summary>
	public static McpArtistRankList Rank(IEnumerable<HeliumTrack> tracks, string rankBy, int limit) {
		// A blank rankBy falls back to "tracks"; otherwise " Plays " becomes "plays" before
		// matching.
		string sortBy = string.IsNullOrWhiteSpace(rankBy) ? "tracks" : rankBy.Trim().ToLowerInvariant();
		List<HeliumTrack> list = tracks.Where(t => !string.IsNullOrWhiteSpace(t.Artist)).ToList();
		var groups = list
			.GroupBy(t => t.Artist!.Trim(), StringComparer.CurrentCultureIgnoreCase)
			.Select(g => {
				// Zero-star results are dropped, so unrated tracks don't pull the average down,
				// and an artist with none rated gets a null rating.
				var ratings = g.Select(t => McpRating.ToStars(t.Rating)).Where(r => r > 0).ToList();
				return new McpArtistRank(
					g.Key,
					g.Count(),
					g.Sum(t => Math.Max(t.PlayCounter, 0)),
					g.Count(t => t.IsFavourite),
					ratings.Count > 0 ? Math.Round(ratings.Average(), 2) : null
				);
			});

		// An unrecognised metric throws here, before any grouping runs, because the groups query
		// is deferred.
		IOrderedEnumerable<McpArtistRank> ordered = sortBy switch {
			"tracks" => groups.OrderByDescending(r => r.TrackCount),
			"plays" => groups.OrderByDescending(r => r.PlayCount),
			"rating" => groups.OrderByDescending(r => r.AverageRating ?? 0),
			"favourites" => groups.OrderByDescending(r => r.FavouriteCount),
			_ => throw new ArgumentException($"rankBy must be one of: {RankByNames}."),
		};
		// Ties fall to more tracks first, then alphabetical artist name; e.g. two artists with 40
		// plays each are ordered by track count.
		List<McpArtistRank> ranked = ordered.ThenByDescending(r => r.TrackCount)
			.ThenBy(r => r.Artist, StringComparer.CurrentCultureIgnoreCase)
			.ToList();

		// TotalArtists counts every ranked artist, not just the returned ones, and TotalTracks
		// counts only tracks that had an artist.
		return new McpArtistRankList(
			ranked.Count,
			list.Count,
			sortBy,
			ranked.Take(limit).ToList()
		);
	}
}
