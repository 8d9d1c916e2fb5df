/*
 * A modal window asks whether to migrate from an old version. ConfirmMigrateFromOldVersion shows
 * it over the main window and returns true only if Button_Click set DialogResult. Cancel or any
 * other close returns false.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.UserControls;

namespace Helium.App.Dialogs;

public partial class MigrateOldVersionWindow : ImBaseWindow
{
    public MigrateOldVersionWindow()
    {
        InitializeComponent();
        Owner = (ContentControl)Application.Current.MainWindow;
    }

    public static bool ConfirmMigrateFromOldVersion()
    {
        var dlg = new MigrateOldVersionWindow();
        dlg.ShowDialog();
        return dlg.DialogResult.GetValueOrDefault();
    }

    private void Button_Click(object sender, RoutedEventArgs e)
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
