/*
 * Picks random tracks with the same release year as the current track, up to
 * settings.MaintainAtLeastTracks, for the AddRandomTracksFromSameReleaseYear mode. AquireTracks
 * runs on a thread-pool task. It reads the current track's year and builds the year query or a
 * filtered variant. It then reads the candidates, excluding the current track, and draws from them
 * without replacement.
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
    public class AddRandomTracksFromSameYear : RepositoryBase, IAutoEnqueueProvider
    {
        private readonly IDatabaseHelpers _helpers;
        private readonly IQueryEngine _queryEngine;

        public AddRandomTracksFromSameYear(IConnection connection,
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
            get { return AutoEnqueueModes.AddRandomTracksFromSameReleaseYear; }
        }

        /// <summary>
        /// Returns an empty sequence when no other track shares the year or passes the filter.
        /// </summary>
        public async Task<IEnumerable<int>> AquireTracks(IAutoEnqueueSettings settings,
                                                         int currentId,
                                                         int userId,
                                                         AdvancedSearchFieldHolder filter,
                                                         HashSet<int> filteredTracks = null)
        {
            var res = new List<int>();

            await Task.Run(() =>
            {
                // The year comes from a scalar query and is written into the SQL text as a number
                // in both query forms.
                var year = GetYearForTrack(currentId);

                var sql = AddRandomTracksFromSameYearSql.GetTracksFromYear(year);

                // The filtered form ANDs the parenthesised filter with an equality on
                // tbldetail.relyear; year 1999, for example, adds (tbldetail.relyear=1999).
                if (filter != null)
                {
                    var filterString = _queryEngine.HolderToQuery(filter);

                    var filterFrom = FromGenerator.GenerateFromExpression(filterString + sql, "");

                    var yearSqlBuilder = new StringBuilder();

                    yearSqlBuilder.AppendLine("SELECT DISTINCT tbldetail.detail_id");
                    yearSqlBuilder.AppendLine("FROM");
                    yearSqlBuilder.AppendLine(filterFrom);
                    yearSqlBuilder.AppendLine("WHERE");
                    yearSqlBuilder.Append("(" + filterString + ") AND (");
                    yearSqlBuilder.AppendFormat("tbldetail.relyear={0})", year);

                    sql = yearSqlBuilder.ToString();
                }

                var tracks = GetTracksFromYear(sql, currentId);

                var rand = new Random(System.Environment.TickCount);

                // Draws without replacement until MaintainAtLeastTracks picks are made or the pool
                // runs out; 2 candidates with a setting of 4 return both, in random order.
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
        /// Reads detail IDs from the first column and leaves out currentId so the current track is
        /// not picked again.
        /// </summary>
        private List<int> GetTracksFromYear(string sql, int currentId)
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
                            retList.Add(id);
                    }

                    return retList;
                }
            }
        }

        private int GetYearForTrack(int detailId)
        {
            var sql = AddRandomTracksFromSameYearSql.GetYearForTrack();

            var parameters = new List<DatabaseParameter>
                             {
                                 new DatabaseParameter("@detailid", detailId)
                             };

            return ExecuteScalarAsInt(sql, parameters);
        }
    }
}
