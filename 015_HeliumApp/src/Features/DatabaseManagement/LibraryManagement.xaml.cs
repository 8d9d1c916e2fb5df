/*
 * Code-behind for a window that lists saved database connections in four lists, one per engine
 * (SQLite, SQL Server, MySQL, PostgreSQL), and lets the user open, delete or manage them.
 * Navigation buttons in TabsContainer act as tabs: the constructor hooks each one to
 * TabControlTabChanged, which marks one button selected, shows the matching tab item and pushes
 * its index to the view model. OnLoaded binds the four lists to collections on
 * LibraryManagementVm, selects the tab for the engine of the active connection from
 * ConnectionDataManager, and hands the view model callbacks for progress and disconnect.
 * Double-clicks open an entry through the view model unless it is already the active connection,
 * and the delete button acts on the list of the currently selected tab.
 */
using Helium.App.Dal.Helpers;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Helpers.View;
using Helium.App.Models.Types;
using Helium.App.UserControls;
using Helium.Abstractions.Types;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Primitives;
using Telerik.Windows.Controls.Theming;

namespace Helium.App.Features.DatabaseManagement
{
    public partial class LibraryManagement : ImBaseWindow, IViewModelAware<LibraryManagementVm>, IViewModelEventAware
    {
        /// <summary>
        /// Subscribes every NavLinkButtonUserControl child of TabsContainer to
        /// TabControlTabChanged; other children are skipped, so only these buttons switch tabs.
        /// </summary>
        public LibraryManagement()
        {
            InitializeComponent();
            foreach (var child in TabsContainer.Children)
            {
                if (child is NavLinkButtonUserControl navButton)
                {
                    navButton.OnSelected += TabControlTabChanged;
                }
            }
        }

        /// <summary>
        /// Set from outside through IViewModelAware; the handlers and OnLoaded call into it without
        /// a null check, so it has to be assigned before the window is loaded or used.
        /// </summary>
        public LibraryManagementVm ViewModel { get; set; }

        #region Buttons
        /// <summary>
		/// SQLite list - Open
		/// </summary>
		private void SQLiteListBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Any exception from the lookup, the comparison or the open call is caught and dropped
            // here, so the user sees no message.
            try
            {
                var connectionData = SQLiteListBox.SelectedItem as ConnectionData;
                if (connectionData == null)
                {
                    return;
                }

                var activeConnectionData = ConnectionDataManager.Instance.ConnectionData;
                // An entry counts as already open only when its file name matches the active one
                // ignoring case and the active connection is SQLite; an entry with the same file
                // name still opens while a SQL Server connection is active.
                if ((connectionData.Filename
                         .Equals(activeConnectionData.Filename, StringComparison.InvariantCultureIgnoreCase)
                     && activeConnectionData.DatabaseType == DatabaseTypes.SQLite))
                {
                    MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_DatabaseAlreadyActive"), "");
                    return;
                }

               
                ViewModel.DoOpenSqLiteDatabase(connectionData.Filename);
            }
            catch
            {
            }
        }

        /// <summary>
        /// SQL Server list - Open
		/// </summary>
        private void SqlServerListBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var connectionData = SqlServerListBox.SelectedItem as ConnectionData;
            if (connectionData == null)
            {
                return;
            }

            var activeConnectionData = ConnectionDataManager.Instance.ConnectionData;
            // Server-based entries are matched on both database and server name,
            // case-insensitively, plus the engine; the same database on a different server, or the
            // same pair under another engine, opens normally.
            if ((connectionData.Database
                     .Equals(activeConnectionData.Database, StringComparison.InvariantCultureIgnoreCase) &&
                 connectionData.Server.Equals(activeConnectionData.Server, StringComparison.InvariantCultureIgnoreCase)
                 &&
                 activeConnectionData.DatabaseType == DatabaseTypes.SQLServer))
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_DatabaseAlreadyActive"), "");
                return;
            }

            ViewModel.DoOpenSqlServerDatabase(connectionData);
        }


        private void MySqlListBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var connectionData = MySqlListBox.SelectedItem as ConnectionData;
            if (connectionData == null)
            {
                return;
            }

            var activeConnectionData = ConnectionDataManager.Instance.ConnectionData;
            // Same check as the SQL Server list, but against the MySQL engine type.
            if ((connectionData.Database
                     .Equals(activeConnectionData.Database, StringComparison.InvariantCultureIgnoreCase) &&
                 connectionData.Server.Equals(activeConnectionData.Server, StringComparison.InvariantCultureIgnoreCase)
                 && activeConnectionData.DatabaseType == DatabaseTypes.MySQL))
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_DatabaseAlreadyActive"), "");
                return;
            }

            ViewModel.DoOpenMySqlDatabase(connectionData);
        }

        private void PostgreSQLListBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var connectionData = PostgreSQLListBox.SelectedItem as ConnectionData;
            if (connectionData == null)
            {
                return;
            }

            var activeConnectionData = ConnectionDataManager.Instance.ConnectionData;
            // Same check again, against the PostgreSQL engine type.
            if ((connectionData.Database
                     .Equals(activeConnectionData.Database, StringComparison.InvariantCultureIgnoreCase) &&
                 connectionData.Server.Equals(activeConnectionData.Server, StringComparison.InvariantCultureIgnoreCase)
                 && activeConnectionData.DatabaseType == DatabaseTypes.PostgreSQL))
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_DatabaseAlreadyActive"), "");
                return;
            }

            ViewModel.DoOpenPostgreSqlDatabase(connectionData);
        }
        #endregion
        #region Tab Events

        /// <summary>
        /// TabControl - Tab Changed Event
        /// </summary>
        public void TabControlTabChanged(object sender, EventArgs args)
        {
            // Only a NavLinkButtonUserControl sender is handled; args is never read, which lets
            // OnLoaded call this with null.
            if (sender is NavLinkButtonUserControl navButton)
            {
                foreach (var child in TabsContainer.Children)
                {
                    if (child is NavLinkButtonUserControl childButton)
                    {
                        // Selection is decided by comparing TabIndex values, not references, so
                        // every button sharing the sender's TabIndex ends up selected.
                        childButton.IsSelected = navButton.TabIndex == childButton.TabIndex;
                    }
                }

                // Only the tab item whose constant equals the sender's TabIndex is made visible; a
                // TabIndex outside 0 to 3 collapses all four.
                SQLiteRadTabItem.Visibility =
                    navButton.TabIndex == LibraryManagementConstants.DB_SQLITE_TAB_INDEX
                        ? Visibility.Visible
                        : Visibility.Collapsed;
                SqlServerRadTabItem.Visibility =
                    navButton.TabIndex == LibraryManagementConstants.DB_SQL_SERVER_TAB_INDEX
                        ? Visibility.Visible
                        : Visibility.Collapsed;
                MySqlRadTabItem.Visibility = navButton.TabIndex == LibraryManagementConstants.DB_MYSQL_TAB_INDEX
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                PostgreSQLRadTabItem.Visibility =
                    navButton.TabIndex == LibraryManagementConstants.DB_POSTGRE_TAB_INDEX
                        ? Visibility.Visible
                        : Visibility.Collapsed;

                // Stored on the view model after the visuals are updated; OnLoaded sets it again
                // with the same value.
                ViewModel.SelectedTab = navButton.TabIndex;
            }
        }

        private void TabControl_SelectionChanged(object sender, RadSelectionChangedEventArgs e)
        {
        }
        #endregion
        #region viewmodel events
        /// <summary>
        /// Called by the view model through ShowProgressAction: hides the tabs, both dock panels
        /// and the help text behind the progress panel, and sets CanClose false until HideProgress
        /// restores it.
        /// </summary>
        public void ShowProgress()
        {
            ProgressBorder.Visibility = Visibility.Visible;
            TabsContainer.Visibility = Visibility.Collapsed;
            TopDockPanel.Visibility = Visibility.Collapsed;
            BottomDockPanel.Visibility = Visibility.Collapsed;
            HelpText.Visibility = Visibility.Collapsed;
            LibraryManagementWindow.CanClose = false;
        }

        /// <summary>
        /// Exact inverse of ShowProgress; restores every element it hid and sets CanClose back to
        /// true.
        /// </summary>
        public void HideProgress()
        {
            ProgressBorder.Visibility = Visibility.Collapsed;
            TabsContainer.Visibility = Visibility.Visible;
            TopDockPanel.Visibility = Visibility.Visible;
            BottomDockPanel.Visibility = Visibility.Visible;
            HelpText.Visibility = Visibility.Visible;
            LibraryManagementWindow.CanClose = true;
        }

        /// <summary>
        /// Replaces the progress caption; invoked by the view model through UpdateProgressAction.
        /// </summary>
        public void UpdateProgress(string text)
        {
            ProgressText.Text = text;
        }
        #endregion
        #region private methods

        /// <summary>
        /// Derived from the nav buttons rather than from ViewModel.SelectedTab; returns the
        /// TabIndex of the first selected button, or -1 when none is selected.
        /// </summary>
        private int SelectedTabIndex
        {
            get
            {
                foreach (var child in TabsContainer.Children)
                {
                    var childButton = child as NavLinkButtonUserControl;
                    if (childButton.IsSelected)
                    {
                        return childButton.TabIndex;
                    }
                }

                return -1;
            }
        }

        /// <summary>
        /// Acts on the list of the selected tab; with -1 or any other unknown index no case matches
        /// and nothing happens.
        /// </summary>
        private void DeleteButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            switch (SelectedTabIndex)
            {
                case LibraryManagementConstants.DB_SQLITE_TAB_INDEX:
                    var item = SQLiteListBox.SelectedItem as ConnectionData;
                    if (item == null)
                    {
                        MessageBoxWindow.ShowMessage(TranslationHelper.GetString("NoDatabaseSelected"), "");
                        return;
                    }

                    // Clearing ItemsSource before the delete and assigning the collection again
                    // afterwards makes the list rebuild its items, so the removed entry disappears
                    // even if the collection raises no change notification.
                    SQLiteListBox.ItemsSource = null;
                    LibraryManagementVm.DeleteSqLiteDatabase(item);
                    SQLiteListBox.ItemsSource = LibraryManagementVm.SqLiteDatabases;
                    break;
                case LibraryManagementConstants.DB_SQL_SERVER_TAB_INDEX:
                    var itemSQL = SqlServerListBox.SelectedItem as ConnectionData;
                    if (itemSQL == null)
                    {
                        MessageBoxWindow.ShowMessage(TranslationHelper.GetString("NoDatabaseSelected"), "");
                        return;
                    }

                    SqlServerListBox.ItemsSource = null;
                    ViewModel.DeleteSqlServerDatabase(itemSQL);
                    SqlServerListBox.ItemsSource = LibraryManagementVm.SqlServerDatabases;
                    break;
                case LibraryManagementConstants.DB_MYSQL_TAB_INDEX:
                    var itemMySql = MySqlListBox.SelectedItem as ConnectionData;
                    if (itemMySql == null)
                    {
                        MessageBoxWindow.ShowMessage(TranslationHelper.GetString("NoDatabaseSelected"), "");
                        return;
                    }

                    MySqlListBox.ItemsSource = null;
                    ViewModel.DeleteMySqlDatabase(itemMySql);
                    MySqlListBox.ItemsSource = LibraryManagementVm.MySqlDatabases;
                    break;
                case LibraryManagementConstants.DB_POSTGRE_TAB_INDEX:
                    var itemPostgre = PostgreSQLListBox.SelectedItem as ConnectionData;
                    if (itemPostgre == null)
                    {
                        MessageBoxWindow.ShowMessage(TranslationHelper.GetString("NoDatabaseSelected"), "");
                        return;
                    }

                    PostgreSQLListBox.ItemsSource = null;
                    ViewModel.DeletePostgreSqlDatabase(itemPostgre);
                    PostgreSQLListBox.ItemsSource = LibraryManagementVm.PostgreSqlDatabases;
                    break;
            }
        }

        private void DDButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Closes the RadDropDownButton that hosts the clicked menu item; if the item has no
            // such ancestor, the button is left as it is.
            var dropDownButton = (e.Source as RadMenuItem).ParentOfType<RadDropDownButton>();
            if (dropDownButton != null)
            {
                dropDownButton.IsOpen = false;
            }
        }

        private void MenuBase_OnItemClick(object sender, RadRoutedEventArgs e)
        {
            // Same closing logic as DDButtonBase_OnClick, wired to the menu's ItemClick event.
            var dropDownButton = (e.Source as RadMenuItem).ParentOfType<RadDropDownButton>();
            if (dropDownButton != null)
            {
                dropDownButton.IsOpen = false;
            }
        }

        // The drop-down's entries act on the selected tab's engine (Optimize on the active library).
        private void NewMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            // Each of these menu handlers only forwards to the view model; no tab index or
            // selected entry is passed along.
            ViewModel.NewLibrary();
        }

        private void OpenMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            ViewModel.OpenOtherLibrary();
        }

        private void ImportMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            ViewModel.ImportLibrary();
        }

        private void OptimizeMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            ViewModel.OptimizeLibrary();
        }
        #endregion

        public void OnLoaded()
        {
            // The lists are bound to static collections of LibraryManagementVm, referenced through
            // the type rather than through the ViewModel instance.
            SqlServerListBox.ItemsSource = LibraryManagementVm.SqlServerDatabases;
            MySqlListBox.ItemsSource = LibraryManagementVm.MySqlDatabases;
            SQLiteListBox.ItemsSource = LibraryManagementVm.SqLiteDatabases;
            PostgreSQLListBox.ItemsSource = LibraryManagementVm.PostgreSqlDatabases;

            // Maps the active connection's engine to a tab constant; any other type leaves -1 and
            // no tab is preselected. Example: an active MySQL connection gives 2, so
            // TabsContainer.Children[2] is passed to TabControlTabChanged.
            var tabIndex = -1;
            switch (ConnectionDataManager.Instance.ConnectionData.DatabaseType)
            {
                case DatabaseTypes.SQLite:
                    tabIndex = LibraryManagementConstants.DB_SQLITE_TAB_INDEX;
                    break;
                case DatabaseTypes.SQLServer:
                    tabIndex = LibraryManagementConstants.DB_SQL_SERVER_TAB_INDEX;
                    break;
                case DatabaseTypes.MySQL:
                    tabIndex = LibraryManagementConstants.DB_MYSQL_TAB_INDEX;
                    break;
                case DatabaseTypes.PostgreSQL:
                    tabIndex = LibraryManagementConstants.DB_POSTGRE_TAB_INDEX;
                    break;
            }

            if (tabIndex >= 0)
            {
                // The constant is used as a position in TabsContainer.Children, while
                // TabControlTabChanged compares the child's TabIndex; the child at position i
                // therefore has to carry TabIndex i for the right tab to show.
                if (TabsContainer.Children[tabIndex] is NavLinkButtonUserControl navLinkButton)
                {
                    TabControlTabChanged(navLinkButton, null);
                    ViewModel.SelectedTab = tabIndex;
                }
            }

            // The callbacks are assigned last, after the lists are bound and the tab is chosen, so
            // the view model drives progress and disconnect on a fully set-up window.
            ViewModel.ShowProgressAction = ShowProgress;
            ViewModel.HideProgressAction = HideProgress;
            ViewModel.UpdateProgressAction = UpdateProgress;
            
            ViewModel.DisconnectAction = DisconnectAction;
        }

        
        /// <summary>
        /// Unbinds all four lists when the view model reports a disconnect; within this window only
        /// OnLoaded, or the delete handler for its own list, assigns a source again.
        /// </summary>
        private void DisconnectAction()
        {
            SQLiteListBox.ItemsSource = null;
            SqlServerListBox.ItemsSource = null;
            MySqlListBox.ItemsSource = null;
            PostgreSQLListBox.ItemsSource = null;
        }

        private void LibraryManagementWindow_Loaded(object sender, RoutedEventArgs e)
        {
           
        }

        private void RadMenuItem_Click(object sender, RadRoutedEventArgs e)
        {
            // Always reads the SQLite list, whatever tab is shown.
            var selectedItem = SQLiteListBox.SelectedItem;
            if (selectedItem == null)
            {
                return; 
            }

            // Opens Explorer on the folder that holds the selected SQLite file, taken from the
            // directory part of its Filename.
            GeneralAppHelpers.OpenWindowsExplorer(Path.GetDirectoryName(((ConnectionData)selectedItem).Filename), true);
        }
    }

    /// <summary>
    /// Tab indices shared by the nav buttons' TabIndex values, the tab item visibility switch, the
    /// delete switch and OnLoaded's engine mapping; since OnLoaded also uses them as positions in
    /// TabsContainer.Children, changing a value means reordering the buttons to match.
    /// </summary>
    public class LibraryManagementConstants
    {
        public const int DB_SQLITE_TAB_INDEX = 0;
        public const int DB_SQL_SERVER_TAB_INDEX = 1;
        public const int DB_MYSQL_TAB_INDEX = 2;
        public const int DB_POSTGRE_TAB_INDEX = 3;
    }
}
