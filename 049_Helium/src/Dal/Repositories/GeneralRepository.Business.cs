using System.Collections.Generic;
using Helium.Abstractions.Types;
using Helium.Abstractions.Interfaces;
using Helium.App.Dal;
using Helium.Core.Utils;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;

namespace Helium.Dal.Repositories
{
    public partial class GeneralRepository
    {
        /// <summary>
        /// With the connection settings, log and query builder of the desktop's database business.
        /// </summary>
        public GeneralRepository(IConnection connection, IExtendedLogging extendedLogging, IConnectionProps connectionProps, IImLog log,
            IFromGenerator fromGenerator) : base(connection, log, extendedLogging, connectionProps, fromGenerator)
        {
        }

        /// <summary>
        /// On PostgreSQL, sets each table's id sequence past the highest id it holds, so that rows
        /// written with their ids (import, restore) do not make the next insert collide. The tables and
        /// columns come from the database's own catalog. Other engines keep their counters themselves.
        /// </summary>
        public void FixPostgreIterator()
        {
            if (Connection.DatabaseType != DatabaseTypes.PostgreSQL)
                return;

            const string sql = "SELECT table_name, column_name FROM information_schema.columns " +
                               "WHERE table_schema = current_schema() AND (column_default LIKE 'nextval(%' OR is_identity = 'YES')";
            var columns = new List<(string Table, string Column)>();
            using (var reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    columns.Add((reader.GetDbString(0), reader.GetDbString(1)));
                }
            }

            foreach (var (table, column) in columns)
            {
                ExecuteNonQuery($"SELECT setval(pg_get_serial_sequence('\"{table}\"', '{column}'), " +
                                $"COALESCE((SELECT MAX(\"{column}\") FROM \"{table}\"), 0) + 1, false)");
            }
        }
    }
}
