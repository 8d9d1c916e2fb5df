/*
 * A WPF wizard page that restores a backup into a MySQL server. Populate fills the form from the
 * wizard's BackupHolder. TestDatabaseConnection checks the input and the connection,
 * CreateDatabase makes the target database, and RestoreMySqlDatabase runs the restore on a
 * background task, then saves the new connection as the application's database settings. Each of
 * these builds a fresh ConnectionData from the form fields and adds the SSL options through
 * ApplySslSettings. UpdateCanProceed runs when the text or the port changes and blocks the wizard
 * when the target is the MySQL database currently in use.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Dal.Helpers;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Telerik.Windows.Controls;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using ConnectionData = Helium.Models.ConnectionData;
using Helium.Business.Interfaces;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Abstractions.Types;

namespace Helium.App.Features.Restore
{
    /// <summary>
    /// Interaction logic for RestoreMySqlPage.xaml
    /// </summary>
    public partial class RestoreMySqlPage : Page, IRestorePage
    {
        #region Fields

        /// <summary>
        /// Supplies BackupHolder, which holds the backup's source connection and what it contains,
        /// and RootPath, the folder the database file is read from.
        /// </summary>
        private readonly IRestoreWizard _restoreWizard;

        #endregion

        #region Properties

        /// <summary>
        /// Set only by UpdateCanProceed and read through CanProceed. It stays false until
        /// UpdateCanProceed has run with ErrorText available.
        /// </summary>
        private bool InternalCanProceed { get; set; }

        #endregion

        #region Constructor

        public RestoreMySqlPage(IRestoreWizard restoreWizard)
        {
            InitializeComponent();
            _restoreWizard = restoreWizard;
        }

        #endregion

        #region Private_Methods

        /// <summary>
        /// Turns spaces and dots into underscores, e.g. "my.shop db" becomes "my_shop_db". Applying
        /// it again changes nothing, so names that were already fixed stay the same.
        /// </summary>
        private static string FixDatabaseName(string sourceName)
        {
            return sourceName.Replace(" ", "_").Replace(".", "_");
        }

        #endregion

        #region Public_Methods

        public void Populate()
        {
            ServerNameTb.Text = _restoreWizard.BackupHolder.ConnectionData.Server;
            PortNumericUpDown.Value = _restoreWizard.BackupHolder.ConnectionData.Port;
            UserNameTb.Text = _restoreWizard.BackupHolder.ConnectionData.Username;
            DatabaseTb.Text = FixDatabaseName(_restoreWizard.BackupHolder.ConnectionData.Database);
            SecureConnectionCheckbox.IsChecked = _restoreWizard.BackupHolder.ConnectionData.SecureConnection;
            VerifyServerCertificateCheckbox.IsChecked = _restoreWizard.BackupHolder.ConnectionData.VerifyServerCertificate;
            SslRootCertificateTb.Text = _restoreWizard.BackupHolder.ConnectionData.SslRootCertificate;

            // A part the backup lacks is left unchecked and disabled, so the user can only untick
            // parts that exist.
            UserSettingsCheckbox.IsChecked = _restoreWizard.BackupHolder.UserSettings;
            DatabaseCheckbox.IsChecked = _restoreWizard.BackupHolder.Database;
            PicturesCheckbox.IsChecked = _restoreWizard.BackupHolder.Pictures;
            ScriptsCheckbox.IsChecked = _restoreWizard.BackupHolder.Scripts;

            UserSettingsCheckbox.IsEnabled = _restoreWizard.BackupHolder.UserSettings;
            DatabaseCheckbox.IsEnabled = _restoreWizard.BackupHolder.Database;
            PicturesCheckbox.IsEnabled = _restoreWizard.BackupHolder.Pictures;
            ScriptsCheckbox.IsEnabled = _restoreWizard.BackupHolder.Scripts;
            OptionsPanel.Visibility = _restoreWizard.BackupHolder.Database ? Visibility.Visible : Visibility.Collapsed;

            // Uses the stored tools folder if there is one; otherwise it asks GeneralAppHelpers
            // for a path.
            MySqlToolsTb.Text = string.IsNullOrEmpty(HeliumGlobal.Instance.MySqlToolsPath) ? GeneralAppHelpers.GetMySqlPath() : HeliumGlobal.Instance.MySqlToolsPath;
            // Run here so the conflict warning matches the values just filled in.
            UpdateCanProceed();
        }

        public bool TestDatabaseConnection(out bool databaseExists)
        {
            // When the database is not being restored there is nothing to test, so it succeeds and
            // reports that no database exists.
            if (DatabaseCheckbox.IsChecked != true)
            {
                databaseExists = false;
                return true;
            }

            databaseExists = false;
            var noValueFilledIn = string.Empty;
            // Checks server, database, port, username and password in that order and reports only
            // the first one that is missing. A null or zero port counts as missing.
            if (string.IsNullOrEmpty(ServerNameTb.Text))
            {
                noValueFilledIn = TranslationHelper.GetString("NoServerEntered");
            }
            else if (string.IsNullOrEmpty(DatabaseTb.Text))
            {
                noValueFilledIn = TranslationHelper.GetString("NoDatabaseEntered");
            }
            else if ((PortNumericUpDown.Value ?? 0) == 0)
            {
                noValueFilledIn = TranslationHelper.GetString("NoPortEntered");
            }
            else if (string.IsNullOrEmpty(UserNameTb.Text))
            {
                noValueFilledIn = TranslationHelper.GetString("NoUsernameEntered");
            }
            else if (string.IsNullOrEmpty(PasswordBox.Password))
            {
                noValueFilledIn = TranslationHelper.GetString("NoPasswordEntered");
            }


            if (!string.IsNullOrEmpty(noValueFilledIn))
            {
                MessageBoxWindow.ShowMessage(noValueFilledIn, "");
                return false;
            }


            // The database name is passed as typed here; CreateDatabase and RestoreMySqlDatabase
            // pass it through FixDatabaseName.
            var conData = new ConnectionData
            {
                Database = DatabaseTb.Text,
                Server = ServerNameTb.Text,
                Username = UserNameTb.Text,
                Password = PasswordBox.Password,
                Port = (int)PortNumericUpDown.Value
            };
            ApplySslSettings(conData);

            var dataBase = ServiceLocator.Instance.Resolve<IDatabaseBusiness>();
            // The business layer fills databaseExists and an error message, and the message is
            // shown only when the test fails.
            var res = dataBase.TestMySqlConnection(conData, out var errorMessage, out databaseExists);
            if (!res)
            {
                MessageBoxWindow.ShowMessage(errorMessage, "");
            }

            return res;
        }

        public bool CreateDatabase()
        {
            // Reading Value throws InvalidOperationException if the port box is empty. The cast to
            // int drops any fraction.
            var port = (int)PortNumericUpDown.Value!.Value;
            var cd = new ConnectionData
            {
                Database = FixDatabaseName(DatabaseTb.Text),
                Server = ServerNameTb.Text,
                Username = UserNameTb.Text,
                Password = PasswordBox.Password,
                DatabaseType = DatabaseTypes.MySQL,
                Port = port
            };
            ApplySslSettings(cd);


            var dataBase = ServiceLocator.Instance.Resolve<IDatabaseBusiness>();
            // The result of the call is not checked, so the method returns true whenever no
            // exception is thrown.
            dataBase.CreateDatabase(cd, false);

            return true;
        }

        public async Task<bool> RestoreMySqlDatabase(Action<int> progressAction)
        {
            var mysqlToolsPath = MySqlToolsTb.Text;

            // An empty path skips the check. A non-empty path must contain mysql.exe.
            if (!string.IsNullOrEmpty(mysqlToolsPath) &&
                !File.Exists(Path.Combine(mysqlToolsPath, "mysql.exe")))
            {
                MessageBox.Show("mysql.exe not found. Please check your MySQL tools path.");
                return false;
            }

            // Saved before the restore, so Populate offers this folder next time even if the
            // restore fails.
            HeliumGlobal.Instance.MySqlToolsPath = mysqlToolsPath;

            // Assigned inside the background task through the closure and read after the await.
            var res = false;
            var port = (int)PortNumericUpDown.Value!.Value;

            var cd = new ConnectionData
            {
                Database = FixDatabaseName(DatabaseTb.Text),
                Server = ServerNameTb.Text,
                Username = UserNameTb.Text,
                Password = PasswordBox.Password,
                DatabaseType = DatabaseTypes.MySQL,
                Port = port
            };
            ApplySslSettings(cd);

            // Everything taken from controls (the tools path and cd) is read into locals first,
            // because the worker thread must not touch UI elements.
            await Task.Run(() =>
            {
                var dataBase = ServiceLocator.Instance.Resolve<IDatabaseBusiness>();
                var databaseFile = Path.Combine(_restoreWizard.RootPath, _restoreWizard.BackupHolder.LocalDatabaseName);
                ServiceLocator.Instance.Log.Warning("Start to restore: " + databaseFile);

                res = dataBase.RestoreMySqlDatabase(cd, databaseFile, progressAction, out var errorMessage, mysqlToolsPath);
                // Any non-empty error message ends the task before the settings are saved, even if
                // res is true. The message box is marshalled back to the UI thread.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    GeneralAppHelpers.InvokeOnUiThread(() =>
                    {
                        MessageBoxWindow.ShowMessage(errorMessage, "");
                    });
                    return;
                }

                // The restored connection becomes the saved database settings, but it is added to
                // the recent list only if res is true.
                var dalManager = ConnectionDataManager.Instance;
                cd.DatabaseType = DatabaseTypes.MySQL;
                dalManager.ConnectionData = cd;
                var file = TalrofenHelpers.DatabaseSettingsFile;
                dalManager.SaveToFile(file);

                if (res)
                {
                    ServiceLocator.Instance.RecentDatabase.AddRecentDatabase(cd);
                }
            });

            return res;
        }

        private void UpdateCanProceed()
        {
            // ErrorText can be null if a change event fires before the XAML element exists.
            if (ErrorText == null) return;
            InternalCanProceed = true;
            ErrorText.Visibility = Visibility.Collapsed;
            var cd = ConnectionDataManager.Instance.ConnectionData;
            if (cd.DatabaseType == DatabaseTypes.MySQL)
            {
                // Username and SSL are not compared. Example: the current database "shop_db" on
                // DBHOST:3306 against a form with "Shop DB", 3306, "dbhost" matches, because
                // "Shop_DB" equals "shop_db" ignoring case, so proceeding is blocked. An empty
                // port never matches.
                if (cd.Database.Equals(FixDatabaseName(DatabaseTb.Text), StringComparison.InvariantCultureIgnoreCase) &&
                    cd.Port == PortNumericUpDown.Value &&
                    cd.Server.Equals(ServerNameTb.Text, StringComparison.InvariantCultureIgnoreCase))
                {
                    ErrorText.Visibility = Visibility.Visible;
                    InternalCanProceed = false;
                }
            }
        }

        public bool CanProceed()
        {
            return InternalCanProceed;
        }
        
        /// <summary>
        /// An unchecked or indeterminate checkbox counts as false.
        /// </summary>
        public bool UserSettings => UserSettingsCheckbox.IsChecked ?? false;
        public bool Pictures => PicturesCheckbox.IsChecked ?? false;
        public bool Scripts => ScriptsCheckbox.IsChecked ?? false;

        #endregion

        #region EventHandlers

        /// <summary>
        /// Revalidates on every keystroke in the bound text boxes.
        /// </summary>
        private void OnValidateSettings(object sender, TextChangedEventArgs e)
        {
            UpdateCanProceed();
        }



        /// <summary>
        /// A null (indeterminate) checkbox state counts as unchecked.
        /// </summary>
        private void ApplySslSettings(ConnectionData cd)
        {
            cd.SecureConnection = SecureConnectionCheckbox.IsChecked == true;
            cd.VerifyServerCertificate = VerifyServerCertificateCheckbox.IsChecked == true;
            cd.SslRootCertificate = SslRootCertificateTb.Text;
        }

        private void RootCertificateBrowse_OnClick(object sender, RoutedEventArgs e)
        {
            // The text box changes only when the dialog returns true.
            if (GeneralToolHelpers.OpenFileDialogNew(out var path, string.Empty, string.Empty,
                    "Certificates|*.crt;*.pem;*.cer|All files|*.*", ".crt")) SslRootCertificateTb.Text = path;
        }

        private void MySqlBrowseButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // The callback writes the chosen folder into the text box.
            GeneralToolHelpers.SelectFolder(MySqlToolsTb.Text, folder => { MySqlToolsTb.Text = folder; });
        }

        /// <summary>
        /// Port changes can also create or clear a conflict with the current database.
        /// </summary>
        private void PortChanged(object sender, RadRangeBaseValueChangedEventArgs e)
        {
            UpdateCanProceed();
        }

        #endregion Events
    }
}
