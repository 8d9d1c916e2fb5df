/*
 * Wizard page that restores a SQLite backup by copying the backup's database file to a target
 * path. Populate proposes a target under the app's Databases folder, named after the backup's
 * file, and fills the part checkboxes from the backup holder. RestoreSqliteDatabase replaces the
 * target with the backup copy, makes it the active connection and saves the settings.
 * UpdateCanProceed, run after Populate and after a file is picked, blocks the wizard while the
 * target equals the SQLite file open now.
 */
#region

using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using ConnectionData = Helium.Models.ConnectionData;
using Helium.Core.Utils;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helper = Helium.App.Dal.Helpers.ConnectionDataManager;
using Helium.App.Helpers;
using Helium.Abstractions.Types;

#endregion

namespace Helium.App.Features.Restore
{
    public partial class RestoreSQLitePage : Page, IRestorePage
    {
        private readonly IRestoreWizard _restoreWizard;

        private bool InternalCanProceed { get; set; }

        public RestoreSQLitePage(IRestoreWizard restoreWizard)
        {
            InitializeComponent();

            _restoreWizard = restoreWizard;
        }

        public void Populate()
        {
            // The folder is created so the proposed target has a place to go.
            var directory = Path.Combine(TalrofenHelpers.AppRootFolder, "Databases");
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // With AppRootFolder "C:\App" and FilenameDisplay "data.db", the proposed target is
            // "C:\App\Databases\data.db".
            directory = FileSystemHelper.IncludeTrailingBackslash(directory);
            var filename = Path.Combine(directory, _restoreWizard.BackupHolder.ConnectionData.FilenameDisplay);
            DatabaseTb.Text = filename;

            // Checkboxes start checked and enabled only for parts the backup contains.
            UserSettingsCheckbox.IsChecked = _restoreWizard.BackupHolder.UserSettings;

            DatabaseCheckbox.IsChecked = _restoreWizard.BackupHolder.Database;
            PicturesCheckbox.IsChecked = _restoreWizard.BackupHolder.Pictures;
            ScriptsCheckbox.IsChecked = _restoreWizard.BackupHolder.Scripts;

            UserSettingsCheckbox.IsEnabled = _restoreWizard.BackupHolder.UserSettings;
            DatabaseCheckbox.IsEnabled = _restoreWizard.BackupHolder.Database;
            PicturesCheckbox.IsEnabled = _restoreWizard.BackupHolder.Pictures;
            ScriptsCheckbox.IsEnabled = _restoreWizard.BackupHolder.Scripts;

            UpdateCanProceed();
        }

        private void UpdateCanProceed()
        {
            // Blocks only when the open connection is SQLite and its file path matches the target
            // text ignoring case; "C:\App\data.db" against "c:\app\DATA.db" blocks, but the
            // comparison is textual, so other spellings of the same path pass.
            InternalCanProceed = true;
            ErrorText.Visibility = Visibility.Collapsed;

            var cd = Helper.Instance.ConnectionData;
            if (cd.DatabaseType == DatabaseTypes.SQLite &&
                cd.Filename.Equals(DatabaseTb.Text, StringComparison.InvariantCultureIgnoreCase))
            {
                ErrorText.Visibility = Visibility.Visible;
                InternalCanProceed = false;
            }
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // The save dialog allows a new or an existing .db file; the check is rerun on the
            // chosen path.
            var success = GeneralToolHelpers.SaveFileDialogNew(out var filename,
                string.Empty, string.Empty, "Databases (*.db)|*.db", string.Empty);
            if (success)
            {
                DatabaseTb.Text = filename;
                UpdateCanProceed();
            }
        }

        /// <summary>
        /// Returns false when the backup holds no database file. The existing target is deleted
        /// only when the backup file exists, so a missing backup file leaves the old target.
        /// </summary>
        public bool RestoreSqliteDatabase()
        {
            var filename = _restoreWizard.BackupHolder.ConnectionData.FilenameDisplay;
            var backupFile = Path.Combine(_restoreWizard.RootPath, filename);

            // File.Copy without overwrite fails on an existing target, so the old file is removed
            // first.
            if (File.Exists(backupFile) && File.Exists(DatabaseTb.Text))
            {
                File.Delete(DatabaseTb.Text);
            }

            if (File.Exists(backupFile))
            {
                File.Copy(backupFile, DatabaseTb.Text);
                // The new connection carries only the file name and type; it becomes active and is
                // saved to the settings file.
                var cd = new ConnectionData
                {
                    Filename = DatabaseTb.Text,
                    DatabaseType = DatabaseTypes.SQLite
                };

                var manager = Helper.Instance;
                manager.ConnectionData = cd;
                var settingsFile = TalrofenHelpers.DatabaseSettingsFile;
                manager.SaveToFile(settingsFile);

                return true;
            }

            return false;
        }

        public bool CanProceed()
        {
            return InternalCanProceed;
        }

        /// <summary>
        /// A null checkbox counts as false.
        /// </summary>
        public bool UserSettings => UserSettingsCheckbox.IsChecked.GetValueOrDefault();
        public bool Pictures => PicturesCheckbox.IsChecked.GetValueOrDefault();
        public bool Scripts => ScriptsCheckbox.IsChecked.GetValueOrDefault();
    }
}
