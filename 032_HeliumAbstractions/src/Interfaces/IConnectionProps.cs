/*
 * Database connection options for MySQL, SQLite and PostgreSQL: a pooling switch, a pool limit and
 * a timeout for each engine. It also has shared flags for validating connections, MySQL
 * compression, local failover, creation and a ping interval. Only UseLicense is read-only.
 */
using Helium.Abstractions.Types;

namespace Helium.Abstractions.Interfaces
{
    public interface IConnectionProps
    {
        bool UseLicense { get; }

        bool ValidateConnections { get; set; }

        bool CompressMySqlData { get; set; }

        bool LocalFailover { get; set; }

        int PingInterval { get; set; }

        bool MySqlDisablePooling { get; set; }

        bool SQLiteDisablePooling { get; set; }

        int SQLiteMaxPools { get; set; }

        int MySqlMaxPools { get; set; }

        int SQLiteTimeout { get; set; }

        int MySqlTimeout { get; set; }

        bool IsCreate { get; set; }

        bool PostgreDisablePooling { get; set; }

        int PostgreMaxPools { get; set; }

        int PostgreTimeout { get; set; }
    }
}
