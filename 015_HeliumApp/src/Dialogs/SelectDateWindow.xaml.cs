/*
 * Modal date picker whose calendar runs from a given minimum date up to today. SelectDate returns
 * the selected date only when OK or a double-click on the calendar set DialogResult to true, and
 * returns null otherwise.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Helium.App.Dialogs;

/// <summary>
/// Interaction logic for SelectDateWindow.xaml
/// </summary>
public partial class SelectDateWindow : RadWindow
{
    public SelectDateWindow()
    {
        InitializeComponent();
        Owner = (System.Windows.Controls.ContentControl)Application.Current.MainWindow;
    }

    public static DateTime? SelectDate(DateTime minDate)
    {
        var dlg = new SelectDateWindow();
        dlg.Calendar.DisplayDateStart = minDate;
        dlg.Calendar.DisplayDateEnd = DateTime.Today;

        dlg.ShowDialog();
        if (dlg.DialogResult == true)
        {
            // This can still be null if the user confirms without picking a date.
            return dlg.Calendar.SelectedDate;
        }
        else
        {
            return null;
        }
    }

    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }

    private void Calendar_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        DialogResult = true;
        Close();
    }
}
