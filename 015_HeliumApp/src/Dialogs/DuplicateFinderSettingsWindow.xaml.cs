/*
 * Edits a list of source-to-replacement text pairs for the duplicate finder in a modal dialog. The
 * grid is bound to the view model's Mappers collection, and the add and remove buttons change that
 * collection directly. The static entry point writes the pairs to HeliumGlobal as a dictionary
 * only when the dialog closes with OK.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Models;
using Helium.App.UserControls;
using Helium.App.ViewModels;
using Telerik.Windows.Controls;

namespace Helium.App.Dialogs;

/// <summary>
/// Interaction logic for DuplicateFinderSettingsWindow.xaml
/// </summary>
public partial class DuplicateFinderSettingsWindow : ImBaseWindow
{
    private readonly DuplicateFinderSettingsViewModel _vm = new();

    public DuplicateFinderSettingsWindow()
    {
        InitializeComponent();
        Owner = (ContentControl)Application.Current.MainWindow;
        DataContext = _vm;
        // The grid is bound to the same collection instance, so rows added or removed in code
        // appear without a refresh.
        GridView.ItemsSource = _vm.Mappers;
    }

    public static bool ShowDuplicateFinderSettings()
    {
        DuplicateFinderSettingsWindow wdw = new();
        Populate();
        wdw.ShowDialog();

        // Comparing with true treats a null DialogResult the same as Cancel, so nothing is saved.
        if (wdw.DialogResult == true)
        {
            wdw.SaveSettings();
            return true;
        }

        return false;
    }

    private static void Populate()
    {
    }

    private void SaveSettings()
    {
        try
        {
            var replaceDict = new Dictionary<string, string>();

            foreach (var mapItem in _vm.Mappers)
            {
                // Assigning through the indexer instead of calling Add means a repeated Source
                // keeps the last row's Replacement. For example, rows (a, x) and (a, y) give a →
                // y.
                replaceDict[mapItem.Source] = mapItem.Replacement;
            }

            // If anything above throws, such as a null Source key, this assignment is skipped and
            // the previous list stays in place.
            HeliumGlobal.Instance.DupeFinderReplaceList = replaceDict;
        }
        catch
        {
        }
    }

    private void CancelButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    private void OKButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }


    private void GridView_OnCellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
    {
    }

    private void GridView_OnBeginningEdit(object sender, GridViewBeginningEditRoutedEventArgs e)
    {
    }

    private void GridView_OnSelectionChanged(object sender, SelectionChangeEventArgs e)
    {
    }

    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        _vm.Mappers.Add(new DupeKeyMapper());
    }

    private void RemoveButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        if (GridView.SelectedItem is not null)
        {
            // IndexOf returns -1 when the selection is not in the collection, and the check below
            // turns that case into a no-op.
            var index = _vm.Mappers.IndexOf((DupeKeyMapper)GridView.SelectedItem);
            if (index != -1)
            {
                _vm.Mappers.RemoveAt(index);
            }
        }
    }
}
