/*
 * Backs the connection dialog. It exposes each engine's recent connections, read from the service
 * locator on every access. Opening an entry first sets its DatabaseType to the engine of the list
 * it came from. It then hands the entry to LibraryManagementVm.OpenLibrary, together with the
 * progress callback from the injected IConnectionManagement. File-based libraries arrive as a
 * filename and a type, and are wrapped in a new ConnectionData.
 */
using System.Collections.Generic;
using Helium.Abstractions.Types;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Types;
using Telerik.Windows.Controls;

namespace Helium.App.Features.DatabaseManagement;

/// <summary>
/// The connection dialog's model: the recent libraries of each engine and opening one of them as the active
/// library, the same way the library-management window does (<see cref="LibraryManagementVm.OpenLibrary"/>).
/// </summary>
public class ConnectionManagementVm : ViewModelBase
{
    private readonly IConnectionManagement _connectionManagement;

    public ConnectionManagementVm(IConnectionManagement connectionManagement)
    {
        // Supplies only the progress callback passed to OpenLibrary.
        _connectionManagement = connectionManagement;
    }

    public int SelectedTab { get; set; }

    /// <summary>
    /// These lists are static and read through ServiceLocator each time, so they always show the
    /// current recent-database store.
    /// </summary>
    public static List<ConnectionData> SqlServerDatabases => ServiceLocator.Instance.RecentDatabase.RecentSQLServerDatabases;
    public static List<ConnectionData> MySqlDatabases => ServiceLocator.Instance.RecentDatabase.RecentMySqlDatabases;
    public static List<ConnectionData> SqLiteDatabases => ServiceLocator.Instance.RecentDatabase.RecentSQLiteDatabases;
    public static List<ConnectionData> PostgreDatabases => ServiceLocator.Instance.RecentDatabase.RecentPostgreSQLDatabases;

    public void DoOpenSqlServerDatabase(ConnectionData cd)
    {
        // The engine is set from the list the entry came from, so OpenLibrary receives the correct
        // type whatever the entry held before.
        cd.DatabaseType = DatabaseTypes.SQLServer;
        LibraryManagementVm.OpenLibrary(cd, _connectionManagement.ShowProgress);
    }

    public void DoOpenMySqlDatabase(ConnectionData cd)
    {
        cd.DatabaseType = DatabaseTypes.MySQL;
        LibraryManagementVm.OpenLibrary(cd, _connectionManagement.ShowProgress);
    }

    public void DoOpenPostgreDatabase(ConnectionData cd)
    {
        cd.DatabaseType = DatabaseTypes.PostgreSQL;
        LibraryManagementVm.OpenLibrary(cd, _connectionManagement.ShowProgress);
    }

    public void DoOpenFileBasedDatabase(string filename, DatabaseTypes databaseType)
    {
        // A file-based library needs only the filename and its type; no recent entry is required.
        LibraryManagementVm.OpenLibrary(new ConnectionData { Filename = filename, DatabaseType = databaseType },
            _connectionManagement.ShowProgress);
    }
}
