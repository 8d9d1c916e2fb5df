/*
 * Sorts track view models by the field named in sortField, matched case-insensitively against
 * artist, title, album, rating and bpm.
 */
using System.Collections.Generic;
using System.Linq;
using Helium.Api.Logic.V4.Comparers;
using Helium.Api.Models.V4.Types;
using Helium.Api.Models.V4.ViewModels;

namespace Helium.Api.Logic.V4.Extensions;

public static class TrackViewModelSorter
{
    public static IEnumerable<TrackViewModel> OrderBy(this IEnumerable<TrackViewModel> tracks, string sortField, SortOrder sortOrder)
    {
        if (sortField.ToLower() == "artist")
        {
            // Any SortOrder other than Descending sorts ascending.
            return sortOrder != SortOrder.Descending ? tracks.OrderBy(t => t.Artist) : tracks.OrderByDescending(t => t.Artist);
        }

        if (sortField.ToLower() == "title")
        {
            return sortOrder != SortOrder.Descending ? tracks.OrderBy(t => t.Title) : tracks.OrderByDescending(t => t.Title);
        }

        if (sortField.ToLower() == "album")
        {
            return sortOrder != SortOrder.Descending ? tracks.OrderBy(t => t.AlbumName) : tracks.OrderByDescending(t => t.AlbumName);
        }

        if (sortField.ToLower() == "rating")
        {
            return sortOrder != SortOrder.Descending ? tracks.OrderBy(t => t.Rating) : tracks.OrderByDescending(t => t.Rating);
        }

        if (sortField.ToLower() == "bpm")
        {
            // Bpm is ordered with NumericComparer, so digit runs compare by value and "95" comes
            // before "128".
            return sortOrder != SortOrder.Descending ? tracks.OrderBy(t => t.Bpm, new NumericComparer()) : tracks.OrderByDescending(t => t.Bpm, new NumericComparer());
        }

        // An unrecognised field name returns the tracks in their original order.
        return tracks;
    }
}
