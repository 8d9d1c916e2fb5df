/*
 * Runs a find-and-replace, plain or regular expression, over one string property, named by cell,
 * on a set of tag rows. Nothing happens unless the payload's Result is true; PrepareItems chooses
 * the rows and ProcessItem rewrites each one in place.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using Helium.App.Helpers;
using Helium.App.Types;

namespace Helium.App.Features.TagEditor;

public static class ReplaceService
{
    public static void ExecuteReplace(ReplacePayload payload, ObservableCollection<TagItem> tags,
         List<int> selectedRows, int row, string cell)
    {
        if (!payload.Result)
        {
            return;
        }

        var itemsToChange = PrepareItems(tags, selectedRows, row);

        // Any exception, such as an invalid pattern or empty search text, silently ends the loop,
        // leaving earlier rows changed and later ones untouched.
        try
        {
            foreach (var item in itemsToChange)
            {
                ProcessItem(item, cell, payload.Replace, payload.With, payload.IsRegExp);
            }
        }
        catch { }
    }

    private static List<TagItem> PrepareItems(ObservableCollection<TagItem> tags, List<int> selectedRows, int row)
    {
        var items = new List<TagItem>();
        // Zero or one selected row means every row from row to the end (row 3 of 10 gives rows 3
        // to 9); more means just the selected indices, in list order.
        if (selectedRows.Count <= 1)
        {
            for (int i = row; i < tags.Count; i++)
            {
                items.Add(tags[i]);
            }
        }
        else
        {
            foreach (int index in selectedRows)
            {
                items.Add(tags[index]);
            }
        }
        return items;
    }

    private static void ProcessItem(TagItem item, string cell, string replace, string with, bool isRegExp)
    {
        var oldPropVal = ObjectHelpers.GetPropValue(item, cell) as string;
        if (oldPropVal != null)
        {
            var newVal = isRegExp ?
                Regex.Replace(oldPropVal, replace, with) :
                oldPropVal.Replace(replace, with);
            ObjectHelpers.SetPropValue(item, cell, newVal);
        }
    }
}
