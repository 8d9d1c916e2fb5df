/*
 * Fills the label cache list from the database and inserts labels missing from it, each insert
 * followed by a read of the new id by name on the same connection and transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Repositories.Sql;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;

namespace Helium.Dal.Core.Repositories
{
    /// <summary>
    /// The members of the current ILabelRepository: lookups and inserts on a caller's connection
    /// (and transaction), with the label name as a parameter.
    /// </summary>
    public partial class LabelRepository
    {
        public bool IsPopulated { get; private set; }

        public async Task PopulateAsync()
        {
            // The list is cleared first and each row is then appended, so duplicate rows in the
            // result are all kept.
            labelCacheItems.Clear();
            await using (var connection = GetConnection)
            await using (var reader = await ExecuteReaderAsync(LabelSqlRepository.GetLabels(), connection))
            {
                while (await reader.ReadAsync())
                {
                    labelCacheItems.Add(new LabelCacheItem
                    {
                        LabelId = GetDbInteger(reader, 0, 0, -1),
                        Label = GetDbString(reader, 1, "")
                    });
                }
            }
            IsPopulated = true;
        }

        /// <summary>
        /// A label missing from the cache is created on con and cached.
        /// </summary>
        public int GetLabelId(string label, IDbConnection con)
        {
            var labelId = GetLabelIdCacheOnly(label);
            // A result of -1 from GetLabelIdCacheOnly is taken as a miss.
            if (labelId != -1)
            {
                return labelId;
            }

            labelId = CreateLabel(label, con);
            AddToCache(label, labelId);
            return labelId;
        }

        /// <summary>
        /// Inserts the label and returns its id, read back by name.
        /// </summary>
        public int CreateLabel(string label, IDbConnection con)
        {
            return InsertLabel(label, con, null);
        }

        public void CreateLabelEx(string label, IDbConnection con, IDbTransaction trans)
        {
            // The id read back is cached as it is, including 0 when the lookup finds no row.
            AddToCache(label, InsertLabel(label, con, trans));
        }

        public async Task CreateLabelExAsync(string label, IConnection con, IDbTransaction trans)
        {
            // The same parameter list binds @labelname for both the insert and the read-back.
            var dbParams = new List<DatabaseParameter> { new DatabaseParameter("@labelname", label) };
            await ExecuteNonQueryUsingSpecificConAsync(LabelSqlRepository.CreateLabel(), con, dbParams, trans);
            AddToCache(label, await ExecuteScalarAsync<int>(LabelSqlRepository.GetLabelIdByName(), con.DatabaseConnection, con.DatabaseType, trans, dbParams));
        }

        private int InsertLabel(string label, IDbConnection con, IDbTransaction trans)
        {
            var dbParams = new List<DatabaseParameter> { new DatabaseParameter("@labelname", label) };
            ExecuteNonQueryUsingSpecificCon(LabelSqlRepository.CreateLabel(), con, dbParams, trans);
            // Reading back on the same con and trans makes a row inserted in an uncommitted
            // transaction visible; the engine type comes from the shared Connection.
            return ExecuteScalar<int>(LabelSqlRepository.GetLabelIdByName(), con, Connection.DatabaseType, trans, dbParams);
        }
    }
}
