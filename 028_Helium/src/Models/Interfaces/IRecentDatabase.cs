/*
 * Holds recently used database connections in three lists, one per database engine, with
 * operations to add a connection and save them.
 */
using System.Collections.Generic;

namespace Helium.Models.Interfaces
{
    public interface IRecentDatabase
    {
        List<ConnectionData> RecentSQLCompactDatabases { get; }
        List<ConnectionData> RecentSQLServerDatabases { get; }
        List<ConnectionData> RecentMySqlDatabases { get; }

        void SaveRecentDatabases();
        void AddRecentDatabase(ConnectionData cd);
    }
}
