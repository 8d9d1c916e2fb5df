/*
 * Reads and writes the layout of Telerik grid columns as ColumnItem lists, and keeps sort orders
 * per view in global state. GetColumns takes a snapshot of a grid as items ordered visible-first,
 * and SetColumns or SetColumnsTracklist push such items back onto a grid by matching UniqueName.
 * SetViewColumnSorting saves sort descriptors under the active view type and GetViewColumnSorting
 * reads them back. ApplyColumnSortingForView then turns the saved names back into columns through
 * FindColumnIndex. Both setters change the list passed in.
 */
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Helium.Abstractions.Types;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.Core.Utils;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Helium.App.Helpers;

public static class ColumnHelpers
{
    /// <summary>
    /// Renumbers DisplayIndex to match list position, so after items are reordered or removed the
    /// indexes run from 0 to Count-1 with no gaps or duplicates.
    /// </summary>
    public static void ReindexColumns(List<ColumnItem> columns)
    {
        for (var i = 0; i < columns.Count; i++)
        {
            columns[i].DisplayIndex = i;
        }
    }

    public static List<ColumnItem> GetColumns(RadGridView grid, bool useTagForName = false)
    {
        var cols = new List<ColumnItem>();

        var replace = ServiceLocator.Instance.WordReplacerCapitalizer;
        // Every grid column becomes one item; CdColumn is built too but is dropped before being
        // added.
        foreach (var col in grid.Columns)
        {
            var item = new ColumnItem()
            {
                ColumnName = col.Name,
            };

            if (!useTagForName)
            {
                if (col.Header is TextBlock tb)
                {
                    item.DisplayName = tb.Text;
                }
            }
            else
            {
                // With useTagForName, a TextBlock header supplies its Tag as the name, and the
                // cast means a non-string Tag throws. A plain string header is lowercased and then
                // word-capitalized, and any other header leaves DisplayName unset.
                if (col.Header is TextBlock tb)
                    item.DisplayName = (string)tb.Tag;
                else if (col.Header is string s)
                {
                    s = s.ToLowerInvariant();
                    item.DisplayName = replace.Process(s, CapitalizationType.Word);
                }
            }

            item.UniqueName = col.UniqueName;
            item.Visible = col.IsVisible;
            item.DisplayIndex = col.DisplayIndex;
            item.Width = col.ActualWidth;

            if (!item.UniqueName.Equals("CdColumn"))
            {
                cols.Add(item);
            }
        }

        // Visible items come first, because descending order puts true ahead of false, and then
        // items sort by DisplayIndex: visible A at 2, hidden B at 0 and visible C at 1 give C, A,
        // B.
        return cols.OrderByDescending(x => x.Visible).ThenBy(x => x.DisplayIndex).ToList();
    }
    public static void SetColumns(List<ColumnItem> cols, RadGridView grid, bool setWidth = true, bool addNewColumns = false)
    {
        //skip aggregated title
        var aggregatedTitle = cols.FirstOrDefault(x => x.UniqueName == "AggregatedTitle");
        // Removing AggregatedTitle closes its gap in the caller's list: with it at 2, items at 3
        // and 4 move to 2 and 3, while those at 0 and 1 stay.
        if (aggregatedTitle != null)
        {
            var aIndex = aggregatedTitle.DisplayIndex;
            cols.Remove(aggregatedTitle);
            foreach (var item in cols)
                if (item.DisplayIndex > aIndex)
                    item.DisplayIndex--;
        }

        // Each known column missing from a saved layout is appended hidden, with DisplayIndex
        // equal to the current count. With 10 items, Comment gets 10 and the next one added gets
        // 11.
        if (addNewColumns)
        {
            if (cols.FirstOrDefault(x => x.UniqueName == "CommentColumn") == null)
            {
                var cItem = new ColumnItem()
                {
                    Visible = false,
                    DisplayName = TranslationHelper.GetString("Comment", StringCasing.Normal),
                    DisplayIndex = cols.Count,
                    UniqueName = "Comment",
                    Width = 100,
                    ColumnName = "CommentColumn"
                };

                cols.Add(cItem);
            }

            if (cols.FirstOrDefault(x => x.UniqueName == "TotalTracks") == null)
            {
                var cItem = new ColumnItem()
                {
                    Visible = false,
                    DisplayName = TranslationHelper.GetString("TotalTracks", StringCasing.Normal),
                    DisplayIndex = cols.Count,
                    UniqueName = "TotalTracks",
                    Width = 100,
                    ColumnName = "TotalTracks"
                };

                cols.Add(cItem);
            }

            if (cols.FirstOrDefault(x => x.UniqueName == "BitsPerSample") == null)
            {
                var cItem = new ColumnItem()
                {
                    Visible = false,
                    DisplayName = TranslationHelper.GetString("BitsPerSample", StringCasing.Normal),
                    DisplayIndex = cols.Count,
                    UniqueName = "BitsPerSample",
                    Width = 64,
                    ColumnName = "BitsPerSample"
                };

                cols.Add(cItem);
            }

            if (cols.FirstOrDefault(x => x.UniqueName == "InPlaylists") == null)
            {
                var cItem = new ColumnItem()
                {
                    Visible = false,
                    DisplayName = TranslationHelper.GetString("InPlaylists", StringCasing.Normal),
                    DisplayIndex = cols.Count,
                    UniqueName = "InPlaylists",
                    Width = 64,
                    ColumnName = "InPlaylists"
                };

                cols.Add(cItem);
            }

            if (cols.FirstOrDefault(x => x.UniqueName == "Tags") == null)
            {
                var cItem = new ColumnItem()
                {
                    Visible = false,
                    DisplayName = TranslationHelper.GetString("Tags", StringCasing.Normal),
                    DisplayIndex = cols.Count,
                    UniqueName = "Tags",
                    Width = 150,
                    ColumnName = "Tags"
                };

                cols.Add(cItem);
            }

            // CdSubtitle is only offered when the feature toggle check returns true.
            if (Helium.Core.Utils.FeatureToggler.IsVersion18())
            {
                if (cols.FirstOrDefault(x => x.UniqueName == "CdSubtitle") == null)
                {
                    var cItem = new ColumnItem()
                    {
                        Visible = false,
                        DisplayName = TranslationHelper.GetString("CdSubtitle", StringCasing.Normal),
                        DisplayIndex = cols.Count,
                        UniqueName = "CdSubtitle",
                        Width = 150,
                        ColumnName = "CdSubtitle"
                    };

                    cols.Add(cItem);
                }
            }

            if (cols.FirstOrDefault(x => x.UniqueName == "Temperature") == null)
            {
                var cItem = new ColumnItem()
                {
                    Visible = false,
                    DisplayName = TranslationHelper.GetString("Temperature", StringCasing.Normal),
                    DisplayIndex = cols.Count,
                    UniqueName = "Temperature",
                    Width = 100,
                    ColumnName = "Temperature"
                };

                cols.Add(cItem);
            }
        }

        // Holds one entry per grid column in grid order, null where no item matches, so the second
        // pass can index it by the same position.
        var columsDisplayIndexes = new List<int?>();
        try
        {
            foreach (var column in grid.Columns)
            {
                column.TextTrimming = System.Windows.TextTrimming.CharacterEllipsis;
                column.ShowToolTipOnTrimmedText = true;

                // The Favourite header image has its source reloaded from StyleHelper's current
                // path on every call.
                if (column.UniqueName == "Favourite")
                {
                    var img = column.Header as Image;
                    if (img != null)
                    {
                        var uri = StyleHelper.IsFavImage;
                        img.Source = new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
                    }
                }

                var col = cols.FirstOrDefault(x => x.UniqueName.Equals(column.UniqueName));
                if (col != null)
                {
                    column.IsVisible = col.Visible;
                    // Clamps into the grid's range: a stored 12 with 10 columns becomes 9, and -1
                    // becomes 0.
                    column.DisplayIndex = Math.Max(0, Math.Min(col.DisplayIndex, grid.Columns.Count - 1));
                    // Width is written only when setWidth is true and the column is visible;
                    // hidden columns keep their current grid width.
                    if (setWidth && column.IsVisible)
                    {
                        column.Width = new GridViewLength(col.Width);
                    }

                    // The stored, unclamped value is recorded here, and the second pass clamps it
                    // again.
                    columsDisplayIndexes.Add(col.DisplayIndex);
                }
                else
                {
                    columsDisplayIndexes.Add(null);
                }
            }
        }
        catch
        {

        }

        var c = 0;
        // A second pass writes the recorded indexes again after every column has been visited.
        // Assigning one column's DisplayIndex can shift others that were already placed earlier in
        // the first pass.
        foreach (var column in grid.Columns)
        {
            // The collected list has one entry per grid column, null for unmatched ones, so its
            // position c lines up with the grid columns.
            if (c < columsDisplayIndexes.Count && c >= 0 && columsDisplayIndexes[c].HasValue)
            {
                try
                {
                    column.DisplayIndex = Math.Max(0, Math.Min(columsDisplayIndexes[c].Value, grid.Columns.Count - 1));
                }
                catch
                {

                }
            }

            c++;
        }
    }

    /// <summary>
    /// Applies items from the end of the list backwards and removes each one, matched or not, so
    /// the caller's list is empty afterwards. Unlike SetColumns, DisplayIndex is capped only from
    /// above, and width is set whether or not the column is visible.
    /// </summary>
    public static void SetColumnsTracklist(List<ColumnItem> cols, RadGridView grid, bool setWidth = true)
    {
        while (cols.Count > 0)
        {
            var col = cols[cols.Count - 1];
            var found = false;
            foreach (var column in grid.Columns)
            {
                if (column.UniqueName.Equals(col.UniqueName))
                {
                    column.IsVisible = col.Visible;
                    column.DisplayIndex = Math.Min(col.DisplayIndex, grid.Columns.Count - 1);
                    if (setWidth)
                    {
                        column.Width = new GridViewLength(col.Width);
                    }

                    cols.RemoveAt(cols.Count - 1);
                    found = true;
                    break;
                }
            }

            // Unmatched items are dropped as well, which keeps the loop moving toward an empty
            // list.
            if (!found)
            {
                var j = cols.Count - 1;
                if (j >= 0 && j < cols.Count)
                {
                    cols.RemoveAt(j);
                }

            }
        }
    }

    /// <summary>
    /// Matches on Name rather than UniqueName, ignoring case; this is the same property
    /// SetViewColumnSorting saves. Returns -1 when no column matches.
    /// </summary>
    private static int FindColumnIndex(RadGridView gridView, string name)
    {
        for (var i = 0; i < gridView.Columns.Count; i++)
        {
            if (gridView.Columns[i].Name.Equals(name, StringComparison.InvariantCultureIgnoreCase)) return i;
        }
        return -1;
    }

    public static bool ApplyColumnSortingForView(RadGridView radGridView)
    {
        var sortings = GetViewColumnSorting;

        // Existing descriptors are cleared only when saved sortings exist; with none, the grid
        // keeps its current sorting and the method returns false.
        if (sortings != null && sortings.Count > 0)
        {
            radGridView.SortDescriptors.Clear();
            // Descriptors are added in saved order, which keeps their sort priority. Entries that
            // name no current column are skipped, and true is returned even if none matched.
            foreach (var sort in sortings)
            {
                var idx = FindColumnIndex(radGridView, sort.ColumnName);
                if (idx > -1)
                {
                    var temp = new ColumnSortDescriptor()
                    {
                        Column = radGridView.Columns[idx]
                    };

                    temp.SortDirection = sort.SortDirection;
                    var columnSortDescriptor = temp;
                    radGridView.SortDescriptors.Add(columnSortDescriptor);
                }
            }

            return true;
        }

        return false;
    }

    public static List<ViewColumnSortHolder> GetViewColumnSorting
    {
        get
        {
            // Yields a fresh empty list when nothing is stored for the active view; otherwise the
            // stored list instance itself is returned.
            if (HeliumGlobal.Instance.ViewColumnSorting == null)
                return new List<ViewColumnSortHolder>();

            if (HeliumGlobal.Instance.ViewColumnSorting.TryGetValue(GlobalViewStates.ActiveViewType, out var val))
                return val;

            return new List<ViewColumnSortHolder>();
        }
    }

    public static void SetViewColumnSorting(SortDescriptorCollection sorting)
    {
        var col = new List<ViewColumnSortHolder>();
        foreach (var item in sorting)
        {
            // Every descriptor must be a ColumnSortDescriptor; any other kind throws
            // InvalidCastException here.
            var i = (ColumnSortDescriptor)item;
            col.Add(new ViewColumnSortHolder()
            {
                ColumnName = i.Column.Name,
                SortDirection = i.SortDirection
            });
        }

        // Creates the dictionary on first use, then replaces the active view's entry. Saving an
        // empty collection stores an empty list, so ApplyColumnSortingForView later leaves that
        // view's grid sorting untouched.
        HeliumGlobal.Instance.ViewColumnSorting ??= new Dictionary<ViewTypes, List<ViewColumnSortHolder>>();
        HeliumGlobal.Instance.ViewColumnSorting[GlobalViewStates.ActiveViewType] = col;
    }
}
