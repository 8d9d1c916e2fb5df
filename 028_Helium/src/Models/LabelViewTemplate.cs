/*
 * Holds the label view's arrangement: one grouping field and three sort fields over label fields,
 * three more Detail sort fields typed with the album sort enum, each with a descending flag, and
 * seven visual field slots, one fewer than the album and artist templates.
 */
namespace Helium.Models
{
    public class LabelViewTemplate
    {
        public LabelViewTemplate()
        {
        }

        public LabelViewGroupingFields Grouping { get; set; }
        public bool DescendingGrouping { get; set; }

        public LabelViewSortFields SortField1 { get; set; }
        public bool DescendingSort1 { get; set; }

        public LabelViewSortFields SortField2 { get; set; }
        public bool DescendingSort2 { get; set; }

        public LabelViewSortFields SortField3 { get; set; }
        public bool DescendingSort3 { get; set; }

        /// <summary>
        /// The Detail fields take AlbumViewSortFields values, so they sort by album fields rather
        /// than by label fields.
        /// </summary>
        public AlbumViewSortFields DetailSortField1 { get; set; }
        public bool DetailDescendingSort1 { get; set; }

        public AlbumViewSortFields DetailSortField2 { get; set; }
        public bool DetailDescendingSort2 { get; set; }

        public AlbumViewSortFields DetailSortField3 { get; set; }
        public bool DetailDescendingSort3 { get; set; }

        public LabelVisualFields VisualField1 { get; set; }
        public LabelVisualFields VisualField2 { get; set; }
        public LabelVisualFields VisualField3 { get; set; }
        public LabelVisualFields VisualField4 { get; set; }
        public LabelVisualFields VisualField5 { get; set; }
        public LabelVisualFields VisualField6 { get; set; }
        public LabelVisualFields VisualField7 { get; set; }
    }
}
