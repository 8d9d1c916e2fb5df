/*
 * Condenses each candidate duplicate album into a few comparable figures and ranks them. Create
 * takes the dominant file extension across the album's tracks, averages the positive track
 * bitrates and copies the album's totals, rating and favourite flag. Compare orders two summaries
 * field by field, and PickBest uses it to keep the highest. AlbumCompareSide then marks each field
 * where one summary beats the other and whether it is the recommended album.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Helium.App.Models.Types;
using Helium.Models;
using Helium.App.UserControls;
using Telerik.Windows.Controls;

namespace Helium.App.Features.DuplicateFinder;

public sealed record AlbumCompareSummary
{
    public int AlbumId { get; init; }
    public string FormatName { get; init; } = string.Empty;
    public int FormatRank { get; init; }
    public int AverageBitrate { get; init; }
    public int TotalLength { get; init; }
    public int TrackCount { get; init; }
    public int Rating { get; init; }
    public bool IsFavourite { get; init; }

    public static AlbumCompareSummary Create(HeliumAlbum album, IReadOnlyList<HeliumTrack> tracks)
    {
        // The most frequent non-empty lowercase extension wins, and a tie in count goes to the
        // higher-ranked format. For example, 5 ".mp3" and 5 ".flac" tracks give ".flac" (9000
        // beats 2000). With no extensions the result is the empty string, which ranks 0 and gives
        // an empty FormatName.
        var dominantExtension = tracks
            .Select(t => System.IO.Path.GetExtension(t.Filename ?? string.Empty).ToLowerInvariant())
            .Where(ext => ext.Length > 0)
            .GroupBy(ext => ext)
            .OrderByDescending(g => g.Count())
            .ThenByDescending(g => AudioFormatRank.FromExtension(g.Key))
            .Select(g => g.Key)
            .FirstOrDefault() ?? string.Empty;

        // Zero or negative bitrates are left out so they do not pull the average down. For
        // example, 320, 0 and 256 average to 288. The int cast truncates any fraction.
        var bitrate = tracks.Where(t => t.Bitrate > 0).Select(t => t.Bitrate).ToList();

        return new AlbumCompareSummary
        {
            AlbumId = album.AlbumId,
            FormatName = dominantExtension.TrimStart('.').ToUpperInvariant(),
            FormatRank = AudioFormatRank.FromExtension(dominantExtension),
            AverageBitrate = bitrate.Count > 0 ? (int)bitrate.Average() : 0,
            TotalLength = album.TotalLength,
            TrackCount = album.TotalItems,
            Rating = album.Rating,
            IsFavourite = album.IsFavourite,
        };
    }

    /// <summary>
    /// Returns a positive value when a ranks above b. Each field is checked only when all earlier
    /// fields tie. For the favourite flag false orders below true, so a favourite album wins that
    /// step.
    /// </summary>
    public static int Compare(AlbumCompareSummary a, AlbumCompareSummary b)
    {
        var result = a.FormatRank.CompareTo(b.FormatRank);
        if (result == 0) result = a.AverageBitrate.CompareTo(b.AverageBitrate);
        if (result == 0) result = a.TotalLength.CompareTo(b.TotalLength);
        if (result == 0) result = a.TrackCount.CompareTo(b.TrackCount);
        if (result == 0) result = a.IsFavourite.CompareTo(b.IsFavourite);
        if (result == 0) result = a.Rating.CompareTo(b.Rating);
        return result;
    }

    /// <summary>
    /// Returns null for an empty sequence. Because the test is strictly greater, the first of
    /// several equally ranked summaries is kept.
    /// </summary>
    public static AlbumCompareSummary PickBest(IEnumerable<AlbumCompareSummary> summaries)
    {
        AlbumCompareSummary best = null;
        foreach (var s in summaries)
        {
            if (best is null || Compare(s, best) > 0) best = s;
        }
        return best;
    }
}

public sealed record AlbumCompareSide
{
    public required AlbumCompareSummary Summary { get; init; }
    public bool FormatBetter { get; init; }
    public bool BitrateBetter { get; init; }
    public bool LengthBetter { get; init; }
    public bool TracksBetter { get; init; }
    public bool FavouriteBetter { get; init; }
    public bool RatingBetter { get; init; }
    public bool IsRecommended { get; init; }

    /// <summary>
    /// A null self gives a null side, and a null other leaves every Better flag false. The flags
    /// use strict comparisons, so a field with equal values is marked better on neither side. A
    /// null recommendedAlbumId never equals an int, so IsRecommended is then false.
    /// </summary>
    public static AlbumCompareSide Create(
        AlbumCompareSummary self,
        AlbumCompareSummary other,
        int? recommendedAlbumId)
    {
        if (self is null) return null;

        return new AlbumCompareSide
        {
            Summary = self,
            FormatBetter = other is not null && self.FormatRank > other.FormatRank,
            BitrateBetter = other is not null && self.AverageBitrate > other.AverageBitrate,
            LengthBetter = other is not null && self.TotalLength > other.TotalLength,
            TracksBetter = other is not null && self.TrackCount > other.TrackCount,
            FavouriteBetter = other is not null && self.IsFavourite && !other.IsFavourite,
            RatingBetter = other is not null && self.Rating > other.Rating,
            IsRecommended = self.AlbumId == recommendedAlbumId,
        };
    }
}
