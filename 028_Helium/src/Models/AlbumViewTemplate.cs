/*
 * Holds the album view's arrangement: one grouping field, three sort fields each with a descending
 * flag, and eight visual field slots.
 */
using Helium.App.Models.Templates;
namespace Helium.Models
{
    public class AlbumViewTemplate
    {
        public AlbumViewTemplate()
        {
        }

        public AlbumViewGroupingFields Grouping { get; set; }
        public bool DescendingGrouping { get; set; }

        public AlbumViewSortFields SortField1 { get; set; }
        public bool DescendingSort1 { get; set; }

        public AlbumViewSortFields SortField2 { get; set; }
        public bool DescendingSort2 { get; set; }

        public AlbumViewSortFields SortField3 { get; set; }
        public bool DescendingSort3 { get; set; }

        /// <summary>
        /// Slot N is read by HeliumAlbum's TitleRowN, DisplayRowN and FieldTypeN on every get,
        /// through HeliumGlobal.Instance.AlbumViewTemplate, so a change shows only once those
        /// bindings re-read.
        /// </summary>
        public AlbumVisualFields VisualField1 { get; set; }
        public AlbumVisualFields VisualField2 { get; set; }
        public AlbumVisualFields VisualField3 { get; set; }
        public AlbumVisualFields VisualField4 { get; set; }
        public AlbumVisualFields VisualField5 { get; set; }
        public AlbumVisualFields VisualField6 { get; set; }
        public AlbumVisualFields VisualField7 { get; set; }
        public AlbumVisualFields VisualField8 { get; set; }

    }
}
