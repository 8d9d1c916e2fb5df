using Helium.App.Models.Templates;

namespace Helium.Models
{
    /// <summary>
    /// Saved track-list layout: three sort keys, each with its own direction flag (see
    /// AlbumViewTemplate for the album view).
    /// </summary>
    public class TrackViewTemplate
    {
        public TrackSortFields SortField1 { get; set; }
        public bool DescendingSort1 { get; set; }

        public TrackSortFields SortField2 { get; set; }
        public bool DescendingSort2 { get; set; }

        public TrackSortFields SortField3 { get; set; }
        public bool DescendingSort3 { get; set; }
    }
}
