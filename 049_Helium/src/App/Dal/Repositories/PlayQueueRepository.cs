/*
 * Stores and loads the active user's play queue using SQL that PlayQueueSqlRepository builds for
 * the current database type. The queue row is found by the active user id. Its entries are keyed
 * by the play queue id in HeliumGlobal.Instance, so that id must be set before entries are read,
 * cleared or saved. Saving clears the old entries, checks that the count is zero, then inserts the
 * tracks in order inside one transaction on one connection. Errors while clearing, counting or
 * inserting a single entry are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Helium.App.Dal.Interfaces;
using Helium.App.Dal.Repositories.Sql;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.Core.Utils;
using Helium.Dal.Core;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Repositories.Base;
using Helium.Abstractions.Types;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;

namespace Helium.App.Dal.Repositories
{
    public class PlayQueueRepository : RepositoryBase, IPlayQueueDal
    {
        #region Constructor

        public PlayQueueRepository(
            IConnection connection,
            IImLog log,
            IExtendedLogging extendedLogging,
            IConnectionProps connectionProps,
            IFromGenerator fromGenerator
        ) : base(
            connection,
            log,
            extendedLogging,
            connectionProps,
            fromGenerator
        )
        { }

        #endregion

        /// <summary>
        /// Reads the entries of the queue whose id is in HeliumGlobal.Instance.PlayQueueId, one
        /// item per row in the order the reader returns them. Column 0 becomes the item id. Column
        /// 1 is the manual flag, and only the value 1 sets Manual to true.
        /// </summary>
        public async Task<List<PlayQueueItem>> GetPlayQueueAsync()
        {
            string sql = PlayQueueSqlRepository.GetPlaylistDetailIds(Connection.DatabaseType);

            List<DatabaseParameter> dbParams = new List<DatabaseParameter>() {
                new DatabaseParameter("@plsid", HeliumGlobal.Instance.PlayQueueId, 0)
            };

            List<PlayQueueItem> res = new List<PlayQueueItem>();

            using (var con = GetConnection)
            await using (var reader = await ExecuteReaderAsync(sql, con, dbParams, null))
            {
                while (await reader.ReadAsync())
                {
                    var item = new PlayQueueItem();

                    int id = await DbHelpers.GetDbIntAsync(reader, 0, -1);
                    bool manual = await DbHelpers.GetDbIntAsync(reader, 1, -1) == 1;

                    item.Id = id;
                    item.Manual = manual;

                    res.Add(item);
                }
            }

            return res;
        }

        /// <summary>
        /// Returns -1 when no row comes back or every value is null. If several rows return, the
        /// last non-null value wins.
        /// </summary>
        public async Task<int> GetPlayQueueIdAsync()
        {
            string sql = PlayQueueSqlRepository.GetPlayQueueId(Connection.DatabaseType);

            List<DatabaseParameter> dbParams = new List<DatabaseParameter>() {
                new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId, 0)
            };

            int res = -1;

            using(var con = GetConnection)
            await using (var reader = await ExecuteReaderAsync(sql, con, dbParams, null))
            {
                while(await reader.ReadAsync())
                {
                    // The null check keeps res at -1 instead of taking whatever value the helper
                    // returns for a null.
                    if (!reader.IsDBNull(0)) res = await DbHelpers.GetDbIntAsync(reader, 0, -1);
                }
            }

            return res;
        }

        /// <summary>
        /// Inserts a new queue row for the active user with a fixed name and comment. The new id is
        /// not returned and HeliumGlobal.Instance.PlayQueueId is not changed here.
        /// </summary>
        public void CreatePlayQueue()
        {
            string sql = PlayQueueSqlRepository.CreatePlayQueue(Connection.DatabaseType);

            List<DatabaseParameter> dbParams = new List<DatabaseParameter>() {
                new DatabaseParameter("@name", "Now playing", 0),
                new DatabaseParameter("@comment", "Default PlayQueue", 0),
                new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId, 0)
            };

            ExecNonQueryUsingNewConnection(sql, dbParams);
        }

        /// <summary>
        /// Returns false instead of throwing, so SavePlayQueue skips the whole save when the old
        /// entries could not be deleted.
        /// </summary>
        private bool ClearPlayQueue()
        {
            try
            {
                string sql = PlayQueueSqlRepository.ClearPlayQueue(Connection.DatabaseType);

                List<DatabaseParameter> dbParams = new List<DatabaseParameter>() {
                    new DatabaseParameter("@plsid", HeliumGlobal.Instance.PlayQueueId, 0)
                };

                ExecNonQueryUsingNewConnection(sql, dbParams);
                return true;
            }
            catch (Exception ex)
            {
                Log.Warning("Error clearing PQ: " +  ex.Message + ", st: " + ex.StackTrace);
            }

            return false;
        }

        public void SavePlayQueue(List<HeliumTrack> tracks)
        {
            Log.Info($"SavePlayQueue(1): {tracks.Count}");

            if(ClearPlayQueue())
            {
                // A leftover entry aborts the save. So does the -1 that InternalGetPlayQueueCount
                // returns on error, because it is also non-zero.
                if (InternalGetPlayQueueCount() != 0) 
                {
                    Log.Warning("Playlist is NOT empty, aborting");
                    return;
                }

                if (HeliumGlobal.Instance.PlayQueueId <= 0)
                {
                    Log.Warning($"SavePlayQueue: PlayQueueId is invalid ({HeliumGlobal.Instance.PlayQueueId}), aborting");
                    return;
                }

                // idx is the order id and only advances after a successful insert, so order ids
                // stay contiguous. For example, if the second of three tracks has no DetailId, the
                // first and third get 0 and 1.
                int idx = 0;

                DeactivateLog = true;
                string sql = PlayQueueSqlRepository.GetInsertPlayQueueEntry(Connection.DatabaseType);

                using (var con = GetConnection)
                using (IDbTransaction transaction = DbTransactionHelper.BeginTransactionCompat(con.DatabaseConnection))
                {
                    foreach (var t in tracks)
                    {
                        if (t.DetailId <= 0)
                        {
                            Log.Debug("SavePlayQueue: skipping track '" + t.Title + "' — no DetailId");
                            continue;
                        }

                        var dbParams = new List<DatabaseParameter>() {
                            new DatabaseParameter("@plsid", HeliumGlobal.Instance.PlayQueueId, 0),
                            new DatabaseParameter("@detailid", t.DetailId, 0),
                            new DatabaseParameter("@orderid", idx, 0),
                            new DatabaseParameter("@manual", t.ManuallyEnqueued ? 1 : 0, 0)
                        };

                        try
                        {
                            // Every insert shares the one connection and transaction, so nothing
                            // is visible until the commit below.
                            ExecuteNonQueryUsingSpecificCon(sql, con.DatabaseConnection, dbParams, transaction, false);
                            idx++;
                        }
                        catch (Exception ex) 
                        {
                            Log.Warning("Error adding item to PQ: " + ex.Message);
                        }
                    }

                    // The commit runs even when every track was skipped, leaving an empty queue
                    // because the clear has already been applied.
                    transaction.Commit();
                }

                DeactivateLog = false;
                Log.Info("SavePlayQueue(3):");
            }
            else
            {
                Log.Info("SavePlayQueue(4):");
            }
        }

        /// <summary>
        /// Returns -1 when the query throws, which callers must treat as "unknown", not as "empty".
        /// </summary>
        private int InternalGetPlayQueueCount()
        {
            try
            {
                string sql = PlayQueueSqlRepository.GetPlayQueueCount(Connection.DatabaseType);

                List<DatabaseParameter> dbParams = new List<DatabaseParameter>() {
                    new DatabaseParameter("@plsid", HeliumGlobal.Instance.PlayQueueId, 0)
                };

                return ExecuteScalarAsInt(sql, dbParams);
            }
            catch (Exception ex)
            {
                Log.Warning("Error getting PQ count: " + ex.Message);
            }

            return -1;
        }
    }
}
