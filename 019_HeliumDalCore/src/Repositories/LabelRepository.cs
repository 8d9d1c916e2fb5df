/*
 * Keeps an in-memory list of label id and name pairs, loaded from tblLabels when the repository is
 * constructed, and resolves names to ids against it case-insensitively. A lookup that misses
 * inserts a new row through CreateLabel, reads the new id back and appends the pair, so later
 * lookups for that name find it in memory. RemoveOrphanedLabels deletes labels that no
 * tblLabels_x_Detail row refers to and drops them from the list as well. Rows written to tblLabels
 * by other code reach the list only through Populate or AddToCache.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Helium.Abstractions;
using Helium.Abstractions.Interfaces;
using Helium.Dal.Core.Abstractions.Interfaces;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Repositories.Base;
using Helium.Dal.Core.Sql;

namespace Helium.Dal.Core.Repositories
{
    public partial class LabelRepository : RepositoryBase, ILabelRepository, Helium.Abstractions.Interfaces.Dal.ILabelRepository
    {
        private readonly IDatabaseHelpers _databaseHelpers;
        /// <summary>
        /// The left join keeps every label, and a label with no link row gets a NULL t2.Label_ID,
        /// so the WHERE clause selects exactly the labels that no detail uses.
        /// </summary>
        public const string SQL_GET_ORPHANED_LABELS = "SELECT t1.Label_ID FROM tblLabels t1 LEFT JOIN tblLabels_x_Detail t2 ON t2.Label_ID = t1.Label_ID WHERE t2.Label_ID IS NULL";
        /// <summary>
        /// {0} is filled by string.Format with an integer id, so no quoting is applied.
        /// </summary>
        public const string SQL_DELETE_LABEL = "DELETE FROM tblLabels WHERE Label_ID={0}";

        public LabelRepository(IConnection connection, IImLog log, IDatabaseHelpers databaseHelpers, IExtendedLogging extendedLogging) : base(connection, log, extendedLogging)
        {
            _databaseHelpers = databaseHelpers;
            // The cache is loaded during construction, so a new repository can resolve names
            // straight away.
            Populate();
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this list already exists when the
        /// constructor calls Populate.
        /// </summary>
        private readonly List<LabelCacheItem> labelCacheItems = new List<LabelCacheItem>();

        public void Populate()
        {
            // Clearing first makes a repeated call replace the entries rather than duplicate them.
            labelCacheItems.Clear();
            var sql = "SELECT Label_ID, LabelName FROM tblLabels";
            using (var connection = GetConnection)
            using (var reader = ExecuteReader(sql, connection))
            {
                while (reader.Read())
                {
                    var item = new LabelCacheItem()
                    {
                        LabelId = GetDbInteger(reader, 0, 0, -1),
                        Label = GetDbString(reader, 1, "")
                    };
                    labelCacheItems.Add(item);
                }
            }
            IsPopulated = true;
        }

        /// <summary>
        /// Appends without a duplicate check; lookups scan in order, so the earliest entry for a
        /// name wins.
        /// </summary>
        public void AddToCache(string label, int id)
        {
            var labelCache = new LabelCacheItem()
            {
                Label = label,
                LabelId = id
            };
            labelCacheItems.Add(labelCache);
        }

        /// <summary>
        /// Matching ignores case, so a cached "Inbox" is returned for "INBOX". On a miss, the label
        /// is inserted and cached, so a second call for the same name does not insert again.
        /// </summary>
        public int GetLabelId(string label)
        {
            foreach (var labelCacheItem in labelCacheItems.AsReadOnly())
            {
                if (string.Equals(labelCacheItem.Label, label, StringComparison.InvariantCultureIgnoreCase)) return labelCacheItem.LabelId;
            }
            var labelId = CreateLabel(label);
            AddToCache(label, labelId);
            return labelId;
        }

        /// <summary>
        /// Same scan as GetLabelId but never writes to the database; -1 means the name is not
        /// cached.
        /// </summary>
        public int GetLabelIdCacheOnly(string label)
        {
            foreach (var labelCacheItem in labelCacheItems)
            {
                if (string.Equals(labelCacheItem.Label, label, StringComparison.InvariantCultureIgnoreCase)) return labelCacheItem.LabelId;
            }
            return -1;
        }

        /// <summary>
        /// Builds a new list on each read, so callers can change it without affecting the cache;
        /// the order follows the cache.
        /// </summary>
        public List<string> GetLabelList
        {
            get
            {
                var list = new List<string>();
                foreach (var labelCacheItem in labelCacheItems)
                {
                    list.Add(labelCacheItem.Label);
                }
                return list;
            }
        }

        public int CreateLabel(string label)
        {
            // The label goes through QuotedArg before it is formatted into the SQL text.
            var executeSql = string.Format(AddUpdateDatabaseSql.SQL_CREATE_LABEL, _databaseHelpers.QuotedArg(label));
            try
            {
                ExecuteNonQuery(executeSql);
            }
            catch (Exception)
            {
                Log?.Error(@"Unable to create label: *" + label + "*");

                // this should never happen, but incase it does, use "Unknown" instead.
                executeSql = string.Format(AddUpdateDatabaseSql.SQL_CREATE_LABEL, _databaseHelpers.QuotedArg(@"Unknown"));
                ExecuteNonQuery(executeSql);
            }

            // fetch the label id back.
            var labelId = -1; // unknown
            // Other databases look the id up with a query keyed on the label text, and MySQL takes
            // LastInsertMySqlId; if the query returns no row, the result stays -1.
            if (!(Connection.DatabaseType == DatabaseTypes.MySQL))
            {
                executeSql = string.Format(AddUpdateDatabaseSql.SQL_GET_LAST_LABEL_ID_EX, _databaseHelpers.QuotedArg(label));
                using (DbDataReader reader = ExecuteReader(executeSql))
                {
                    if (reader.Read())
                    {
                        labelId = GetDbInteger(reader, 0, 0, -1);
                    }
                }
            }
            else
            {
                labelId = LastInsertMySqlId;
            }

            return labelId;
        }

        public List<int> RemoveOrphanedLabels()
        {
            var removedLabelsId = new List<int>();
            var executeSql = SQL_GET_ORPHANED_LABELS;
            // All ids are read before any delete runs, so the reader is closed before the deletes
            // execute.
            using (DbDataReader reader = ExecuteReader(executeSql))
            {
                while (reader.Read())
                {
                    removedLabelsId.Add(GetDbInteger(reader, 0, 0, -1));
                }
            }

            foreach (var item in removedLabelsId)
            {
                // Removed ids are also taken out of the in-memory cache.
                executeSql = string.Format(SQL_DELETE_LABEL, item);
                ExecuteNonQuery(executeSql);
                labelCacheItems.RemoveAll(c => c.LabelId == item);
            }

            // Returns the deleted ids, or an empty list when no label is orphaned.
            return removedLabelsId;
        }
    }
}
