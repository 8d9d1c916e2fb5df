/*
 * Holds the view data for one genre: a center genre id and name, plus groups of connection items
 * tagged by connection type; SetData replaces all three together and Clear resets them to zero and
 * empty.
 */
using SpotifyAPI.Web;
using System.Collections.Generic;

namespace Helium.App.ViewModels
{
    public class GenreConnectionItem
    {
        public GenreConnectionType ConnectionType { get; init; }

        public int ArtistId { get; init; }
        public string? ArtistPicturePath { get; init; }

        public int LabelId { get; init; }
        public string? LabelPicturePath { get; init; }

        public int Year { get; init; }
        public string DisplayName { get; init; }

        public int TrackCount { get; init; }
    }

    public class GenreConnectionGroup
    {
        public GenreConnectionType ConnectionType { get; init; }
        public string Title { get; init; }
        public List<GenreConnectionItem> Items { get; init; }
        /// <summary>
        /// Counts the items actually held, or 0 when Items is null; TotalCount is supplied
        /// separately and is not derived from Items.
        /// </summary>
        public int Count => Items?.Count ?? 0;
        public int TotalCount { get; init; }
    }

    public sealed class GenreConnectionsGraph
    {
        private int _genreId;
        private List<GenreConnectionGroup> _groups = new();
        private string _genreName = string.Empty;
        public int CenterGenreId => _genreId;

        public string CenterGenreName => _genreName;

        /// <summary>
        /// Returns the same list instance passed to SetData, so later changes by that caller show
        /// here.
        /// </summary>
        public IReadOnlyList<GenreConnectionGroup> Groups => _groups;

        public void SetData(
            int genreId,
            string genreName,
            List<GenreConnectionGroup> groups)
        {
            _genreId = genreId;
            _genreName = genreName ?? string.Empty;

            // A null argument becomes an empty list, so Groups is never null.
            _groups = groups ?? new List<GenreConnectionGroup>();
        }

        public void Clear()
        {
            _genreId = 0;
            _genreName = string.Empty;
            // Assigns a new list instead of emptying the old one, which leaves any list the caller
            // passed to SetData untouched.
            _groups = new List<GenreConnectionGroup>();
        }
    }
}
