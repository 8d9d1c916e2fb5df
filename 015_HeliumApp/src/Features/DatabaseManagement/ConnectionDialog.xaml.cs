/*
 * Shows saved database connections in four tabs (SQL Server, MySQL, SQLite, PostgreSQL), starts on
 * the tab for the active connection's database type, and on double-click passes the chosen entry
 * to the view model unless it matches the active connection. The dialog passes itself to the view
 * model through IConnectionManagement, so the view model can reach the connections collection and
 * switch the progress overlay. The selected tab index is copied into the view model's SelectedTab
 * at construction and again on every tab change.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Helium.App.Dal.Helpers;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Models.Types;
using Helium.App.Models.Types.DuplicateFinder;
using Helium.App.UserControls;
using Helium.App.ViewModels;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Telerik.Windows.Controls;

namespace Helium.App.Features.DatabaseManagement;

/// <summary>
/// Contract the dialog fulfils for its view model: access to the shared connections collection and
/// a way to swap the tabs for a progress display.
/// </summary>
public interface IConnectionManagement
{
    ObservableCollection<LibraryConnection> Connections { get; }
    
    void ShowProgress();
    void HideProgress();
}

public partial class ConnectionDialog : ImBaseWindow, IConnectionManagement
{
    private readonly ConnectionManagementVm _vm;

    public ObservableCollection<LibraryConnection> Connections { get; private set; }

    /// <summary>
    /// The view model is created before Connections is assigned, so Connections is still null while
    /// ConnectionManagementVm's constructor runs.
    /// </summary>
    public ConnectionDialog(ObservableCollection<LibraryConnection> connections)
    {
        InitializeComponent();
        _vm = new ConnectionManagementVm(this);
        Connections = connections;

        // These collections are read from the ConnectionManagementVm type itself, so they are
        // static and shared by every dialog instance.
        SqlServerListBox.ItemsSource = ConnectionManagementVm.SqlServerDatabases;
        MySqlListBox.ItemsSource = ConnectionManagementVm.MySqlDatabases;
        SQLiteListBox.ItemsSource = ConnectionManagementVm.SqLiteDatabases;
        PostgreListBox.ItemsSource = ConnectionManagementVm.PostgreDatabases;

        // Indices 0 to 3 must follow the tab order in the markup; for example PostgreSQL selects
        // index 3, while any other type keeps the index the markup already set.
        TabControl.SelectedIndex = ConnectionDataManager.Instance.ConnectionData.DatabaseType switch
        {
            DatabaseTypes.SQLServer => 0,
            DatabaseTypes.MySQL => 1,
            DatabaseTypes.SQLite => 2,
            DatabaseTypes.PostgreSQL => 3,
            _ => TabControl.SelectedIndex,
        };

        // Copied here so the view model starts with the tab chosen above; later changes arrive
        // through TabControl_SelectionChanged.
        _vm.SelectedTab = TabControl.SelectedIndex;

        // Owning the dialog by the main window keeps it above that window.
        Owner = Application.Current.MainWindow;
        DataContext = _vm;
    }

    private void SqlServerListBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // Returns without action when nothing is selected, e.g. on a double-click over empty space
        // in the list.
        if (SqlServerListBox.SelectedItem is not ConnectionData ad)
            return;
        var cd = ConnectionDataManager.Instance.ConnectionData;
        
        // Both server and database must match, ignoring case, for the entry to count as the active
        // one; if either differs, the open proceeds.
        if (ad.Database.Equals(cd.Database, StringComparison.InvariantCultureIgnoreCase) &&
            ad.Server.Equals(cd.Server, StringComparison.InvariantCultureIgnoreCase))
        {
            MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_DatabaseAlreadyActive", StringCasing.Normal), "");
            return;
        }

        _vm.DoOpenSqlServerDatabase(ad);
    }

    private void MySqlListBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (MySqlListBox.SelectedItem is not ConnectionData ad)
            return;
        var cd = ConnectionDataManager.Instance.ConnectionData;

        if (ad.Database.Equals(cd.Database, StringComparison.InvariantCultureIgnoreCase) &&
            ad.Server.Equals(cd.Server, StringComparison.InvariantCultureIgnoreCase))
        {
            MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_DatabaseAlreadyActive", StringCasing.Normal), "");
            return;
        }

        _vm.DoOpenMySqlDatabase(ad);
    }

    private void SQLiteListBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (SQLiteListBox.SelectedItem is not ConnectionData ad)
            return;
        var cd = ConnectionDataManager.Instance.ConnectionData;

        // File-based databases have no server, so only the file name is compared, ignoring case.
        if (ad.Filename.Equals(cd.Filename, StringComparison.InvariantCultureIgnoreCase))
        {
            MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_DatabaseAlreadyActive", StringCasing.Normal), "");
            return;
        }

        _vm.DoOpenFileBasedDatabase(ad.Filename, DatabaseTypes.SQLite);
    }

    private void PostgreListBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (PostgreListBox.SelectedItem is not ConnectionData ad)
            return;
        var cd = ConnectionDataManager.Instance.ConnectionData;

        // Matched by server and database like the SQL Server and MySQL handlers.
        if (ad.Database.Equals(cd.Database, StringComparison.InvariantCultureIgnoreCase) &&
            ad.Server.Equals(cd.Server, StringComparison.InvariantCultureIgnoreCase))
        {
            MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_DatabaseAlreadyActive", StringCasing.Normal), "");
            return;
        }

        _vm.DoOpenPostgreDatabase(ad);
    }

    /// <summary>
    /// Keeps the view model's SelectedTab equal to the visible tab after each user change.
    /// </summary>
    private void TabControl_SelectionChanged(object sender, RadSelectionChangedEventArgs e)
    {
        _vm.SelectedTab = TabControl.SelectedIndex;
    }
    
    /// <summary>
    /// Hidden rather than Collapsed keeps the tab control's layout space, so the window does not
    /// resize while progress is shown.
    /// </summary>
    public void ShowProgress()
    {
        ProgressBorder.Visibility = Visibility.Visible;
        TabControl.Visibility = Visibility.Hidden;
    }

    public void HideProgress()
    {
        ProgressBorder.Visibility = Visibility.Hidden;
        TabControl.Visibility = Visibility.Visible;
    }
}
