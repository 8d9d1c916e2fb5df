/*
 * Reads and restores the column layout of a RadGridView as ColumnItem lists. GetColumns takes a
 * snapshot of each column's name, header text, visibility, position and width. SetColumnsTracklist
 * writes a saved list back onto the grid's columns, matching them by UniqueName.
 */
using Helium.App.Models.Types;
using Telerik.Windows.Controls;

namespace Helium.App.Helpers;

public static class ColumnHelpers
{
    public static List<ColumnItem> GetColumns(RadGridView grid, bool useTagForName = false)
    {
        var cols = new List<ColumnItem>();
        foreach (var gridViewColumn in grid.Columns)
        {
            var col = new ColumnItem
            {
                ColumnName = gridViewColumn.Name
            };

            // DisplayName is filled only when the header is a TextBlock; any other header leaves
            // it unset.
            var val = gridViewColumn.Header as System.Windows.Controls.TextBlock;
            if (val is not null)
                col.DisplayName = val.Text;

            col.UniqueName = gridViewColumn.UniqueName;
            col.Visible = gridViewColumn.IsVisible;
            col.DisplayIndex = gridViewColumn.DisplayIndex;
            col.Width = gridViewColumn.ActualWidth;

            // The column with UniqueName "CdColumn" is never included in the snapshot.
            if (!col.UniqueName.Equals("CdColumn"))
                cols.Add(col);
        }

        // Visible columns come first, and each group is ordered by display index.
        return cols.OrderByDescending(x => x.Visible).ThenBy(x => x.DisplayIndex).ToList();
    }

    /// <summary>
    /// Consumes the list it is given: entries are taken from the end and removed one by one, so
    /// cols is empty on return.
    /// </summary>
    public static void SetColumnsTracklist(List<ColumnItem> cols, RadGridView grid, bool setWidth = true)
    {
        while (cols.Count > 0)
        {
            var col = cols[cols.Count - 1];
            var removeCol = false;
            foreach (var gridViewColumn in grid.Columns)
            {
                if (gridViewColumn.UniqueName.Equals(col.UniqueName))
                {
                    gridViewColumn.IsVisible = col.Visible;
                    // A saved position past the last column is clamped, so 12 on a grid of 10
                    // columns becomes 9.
                    gridViewColumn.DisplayIndex = Math.Min(col.DisplayIndex, grid.Columns.Count - 1);


                    if (setWidth)
                        gridViewColumn.Width = new(col.Width);
                    cols.RemoveAt(cols.Count - 1);
                    removeCol = true;
                    break;
                }
            }

            // A saved entry with no matching column is dropped without any effect on the grid.
            if (!removeCol)
            {
                var idx = cols.Count - 1;
                if (idx >= 0 && idx < cols.Count)
                    cols.RemoveAt(idx);
            }
        }
    }
}
