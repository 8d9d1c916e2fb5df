/*
 * Numbers a run of tag rows in sequence by writing increasing values into one property, chosen by
 * name.
 */
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Types;
using System.Collections.ObjectModel;
using System.Reflection;

namespace Helium.App.Features.TagEditor;

public static class AutoTrackService
{
    /// <summary>
    /// With one or no selected row, the rows from row to the end are numbered; otherwise the
    /// selected rows are numbered in selection order. filesToProcess receives the count. The first
    /// item's current value sets the start, so "3" or 3 gives 3, 4, 5, and anything else starts at
    /// 1. Errors are logged and stop the run.
    /// </summary>
    public static void ExecuteAutoTrack(
        ObservableCollection<TagItem> tags, 
        int row, 
        List<int> selectedRows, 
        string cell,
        ref int filesToProcess)
    {
        try
        {
            var itemsToProcess = selectedRows.Count <= 1
                ? tags.Skip(row).ToList()
                : selectedRows.Select(rowIndex => tags[rowIndex]).ToList();

            filesToProcess = itemsToProcess.Count;
            if (itemsToProcess.Count <= 0)
            {
                return;
            }
            var index = GetInitialIndex(itemsToProcess[0].GetPropValue(cell));

            foreach (var item in itemsToProcess)
            {
                UpdateItemValue(item, ref index, cell);
            }
        }
        catch (Exception ex)
        {
            ServiceLocator.Instance.Log.Warning("Error in ExecuteAutoTrack: " + ex.Message);
        }
    }

    private static int GetInitialIndex(object value) =>
        value switch
        {
            string strValue when int.TryParse(strValue, out var intValue) => intValue,
            int intValue => intValue,
            _ => 1 // Default value if parsing fails
        };

    /// <summary>
    /// Only int or string properties are written. For other types or an unknown name nothing is
    /// set, but the counter still advances, so later rows keep their place in the sequence.
    /// </summary>
    private static void UpdateItemValue(TagItem item, ref int index, string cell)
    {
        var propertyInfo = item.GetType().GetProperty(cell);
        if (propertyInfo != null)
        {
            if (propertyInfo.PropertyType == typeof(int))
            {
                item.SetPropValue(cell, index);
            }
            else if (propertyInfo.PropertyType == typeof(string))
            {
                item.SetPropValue(cell, index.ToString());
            }
        }

        index++;
    }
}
