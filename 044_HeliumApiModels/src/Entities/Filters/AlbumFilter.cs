/*
 * Describes an album query: nullable rating, favourite, release type, year, collection and text
 * criteria, plus paging and sort settings.
 */
using Helium.Api.Models.Types;

namespace Helium.Api.Models.Entities.Filters
{
    public class AlbumFilter
    {
        public byte? MinRating { get; set; }
        public bool? IsFavourite { get; set; }
        public ReleaseType? ReleaseType { get; set; }
        public int? ReleaseYear { get; set; }
        public int? AlbumCollectionId { get; set; }
        public string FreeText { get; set; }
        public int StartIndex { get; set; }
        /// <summary>
        /// Pages default to 30 items; an explicit 0 is stored as given.
        /// </summary>
        public int PageSize { get; set; } = 30;
        public AlbumSortField SortField { get; set; }
        public SortOrder SortOrder { get; set; }

    }
}
