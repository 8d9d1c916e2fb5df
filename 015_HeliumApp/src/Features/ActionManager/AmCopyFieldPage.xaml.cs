/*
 * Edits the options of a copy-field action with two pickers that share one sorted list of editable
 * fields. Populate selects the stored source and target fields, and IsValid requires two different
 * selections. GetHolder reads both selections into a new holder. Every selection change calls
 * RefreshUi so the host checks IsValid again.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using Helium.App.Features.ActionManager.Holders;

namespace Helium.App.Features.ActionManager;

/// <summary>
/// Options of "copy field": the field copied and the field it is copied to (two different editable fields).
/// </summary>
public partial class AmCopyFieldPage : Page, IActionPage
{
    private readonly ActionManagerFields _fields = new();

    public AmCopyFieldPage()
    {
        InitializeComponent();
        // Both combo boxes take the same list instance, so choosing the same field in each selects
        // the same object.
        var editable = _fields.Fields.Where(x => x.CanEdit).OrderBy(x => x.DisplayName).ToList();
        FieldComboBox.ItemsSource = editable;
        FieldToComboBox.ItemsSource = editable;
    }

    public void Populate(IActionManagerHolder holder)
    {
        FieldComboBox.SelectedItem = _fields.Fields.FirstOrDefault(x => x.FieldType == holder.FieldType);
        FieldToComboBox.SelectedItem = _fields.Fields.FirstOrDefault(x => x.FieldType == holder.FieldTypeTo);
    }

    /// <summary>
    /// The casts assume IsValid is true; with an empty selection they throw.
    /// </summary>
    public IActionManagerHolder GetHolder()
    {
        return new CopyFieldActionHolder
        {
            ActionType = ActionManagerActionType.CopyField,
            FieldType = ((ActionManagerField)FieldComboBox.SelectedItem).FieldType,
            FieldTypeTo = ((ActionManagerField)FieldToComboBox.SelectedItem).FieldType
        };
    }

    /// <summary>
    /// Items are compared by reference, which works because both lists hold the same objects;
    /// picking one field twice is invalid.
    /// </summary>
    public bool IsValid => FieldComboBox.SelectedItem != null && FieldToComboBox.SelectedItem != null &&
                           FieldComboBox.SelectedItem != FieldToComboBox.SelectedItem;

    public Action RefreshUi { get; set; }

    private void Selection_OnChanged(object sender, SelectionChangedEventArgs e)
    {
        RefreshUi?.Invoke();
    }
}
