/*
 * Edits the options of a find-and-replace action on text fields. Populate puts the holder's Prefix
 * and Suffix into the find and replace boxes, and GetHolder reads them back the same way. Only
 * editable string fields are offered. Changes to the selection or to either text box call
 * RefreshUi.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using Helium.App.Features.ActionManager.Holders;

namespace Helium.App.Features.ActionManager;

/// <summary>
/// Options of "replace text in field": the text field, the text to find (Prefix) and its replacement (Suffix).
/// </summary>
public partial class AmReplaceTextInFieldPage : Page, IActionPage
{
    private readonly ActionManagerFields _fields = new();

    public AmReplaceTextInFieldPage()
    {
        InitializeComponent();
        // IsStringField limits the choice to fields holding text, since replacing text in a number
        // field has no meaning here.
        FieldComboBox.ItemsSource =
            _fields.Fields.Where(x => x.CanEdit && x.FieldType.IsStringField()).OrderBy(x => x.DisplayName).ToList();
    }

    public void Populate(IActionManagerHolder holder)
    {
        FieldComboBox.SelectedItem = _fields.Fields.FirstOrDefault(x => x.FieldType == holder.FieldType);
        FindTb.Text = holder.Prefix;
        ReplaceTb.Text = holder.Suffix;
        CaseSensitiveCb.IsChecked = holder.CaseSensitive;
    }

    public IActionManagerHolder GetHolder()
    {
        // IsChecked is nullable, so a null or indeterminate check box counts as false.
        return new ReplaceTextInFieldHolder
        {
            ActionType = ActionManagerActionType.ReplaceTextInField,
            FieldType = ((ActionManagerField)FieldComboBox.SelectedItem).FieldType,
            Prefix = FindTb.Text,
            Suffix = ReplaceTb.Text,
            CaseSensitive = CaseSensitiveCb.IsChecked == true
        };
    }

    /// <summary>
    /// The replacement may be empty, which deletes the found text, but the text to find may not be.
    /// </summary>
    public bool IsValid => FieldComboBox.SelectedItem != null && !string.IsNullOrEmpty(FindTb.Text);

    public Action RefreshUi { get; set; }

    private void Selection_OnChanged(object sender, SelectionChangedEventArgs e)
    {
        RefreshUi?.Invoke();
    }

    private void Text_OnChanged(object sender, TextChangedEventArgs e)
    {
        RefreshUi?.Invoke();
    }
}
