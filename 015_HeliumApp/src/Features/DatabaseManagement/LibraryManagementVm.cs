using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using Helium.Abstractions.Types;
using Helium.App.Dal.Helpers;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Helpers.View;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Telerik.Windows.Controls;

namespace Helium.App.Features.DatabaseManagement;

/// <summary>
/// The library-management window's model: the recent libraries of each engine (SQLite, SQL Server, MySQL,
/// PostgreSQL), opening one as the active library (checked, upgraded when needed, then the program restarts on it)
/// and deleting one that is not active.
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
        cd.DatabaseType = DatabaseTypes.SQLServer;
        OpenLibrary(cd, ShowProgressAction);
    }

    public void DoOpenMySqlDatabase(ConnectionData cd)
    {
        cd.DatabaseType = DatabaseTypes.MySQL;
        OpenLibrary(cd, ShowProgressAction);
    }

    public void DoOpenPostgreSqlDatabase(ConnectionData cd)
    {
        cd.DatabaseType = DatabaseTypes.PostgreSQL;
        OpenLibrary(cd, ShowProgressAction);
    }

    /// <summary>
    /// Opens a library as the active one: it must connect, not be a version-1 library (and for SQL Server not run
    /// on a too old engine), be upgraded when the user agrees, and be valid. Then it becomes the recent and active
    /// library (db.json), the view state of the old library is reset and the program starts again on it.
    /// </summary>
    public static void OpenLibrary(ConnectionData cd, Action? showProgress)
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

        MessageBoxWindow.ShowMessage(TranslationHelper.GetString("Library_DatabaseConnected"), "");
        ResetSettings();

        Process.Start(Environment.ProcessPath!);
        GeneralAppHelpers.Shutdown();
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
