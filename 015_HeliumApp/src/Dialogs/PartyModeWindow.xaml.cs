/*
 * Shows a modal password prompt that unlocks party mode. OK is enabled only while the typed
 * password matches the configured party mode password.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Helium.App.UserControls;
using Helium.App.Models;
using Telerik.Windows.Controls;

namespace Helium.App.Dialogs;

public partial class PartyModeWindow
{
    public PartyModeWindow()
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
    }

    public static bool UnlockPartymode()
    {
        var dialog = new PartyModeWindow();
        dialog.ShowDialog();
        // UnlockPartymode returns true only when OK closed the dialog, and a DialogResult left
        // null counts as false.
        return dialog.DialogResult != null && (bool)dialog.DialogResult;
    }

    private void PasswordBox_OnPasswordChanged(object sender, RoutedEventArgs e)
    {
        OkButton.IsEnabled = (sender as PasswordBox)?.Password == HeliumGlobal.Instance.PartyModePassword;
    }

    private void Ok_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }
}
