/*
 * Wizard page for restoring a SQL Server Compact backup. Populate proposes a target path in the
 * app's Databases folder and mirrors the backup's contents onto the option checkboxes. The browse
 * button lets the user pick another target. RestoreSqlCompactDatabase copies the backed-up file to
 * that target and saves it as the active connection. CanProceed blocks a restore onto the file of
 * the active Compact database.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.Dal.Helpers;
using Microsoft.Win32;
using System.IO;
using Helium.Utils;
using Helium.Models;
using Helium.App.Models.Helpers;
using Helium.Abstractions.Types;

namespace Helium.App.Features.Restore
{
    /// <summary>
    /// Interaction logic for RestoreSqlServerCompactPage.xaml
    /// </summary>
    public partial class RestoreSqlServerCompactPage : Page, IRestorePage
    {
        /// <summary>
        /// Supplies BackupHolder and RootPath; it is set in the constructor, before Populate or the
        /// restore can use it.
        /// </summary>
        private IRestoreWizard _restoreWizard;

        public RestoreSqlServerCompactPage(IRestoreWizard restoreWizard)
        {
            InitializeComponent();
            _restoreWizard = restoreWizard;
        }

        public void Populate()
        {
            // Default target is the Databases folder under the app root, created if missing. For a
            // backup file name lib.sdf, the box shows root\Databases\lib.sdf.
            string databaseFolder = Path.Combine(TalrofenHelpers.AppRootFolder, "Databases");
            if (!Directory.Exists(databaseFolder)) Directory.CreateDirectory(databaseFolder);
            databaseFolder = FileSystemHelper.IncludeTrailingBackslash(databaseFolder);
            string databasePath = Path.Combine(databaseFolder, _restoreWizard.BackupHolder.ConnectionData.FilenameDisplay);
            DatabaseTb.Text = databasePath;
            // Each checkbox is both checked and enabled from the backup's flags, so a part the
            // backup lacks shows unchecked and cannot be selected.
            UserSettingsCheckbox.IsChecked = _restoreWizard.BackupHolder.UserSettings;
            DatabaseCheckbox.IsChecked = _restoreWizard.BackupHolder.Database;
            PicturesCheckbox.IsChecked = _restoreWizard.BackupHolder.Pictures;
            ScriptsCheckbox.IsChecked = _restoreWizard.BackupHolder.Scripts;
            UserSettingsCheckbox.IsEnabled = _restoreWizard.BackupHolder.UserSettings;
            DatabaseCheckbox.IsEnabled = _restoreWizard.BackupHolder.Database;
            PicturesCheckbox.IsEnabled = _restoreWizard.BackupHolder.Pictures;
            ScriptsCheckbox.IsEnabled = _restoreWizard.BackupHolder.Scripts;
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Databases (*.sdf)|*.sdf";
            // Cancelling the dialog leaves the previous target path in place.
            if (sfd.ShowDialog() == true)
            {
                DatabaseTb.Text = sfd.FileName;
            }
        }

        /// <summary>
        /// Source is the backup root combined with the stored file name. If the source is missing,
        /// the delete is skipped and File.Copy throws, so the method only returns when the copy
        /// succeeds. It returns true in every case that reaches the end.
        /// </summary>
        public bool RestoreSqlCompactDatabase()
        {
            string dbFilename = _restoreWizard.BackupHolder.ConnectionData.FilenameDisplay;
            string originalDatabasePath = Path.Combine(_restoreWizard.RootPath, dbFilename);

            // File.Copy without overwrite throws if the target exists, so any existing file is
            // deleted first, once the backed-up file is known to exist.
            if (File.Exists(originalDatabasePath) && File.Exists(DatabaseTb.Text)) File.Delete(DatabaseTb.Text);
            File.Copy(originalDatabasePath, DatabaseTb.Text);

            // The new connection carries only the file name and the Compact type. Writing it to
            // the settings file makes the restored database the one in use.
            ConnectionData cd = new ConnectionData();
            cd.Filename = DatabaseTb.Text;
            cd.DatabaseType = DatabaseTypes.SQLServerCompact;
            ConnectionDataManager cm = ConnectionDataManager.Instance;
            cm.ConnectionData = cd;
            string file = TalrofenHelpers.DatabaseSettingsFile;
            cm.SaveToFile(file);

            return true;
        }

        #region IRestorePage implementation

        /// <summary>
        /// Blocks overwriting the file of the active Compact database; the path is compared
        /// case-insensitively, as Windows paths are.
        /// </summary>
        public bool CanProceed()
        {
            var cd = ConnectionDataManager.Instance.ConnectionData;
            return !(cd.DatabaseType == DatabaseTypes.SQLServerCompact &&
                     string.Equals(cd.Filename, DatabaseTb.Text, System.StringComparison.InvariantCultureIgnoreCase));
        }

        public bool UserSettings
        {
            get
            {
                // A null (indeterminate) checkbox counts as not selected, as in the other two
                // properties.
                return UserSettingsCheckbox.IsChecked == true;
            }
        }

        public bool Pictures
        {
            get
            {
                return PicturesCheckbox.IsChecked == true;
            }
        }

        public bool Scripts
        {
            get
            {
                return ScriptsCheckbox.IsChecked == true;
            }
        }

        #endregion
    }
}
