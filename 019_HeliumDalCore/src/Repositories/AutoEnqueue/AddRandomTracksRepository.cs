/*
 * Picks random tracks from the whole library, or from the tracks matching a filter, up to
 * settings.MaintainAtLeastTracks, for the AddRandomTracks mode. No lookup on the current track is
 * needed, because currentId is only excluded from the candidates. The query runs and the random
 * draw happens on a thread-pool task, and the reader opens and disposes its own connection.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Core.Utils;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Repositories.Base;
using Helium.Dal.Core.Repositories.Sql;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using System.Threading.Tasks;

namespace Helium.Dal.Core.Repositories.AutoEnqueue
{
    public class AddRandomTracksRepository : RepositoryBase, IAutoEnqueueProvider
    {
        private readonly IDatabaseHelpers _helpers;
        private readonly IQueryEngine _queryEngine;

        public AddRandomTracksRepository(IConnection connection,
                                          IDatabaseHelpers databaseHelpers,
                                          IQueryEngine queryEngine,
                                          IExtendedLogging extendedLogging,
                                          IConnectionProps connectionProps,
                                          IImLog log,
                                          IFromGenerator fromGenerator) : base(connection, log, extendedLogging, connectionProps, fromGenerator)

        {
            _helpers = databaseHelpers;
            _queryEngine = queryEngine;
        }


        public AutoEnqueueModes Key
        {
            get { return AutoEnqueueModes.AddRandomTracks; }
        }

        public async Task<IEnumerable<int>> AquireTracks(IAutoEnqueueSettings settings,
                                                         int currentId,
                                                         int userId,
                                                         AdvancedSearchFieldHolder filter,
                                                         HashSet<int> filteredTracks = null)
        {
            var res = new List<int>();

            await Task.Run(() =>
            {
                var sql = AddRandomTracksRepositorySql.GetAllTracks();

                // With a filter, the FROM clause is generated from the detail ID column and the
                // filter text, passed as separate arguments, and the WHERE is the filter alone;
                // DISTINCT keeps each detail ID once when joins repeat it.
                if (filter != null)
                {
                    var filterString = _queryEngine.HolderToQuery(filter);

                    var filterFrom = FromGenerator.GenerateFromExpression("tblDetail.detail_id ", filterString);

                    var sqlBuilder = new StringBuilder();

                    sqlBuilder.AppendLine("SELECT DISTINCT tblDetail.Detail_ID");
                    sqlBuilder.AppendLine("FROM");
                    sqlBuilder.AppendLine(filterFrom);
                    sqlBuilder.AppendLine("WHERE");
                    sqlBuilder.AppendLine(filterString);

                    sql = sqlBuilder.ToString();
                }

                // All candidate IDs are loaded into memory before the draw, so this list grows
                // with the number of matching tracks.
                var tracks = GetTracksFromSql(sql, currentId);

                var rand = new Random(System.Environment.TickCount);

                // Draws without replacement; with 1000 candidates and MaintainAtLeastTracks 10,
                // ten distinct positions are removed one by one and 990 stay unused.
                while (res.Count < settings.MaintainAtLeastTracks && tracks.Count > 0)
                {
                    var result = rand.Next(tracks.Count);

                    res.Add(tracks[result]);

                    tracks.RemoveAt(result);
                }
            });

            return res;
        }

        /// <summary>
        /// Reads detail IDs from the first column of the given query and skips currentId.
        /// </summary>
        private List<int> GetTracksFromSql(string sql, int currentId)
        {
            var retList = new List<int>();

            using (var conn = GetConnection)
            {
                using (var reader = ExecuteReader(sql, conn))
                {

                    while (reader.Read())
                    {
                        var id = _helpers.GetDbInt(reader, 0);

                        if (id != currentId)
                        {
                            retList.Add(id);
                        }
                    }

                    return retList;
                }
            }
        }
    }
}
