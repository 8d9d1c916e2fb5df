/*
 * Edits the options of a remove-field action with a single picker. Populate selects the holder's
 * field, IsValid requires a selection, and GetHolder reads it. Every selection change calls
 * RefreshUi.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using Helium.App.Features.ActionManager.Holders;

namespace Helium.App.Features.ActionManager;

/// <summary>
/// Options of "remove field": the field to clear.
/// </summary>
public partial class AmRemoveFieldPage : Page, IActionPage
{
    private readonly ActionManagerFields _fields = new();

    public AmRemoveFieldPage()
    {
        InitializeComponent();
        // Filters on CanDelete, not CanEdit as the other field pages do.
        FieldComboBox.ItemsSource = _fields.Fields.Where(x => x.CanDelete).OrderBy(x => x.DisplayName).ToList();
    }

    public void Populate(IActionManagerHolder holder)
    {
        FieldComboBox.SelectedItem = _fields.Fields.FirstOrDefault(x => x.FieldType == holder.FieldType);
    }

    public IActionManagerHolder GetHolder()
    {
        // The cast throws when nothing is selected, so callers check IsValid first.
        return new RemoveFieldActionHolder
        {
            ActionType = ActionManagerActionType.RemoveField,
            FieldType = ((ActionManagerField)FieldComboBox.SelectedItem).FieldType
        };
    }

    public bool IsValid => FieldComboBox.SelectedItem != null;

    public Action RefreshUi { get; set; }

    private void Selection_OnChanged(object sender, SelectionChangedEventArgs e)
    {
        RefreshUi?.Invoke();
    }
}
