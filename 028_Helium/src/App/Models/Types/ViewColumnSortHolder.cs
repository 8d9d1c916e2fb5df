using System.ComponentModel;

namespace Helium.App.Models.Types
{
    /// <summary>
    /// One sorted column of a view's track list, stored per view in HeliumGlobal.ViewColumnSorting.
    /// </summary>
    public class ViewColumnSortHolder
    {
        public string ColumnName { get; set; }
        public ListSortDirection SortDirection { get; set; }
    }
}
