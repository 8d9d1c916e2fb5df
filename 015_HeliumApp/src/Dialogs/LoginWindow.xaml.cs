using System.Windows;
using System.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.UserControls;
using ZalreLia.Abstractions.Models;

namespace Helium.App.Dialogs;

/// <summary>
/// The log-in of a library user at start (when the library has several users or a password, and auto log-in is off):
/// the library's users, the last one preselected, and the password, checked through the password provider. A user
/// without a password logs in with an empty one. On success the user's index and id become the active user.
/// </summary>
public partial class LoginWindow : ImBaseWindow
{
    public LoginWindow()
    {
        InitializeComponent();
        Header = TranslationHelper.GetString("User");
        UserLabel.Text = TranslationHelper.GetString("User");
        PasswordLabel.Text = TranslationHelper.GetString("Password");
        if (Application.Current?.MainWindow is { IsLoaded: true } main)
            Owner = main;
        else
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
    }

    /// <summary>Shows the log-in; true when a user logged in, false when it was cancelled.</summary>
    public static bool Login()
    {
        var window = new LoginWindow();
        window.ShowDialog();
        return window.DialogResult == true;
    }

    private void LoginWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
        var users = ServiceLocator.Instance.UserManager.Users;
        UserComboBox.ItemsSource = users;
        int index = HeliumGlobal.Instance.ActiveUserIndex;
        UserComboBox.SelectedIndex = index >= 0 && index < users.Count ? index : 0;
        PasswordBox.Focus();
    }

    private void UserComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        ErrorText.Visibility = Visibility.Collapsed;
        PasswordBox.Clear();
    }

    private void OkButton_OnClick(object sender, RoutedEventArgs e)
    {
        if (UserComboBox.SelectedItem is not TagUser user) return;
        bool valid = string.IsNullOrEmpty(user.Password)
            ? string.IsNullOrEmpty(PasswordBox.Password)
            : ServiceLocator.Instance.PasswordProvider.Validate(PasswordBox.Password, user.Password);
        if (!valid)
        {
            ErrorText.Text = "Wrong password.";
            ErrorText.Visibility = Visibility.Visible;
            PasswordBox.SelectAll();
            PasswordBox.Focus();
            return;
        }

        HeliumGlobal.Instance.ActiveUserIndex = UserComboBox.SelectedIndex;
        HeliumGlobal.Instance.ActiveUserId = user.UserId;
        DialogResult = true;
        Close();
    }

    private void CancelButton_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
