/*
 * Picks random tracks by the same artist as the current track, up to
 * settings.MaintainAtLeastTracks, for the AddRandomTracksFromSameArtist mode. AquireTracks runs on
 * a thread-pool task. It resolves the current track's artist ID and builds the artist query, or a
 * filtered variant of it. It then loads the candidate detail IDs minus the current track and draws
 * from them without replacement. The candidate read opens and disposes its own connection.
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
    public class AddRandomTracksFromSameArtistRepository : RepositoryBase, IAutoEnqueueProvider
    {
        private readonly IDatabaseHelpers _helpers;
        private readonly IQueryEngine _queryEngine;

        public AddRandomTracksFromSameArtistRepository(IConnection connection,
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
            get { return AutoEnqueueModes.AddRandomTracksFromSameArtist; }
        }

        /// <summary>
        /// The result has at most MaintainAtLeastTracks entries and is empty when no other track
        /// qualifies.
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
                var artisid = GetArtistIdFromDetailId(currentId);

                var sql = AddRandomTracksFromSameArtistSqlRepository.GetTracksFromArtist(artisid);

                // The filtered query wraps the filter in parentheses and ANDs it with the artist
                // match, limited to link rows whose ordernumber is 1; the artist ID is written
                // into the SQL text as a number.
                if (filter != null)
                {
                    var filterstring = _queryEngine.HolderToQuery(filter);

                    var filterfrom = FromGenerator.GenerateFromExpression(filterstring + sql, "");

                    var artistSqlBuilder = new StringBuilder();

                    artistSqlBuilder.AppendLine("SELECT DISTINCT tbldetail.detail_id");
                    artistSqlBuilder.AppendLine("FROM");
                    artistSqlBuilder.AppendLine(filterfrom);
                    artistSqlBuilder.AppendLine("WHERE");
                    artistSqlBuilder.Append("(" + filterstring + ") AND (");
                    artistSqlBuilder.AppendFormat("tblArtist_x_Detail.artist_id={0}) AND (tblArtist_x_Detail.ordernumber=1)", artisid);

                    sql = artistSqlBuilder.ToString();
                }

                var tracks = GetTracksFromArtist(sql, currentId);

                var rand = new Random(System.Environment.TickCount);

                // Draws without replacement, because each pick removes the chosen entry. With 5
                // candidates and MaintainAtLeastTracks 3, the loop runs three times over pools of
                // 5, 4 and 3. A setting of zero or less returns nothing.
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
        /// Reads detail IDs from the first column and drops currentId so the playing track is not
        /// enqueued again.
        /// </summary>
        private List<int> GetTracksFromArtist(string sql, int currentId)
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

        private int GetArtistIdFromDetailId(int detailId)
        {
            var sql = AddRandomTracksFromSameArtistSqlRepository.GetArtistIdFromDetailId();

            var parameters = new List<DatabaseParameter>
                             {
                                 new DatabaseParameter("@detailid", detailId)
                             };


            return ExecuteScalarAsInt(sql, parameters);
        }
    }
}
