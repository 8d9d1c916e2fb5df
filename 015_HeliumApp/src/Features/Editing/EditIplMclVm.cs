/*
 * Converts between text made of alternating function and name lines and an observable list of
 * rows. Populate splits the text on Environment.NewLine and takes the lines in pairs.
 * ResultContent writes the rows back in the same two-line format.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Text;
using Telerik.Windows.Controls;
using Helium.App.ContentDatasources;

namespace Helium.App.Features.Editing;

public class EditIplMclVm : ViewModelBase
{
    private ObservableCollection<EditIplMclItem>? _items;
    public ObservableCollection<EditIplMclItem>? Items
    {
        get => _items;
        set
        {
            _items = value;
            OnPropertyChanged(() => Items);
        }
    }

    public EditIplMclVm()
    {
        _items = new ObservableCollection<EditIplMclItem>();
    }

    public void Populate(string? data)
    {
        // Null or empty text leaves the existing rows unchanged.
        if (string.IsNullOrEmpty(data)) return;
        var split = data.Split(new [] {Environment.NewLine}, StringSplitOptions.None);
        // An odd count drops the last line. Text ending in a newline, such as lines A and B plus a
        // final newline, splits into A, B and an empty string; 3 / 2 gives 1 row, so the trailing
        // empty part is ignored.
        var amount = split.Length / 2;

        _items?.Clear();
        for (var i = 0; i < amount; i++)
        {
            var first = i * 2;
            var second = 1 + (i * 2);
            var content = new EditIplMclItem
            {
                Function = split[first],
                Name = split[second]
            };
            ContentDataSources.Instance.AddToList("TE_FUNCTIONS", content.Function);
            ContentDataSources.Instance.AddToList("TE_FUNCTION_PERSON", content.Name);
            _items?.Add(content);
        }
    }

    public string ResultContent
    {
        get
        {
            var sb = new StringBuilder();
            if (Items == null) return sb.ToString();
            foreach (var item in Items)
            {
                // Rows missing either value are left out, so the output stays in strict function
                // and name pairs.
                if (!string.IsNullOrEmpty(item.Function) && !string.IsNullOrEmpty(item.Name))
                {
                    sb.AppendLine(item.Function);
                    sb.AppendLine(item.Name);
                }
            }
            return sb.ToString();
        }
    }
}
