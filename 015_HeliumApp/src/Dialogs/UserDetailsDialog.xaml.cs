using System.Windows;
using Helium.Abstractions.Models;
using Helium.App.UserControls;
using Helium.App.Features.UserManagement;

namespace Helium.App.Dialogs;

/// <summary>
/// The user manager's add and edit dialog over <see cref="UserDetailsVm"/>: avatar, name, tag name, password (twice)
/// and permissions; OK saves the user, its rights and avatar through the view model.
/// </summary>
public partial class UserDetailsDialog : ImBaseWindow
{
    private readonly UserDetailsVm _vm;

    private UserDetailsDialog(HeliumUser user)
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        _vm = new UserDetailsVm(user);
        DataContext = _vm;
        // An edited user's stored password stands in both boxes, so an unchanged form still validates.
        Password1Box.Password = _vm.Password1 ?? string.Empty;
        Password2Box.Password = _vm.Password2 ?? string.Empty;
    }

    /// <summary>Adds a user; true when it was saved.</summary>
    public static bool AddUser()
    {
        return new UserDetailsDialog(null).ShowAndSave();
    }

    /// <summary>Edits the user; true when the changes were saved.</summary>
    public static bool EditUser(HeliumUser user)
    {
        return new UserDetailsDialog(user).ShowAndSave();
    }

    private bool ShowAndSave()
    {
        ShowDialog();
        return DialogResult == true;
    }

    private void Password1Box_OnPasswordChanged(object sender, RoutedEventArgs e) => _vm.Password1 = Password1Box.Password;

    private void Password2Box_OnPasswordChanged(object sender, RoutedEventArgs e) => _vm.Password2 = Password2Box.Password;

    private void SaveButton_OnClick(object sender, RoutedEventArgs e)
    {
        _vm.SaveUser();
        DialogResult = true;
        Close();
    }
}
