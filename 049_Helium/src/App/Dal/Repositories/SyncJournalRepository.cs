/*
 * Reads the sync journal rows whose ID is above a given value and turns each row into a
 * SyncJournalEntry. The query text comes from SyncJournalSqlRepository, and the last seen ID is
 * bound as a parameter. Rows are read through the base class reader, and the results come back in
 * ascending ID order.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.App.Dal.Interfaces;
using Helium.App.Dal.Repositories.Sql;
using Helium.App.Models.Types;
using Helium.Core.Utils;
using Helium.Dal.Core;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Repositories.Base;
using Helium.Abstractions.Types;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;

namespace Helium.App.Dal.Repositories
{
    public class SyncJournalRepository : RepositoryBase, ISyncJournalDal
    {
        public SyncJournalRepository(IConnection connection, IImLog log, IExtendedLogging extendedLogging,
            IConnectionProps connectionProps, IFromGenerator fromGenerator)
            : base(connection, log, extendedLogging, connectionProps, fromGenerator)
        {
        }

        public async Task<List<SyncJournalEntry>> GetChangesSinceAsync(int lastSeenId)
        {
            var sql = SyncJournalSqlRepository.GetChangesSince();

            var parameters = new List<DatabaseParameter>
            {
                new("@lastseenid", lastSeenId)
            };

            var res = new List<SyncJournalEntry>();

            // The connection is disposed when the method exits, after the finally block has
            // already disposed the reader.
            using var con = GetConnection;

            var reader = await ExecuteReaderAsync(sql, con, parameters);

            try
            {
                while (await reader.ReadAsync())
                {
                    res.Add(new SyncJournalEntry
                    {
                        Id = await DbHelpers.GetDbIntAsync(reader, 0),
                        EntityType = await DbHelpers.GetDbStringAsync(reader, 1),
                        EntityId = await DbHelpers.GetDbIntAsync(reader, 2),
                        ChangeType = await DbHelpers.GetDbStringAsync(reader, 3)
                    });
                }

                // The list is empty when no journal row has an ID above lastSeenId.
                return res;
            }
            finally
            {
                if (reader is not null)
                    await reader.DisposeAsync();
            }
        }
    }
}
