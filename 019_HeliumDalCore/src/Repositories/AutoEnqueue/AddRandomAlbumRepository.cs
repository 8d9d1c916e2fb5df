/*
 * Picks one random album other than the one holding the current track and returns the detail IDs
 * of all its tracks, for the AddRandomAlbum auto-enqueue mode. AquireTracks runs on a thread-pool
 * task. It looks up the current track's album and builds either the plain all-albums query or a
 * filtered one. It then reads the candidate album IDs with the current album dropped, picks one at
 * random and reads that album's track IDs. The two reader queries each open and dispose their own
 * connection through the base repository.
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
    public class AddRandomAlbumRepository : RepositoryBase, IAutoEnqueueProvider
    {
        private readonly IDatabaseHelpers _helpers;
        private readonly IQueryEngine _queryEngine;

        public AddRandomAlbumRepository(IConnection connection,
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


        /// <summary>
        /// Identifies this provider by its AutoEnqueueModes value so it can be selected by mode.
        /// </summary>
        public AutoEnqueueModes Key
        {
            get { return AutoEnqueueModes.AddRandomAlbum; }
        }

        /// <summary>
        /// Returns an empty sequence when no other album qualifies, including when the filter
        /// matches only tracks of the current album.
        /// </summary>
        public async Task<IEnumerable<int>> AquireTracks(IAutoEnqueueSettings settings,
                                                         int currentId,
                                                         int userId,
                                                         AdvancedSearchFieldHolder filter,
                                                         HashSet<int> filteredTracks = null)
        {
            var detailIds = new List<int>();

            // The synchronous database work runs on a thread-pool task so the caller can await it;
            // detailIds is captured by the lambda and replaced inside it.
            await Task.Run(() =>
            {
                var currentalabumid = InternalGetAlbumIdFromDetail(currentId);

                var sql = AddRandomAlbumSqlRepository.GetAllAlbumIds();

                // With a filter, the base query text is used only together with the filter to
                // derive the FROM clause, and the final WHERE holds just the filter expression;
                // DISTINCT keeps each album ID once however many joined rows match it.
                if (filter != null)
                {
                    var filterstring = _queryEngine.HolderToQuery(filter);

                    var filterfrom = FromGenerator.GenerateFromExpression(filterstring + sql, "");

                    var albumSqlBuilder = new StringBuilder();

                    albumSqlBuilder.AppendLine("SELECT DISTINCT tblalbums.Album_ID");
                    albumSqlBuilder.AppendLine("FROM");
                    albumSqlBuilder.AppendLine(filterfrom);
                    albumSqlBuilder.AppendLine("WHERE");
                    albumSqlBuilder.AppendLine(filterstring);

                    sql = albumSqlBuilder.ToString();
                }

                // The current album is excluded so that a different album gets enqueued.
                var albums = InternalGetAlbumsFromSql(sql, currentalabumid);

                var randalbumId = -1;

                var randomNumbGen = new Random(System.Environment.TickCount);

                // Random.Next(n) returns 0 to n-1, and 0 when n is 0. With albums = [4, 9, 12],
                // randnum is 0, 1 or 2. An empty list gives 0, which fails the range check and
                // leaves randalbumId at -1, so no tracks are returned.
                var randnum = randomNumbGen.Next(albums.Count);
                if (randnum >= 0 && randnum < albums.Count)
                {
                    randalbumId = albums[randnum];
                }

                if (randalbumId != -1)
                {
                    detailIds = InternalGetDetailIdsForAlbum(randalbumId);
                }
            });

            return detailIds;
        }

        private List<int> InternalGetDetailIdsForAlbum(int albumId)
        {
            var sql = AddRandomAlbumSqlRepository.GetDetailIdsForAlbum();

            var parameters = new List<DatabaseParameter>
                             {
                                 new DatabaseParameter("@albumid", albumId)
                             };

            var detailIds = new List<int>();

            using (var conn = GetConnection)
            {
                using (var reader = ExecuteReader(sql, conn, parameters))
                {
                    while (reader.Read())
                    {
                        detailIds.Add(_helpers.GetDbInt(reader, 0));
                    }

                    return detailIds;
                }
            }
        }

        /// <summary>
        /// Reads the first column of each row as an album ID and skips thisAlbumId; rows keep
        /// reader order, so an ID returned twice would have twice the chance of being picked.
        /// </summary>
        private List<int> InternalGetAlbumsFromSql(string sql, int thisAlbumId)
        {
            var retList = new List<int>();

            using (var conn = GetConnection)
            {
                using (var reader = ExecuteReader(sql, conn))
                {
                    while (reader.Read())
                    {
                        var id = _helpers.GetDbInt(reader, 0);

                        if (id != thisAlbumId)
                        {
                            retList.Add(id);
                        }
                    }

                    return retList;
                }
            }
        }

        private int InternalGetAlbumIdFromDetail(int detailId)
        {
            var sql = AddRandomAlbumSqlRepository.GetAlbumIdFromDetailId();

            var parameters = new List<DatabaseParameter>
                             {
                                 new DatabaseParameter("@detailid", detailId)
                             };

            return ExecuteScalarAsInt(sql, parameters);
        }
    }
}
