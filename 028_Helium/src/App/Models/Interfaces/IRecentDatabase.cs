/*
 * Keeps recently used database connections in one list per engine (SQL Server, MySQL, SQLite,
 * PostgreSQL), with calls to add an entry and to save the lists.
 */
using Helium.App.Models.Types;
using Helium.Dal.Core.Abstractions.Interfaces;

namespace Helium.App.Models.Interfaces
{
    public interface IRecentDatabase
    {
        List<ConnectionData> RecentSQLServerDatabases { get; }
        List<ConnectionData> RecentMySqlDatabases { get; }
        List<ConnectionData> RecentSQLiteDatabases { get; }
        List<ConnectionData> RecentPostgreSQLDatabases { get; }

        void SaveRecentDatabases();
        void AddRecentDatabase(IConnectionData cd);
    }
}
