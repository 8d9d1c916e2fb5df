/*
 * Orders tracks by a field chosen by name, matched case-insensitively through ToLower: artist,
 * title, album, rating or bpm, ascending or descending. Bpm values are ordered with
 * NumericComparer rather than the default ordering. Results are deferred LINQ queries, so sorting
 * happens only when the caller enumerates them.
 */
using Helium.Api.Logic.V4.Comparers;
using Helium.Api.Models.V4.Types;
using Helium.Api.Models.V4.ViewModels;

namespace Helium.Api.Logic.V4.Extensions
{
    public static class TrackViewModelSorter
    {
        public static IEnumerable<TrackViewModel> OrderBy(this IEnumerable<TrackViewModel> tracks, string sortField, SortOrder sortOrder)
        {
            // A null sortField throws NullReferenceException here, before any field is matched.
            if (sortField.ToLower() == "artist")
            {
                return sortOrder == SortOrder.Ascending
                    ? tracks.OrderBy(t => t.Artist)
                    : tracks.OrderByDescending(t => t.Artist);
            }

            if (sortField.ToLower() == "title")
            {
                return sortOrder == SortOrder.Ascending
                    ? tracks.OrderBy(t => t.Title)
                    : tracks.OrderByDescending(t => t.Title);
            }

            if (sortField.ToLower() == "album")
            {
                return sortOrder == SortOrder.Ascending
                    ? tracks.OrderBy(t => t.AlbumName)
                    : tracks.OrderByDescending(t => t.AlbumName);
            }

            if (sortField.ToLower() == "rating")
            {
                return sortOrder == SortOrder.Ascending
                    ? tracks.OrderBy(t => t.Rating)
                    : tracks.OrderByDescending(t => t.Rating);
            }

            if (sortField.ToLower() == "bpm")
            {
                return sortOrder == SortOrder.Ascending
                    ? tracks.OrderBy(t => t.Bpm, new NumericComparer())
                    : tracks.OrderByDescending(t => t.Bpm, new NumericComparer());
            }

            // Any unrecognised field name returns the input untouched, with no error.
            return tracks;
        }
    }
}
