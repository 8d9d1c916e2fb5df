/*
 * Runs the library screen, where the user opens, creates, imports, deletes and optimizes music
 * library databases stored as SQL Compact files, on SQL Server or on MySQL. Open and New choose
 * the engine from SelectedTab (0, 1 or 2). Both import commands ask for the engine in
 * SelectDatabaseTypeWindow and go through one shared import routine. Every successful open, create
 * or import ends the same way: it calls resetSettings, clears the image cache, stops audio with
 * StopBass, starts a new instance of the application and shuts this one down. The injected
 * ILibraryManagement shows and hides the progress indicator. The recent-database lists belong to
 * ServiceLocator's RecentDatabase, and both the list properties and the delete methods work on
 * them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Helium.Abstractions.Types;
using Helium.App.Classes;
using Helium.App.Dal.Helpers;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.Business;
using Helium.Models;
using Telerik.Windows.Controls;
using Helium.App.Infrastructure.Commands;
using Helium.App.Features.DatabaseManagement.MySql;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Helpers;

namespace Helium.App.ViewModels
{
    /// <summary>
    /// View model behind the library management view, exposing its actions as RelayCommands that
    /// the constructor wires to private handlers.
    /// </summary>
    public class LibraryManagementVm:ViewModelBase
    {
        /// <summary>
        /// Set once in the constructor and used only to show and hide the progress indicator around
        /// long or restarting operations.
        /// </summary>
        private readonly ILibraryManagement _libraryManagement;

        #region "RelayCommands"
        /// <summary>
        /// Runs executeNewCommand, which creates a SQL Compact, SQL Server or MySQL library
        /// depending on SelectedTab.
        /// </summary>
        public RelayCommand NewCommand { get; private set; }
        /// <summary>
        /// Runs executeImportCommand, a standard import into the current library, which is allowed
        /// only when the library is empty.
        /// </summary>
        public RelayCommand ImportCommand { get; private set; }
        /// <summary>
        /// Runs executeImportNeonCommand, which imports a Neon database and may upgrade the source
        /// database first.
        /// </summary>
        public RelayCommand ImportNeonCommand { get; private set; }
        /// <summary>
        /// Runs executeOpenCommand, which switches to an existing database chosen for the engine in
        /// SelectedTab.
        /// </summary>
        public RelayCommand OpenCommand { get; private set; }
        /// <summary>
        /// Runs executeOptimizeCommand against the currently active database.
        /// </summary>
        public RelayCommand OptimizeCommand { get; private set; }
        #endregion

        /// <summary>
        /// Tab index: 0 is SQL Compact, 1 is SQL Server and 2 is MySQL. Any other value makes Open
        /// and New do nothing.
        /// </summary>
        public int SelectedTab { get; set; }


        /// <summary>
        /// Reads through to RecentDatabase on every get, so this view model keeps no list of its
        /// own.
        /// </summary>
        public List<ConnectionData> SqlCompactDatabases
        {
            get { return ServiceLocator.Instance.RecentDatabase.RecentSQLCompactDatabases; }
        }

        public List<ConnectionData> SqlServerDatabases {
            get { return ServiceLocator.Instance.RecentDatabase.RecentSQLServerDatabases; }
        }
        public List<ConnectionData> MySqlDatabases
        {
            get { return ServiceLocator.Instance.RecentDatabase.RecentMySqlDatabases; }
        }

        /// <summary>
        /// Takes the progress host and creates the five commands. No work starts here.
        /// </summary>
        public LibraryManagementVm(ILibraryManagement libraryManagement)
        {
            _libraryManagement = libraryManagement;

            NewCommand = new RelayCommand(executeNewCommand);
            ImportCommand = new RelayCommand(executeImportCommand);
            ImportNeonCommand = new RelayCommand(executeImportNeonCommand);
            OpenCommand = new RelayCommand (executeOpenCommand);
            OptimizeCommand = new RelayCommand(executeOptimizeCommand);
        }

        #region "OpenDatabase"

        /// <summary>
        /// Resets persisted UI state so the next start does not try to restore a selection from a
        /// different database. Settings are saved twice: first after clearing explorer node data,
        /// the active user index and auto-login, then again after the filter, last view, last ids
        /// and cache folder are reset.
        /// </summary>
        private void resetSettings()
        {
            HeliumGlobal.Instance.ClearMusicExplorerNodeData();
            HeliumGlobal.Instance.ActiveUserIndex = 0;
            HeliumGlobal.Instance.AutoLogin = false;
            HeliumGlobal.SaveSettings();

            HeliumGlobal.Instance.GlobalFilter = string.Empty;
            // Deletes the stored global filter file as well, so the cleared filter is not only
            // cleared in memory.
            if (File.Exists(TalrofenHelpers.GlobalFilterFile)) File.Delete(TalrofenHelpers.GlobalFilterFile);
            HeliumGlobal.Instance.LastView = 2;
            // The last album, artist, label and track ids are all set to -1 together. The last
            // view gets the fixed value 2 just above.
            HeliumGlobal.Instance.LastAlbumId = -1;
            HeliumGlobal.Instance.LastArtistId = -1;
            HeliumGlobal.Instance.LastLabelId = -1;
            HeliumGlobal.Instance.LastTrackId = -1;
            // Points the image cache back to a "cache\" folder under the application root. This
            // replaces any folder that belonged to the previous library.
            HeliumGlobal.Instance.ImageCacheFolder =Path.Combine(TalrofenHelpers.AppRootFolder, @"cache\");
            HeliumGlobal.SaveSettings();


        }

        /// <summary>
        /// Stops playback and then frees the audio library. Every restart path calls it just before
        /// starting the new process.
        /// </summary>
        public void StopBass()
        {
            BassPlayer.Instance.Stop();
            BassPlayer.Instance.FreeBass();
        }

        /// <summary>
        /// Opens a SQL Compact file in this order: existence check, rejection of a version-1
        /// database, optional upgrade, validity check, then persisting the choice and restarting.
        /// Any failed check shows a message and returns, leaving the current connection untouched.
        /// </summary>
        public void DoOpenSqlCeDatabase(string filename)
        {
            if (!File.Exists(filename))
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_InvalidDatabase"), "");
                return;
            }

            // Builds connection data from the file path alone. SQL Compact needs no server or
            // credentials.
            var cd = new ConnectionData {Filename = filename, DatabaseType = DatabaseTypes.SqlCe};

            var generalBusiness = new GeneralBusiness();

            //Check if the database is actually version 1
            if (generalBusiness.IsOldDatabase(cd))
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_Hmm11Database"), "");
                return;
            }

            //Check if the database needs an upgrade
            if (generalBusiness.NeedsUpgrade(cd))
            {
                // The user can decline the upgrade. Cancel returns before anything is changed or
                // saved. OK upgrades the database in place before the validity check runs.
                var result = MessageBoxWindow.ShowMessageQuery(TranslationHelper.GetString("LibraryNeedsUpdate"), "Update", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.Cancel) return;
                generalBusiness.UpgradeDatabase(ServiceLocator.Instance.CreateDatabaseHelper, cd);
            }

            //Check if the database is valid
            if (!generalBusiness.IsValidDatabase(cd))
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_InvalidDatabase"), "");
            }
            else
            {
                // Order matters here: the recent list is updated and saved, and the connection
                // becomes current and is written to DatabaseSettingsFile, all before the restart
                // below, so the choice outlives this process.
                _libraryManagement.ShowProgress();
                ServiceLocator.Instance.RecentDatabase.AddRecentDatabase(cd);
                ServiceLocator.Instance.RecentDatabase.SaveRecentDatabases();
                ConnectionDataManager.Instance.ConnectionData = cd;
                var settingsFile = TalrofenHelpers.DatabaseSettingsFile;
                ConnectionDataManager.Instance.SaveToFile(settingsFile);

                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_DatabaseConnected"), "");
                // Resets settings and clears the image cache only after the new connection is
                // saved, because both belong to the library being left.
                resetSettings();
                // Clear cached files
                GeneralAppHelpers.ClearImageCache();

                StopBass();

                // Restarts by launching the same executable again and then shutting down this
                // instance. Nothing after this point runs normally.
                Process.Start(Application.ResourceAssembly.Location);
                Application.Current.Shutdown();
            }


        }
        /// <summary>
        /// Opens a SQL Server database with the same steps as the SQL Compact path, except that a
        /// test connection and an engine-version check replace the file-existence check.
        /// </summary>
        public void DoOpenSqlServerDatabase(ConnectionData cd)
        {
            // Remembers the database name before the connection test and engine check run.
            var databaseName = cd.Database;
            var generalBusiness = new GeneralBusiness();

            if (!generalBusiness.ConnectTestToDatabase(cd))
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_CannotConnect"), "");
                return;
            }

            // Rejects servers that IsOldSqlServerEngine reports as too old, before any schema
            // check is made.
            if (generalBusiness.IsOldSqlServerEngine(cd))
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_OldSqlServer"), "");
                return;
            }

            // Writes the remembered name back, so any change the two checks made to cd.Database is
            // undone before the version and validity checks.
            cd.Database = databaseName;
            //Check if the database is actually version 1
            if (generalBusiness.IsOldDatabase(cd))
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_Hmm11Database"), "");
                return;
            }

            //Check if the database needs an upgrade
            if (generalBusiness.NeedsUpgrade(cd))
            {
                var result = MessageBoxWindow.ShowMessageQuery(TranslationHelper.GetString("LibraryNeedsUpdate"), "Update", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.Cancel) return;
                generalBusiness.UpgradeDatabase(ServiceLocator.Instance.CreateDatabaseHelper, cd);
            }
            //Check if the database is valid

            if (!generalBusiness.IsValidDatabase(cd))
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_InvalidDatabase"), "");
            }
            else
            {
                _libraryManagement.ShowProgress();
                ServiceLocator.Instance.RecentDatabase.AddRecentDatabase(cd);
                ServiceLocator.Instance.RecentDatabase.SaveRecentDatabases();
                ConnectionDataManager.Instance.ConnectionData = cd;
                var settingsFile = TalrofenHelpers.DatabaseSettingsFile;
                ConnectionDataManager.Instance.SaveToFile(settingsFile);

                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_DatabaseConnected"), "");
                // Explorer node data is cleared here and again inside resetSettings.
                HeliumGlobal.Instance.ClearMusicExplorerNodeData();
                resetSettings();
                // Clear cached files
                GeneralAppHelpers.ClearImageCache();

                StopBass();

                Process.Start(Application.ResourceAssembly.Location);
                Application.Current.Shutdown();
            }

        }

        /// <summary>
        /// Opens a MySQL database with the SQL Server steps, minus the engine-version check and the
        /// restoring of the database name.
        /// </summary>
        public void DoOpenMySqlDatabase(ConnectionData cd)
        {
            var generalBusiness = new GeneralBusiness();
            if (!generalBusiness.ConnectTestToDatabase(cd))
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_CannotConnect"), "");
                return;
            }

            //Check if the database is actually version 1
            if (generalBusiness.IsOldDatabase(cd))
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_Hmm11Database"), "");
                return;
            }

            //Check if the database needs an upgrade
            if (generalBusiness.NeedsUpgrade(cd))
            {
                var result = MessageBoxWindow.ShowMessageQuery(TranslationHelper.GetString("LibraryNeedsUpdate"), "Update", MessageBoxButton.OKCancel);
                // Cancelling the upgrade prompt leaves the current library active and this process
                // running.
                if (result == MessageBoxResult.Cancel) return;
                generalBusiness.UpgradeDatabase(ServiceLocator.Instance.CreateDatabaseHelper, cd);
            }
            //Check if the database is valid

            if (!generalBusiness.IsValidDatabase(cd))
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_InvalidDatabase"), "");
            }
            else
            {
                // Same persist-then-restart sequence as the other open paths. The connection
                // settings file is written before shutdown.
                _libraryManagement.ShowProgress();
                ServiceLocator.Instance.RecentDatabase.AddRecentDatabase(cd);
                ServiceLocator.Instance.RecentDatabase.SaveRecentDatabases();
                ConnectionDataManager.Instance.ConnectionData = cd;
                var settingsFile = TalrofenHelpers.DatabaseSettingsFile;
                ConnectionDataManager.Instance.SaveToFile(settingsFile);

                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_DatabaseConnected"), "");
                HeliumGlobal.Instance.ClearMusicExplorerNodeData();
                resetSettings();
                // Clear cached files
                GeneralAppHelpers.ClearImageCache();

                StopBass();

                Process.Start(Application.ResourceAssembly.Location);
                Application.Current.Shutdown();
            }

        }

        /// <summary>
        /// Shows the SQL Server dialog in Open mode and goes on only when DialogResult is true.
        /// Cancelling or closing the dialog does nothing.
        /// </summary>
        private void openSqlServerDatabase()
        {
            var window = new SqlServerWindow();
            window.Mode = SqlServerModes.Open;
            window.ShowDialog();

            if (window.DialogResult == true)
            {
                DoOpenSqlServerDatabase(window.GetConnectionData);
            }
        }
        /// <summary>
        /// MySQL version of openSqlServerDatabase: on confirmation, the connection data from the
        /// dialog goes to DoOpenMySqlDatabase.
        /// </summary>
        private void openMySqlDatabase()
        {
            var window = new MySqlWindow();
            window.Mode = MySqlModes.Open;
            window.ShowDialog();

            if (window.DialogResult == true)
            {
                DoOpenMySqlDatabase(window.GetConnectionData);
            }
        }

        /// <summary>
        /// Check SelectedTab to qualify which Open action to execute
        /// </summary>
        private void executeOpenCommand(object param)
        {
            // Tab 0 asks for an .sdf file instead of showing a connection dialog.
            if (SelectedTab == 0)
            {
                
                // A null or empty file name means the picker was cancelled, so nothing is opened.
                var filename = GeneralAppHelpers.SelectSdfDatabase(string.Empty);
                if (!string.IsNullOrEmpty(filename)) DoOpenSqlCeDatabase(filename);
            }
            else if (SelectedTab == 1)
            {
                openSqlServerDatabase();
            }
            else if (SelectedTab == 2)
            {
                openMySqlDatabase();
            }

        }

        #endregion


        #region "ImportDatabse"

        /// <summary>
        /// Import Database
        /// </summary>
        private void executeImportCommand(object param)
        {
            // Business object used only to read status bar counts for the emptiness check.
            var generalBusiness = new GeneralBusiness();
            //Check current library to see if its not empty. Import does not make sence if you already have content

            StatusBarHelper data = generalBusiness.StatusbarData;
            // The library counts as empty only if tracks, albums and artists are all zero. For
            // example, 0 tracks, 0 albums and 1 artist is not empty, so the import is refused.
            var emptyLibrary = (data.Tracks == 0 && data.Albums == 0 && data.Artists == 0);
            if (!emptyLibrary){
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Import_DatabaseIsNotEmpty"), "");
            } 
            else
            {
                // The type dialog picks the import source engine, independent of SelectedTab. A
                // non-true DialogResult ends the command.
                var dialog = new SelectDatabaseTypeWindow();
                dialog.ShowDialog();

                if (dialog.DialogResult == true)
                {
                // Calls each import helper with its default isNeon=false. Any other selected value
                // does nothing.
                switch (dialog.SelectedDatabaseType)
                {
                    case SelectedDatabaseType.SqlCompact:
                        doSelectImportSqlCe();
                        break;
                    case SelectedDatabaseType.SqlServer:
                        doSelectImportSqlServer();
                        break;
                    case SelectedDatabaseType.MySql:
                        doSelectImportMySql();
                        break;
                }
            }
        }
        }

        /// <summary>
        /// Gets a MySQL source through the dialog and validates it. The Neon path checks with
        /// IsValidNeonDatabase and may upgrade the source. The standard path checks only with
        /// IsValidImportDatabase. Either failure shows the translated message followed, on a new
        /// line, by the detail returned through errorMessage.
        /// </summary>
        private void doSelectImportMySql(bool isNeon=false)
        {
            var generalBusiness = new GeneralBusiness();
            var window = new MySqlWindow();

            window.Mode = MySqlModes.Open;
            window.ShowDialog();
            if (window.DialogResult == true)
            {
                var errorMessage = string.Empty;
                var cd = window.GetConnectionData;

                if (isNeon)
                {
                    if (!generalBusiness.IsValidNeonDatabase(cd, ref errorMessage))
                    {
                        MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Import_InvalidNeonDatabase")+Environment.NewLine+errorMessage, "");
                        return;
                    }

                    // Only a Neon source is offered an upgrade, and it is applied to the database
                    // being imported, not to the current library.
                    if (generalBusiness.NeedsUpgrade(cd))
                    {
                        var result = MessageBoxWindow.ShowMessageQuery(TranslationHelper.GetString("LibraryNeedsUpdate"), "Update", MessageBoxButton.OKCancel);
                        if (result == MessageBoxResult.Cancel) return;
                        generalBusiness.UpgradeDatabase(ServiceLocator.Instance.CreateDatabaseHelper, cd);
                    }
                }
                else {
                    if (!generalBusiness.IsValidImportDatabase(cd, ref errorMessage))
                    {
                        MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Import_InvalidDatabase")+Environment.NewLine+errorMessage, "");
                        return;
                    }
                }

                // Reached only after validation passes, plus the upgrade if one was needed and
                // accepted.
                doImportDatabaseGeneric(cd,isNeon);

            }
  
        }
        /// <summary>
        /// Select SQL Compact DB to import. A validity check is done
        /// </summary>
        private void doSelectImportSqlCe(bool isNeon=false)
        {
            // SQL Compact version of the import selection. The source is an .sdf file chosen with
            // the file picker instead of a connection dialog.
            var generalBusiness = new GeneralBusiness();
            var filename = GeneralAppHelpers.SelectSdfDatabase(string.Empty);
            // A cancelled picker returns an empty name, and the method then ends with no message.
            if (!string.IsNullOrEmpty(filename))
            {
                // Import source connection data, built the same way as for opening a SQL Compact
                // file.
                var cd = new ConnectionData {Filename = filename, DatabaseType = DatabaseTypes.SqlCe};
                var errorMessage = string.Empty;

                if (isNeon)
                {
                    if (!generalBusiness.IsValidNeonDatabase(cd, ref errorMessage))
                    {
                        MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Import_InvalidNeonDatabase")+Environment.NewLine+errorMessage, "");
                        return;
                    }

                    if (generalBusiness.NeedsUpgrade(cd))
                    {
                        var result = MessageBoxWindow.ShowMessageQuery(TranslationHelper.GetString("LibraryNeedsUpdate"), "Update", MessageBoxButton.OKCancel);
                        if (result == MessageBoxResult.Cancel) return;
                        generalBusiness.UpgradeDatabase(ServiceLocator.Instance.CreateDatabaseHelper, cd);
                    }
                }
                else
                {

                    if (!generalBusiness.IsValidImportDatabase(cd, ref errorMessage))
                    {
                        MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Import_InvalidDatabase")+Environment.NewLine+errorMessage, "");
                        return;
                    }
                }
                doImportDatabaseGeneric(cd,isNeon);

            }
        }
        /// <summary>
        /// SQL Server version of the import selection. It uses the Open-mode SQL Server dialog to
        /// describe the source database.
        /// </summary>
        private void doSelectImportSqlServer(bool isNeon=false)
        {
            var generalBusiness = new GeneralBusiness();
            var window = new SqlServerWindow();
            window.Mode = SqlServerModes.Open;
            window.ShowDialog();

            if (window.DialogResult == true)
            {
                var errorMessage = string.Empty;
                var cd = window.GetConnectionData;


                if (isNeon)
                {
                    if (!generalBusiness.IsValidNeonDatabase(cd, ref errorMessage))
                    {
                        MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Import_InvalidNeonDatabase")+Environment.NewLine+errorMessage, "");
                        return;
                    }

                    if (generalBusiness.NeedsUpgrade(cd))
                    {
                        var result = MessageBoxWindow.ShowMessageQuery(TranslationHelper.GetString("LibraryNeedsUpdate"), "Update", MessageBoxButton.OKCancel);
                        if (result == MessageBoxResult.Cancel) return;
                        generalBusiness.UpgradeDatabase(ServiceLocator.Instance.CreateDatabaseHelper, cd);
                    }
                }
                else {
                    // Standard imports are never upgraded. A source that IsValidImportDatabase
                    // rejects ends the import with the error detail.
                    if (!generalBusiness.IsValidImportDatabase(cd, ref errorMessage) )
                    {
                        MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Import_InvalidDatabase")+Environment.NewLine+errorMessage, "");
                        return;
                    }
                }

                doImportDatabaseGeneric(cd,isNeon);

            }
        }

        /// <summary>
        /// Shared last step for every import. It shows progress, clears the image cache, and runs
        /// ImportDbProgressWindow modally with the source connection and the Neon flag. When that
        /// window closes, it hides progress, reports completion, resets settings and restarts the
        /// application.
        /// </summary>
        private void doImportDatabaseGeneric(ConnectionData cd,bool isNeon)
        {
            _libraryManagement.ShowProgress();

            // Clears the cache before importing, so no cached image from the current state
            // survives into the imported library.
            GeneralAppHelpers.ClearImageCache();

            var progressWindow = new ImportDbProgressWindow ();
            progressWindow.ImportNeonDatabase = isNeon;
            progressWindow.ImportConnectionData = cd;
            // Blocks until the progress window closes. The properties set above must be assigned
            // before this call.
            progressWindow.ShowDialog();
            _libraryManagement.HideProgress();
            MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_LibraryImported"), "");
            HeliumGlobal.Instance.ClearMusicExplorerNodeData();
            resetSettings();

            // Restart
            StopBass();

            Process.Start(Application.ResourceAssembly.Location);
            Application.Current.Shutdown();      
        }

        #endregion

        #region "NewDatabase"
        /// <summary>
        /// True only when the active engine is SQL Compact and the active file name equals
        /// cd.Filename, ignoring case. For example, "C:\Lib\A.sdf" against "c:\lib\a.sdf" is true.
        /// </summary>
        private bool isActiveSqlCompactDb(ConnectionData cd)
        {
            if (HeliumGlobal.Instance.DatabaseType == DatabaseTypes.SqlCe)
            {
                if (ConnectionDataManager.Instance.ConnectionData.Filename.Equals(cd.Filename, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// For SQL Server, database name and server must both match, ignoring case. The port is not
        /// compared.
        /// </summary>
        private bool isActiveSqlServerDb(ConnectionData cd)
        {
            if (HeliumGlobal.Instance.DatabaseType == DatabaseTypes.SqlServer)
            {
                var cdc = ConnectionDataManager.Instance.ConnectionData;
                if (cdc.Database.Equals(cd.Database, StringComparison.InvariantCultureIgnoreCase) &&
                    cdc.Server.Equals(cd.Server, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// For MySQL, database and server are compared ignoring case, and the port must also match
        /// exactly. For example, the same server on port 3307 against an active 3306 is not active.
        /// </summary>
        private bool isActiveMySqlDb(ConnectionData cd)
        {
            if (HeliumGlobal.Instance.DatabaseType == DatabaseTypes.MySql)
            {
                var cdc = ConnectionDataManager.Instance.ConnectionData;
                if (cdc.Database.Equals(cd.Database, StringComparison.InvariantCultureIgnoreCase) &&
                    cdc.Server.Equals(cd.Server, StringComparison.InvariantCultureIgnoreCase) && cdc.Port==cd.Port)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Creates a new SQL Compact library at a path chosen in a save dialog and then restarts.
        /// It refuses to overwrite the file that is currently in use.
        /// </summary>
        private void CreateSqlServerCompactDatabase()
        {

            var filename= GeneralAppHelpers.SaveSdfDatabase(string.Empty);

            if (HeliumGlobal.Instance.DatabaseType == DatabaseTypes.SqlCe)
            {
                // When the chosen path is the active file, ignoring case, the method returns
                // before anything is deleted.
                if (ConnectionDataManager.Instance.ConnectionData.Filename.Equals(filename, StringComparison.InvariantCultureIgnoreCase))
                {
                    MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_CannotOverwriteActive", StringCasing.Normal), "");
                    return;
                }
            }

            if (!string.IsNullOrEmpty(filename))
            {
                _libraryManagement.ShowProgress();
                // An existing file at the chosen path is deleted first, so the new database is
                // created from nothing.
                if (File.Exists(filename)) File.Delete(filename);
                var gb = new GeneralBusiness();

                var cd = new ConnectionData { Filename = filename, DatabaseType = DatabaseTypes.SqlCe };
                // SQL Compact creation passes an empty string as the second argument. The server
                // paths pass the dialog's image cache text there instead.
                gb.CreateDatabase(cd, string.Empty, true);

                // Adds the new file to the recent list in memory. The new database is not made the
                // current connection here.
                ServiceLocator.Instance.RecentDatabase.AddRecentDatabase(cd);

                resetSettings();
                // Clear cached files
                GeneralAppHelpers.ClearImageCache();

                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_NewDatabaseCreate"), "");
                HeliumGlobal.Instance.ClearMusicExplorerNodeData();
                StopBass();

                Process.Start(Application.ResourceAssembly.Location);
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Dispatches creation by SelectedTab. Any exception that escapes the chosen creator is
        /// shown in an error dialog together with this class's full type name.
        /// </summary>
        private void executeNewCommand(object param)
        {
            try
            {
                if (SelectedTab == 0)
                    CreateSqlServerCompactDatabase();
                else if (SelectedTab == 1)
                    CreateMsSqlDatabase();
                else if (SelectedTab == 2)
                    CreateMySqlDatabase();
            }
            catch (Exception ex)
            {
                MessageBoxWindow.ShowErrorMessage(GetType().FullName, ex);
            }
        }

        /// <summary>
        /// Only delegates to GeneralBusiness. Nothing is returned or stored here.
        /// </summary>
        public void GetMySqlInstances()
        {
            var generalBusiness = new GeneralBusiness();
            generalBusiness.GetMySqlInstances();
        }

        /// <summary>
        /// Creates a new MySQL library from the Create-mode dialog. A case-sensitivity test runs
        /// first, and on success the application restarts.
        /// </summary>
        public void CreateMySqlDatabase()
        {
            var window = new MySqlWindow();
            window.Mode = MySqlModes.Create;
            window.ShowDialog();

            if (window.DialogResult == true)
            {
                _libraryManagement.ShowProgress();
                var generalBusiness = new GeneralBusiness();
                var cd = window.GetConnectionData;
                var databaseName = cd.Database;
                // The database name is blanked so that TestMySqlCase runs without naming a
                // database. It is put back before creation.
                cd.Database = string.Empty;

                // If the case test fails, progress is hidden and the method returns. No database
                // is created.
                if (!generalBusiness.TestMySqlCase(cd))
                {
                    _libraryManagement.HideProgress();
                    MessageBoxWindow.ShowMessage(TranslationHelper.GetString("MySql_IncorrectCase"), "");
                    return;
                }

                try
                {
                    cd.Database = databaseName;
                    // The database name is restored first, because CreateDatabase needs it. The
                    // dialog's image cache text is passed along with the connection.
                    generalBusiness.CreateDatabase(cd, window.ImageCacheTb.Text, true);
                    // Add new database to recent list.
                    ServiceLocator.Instance.RecentDatabase.AddRecentDatabase(cd);
                    resetSettings();
                    // Clear cached files
                    GeneralAppHelpers.ClearImageCache();

                    MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_NewDatabaseCreate"), "");
                    HeliumGlobal.Instance.ClearMusicExplorerNodeData();
                    StopBass();

                    Process.Start(Application.ResourceAssembly.Location);
                    Application.Current.Shutdown();
                }
                catch (Exception ex)
                {
                    _libraryManagement.HideProgress();
                    MessageBoxWindow.ShowMessage(ex.Message, "Error");
                }
            }
        }

        /// <summary>
        /// Creates a new SQL Server library from the Create-mode dialog. It has no case test, and
        /// otherwise follows the same create-then-restart steps as MySQL.
        /// </summary>
        public void CreateMsSqlDatabase()
        {
            var window = new SqlServerWindow();
            window.Mode = SqlServerModes.Create;
            window.ShowDialog();

            if (window.DialogResult == true)
            {
                _libraryManagement.ShowProgress();
                var generalBusiness = new GeneralBusiness();
                var cd = window.GetConnectionData;
                try
                {
                    // Any exception from creation or the steps after it is caught below, and the
                    // restart is skipped.
                    generalBusiness.CreateDatabase(cd, window.ImageCacheTb.Text, true);
                    ServiceLocator.Instance.RecentDatabase.AddRecentDatabase(cd);

                    resetSettings();
                    // Clear cached files
                    GeneralAppHelpers.ClearImageCache();

                    MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_NewDatabaseCreate"), "");
                    HeliumGlobal.Instance.ClearMusicExplorerNodeData();
                    StopBass();

                    Process.Start(Application.ResourceAssembly.Location);
                    Application.Current.Shutdown();
                }
                catch (Exception ex)
                {
                    _libraryManagement.HideProgress();
                    MessageBoxWindow.ShowMessage(ex.Message, "Error");
                }
            }
        }

        /// <summary>
        /// Refuses to delete the active SQL Compact file. Otherwise it asks through
        /// RadWindow.Confirm, and the callback does the work only when the user confirms.
        /// </summary>
        public void DeleteSqlCompactDatabase(ConnectionData cd)
        {
            if (isActiveSqlCompactDb(cd))
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("TheActiveDatabaseCannotBeDeleted"), "");
            }
            else
                RadWindow.Confirm(TranslationHelper.GetString("WouldYouLikeToDeleteTheSelectedDatabase"), (sender, args) =>
                {
                    if (args.DialogResult == true)
                    {
                        try
                        {
                            // The file is deleted only if it exists. Recent entries are then
                            // removed by an exact, case-sensitive match on the file name, and the
                            // list is saved.
                            if (File.Exists(cd.Filename)) File.Delete(cd.Filename);
                            ServiceLocator.Instance.RecentDatabase.RecentSQLCompactDatabases.RemoveAll(x => x.Filename.Equals(cd.Filename));
                            ServiceLocator.Instance.RecentDatabase.SaveRecentDatabases();
                        }
                        catch (IOException ex)
                        {
                            MessageBoxWindow.ShowMessage("Unable to delete database. \n\n" + ex.Message, "");
                        }
                    }
                });
        }
        /// <summary>
        /// Refuses to delete the active SQL Server database. Once the user confirms, it asks
        /// GeneralBusiness to drop the database, removes recent entries whose database and server
        /// match exactly (case-sensitive), and saves the list.
        /// </summary>
        public void DeleteSqlServerDatabase(ConnectionData cd)
        {
            if (isActiveSqlServerDb(cd))
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("TheActiveDatabaseCannotBeDeleted"), "");
            }
            else
                RadWindow.Confirm(TranslationHelper.GetString("WouldYouLikeToDeleteTheSelectedDatabase"), (sender, args) =>
                {
                    if (args.DialogResult == true)
                    {
                        var gb = new GeneralBusiness();
                        var result = gb.DeleteSqlServerDatabase(cd);
                        ServiceLocator.Instance.RecentDatabase.RecentSQLServerDatabases.RemoveAll(
                            x => x.Database.Equals(cd.Database) && x.Server.Equals(cd.Server));
                        ServiceLocator.Instance.RecentDatabase.SaveRecentDatabases();
                    }
                });
        }
        /// <summary>
        /// MySQL version of the delete. Recent entries are removed only when database, server and
        /// port all match.
        /// </summary>
        public void DeleteMySqlDatabase(ConnectionData cd)
        {
            if (isActiveMySqlDb(cd))
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("TheActiveDatabaseCannotBeDeleted"), "");
            }
            else
                RadWindow.Confirm(TranslationHelper.GetString("WouldYouLikeToDeleteTheSelectedDatabase"), (sender, args) =>
                {
                    if (args.DialogResult == true)
                    {
                        var gb = new GeneralBusiness();
                        var result = gb.DeleteMySqlDatabase(cd);
                        ServiceLocator.Instance.RecentDatabase.RecentMySqlDatabases.RemoveAll(
                            x => x.Database.Equals(cd.Database) && x.Server.Equals(cd.Server)&&x.Port==cd.Port);
                        ServiceLocator.Instance.RecentDatabase.SaveRecentDatabases();
                    }
                });
        }
        #endregion

        /// <summary>
        ///     Import a Neon database
        /// </summary>
        private void executeImportNeonCommand(object param)
        {
            // Same emptiness gate as the standard import: a library with any tracks, albums or
            // artists is refused.
            var generalBusiness = new GeneralBusiness();
            //Check current library to see if its not empty. Import does not make sence if you already have content

            StatusBarHelper data = generalBusiness.StatusbarData;
            var emptyLibrary = (data.Tracks == 0 && data.Albums == 0 && data.Artists == 0);
            if (!emptyLibrary){
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Import_DatabaseIsNotEmpty"), "");

            } 
            else
            {
                // Engine selection for the Neon source. Only a confirmed dialog goes on.
                var dialog = new SelectDatabaseTypeWindow();
                dialog.ShowDialog();

                if (dialog.DialogResult == true) {
                // Each helper gets isNeon=true, which switches it to Neon validation and the
                // optional source upgrade.
                switch (dialog.SelectedDatabaseType)
                {
                    case SelectedDatabaseType.SqlCompact:
                        doSelectImportSqlCe(true);
                        break;
                    case SelectedDatabaseType.SqlServer:
                        doSelectImportSqlServer(true);
                        break;
                    case SelectedDatabaseType.MySql:
                        doSelectImportMySql(true);
                        break;
                }
                }
            }

        }

        /// <summary>
        ///     Repair ratings and optimize the active database; SQLCe is also shrunk
        /// </summary>
        private void executeOptimizeCommand(object param)
        {
            // Progress stays visible while ratings are repaired and the engine-specific
            // optimization runs, and is hidden at the end.
            _libraryManagement.ShowProgress();
            var generalBusiness = new GeneralBusiness();
            // Ratings are repaired for every engine, before any optimization.
            generalBusiness.RepairRatings();
            if (HeliumGlobal.Instance.DatabaseType==DatabaseTypes.SqlCe)
            {
                // SQL Compact gets a table optimization and then a shrink of the file named in
                // HeliumGlobal.Instance.Filename, in that order.
                generalBusiness.OptimizeCETables();
                generalBusiness.ShrinkCeDatabase(HeliumGlobal.Instance.Filename);
            }


            else if (HeliumGlobal.Instance.DatabaseType==DatabaseTypes.SqlServer)
            {
                // SQL Server and MySQL each have their own optimize call. Any other engine type
                // gets only the ratings repair.
                generalBusiness.OptimizeSqlServerDatabase();
            }
            else if (HeliumGlobal.Instance.DatabaseType == DatabaseTypes.MySql)
            {
                generalBusiness.OptimizeMySqlDatabase();
            }
            _libraryManagement.HideProgress();
        }
    }
}
