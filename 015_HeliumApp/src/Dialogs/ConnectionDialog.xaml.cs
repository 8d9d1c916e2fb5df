/*
 * Lets the user choose a saved SQL Server, MySQL or SQLite connection and open it through a
 * ConnectionManagementVm that holds one list per database type. The constructor binds each list
 * box to the view model, preselects the tab that matches the active database type and copies that
 * index into the view model. Each double-click handler refuses to reopen the database that is
 * already active and otherwise passes the chosen entry to the view model's open method for that
 * type. The view model receives the dialog itself as its IConnectionManagement, and ShowProgress
 * and HideProgress swap the tab control for a progress border.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.Dal.Helpers;
using Helium.App.Helpers;
using Helium.App.Models.Types;
using Helium.App.Models.Types.DuplicateFinder;
using Helium.App.UserControls;
using Helium.App.ViewModels;
using Helium.Business;
using Helium.Dal.Core;
using Telerik.Windows.Controls;

namespace Helium.App.Dialogs
{
    /// <summary>
    /// Interaction logic for ConnectionDialog.xaml
    /// </summary>
    public partial class ConnectionDialog : ImBaseWindow, IConnectionManagement
    {
        private readonly ConnectionManagementVm _vm;

        public ObservableCollection<LibraryConnection> Connections { get; private set; }

        public ConnectionDialog(ObservableCollection<LibraryConnection> connections)
        {
            InitializeComponent();
            // The view model is created right after InitializeComponent because the list boxes
            // below bind to its collections.
            _vm = new ConnectionManagementVm(this);

            this.Connections = connections;

            this.SqlServerListBox.ItemsSource = _vm.SqlServerDatabases;
            this.MySqlListBox.ItemsSource = _vm.MySqlDatabases;
            this.SQLiteListBox.ItemsSource = _vm.SQLiteDatabases;

            // Tab indexes are SQL Server 0, MySQL 1 and SQLite 2; any other active type leaves the
            // tab control's default selection.
            if (ConnectionDataManager.Instance.ConnectionData.DatabaseType == DatabaseTypes.SQLServer)
            {
                this.TabControl.SelectedIndex = 0;
            }
            else if (ConnectionDataManager.Instance.ConnectionData.DatabaseType == DatabaseTypes.MySql)
            {
                this.TabControl.SelectedIndex = 1;
            }
            else if (ConnectionDataManager.Instance.ConnectionData.DatabaseType == DatabaseTypes.SQLite)
            {
                this.TabControl.SelectedIndex = 2;
            }

            // This puts the view model in step with the preselected tab from the start; later
            // changes arrive through TabControl_SelectionChanged.
            _vm.SelectedTab = this.TabControl.SelectedIndex;

            Owner = (ContentControl)Application.Current.MainWindow;

            DataContext = _vm;

        }

        private void SqlServerListBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // With no selected item the double-click does nothing.
            var item = (ConnectionData)this.SqlServerListBox.SelectedItem;
            if (item == null) return;
            var cd = ConnectionDataManager.Instance.ConnectionData;

            // A match on both database name and server, ignoring case, counts as the active
            // database: "Music" on "SRV1" against "music" on "srv1" shows the message and opens
            // nothing.
            if (string.Equals(item.Database, cd.Database,
                    System.StringComparison.InvariantCultureIgnoreCase) && string.Equals(cd.Server, item.Server,
                    System.StringComparison.InvariantCultureIgnoreCase))
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_DatabaseAlreadyActive"));

                return;
            }

            _vm.DoOpenSqlServerDatabase(item);
        }

        private void MySqlListBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = (ConnectionData)this.MySqlListBox.SelectedItem;
            if (item == null) return;
            var cd = ConnectionDataManager.Instance.ConnectionData;

            // MySQL entries use the same database-and-server rule as SQL Server.
            if (string.Equals(item.Database, cd.Database,
                    System.StringComparison.InvariantCultureIgnoreCase) && string.Equals(cd.Server, item.Server,
                    System.StringComparison.InvariantCultureIgnoreCase))
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_DatabaseAlreadyActive"));

                return;
            }

            _vm.DoOpenMySqlDatabase(item);
        }

        private void SQLiteListBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = (ConnectionData)this.SQLiteListBox.SelectedItem;
            if (item == null) return;
            var cd = ConnectionDataManager.Instance.ConnectionData;

            // A SQLite entry has no server to compare, so only its file name is checked, ignoring
            // case.
            if (string.Equals(item.Filename, cd.Filename, System.StringComparison.InvariantCultureIgnoreCase))
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_DatabaseAlreadyActive"));

                return;
            }

            // SQLite goes through the generic file-based open, with its type passed explicitly.
            _vm.DoOpenFileBasedDatabase(item.Filename, DatabaseTypes.SQLite);
        }

        private void TabControl_SelectionChanged(object sender, RadSelectionChangedEventArgs e)
        {
            _vm.SelectedTab = this.TabControl.SelectedIndex;
        }

        public void ShowProgress()
        {
            // Collapsing the tab control hides the lists, so no other connection can be
            // double-clicked while the progress border is shown.
            this.ProgressBorder.Visibility = Visibility.Visible;
            this.TabControl.Visibility = Visibility.Collapsed;
        }

        public void HideProgress()
        {
            this.ProgressBorder.Visibility = Visibility.Collapsed;
            this.TabControl.Visibility = Visibility.Visible;
        }
    }
}
