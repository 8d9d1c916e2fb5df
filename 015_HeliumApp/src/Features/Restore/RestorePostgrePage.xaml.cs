/*
 * Wizard page that restores a PostgreSQL backup. Populate fills the server, port, user, database
 * and SSL fields and the part checkboxes from the wizard's backup holder, and fills in the folder
 * that should contain pg_restore. TestDatabaseConnection validates the form and asks the database
 * business layer whether the server answers and the database exists. CreateDatabase and
 * RestorePostgreDatabase build the same connection data from the form and pass it to that layer.
 * After a successful restore, the new connection becomes the app's active connection, is saved to
 * the settings file and is added to the recent databases, while UpdateCanProceed refuses a target
 * equal to the currently open PostgreSQL database.
 */
#region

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
using Helium.App.Models.Types;
using ConnectionData = Helium.Models.ConnectionData;
using Helium.Business.Interfaces;
using Helium.Core.Utils;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Telerik.Windows.Controls;

#endregion

namespace Helium.App.Features.Restore
{
    public partial class RestorePostgrePage : Page, IRestorePage
    {
        /// <summary>
        /// Supplies BackupHolder, which holds the backup's parts and its stored connection, and
        /// RootPath, the folder that holds the backup files.
        /// </summary>
        private readonly IRestoreWizard _restoreWizard;

        /// <summary>
        /// Set only by UpdateCanProceed and returned by CanProceed; it is false while the form
        /// points at the database that is open now.
        /// </summary>
        private bool InternalCanProceed { get; set; }

        public RestorePostgrePage(IRestoreWizard restoreWizard)
        {
            InitializeComponent();

            _restoreWizard = restoreWizard;
        }

        /// <summary>
        /// An unchecked or indeterminate (null) checkbox counts as false.
        /// </summary>
        public bool UserSettings => UserSettingsCheckbox.IsChecked.GetValueOrDefault();
        public bool Pictures => PicturesCheckbox.IsChecked.GetValueOrDefault();
        public bool Scripts => ScriptsCheckbox.IsChecked.GetValueOrDefault();

        public void Populate()
        {
            ServerNameTb.Text = _restoreWizard.BackupHolder.ConnectionData.Server;
            PortNumericUpDown.Value = _restoreWizard.BackupHolder.ConnectionData.Port;
            UserNameTb.Text = _restoreWizard.BackupHolder.ConnectionData.Username;
            DatabaseTb.Text = _restoreWizard.BackupHolder.ConnectionData.Database;
            SecureConnectionCheckbox.IsChecked = _restoreWizard.BackupHolder.ConnectionData.SecureConnection;
            VerifyServerCertificateCheckbox.IsChecked =
                _restoreWizard.BackupHolder.ConnectionData.VerifyServerCertificate;
            SslRootCertificateTb.Text = _restoreWizard.BackupHolder.ConnectionData.SslRootCertificate;

            // Each checkbox starts checked and enabled only for parts the backup contains, so the
            // user can drop a part but can never pick one that is absent.
            UserSettingsCheckbox.IsChecked = _restoreWizard.BackupHolder.UserSettings;

            DatabaseCheckbox.IsChecked = _restoreWizard.BackupHolder.Database;
            PicturesCheckbox.IsChecked = _restoreWizard.BackupHolder.Pictures;
            ScriptsCheckbox.IsChecked = _restoreWizard.BackupHolder.Scripts;

            UserSettingsCheckbox.IsEnabled = _restoreWizard.BackupHolder.UserSettings;
            DatabaseCheckbox.IsEnabled = _restoreWizard.BackupHolder.Database;
            PicturesCheckbox.IsEnabled = _restoreWizard.BackupHolder.Pictures;
            ScriptsCheckbox.IsEnabled = _restoreWizard.BackupHolder.Scripts;

            // The options panel is shown only when the backup includes a database.
            OptionsPanel.Visibility = _restoreWizard.BackupHolder.Database
                ? Visibility.Visible
                : Visibility.Collapsed;

            // A folder saved by an earlier restore wins; otherwise GeneralAppHelpers supplies the
            // path.
            PostgreTb.Text = string.IsNullOrEmpty(HeliumGlobal.Instance.PostgrePath)
                ? GeneralAppHelpers.GetPostgrePath()
                : HeliumGlobal.Instance.PostgrePath;

            // Checks the freshly filled values at once, so CanProceed is correct before the user
            // edits anything.
            UpdateCanProceed();
        }

        public bool TestDatabaseConnection(out bool databaseExists)
        {
            // Without a database to restore the connection does not matter, so this reports
            // success with databaseExists false.
            if (!DatabaseCheckbox.IsChecked!.Value)
            {
                // This is not relevant
                databaseExists = false;
                return true;
            }

            databaseExists = false;

            // Fields are checked in order: server, database, port, user, password, and only the
            // first gap is reported; an empty server plus an empty password shows only
            // NoServerEntered.
            var errorMessage = string.Empty;
            if (string.IsNullOrEmpty(ServerNameTb.Text))
            {
                errorMessage = TranslationHelper.GetString("NoServerEntered");
            }
            else if (string.IsNullOrEmpty(DatabaseTb.Text))
            {
                errorMessage = TranslationHelper.GetString("NoDatabaseEntered");
            }
            else if (PortNumericUpDown.Value == null || PortNumericUpDown.Value == 0)
            {
                errorMessage = TranslationHelper.GetString("NoPortEntered");
            }
            else if (string.IsNullOrEmpty(UserNameTb.Text))
            {
                errorMessage = TranslationHelper.GetString("NoUsernameEntered");
            }
            else if (string.IsNullOrEmpty(PasswordBox.Password))
            {
                errorMessage = TranslationHelper.GetString("NoPasswordEntered");
            }

            // Any validation gap is shown and returns false without contacting the server, leaving
            // databaseExists false.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                MessageBoxWindow.ShowMessage(errorMessage);
                return false;
            }

            // The cast relies on the port check above, which rejects null and 0.
            var cd = new ConnectionData
            {
                Database = DatabaseTb.Text,
                Server = ServerNameTb.Text,
                Port = (int)PortNumericUpDown.Value,
                Username = UserNameTb.Text,
                Password = PasswordBox.Password
            };

            // The test uses the same SSL settings that CreateDatabase and RestorePostgreDatabase
            // apply later.
            ApplySslSettings(cd);

            var databaseBusiness = ServiceLocator.Instance.Resolve<IDatabaseBusiness>();
            // Returns success plus an error text and whether the database exists; the text is
            // shown only on failure, and databaseExists goes straight back to the caller.
            var res = databaseBusiness.TestPostgreConnection(cd, out var newErrorMessage,
                out databaseExists);
            if (!res)
            {
                MessageBoxWindow.ShowMessage(newErrorMessage);
            }

            return res;
        }

        /// <summary>
        /// Builds the connection from the form like RestorePostgreDatabase, asks the business layer
        /// for an empty PostgreSQL database and returns true in every case; the port must not be
        /// null here.
        /// </summary>
        public bool CreateDatabase()
        {
            var cd = new ConnectionData
            {
                Database = DatabaseTb.Text,
                Server = ServerNameTb.Text,
                Username = UserNameTb.Text,
                Password = PasswordBox.Password,
                DatabaseType = DatabaseTypes.PostgreSQL,
                Port = (int)PortNumericUpDown.Value!.Value
            };

            ApplySslSettings(cd);

            var databaseBusiness = ServiceLocator.Instance.Resolve<IDatabaseBusiness>();
            databaseBusiness.CreateEmptyPostgreDatabase(cd);

            return true;
        }

        public async Task<bool> RestorePostgreDatabase()
        {
            // pg_restore.exe must lie in the chosen folder, or the restore stops before anything
            // is changed.
            if (!File.Exists(Path.Combine(PostgreTb.Text, "pg_restore.exe")))
            {
                MessageBox.Show("pg_restore not found. Please check your Postgre path.");
                return false;
            }

            // Stored globally so the next Populate fills this folder in again.
            HeliumGlobal.Instance.PostgrePath = PostgreTb.Text;

            var res = false;
            var cd = new ConnectionData
            {
                Database = DatabaseTb.Text,
                Server = ServerNameTb.Text,
                Username = UserNameTb.Text,
                Password = PasswordBox.Password,
                DatabaseType = DatabaseTypes.PostgreSQL,
                Port = (int)PortNumericUpDown.Value!.Value
            };

            ApplySslSettings(cd);

            // The restore runs on a thread-pool thread to keep the UI responsive; res is written
            // inside and read after the await, and message boxes are sent back to the UI thread.
            await Task.Run(() =>
            {
                var databaseBusiness = ServiceLocator.Instance.Resolve<IDatabaseBusiness>();

                // The dump file is RootPath joined with LocalDatabaseName; for example,
                // "C:\Restore" and "db.backup" give "C:\Restore\db.backup".
                var dbFile = Path.Combine(_restoreWizard.RootPath, _restoreWizard.BackupHolder.LocalDatabaseName);
                ServiceLocator.Instance.Log.Warning($"Start to restore: {dbFile}");
                res = databaseBusiness.RestorePostgreDatabase(cd, dbFile, out var errorMessage);
                // A non-empty error text ends the work even when res is true, so the active
                // connection is not switched, yet res is still returned as set.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    GeneralAppHelpers.InvokeOnUiThread(() => { MessageBoxWindow.ShowMessage(errorMessage); });

                    return;
                }

                if (!res)
                {
                    return;
                }

                // Directly change the connection to the new database
                var manager = ConnectionDataManager.Instance;
                cd.DatabaseType = DatabaseTypes.PostgreSQL;
                // The restored database becomes the active connection and is written to the
                // database settings file.
                manager.ConnectionData = cd;
                var settingsFile = Models.Helpers.TalrofenHelpers.DatabaseSettingsFile;
                manager.SaveToFile(settingsFile);

                // add to recent databases
                if (res)
                {
                    ServiceLocator.Instance.RecentDatabase.AddRecentDatabase(cd);
                }
            });

            return res;
        }

        /// <summary>
        /// Shared by all three connection builders; a null checkbox counts as false.
        /// </summary>
        private void ApplySslSettings(ConnectionData cd)
        {
            cd.SecureConnection = SecureConnectionCheckbox.IsChecked.GetValueOrDefault();
            cd.VerifyServerCertificate = VerifyServerCertificateCheckbox.IsChecked.GetValueOrDefault();
            cd.SslRootCertificate = SslRootCertificateTb.Text;
        }

        private void RootCertificateBrowse_OnClick(object sender, RoutedEventArgs e)
        {
            // Offers .crt, .pem and .cer files, plus all files; cancelling leaves the text
            // unchanged.
            var success = GeneralToolHelpers.OpenFileDialogNew(out var filename, string.Empty, string.Empty,
                "Certificates|*.crt;*.pem;*.cer|All files|*.*", ".crt");
            if (success)
            {
                SslRootCertificateTb.Text = filename;
            }
        }

        private void PostgreBrowseButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // The folder picker starts at the current text and writes the chosen folder back.
            GeneralToolHelpers.SelectFolder(PostgreTb.Text,
                folder => { PostgreTb.Text = folder; },
                string.Empty);
        }

        public bool CanProceed()
        {
            return InternalCanProceed;
        }

        /// <summary>
        /// Text-change handler for the fields; port changes come through PortChanged.
        /// </summary>
        private void ValidateSettings(object sender, TextChangedEventArgs e)
        {
            UpdateCanProceed();
        }

        private void UpdateCanProceed()
        {
            // Change events can arrive before ErrorText exists, so the check is skipped until
            // then.
            if (ErrorText == null)
            {
                return;
            }

            InternalCanProceed = true;
            ErrorText.Visibility = Visibility.Collapsed;

            // Blocks only when the open connection is PostgreSQL and the database, port and server
            // all match, with names compared ignoring case; open "Helium" on "localhost" port 5432
            // against a form of "helium", "LOCALHOST" and 5432 blocks, while port 5433 is allowed.
            var cd = ConnectionDataManager.Instance.ConnectionData;
            if (cd.DatabaseType == DatabaseTypes.PostgreSQL)
            {
                var equalDatabase = cd.Database.Equals(DatabaseTb.Text,
                    StringComparison.InvariantCultureIgnoreCase);
                // A null port never equals the stored int, so an empty port does not block.
                var equalPort = cd.Port == PortNumericUpDown.Value;
                var equalServer = cd.Server.Equals(ServerNameTb.Text,
                    StringComparison.InvariantCultureIgnoreCase);

                if (equalDatabase && equalPort && equalServer)
                {
                    ErrorText.Visibility = Visibility.Visible;
                    InternalCanProceed = false;
                }
            }
        }

        private void PortChanged(object? sender, RadRangeBaseValueChangedEventArgs e)
        {
            UpdateCanProceed();
        }
    }
}
