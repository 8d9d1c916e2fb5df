/*
 * Shows an error text in a modal dialog and collects a typed message; the OK handler sets
 * DialogResult, which the static helper reads after ShowDialog returns.
 */
using System.Windows;
using Helium.App.UserControls;

namespace Helium.App.Dialogs;

/// <summary>
/// Interaction logic for ErrorReportDialog.xaml
/// </summary>
public partial class ErrorReportDialog : ImBaseWindow
{
    public ErrorReportDialog()
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
    }

    public static bool ShowCustomErrorDialog(string errorText, out string userMessage)
    {
        userMessage = string.Empty;
        var dialog = new ErrorReportDialog()
        {
            ErrorMessageTb = { Text = errorText }
        };
        var result = false;
        try
        {
            dialog.ShowDialog();
            result = true;
        }
        finally
        {
            // Result stays false only when ShowDialog throws, so the dialog is closed before the
            // exception propagates.
            if(result == false)
                dialog.Close();
        }
        // Closing the dialog without OK leaves DialogResult not true, so the caller gets false and
        // an empty message.
        if (dialog.DialogResult == true)
        {
            userMessage = dialog.UserInput.Text;
            return true;
        }
        return false;
    }

    private void OKButton_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }
}
