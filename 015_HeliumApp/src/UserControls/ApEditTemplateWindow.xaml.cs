/*
 * Modal dialog for arranging template fields. Two list boxes show the unused and active fields of
 * an ApTemplateEditorViewModel, and the handlers here pass selection, double-clicks, reordering
 * and span toggling to that view model. ChangeApTemplate is the entry point: it sets the ripper
 * flag before showing the window, so Loaded can pass it to Populate, and it saves only when the
 * result is true. Window placement is restored on load and stored when the window closes.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;
using Helium.App.ViewModels;
using Helium.App.Helpers;
using Helium.App.Classes;
using Helium.App.Models.Helpers;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls;
public partial class ApEditTemplateWindow : ImBaseWindow
{
    private readonly ApTemplateEditorViewModel _vm = new ApTemplateEditorViewModel();
    private bool _isCdRipper;

    public ApEditTemplateWindow()
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        DataContext = _vm;
    }

    /// <summary>
    /// Returns true only when the OK button set DialogResult to true; a null or false result counts
    /// as cancel, and nothing is saved.
    /// </summary>
    public static bool ChangeApTemplate(bool isCdRipper)
    {
        ApEditTemplateWindow editTemplateWindow = new ApEditTemplateWindow {_isCdRipper = isCdRipper};

        editTemplateWindow.ShowDialog();

        if (editTemplateWindow.DialogResult != null)
        {
            if (editTemplateWindow.DialogResult.Value)
            {
                editTemplateWindow._vm.SaveTemplate();
            }
        }

        return editTemplateWindow.DialogResult != null && editTemplateWindow.DialogResult.Value;
    }

    private void ImBaseWindow_Loaded(object sender, RoutedEventArgs e)
    {
        GeneralAppHelpers.RestoreWindowState(this, GetType().FullName);
        _vm.Populate(_isCdRipper);
    }

    /// <summary>
    /// Uses SelectedIndex directly, so a checkbox change with nothing selected (index -1) is
    /// ignored.
    /// </summary>
    private void SpanCheckbox_OnChecked(object sender, RoutedEventArgs e)
    {
        int index = SelectedFieldsLb.SelectedIndex;
        if (index < 0) return;
        _vm.ActiveFields[index].Span = true;
    }

    private void SpanCheckbox_OnUnchecked(object sender, RoutedEventArgs e)
    {
        int index = SelectedFieldsLb.SelectedIndex;
        if (index < 0) return;
        _vm.ActiveFields[index].Span = false;
    }

    private void MoveFieldUpButton_OnClick(object sender, RoutedEventArgs e)
    {
        int index = SelectedFieldsLb.SelectedIndex;
        // After the move, the selection goes to the field's new position (a field at 3 moves up
        // and index 2 is selected), so repeated clicks keep moving the same field.
        _vm.ActiveFields.MoveUp(new List<int>() {index});
        SelectedFieldsLb.SelectedIndex = index - 1;
    }

    private void MoveFieldDownButton_OnClick(object sender, RoutedEventArgs e)
    {
        int index = SelectedFieldsLb.SelectedIndex;
        _vm.ActiveFields.MoveDown(new List<int>() {index});
        SelectedFieldsLb.SelectedIndex = index + 1;
    }

    private void SelectedFieldsLb_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The cast gives null when the selection is cleared, and the checkbox then keeps its last
        // state.
        _vm.SelectedActiveItem = (TagEditorFields)SelectedFieldsLb.SelectedItem;

        if (_vm.SelectedActiveItem != null)
        {
            // Setting IsChecked raises Checked or Unchecked when the state changes, which writes
            // the same Span value back to the selected field.
            SpanCheckbox.IsChecked = _vm.SelectedActiveItem.Span;
        }
    }

    private void ImBaseWindow_PreviewClosed(object sender, WindowPreviewClosedEventArgs e)
    {
        GeneralAppHelpers.SaveWindowState(this, GetType().FullName);
    }

    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }

    private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        _vm.SelectedUnusedItem = (TagEditorFields)UnusedFieldsLb.SelectedItem;
    }

    private void CancelButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    private void UnusedFieldsLb_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // The command gets a null parameter, so a double-click acts only when the view model
        // already holds a selected item.
        if (_vm.SelectedUnusedItem != null)
        {
            _vm.AddUnusedFieldCommand.Execute(null);
        }
    }

    private void SelectedFieldsLb_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (_vm.SelectedActiveItem != null)
        {
            _vm.RemoveFieldCommand.Execute(null);
        }
    }
}
