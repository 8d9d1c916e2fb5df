using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using Helium.Abstractions.Types;
using Helium.App.Dal.Helpers;
using Helium.App.Dialogs;
using Helium.App.Features.DatabaseManagement.MySql;
using Helium.App.Features.DatabaseManagement.OptimizeDatabase;
using Helium.App.Features.DatabaseManagement.PostgreSQL;
using Helium.App.Helpers;
using Helium.App.Helpers.View;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Telerik.Windows.Controls;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;

namespace Helium.App.Features.DatabaseManagement;

/// <summary>
/// The library-management window's model: the recent libraries of each engine (SQLite, SQL Server, MySQL,
/// PostgreSQL), opening one as the active library (checked, upgraded when needed, then the program restarts on it)
/// and deleting one that is not active; from the window's drop-down, a new, another or an imported library on the
/// selected tab's engine, and the optimisation of the active one.
/// </summary>
public class LibraryManagementVm : HeliumViewModelBase
{
    public int SelectedTab { get; set; }

    public Action? ShowProgressAction { get; set; }
    public Action? HideProgressAction { get; set; }
    public Action<string>? UpdateProgressAction { get; set; }
    public Action? DisconnectAction { get; set; }

    public static List<ConnectionData> SqLiteDatabases => ServiceLocator.Instance.RecentDatabase.RecentSQLiteDatabases;
    public static List<ConnectionData> SqlServerDatabases => ServiceLocator.Instance.RecentDatabase.RecentSQLServerDatabases;
    public static List<ConnectionData> MySqlDatabases => ServiceLocator.Instance.RecentDatabase.RecentMySqlDatabases;
    public static List<ConnectionData> PostgreSqlDatabases => ServiceLocator.Instance.RecentDatabase.RecentPostgreSQLDatabases;

    public void DoOpenSqLiteDatabase(string filename)
    {
        OpenLibrary(new ConnectionData { Filename = filename, DatabaseType = DatabaseTypes.SQLite }, ShowProgressAction);
    }

    public void DoOpenSqlServerDatabase(ConnectionData cd)
    {
        if (!GeneralAppHelpers.ShowUpgradeVersionDialog) return;
        cd.DatabaseType = DatabaseTypes.SQLServer;
        OpenLibrary(cd, ShowProgressAction);
    }

    public void DoOpenMySqlDatabase(ConnectionData cd)
    {
        if (!GeneralAppHelpers.ShowUpgradeVersionDialog) return;
        cd.DatabaseType = DatabaseTypes.MySQL;
        OpenLibrary(cd, ShowProgressAction);
    }

    public void DoOpenPostgreSqlDatabase(ConnectionData cd)
    {
        if (!GeneralAppHelpers.ShowUpgradeVersionDialog) return;
        cd.DatabaseType = DatabaseTypes.PostgreSQL;
        OpenLibrary(cd, ShowProgressAction);
    }

    /// <summary>
    /// Opens a library as the active one: it must connect, not be a version-1 library (and for SQL Server not run
    /// on a too old engine), be upgraded when the user agrees, and be valid. Then it becomes the recent and active
    /// library (db.json), the view state of the old library is reset and the program starts again on it.
    /// </summary>
    public static void OpenLibrary(IConnectionData cd, Action? showProgress)
    {
        var databaseBusiness = ServiceLocator.Instance.Resolve<IDatabaseBusiness>();

        if (!databaseBusiness.ConnectTestToDatabase(cd))
        {
            MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_CannotConnect"), "");
            return;
        }

        if (cd.DatabaseType == DatabaseTypes.SQLServer && databaseBusiness.IsOldSqlServerEngine(cd))
        {
            MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_OldSqlServer"), "");
            return;
        }

        if (databaseBusiness.IsOldDatabase(cd))
        {
            MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_Hmm11Database"), "");
            return;
        }

        if (databaseBusiness.NeedsUpgrade(cd))
        {
            var result = MessageBoxWindow.ShowMessageQuery(TranslationHelper.GetString("LibraryNeedsUpdate"), "Update", MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.Cancel) return;
            databaseBusiness.UpgradeDatabase(cd);
        }

        if (!databaseBusiness.IsValidDatabase(cd))
        {
            MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_InvalidDatabase"), "");
            return;
        }

        showProgress?.Invoke();
        UseLibrary(cd, "Library_DatabaseConnected");
    }

    /// <summary>
    /// The library becomes the recent and active one (db.json), the view state of the old library is reset and the
    /// program starts again on it.
    /// </summary>
    private static void UseLibrary(IConnectionData cd, string messageKey)
    {
        ServiceLocator.Instance.RecentDatabase.AddRecentDatabase(cd);
        ServiceLocator.Instance.RecentDatabase.SaveRecentDatabases();
        ConnectionDataManager.Instance.ConnectionData = new Helium.Models.ConnectionData
        {
            Filename = cd.Filename,
            Server = cd.Server,
            Database = cd.Database,
            Username = cd.Username,
            Password = cd.Password,
            Port = cd.Port,
            UserId = cd.UserId,
            SecureConnection = cd.SecureConnection,
            VerifyServerCertificate = cd.VerifyServerCertificate,
            SslRootCertificate = cd.SslRootCertificate,
            DatabaseType = cd.DatabaseType
        };
        ConnectionDataManager.Instance.SaveToFile(TalrofenHelpers.DatabaseSettingsFile);

        MessageBoxWindow.ShowMessage(TranslationHelper.GetString(messageKey), "");
        ResetSettings();

        Process.Start(Environment.ProcessPath!);
        GeneralAppHelpers.Shutdown();
    }

    /// <summary>
    /// New: an SQLite file chosen in the save dialog (an existing file there is replaced), or a MySQL or SQL Server
    /// database named on the engine's create page; it is created as start-up creates its library
    /// (CreateDatabaseRepository for the engine) and becomes the active one. The server engines need the Premium
    /// version. The tree holds no create script for PostgreSQL, so that tab creates nothing.
    /// </summary>
    public void NewLibrary()
    {
        IConnectionData cd;
        switch (SelectedTab)
        {
            case LibraryManagementConstants.DB_SQLITE_TAB_INDEX:
                if (!GeneralToolHelpers.SaveFileDialogNew(out var filename, Path.Combine(TalrofenHelpers.AppRootFolder, "Databases"),
                        string.Empty, "Databases (*.db)|*.db", ".db"))
                    return;
                cd = new ConnectionData { Filename = filename, DatabaseType = DatabaseTypes.SQLite };
                if (IsActiveLibrary(cd))
                {
                    MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_CannotOverwriteActive"), "");
                    return;
                }

                if (File.Exists(filename)) File.Delete(filename);
                break;
            case LibraryManagementConstants.DB_SQL_SERVER_TAB_INDEX:
                if (!GeneralAppHelpers.ShowUpgradeVersionDialog) return;
                var sqlServerWindow = new SqlServer.CreateSqlServerWindow();
                if (sqlServerWindow.ShowDialog() != true) return;
                cd = sqlServerWindow.GetConnectionData;
                break;
            case LibraryManagementConstants.DB_MYSQL_TAB_INDEX:
                if (!GeneralAppHelpers.ShowUpgradeVersionDialog) return;
                var mySqlWindow = new MySqlWindow { Mode = MySql.MySqlModes.Create };
                if (mySqlWindow.ShowDialog() != true) return;
                cd = mySqlWindow.GetConnectionData;
                break;
            default:
                return;
        }

        try
        {
            ShowProgressAction?.Invoke();
            ServiceLocator.Instance.Resolve<IDatabaseBusiness>().CreateDatabase(cd);
        }
        catch (Exception ex)
        {
            HideProgressAction?.Invoke();
            MessageBoxWindow.ShowMessage(ex.Message, "Error");
            return;
        }

        UseLibrary(cd, "Library_NewDatabaseCreate");
    }

    /// <summary>
    /// Open: a library that is not in the recent list, chosen on the selected tab's engine, opened as a listed one.
    /// </summary>
    public void OpenOtherLibrary()
    {
        var cd = SelectLibrary();
        if (cd == null) return;
        if (IsActiveLibrary(cd))
        {
            MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_DatabaseAlreadyActive"), "");
            return;
        }

        OpenLibrary(cd, ShowProgressAction);
    }

    /// <summary>
    /// Import: into the active library, only while it is empty, from a library of the previous version chosen on
    /// the selected tab's engine (IsValidImportDatabase), in the import window; then the program starts again.
    /// </summary>
    public void ImportLibrary()
    {
        var databaseBusiness = ServiceLocator.Instance.Resolve<IDatabaseBusiness>();
        var data = databaseBusiness.StatusbarData();
        if (data.Tracks != 0 || data.Albums != 0 || data.Artists != 0)
        {
            MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Import_DatabaseIsNotEmpty"), "");
            return;
        }

        var cd = SelectLibrary();
        if (cd == null) return;
        if (!databaseBusiness.IsValidImportDatabase(cd, out var errorMessage))
        {
            MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Import_InvalidDatabase") + Environment.NewLine + errorMessage, "");
            return;
        }

        ShowProgressAction?.Invoke();
        GeneralAppHelpers.ClearImageCache();
        var window = ServiceLocator.Instance.ViewFactory.Resolve<ImportDbProgressViewModel>(vm =>
        {
            vm.ImportConnectionData = cd;
            vm.IsNewerHeliumDatabase = false;
        });
        if (window.ShowDialog() != true)
        {
            HideProgressAction?.Invoke();
            return;
        }

        MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_LibraryImported"), "");
        ResetSettings();
        Process.Start(Environment.ProcessPath!);
        GeneralAppHelpers.Shutdown();
    }

    /// <summary>
    /// Optimise: the active library, in the optimise window (the one the constraint-error prompt opens).
    /// </summary>
    public void OptimizeLibrary()
    {
        ServiceLocator.Instance.ViewFactory.ShowDialogFor<OptimizeDatabaseVm>();
    }

    /// <summary>
    /// A library of the selected tab's engine: an SQLite file, or a database on the engine's open page (the server
    /// engines need the Premium version). Null when the user cancels.
    /// </summary>
    private IConnectionData? SelectLibrary()
    {
        switch (SelectedTab)
        {
            case LibraryManagementConstants.DB_SQLITE_TAB_INDEX:
                return GeneralToolHelpers.OpenFileDialogNew(out var filename, string.Empty, string.Empty, "Databases (*.db)|*.db", ".db")
                    ? new ConnectionData { Filename = filename, DatabaseType = DatabaseTypes.SQLite }
                    : null;
            case LibraryManagementConstants.DB_SQL_SERVER_TAB_INDEX:
                if (!GeneralAppHelpers.ShowUpgradeVersionDialog) return null;
                var sqlServerWindow = new SqlServer.OpenSqlServerWindow();
                return sqlServerWindow.ShowDialog() == true ? sqlServerWindow.GetConnectionData : null;
            case LibraryManagementConstants.DB_MYSQL_TAB_INDEX:
                if (!GeneralAppHelpers.ShowUpgradeVersionDialog) return null;
                var mySqlWindow = new MySqlWindow { Mode = MySql.MySqlModes.Open };
                return mySqlWindow.ShowDialog() == true ? mySqlWindow.GetConnectionData : null;
            case LibraryManagementConstants.DB_POSTGRE_TAB_INDEX:
                if (!GeneralAppHelpers.ShowUpgradeVersionDialog) return null;
                var postgreSqlWindow = new PostgreSQLWindow { Mode = PostgreSqlModes.Open };
                return postgreSqlWindow.ShowDialog() == true ? postgreSqlWindow.GetConnectionData : null;
            default:
                return null;
        }
    }

    /// <summary>
    /// The active library: for SQLite the same file, for the servers the same database on the same server (names
    /// ignoring case), as the window's lists check.
    /// </summary>
    private static bool IsActiveLibrary(IConnectionData cd)
    {
        var active = ConnectionDataManager.Instance.ConnectionData;
        if (active.DatabaseType != cd.DatabaseType) return false;
        return cd.DatabaseType == DatabaseTypes.SQLite
            ? string.Equals(active.Filename, cd.Filename, StringComparison.InvariantCultureIgnoreCase)
            : string.Equals(active.Database, cd.Database, StringComparison.InvariantCultureIgnoreCase) &&
              string.Equals(active.Server, cd.Server, StringComparison.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// The view state of the old library (explorer nodes, filters, last items, user) does not apply to another
    /// library.
    /// </summary>
    private static void ResetSettings()
    {
        HeliumGlobal.ClearMusicExplorerNodeData();
        HeliumGlobal.Instance.ActiveUserIndex = 0;
        HeliumGlobal.Instance.AutoLogin = false;
        HeliumGlobal.Instance.GlobalFilter = string.Empty;
        HeliumGlobal.Instance.LastView = 2;
        HeliumGlobal.Instance.LastAlbumId = -1;
        HeliumGlobal.Instance.LastArtistId = -1;
        HeliumGlobal.Instance.LastLabelId = -1;
        HeliumGlobal.Instance.LastTrackId = -1;
        HeliumGlobal.SaveSettings();
    }

    /// <summary>
    /// An SQLite library is a file: its entry leaves the recent list and the file is deleted, unless it is the
    /// active one.
    /// </summary>
    public static void DeleteSqLiteDatabase(ConnectionData cd)
    {
        var active = ConnectionDataManager.Instance.ConnectionData;
        if (active.DatabaseType == DatabaseTypes.SQLite &&
            string.Equals(active.Filename, cd.Filename, StringComparison.InvariantCultureIgnoreCase))
        {
            MessageBoxWindow.ShowMessage(TranslationHelper.GetString("TheActiveDatabaseCannotBeDeleted"), "");
            return;
        }

        if (MessageBoxWindow.ShowMessageQuery(TranslationHelper.GetString("WouldYouLikeToDeleteTheSelectedDatabase"), "",
                MessageBoxButton.OKCancel) != MessageBoxResult.OK)
            return;

        if (File.Exists(cd.Filename)) File.Delete(cd.Filename);
        SqLiteDatabases.RemoveAll(x => string.Equals(x.Filename, cd.Filename, StringComparison.InvariantCultureIgnoreCase));
        ServiceLocator.Instance.RecentDatabase.SaveRecentDatabases();
    }

    public void DeleteSqlServerDatabase(ConnectionData cd) =>
        DeleteServerDatabase(cd, DatabaseTypes.SQLServer, SqlServerDatabases, b => b.DeleteSqlServerDatabase(cd));

    public void DeleteMySqlDatabase(ConnectionData cd) =>
        DeleteServerDatabase(cd, DatabaseTypes.MySQL, MySqlDatabases, b => b.DeleteMySqlDatabase(cd));

    public void DeletePostgreSqlDatabase(ConnectionData cd) =>
        DeleteServerDatabase(cd, DatabaseTypes.PostgreSQL, PostgreSqlDatabases, b => b.DeletePostgreSqlDatabase(cd));

    /// <summary>
    /// A server library is dropped on its server after the user agrees; the active one is refused. The recent
    /// entry goes whatever the drop returned.
    /// </summary>
    private static void DeleteServerDatabase(ConnectionData cd, DatabaseTypes type, List<ConnectionData> recent,
        Func<IDatabaseBusiness, bool> drop)
    {
        var active = ConnectionDataManager.Instance.ConnectionData;
        if (active.DatabaseType == type &&
            string.Equals(active.Database, cd.Database, StringComparison.InvariantCultureIgnoreCase) &&
            string.Equals(active.Server, cd.Server, StringComparison.InvariantCultureIgnoreCase))
        {
            MessageBoxWindow.ShowMessage(TranslationHelper.GetString("TheActiveDatabaseCannotBeDeleted"), "");
            return;
        }

        if (MessageBoxWindow.ShowMessageQuery(TranslationHelper.GetString("WouldYouLikeToDeleteTheSelectedDatabase"), "",
                MessageBoxButton.OKCancel) != MessageBoxResult.OK)
            return;

        if (!drop(ServiceLocator.Instance.Resolve<IDatabaseBusiness>()))
            ServiceLocator.Instance.Log.Warning($"Library management: dropping {cd.Database} on {cd.Server} failed");

        recent.RemoveAll(x => string.Equals(x.Database, cd.Database, StringComparison.InvariantCultureIgnoreCase) &&
                              string.Equals(x.Server, cd.Server, StringComparison.InvariantCultureIgnoreCase) &&
                              x.Port == cd.Port);
        ServiceLocator.Instance.RecentDatabase.SaveRecentDatabases();
    }
}
