/*
 * Sorts tracks by a named field, matched case-insensitively, in ascending or descending order; an
 * unrecognised field returns the sequence in its original order.
 */
using Helium.Api.Logic.Comparers;
using Helium.Api.Models.Types;
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Logic.Extensions;

public static class TrackViewModelSorter
{
    public static IEnumerable<TrackViewModel> OrderBy(this IEnumerable<TrackViewModel> tracks, string sortField, SortOrder sortOrder)
    {
        // Each branch returns a deferred LINQ ordering, so nothing is sorted until the result is
        // enumerated.
        if (sortField.ToLower() == "artist")
        {
            return sortOrder == SortOrder.Ascending ? tracks.OrderBy(t => t.Artist) : tracks.OrderByDescending(t => t.Artist);
        }

        if (sortField.ToLower() == "title")
        {
            return sortOrder == SortOrder.Ascending ? tracks.OrderBy(t => t.Title) : tracks.OrderByDescending(t => t.Title);
        }

        if (sortField.ToLower() == "album")
        {
            return sortOrder == SortOrder.Ascending ? tracks.OrderBy(t => t.AlbumName) : tracks.OrderByDescending(t => t.AlbumName);
        }

        if (sortField.ToLower() == "rating")
        {
            return sortOrder == SortOrder.Ascending ? tracks.OrderBy(t => t.Rating) : tracks.OrderByDescending(t => t.Rating);
        }

        if (sortField.ToLower() == "bpm")
        {
            // Bpm is compared with NumericComparer, which orders digit runs by numeric value, so
            // "9" sorts before "120" where an ordinal comparison would put "120" first.
            return sortOrder == SortOrder.Ascending ? tracks.OrderBy(t => t.Bpm, new NumericComparer()) : tracks.OrderByDescending(t => t.Bpm, new NumericComparer());
        }

        return tracks;
    }
}
