/*
 * Holds the artist view's arrangement in the same shape as the album template but with artist enum
 * types: one grouping field, three sort fields with descending flags, and eight visual field
 * slots.
 */
using Helium.App.Models.Templates;
namespace Helium.Models
{
    public class ArtistViewTemplate
    {
        public ArtistViewTemplate( )
        {
        }

        /// <summary>
        /// Each Descending flag belongs to the field declared just above it; the class applies none
        /// of them and only carries the values.
        /// </summary>
        public ArtistViewGroupingFields Grouping { get; set; }
        public bool DescendingGrouping { get; set; }

        public ArtistViewSortFields SortField1 { get; set; }
        public bool DescendingSort1 { get; set; }

        public ArtistViewSortFields SortField2 { get; set; }
        public bool DescendingSort2 { get; set; }

        public ArtistViewSortFields SortField3 { get; set; }
        public bool DescendingSort3 { get; set; }

        public ArtistVisualFields VisualField1 { get; set; }
        public ArtistVisualFields VisualField2 { get; set; }
        public ArtistVisualFields VisualField3 { get; set; }
        public ArtistVisualFields VisualField4 { get; set; }
        public ArtistVisualFields VisualField5 { get; set; }
        public ArtistVisualFields VisualField6 { get; set; }
        public ArtistVisualFields VisualField7 { get; set; }
        public ArtistVisualFields VisualField8 { get; set; }

    }
}
