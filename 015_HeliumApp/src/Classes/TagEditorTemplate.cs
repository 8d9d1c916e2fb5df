using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.UserControls;
using Telerik.Windows.Controls;

namespace Helium.App.Classes;

/// <summary>
/// Reads and writes an album-pane template file and builds a tab of it into the pane: one Ap*Control a field, tagged
/// with the field's key, in a grid of the tab's column count (a spanning field takes a whole row).
/// </summary>
public class TagEditorTemplate
{
    /// <summary>Fields whose value is a number; genre and label have a button that opens their editor.</summary>
    private static readonly string[] NumericFields = { "TE_RELEASEYEAR", "TE_CURRENTCD", "TE_TOTALCDS", "TE_RECORDINGYEAR" };
    private static readonly string[] ButtonFields = { "TE_GENRE", "TE_LABEL" };

    public TagEditorTemplateHolder Template { get; set; } = new();

    public void LoadTemplate(string filename)
    {
        Template = JsonSerializer.Deserialize<TagEditorTemplateHolder>(File.ReadAllText(filename)) ?? new TagEditorTemplateHolder();
    }

    public void SaveTemplate(string filename)
    {
        File.WriteAllText(filename, JsonSerializer.Serialize(Template, new JsonSerializerOptions { WriteIndented = true }));
    }

    /// <summary>
    /// Puts every album-pane field of the default template that the loaded one lacks (a field added by a newer
    /// version) among the unused fields; true when it added one, so the caller saves the file.
    /// </summary>
    public bool VerifyFieldsAp()
    {
        var known = Template.Tabs.SelectMany(t => t.Fields).Concat(Template.UnusedFields).Select(f => f.Tag).ToHashSet();
        var defaults = AlbumRsbPane.CreateDefaultTemplate();
        var missing = defaults.Tabs.SelectMany(t => t.Fields).Concat(defaults.UnusedFields).Where(f => !known.Contains(f.Tag)).ToList();

        foreach (var field in missing)
        {
            Template.UnusedFields.Add(field);
        }

        return missing.Count > 0;
    }

    public void BuildTabAlbumPane(int tabIndex,
        ContentControl rootControl,
        RoutedEventHandler actionEventHandler,
        Action<string, string, RadComboBox> lostFocus,
        Action<string, string> textChanged,
        Action<string, object, KeyEventArgs> keyUp,
        Action<string, int> selectionChanged)
    {
        var tab = Template.Tabs[tabIndex];
        int columns = Math.Max(1, tab.Columns);
        var grid = new Grid();

        for (int c = 0; c < columns; c++)
        {
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        }

        int row = -1;
        int column = columns;

        foreach (var field in tab.Fields)
        {
            var control = CreateControl(field, actionEventHandler, lostFocus, textChanged, keyUp, selectionChanged);

            // A spanning field, or one that no longer fits the row, starts a new row.
            if (field.Span || column >= columns)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                row++;
                column = 0;
            }

            Grid.SetRow(control, row);
            Grid.SetColumn(control, column);

            if (field.Span)
            {
                Grid.SetColumnSpan(control, columns);
                column = columns;
            }
            else
            {
                column++;
            }

            grid.Children.Add(control);
        }

        rootControl.Content = grid;
    }

    private static FrameworkElement CreateControl(TagEditorFields field,
        RoutedEventHandler actionEventHandler,
        Action<string, string, RadComboBox> lostFocus,
        Action<string, string> textChanged,
        Action<string, object, KeyEventArgs> keyUp,
        Action<string, int> selectionChanged)
    {
        string tag = field.Tag;

        if (tag == "TE_RELEASETYPE")
        {
            var releaseType = new ApReleaseTypeControl { Tag = tag, ControlTitle = field.DisplayName, KeyUpAction = keyUp, SelectionChangedAction = selectionChanged };
            releaseType.Populate(tag);
            return releaseType;
        }

        if (NumericFields.Contains(tag))
        {
            var numeric = new ApNumericControl { Tag = tag, ControlTitle = field.DisplayName, KeyUpAction = keyUp, ValueChangedAction = selectionChanged };
            numeric.Populate(tag);
            return numeric;
        }

        if (ButtonFields.Contains(tag))
        {
            var buttonText = new ApButtonTextControl { Tag = tag, ControlTitle = field.DisplayName, LostFocusAction = lostFocus, TextChangedAction = textChanged, KeyUpAction = keyUp };
            buttonText.ActionButton.Tag = tag;
            buttonText.ActionButton.Click += actionEventHandler;
            buttonText.Populate(tag);
            return buttonText;
        }

        var text = new ApTextControl { Tag = tag, ControlTitle = field.DisplayName, LostFocusAction = lostFocus, TextChangedAction = textChanged, KeyUpAction = keyUp };
        text.Populate(tag);
        return text;
    }
}
