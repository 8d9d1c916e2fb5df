/*
 * Modal picker that shows a list of strings in a combo box and returns the index of the chosen
 * item. SelectComboItem builds the window, fills the combo box and shows it modally. It then reads
 * DialogResult, which the OK and Cancel handlers set before closing the window.
 */
using System.Collections.Generic;
using System.Windows;
using Telerik.Windows.Controls;

namespace Helium.App.Dialogs;

/// <summary>
/// Interaction logic for SelectComboItemWindow.xaml
/// </summary>
public partial class SelectComboItemWindow : RadWindow
{
    public SelectComboItemWindow()
    {
        InitializeComponent();
        Owner = (System.Windows.Controls.ContentControl)Application.Current.MainWindow;
    }

    public static int SelectComboItem(IEnumerable<string> items, string title, RadWindow customOwner = null)
    {
        var dlg = new SelectComboItemWindow();

        if (customOwner != null)
        {
            dlg.Owner = (System.Windows.Controls.ContentControl)customOwner;
        }
        dlg.ComboBox.ItemsSource = items;
        // Preselects the first item, so OK returns 0 if the user never changes the selection.
        dlg.ComboBox.SelectedIndex = 0;
        dlg.Header = title;

        dlg.ShowDialog();
        if (dlg.DialogResult == true)
        {
            return dlg.ComboBox.SelectedIndex;
        }
        else
        {
            // DialogResult is false after Cancel and null if the window was closed another way.
            return -1;
        }
    }

    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }

    private void CancelButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
