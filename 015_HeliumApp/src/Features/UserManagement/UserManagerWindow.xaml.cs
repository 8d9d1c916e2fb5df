using System.Windows;
using System.Windows.Input;
using Helium.App.Helpers;
using Helium.App.Models.Types;
using Helium.App.UserControls;

namespace Helium.App.Features.UserManagement;

/// <summary>
/// The user manager (toolbar Manage users, the album view's menu): the library's users over <see cref="UserManagerVm"/>,
/// with new, edit (also by double-click) and remove. Only a user with the Manage users right opens it.
/// </summary>
public partial class UserManagerWindow : ImBaseWindow
{
    private readonly UserManagerVm _vm;

    public UserManagerWindow()
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        _vm = new UserManagerVm();
        DataContext = _vm;
    }

    /// <summary>Shows the user manager when the active user may manage users; else the user is told.</summary>
    public static void ShowUserManager()
    {
        if (!GeneralAppHelpers.CanStartTool(AccessToolTypes.ManageUsersOptions))
            return;

        new UserManagerWindow().ShowDialog();
    }

    private void UsersListBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (_vm.EditUserCommand.CanExecute(null))
            _vm.EditUserCommand.Execute(null);
    }

    private void CloseButton_OnClick(object sender, RoutedEventArgs e) => Close();
}
