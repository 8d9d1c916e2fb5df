/*
 * Holds the sync journal's table name, the entity and change type strings stored in it, its
 * parameterised insert, and per-engine SQL to probe for the table. EnsureSyncJournalTable ties
 * these together: it runs the probe through a caller-supplied scalar delegate and, only when the
 * count is zero, runs the create DDL and then an index through a caller-supplied non-query
 * delegate. It therefore opens no connection of its own.
 */
using System;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Abstractions.Types;

namespace Helium.Dal.Core.Helpers
{
    /// <summary>
    /// Schema and per-engine SQL for the sync journal.
    /// </summary>
    public static class SyncJournalHelper
    {
        public const string TableName = "tblSyncJournal";

        public const string EntityTypeTrack = "Track";
        public const string ChangeTypeRating = "Rating";
        public const string ChangeTypePlayCount = "PlayCount";
        public const string ChangeTypeBpm = "Bpm";
        public const string ChangeTypeKey = "Key";
        public const string ChangeTypeTags = "Tags";

        public const string EntityTypeSmartPlaylist = "SmartPlaylist";
        public const string ChangeTypeCreated = "Created";

        public static string GetInsertSql()
        {
            // The column order matches the parameter order, and the caller must bind all five
            // @-named parameters before running the statement.
            return "INSERT INTO " + TableName +
                " (EntityType, EntityId, ChangeType, ChangedAtUtc, Origin) " +
                "VALUES (@entitytype, @entityid, @changetype, @changedatutc, @origin)";
        }

        /// <summary>
        /// Per-engine existence probe for the journal table.
        /// </summary>
        public static string GetTableExistsSql(DatabaseTypes databaseType)
        {
            switch (databaseType)
            {
                case DatabaseTypes.SQLServer:
                    return "SELECT COUNT(1) FROM sys.tables WHERE name = '" + TableName + "'";
                case DatabaseTypes.MySQL:
                    return "SELECT COUNT(1) FROM information_schema.tables WHERE table_schema = DATABASE() AND table_name = '" + TableName + "'";
                case DatabaseTypes.PostgreSQL:
                    // Compares against the lower-cased name, matching how PostgreSQL folds
                    // unquoted identifiers to lower case.
                    return "SELECT COUNT(1) FROM information_schema.tables WHERE table_name = '" + TableName.ToLowerInvariant() + "'";
                default:
                    // Any engine not matched above falls through to the SQLite catalog, where the
                    // name is compared case-insensitively.
                    return "SELECT COUNT(1) FROM sqlite_master WHERE type = 'table' AND name = '" + TableName + "' COLLATE NOCASE";
            }
        }

        /// <summary>
        /// Idempotent ensure-exists: checks for <see cref="TableName"/> on the target engine,
        /// and only creates it (plus its ChangedAtUtc index) if missing.
        /// </summary>
        public static void EnsureSyncJournalTable(DatabaseTypes databaseType, ICreateDatabaseHelper createDatabaseHelper,
            Func<string, int> executeScalarAsInt, Action<string> execNonQuery)
        {
            bool exists = executeScalarAsInt(GetTableExistsSql(databaseType)) > 0;
            if (exists)
            {
                return;
            }

            // The engine is assigned to the helper before the DDL is requested from it.
            createDatabaseHelper.DatabaseType = databaseType;
            execNonQuery(createDatabaseHelper.GetCreateTblSyncJournal());
            // Runs after the table DDL because the index refers to the new table; when the table
            // already exists, neither statement runs.
            execNonQuery("CREATE INDEX IDX_tblSyncJournal_ChangedAtUtc on tblSyncJournal(ChangedAtUtc)");
        }
    }
}
