/*
 * Picks random tracks that share a genre with the current track, for the
 * AddRandomTracksFromSameGenre mode. It prefers candidates whose genres all lie within the current
 * track's genres. AquireTracks runs on a thread-pool task. It reads the seed track's genre IDs and
 * queries tracks in any of those genres, optionally filtered. It then loads every candidate's
 * genre set in one IN query, splits the candidates into pure and fallback lists and passes both to
 * SelectPrioritized. Each database read opens and disposes its own connection.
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
    public class AddRandomTracksFromSameGenre : RepositoryBase, IAutoEnqueueProvider
    {
        private readonly IDatabaseHelpers _helpers;
        private readonly IQueryEngine _queryEngine;

        public AddRandomTracksFromSameGenre(IConnection connection,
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
            get { return AutoEnqueueModes.AddRandomTracksFromSameGenre; }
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
                var genreIds = GetGenresForTrack(currentId);

                // A track with no genres gives nothing to match, so an empty result is returned
                // before any candidate query runs.
                if (genreIds.Count == 0)
                    return;

                // Genre IDs are joined as a comma list, so [3, 7] becomes "3,7"; the same list is
                // reused in the base and the filtered query.
                var inClause = string.Join(",", genreIds);

                var sql = AddRandomTracksFromSameGenreSql.GetTracksForGenre(inClause);

                // In the filtered form the filter is parenthesised and ANDed with the genre IN
                // condition, so a track must pass the filter and carry at least one seed genre.
                if (filter != null)
                {
                    var filterString = _queryEngine.HolderToQuery(filter);

                    var filterFrom = FromGenerator.GenerateFromExpression(filterString + sql, "");

                    var genreSqlBuilder = new StringBuilder();

                    genreSqlBuilder.AppendLine("SELECT DISTINCT tbldetail.detail_id");
                    genreSqlBuilder.AppendLine("FROM");
                    genreSqlBuilder.AppendLine(filterFrom);
                    genreSqlBuilder.AppendLine("WHERE");
                    genreSqlBuilder.Append("(" + filterString + ") AND (");
                    genreSqlBuilder.AppendFormat("tblGenre_x_detail.genre_id IN ({0}))", inClause);

                    sql = genreSqlBuilder.ToString();
                }

                var candidates = GetTracksFromQuery(sql, currentId);

                var seedGenres = new HashSet<int>(genreIds);
                // One query fetches the genres of all candidates at once rather than one query per
                // track.
                var allGenreMap = GetGenresForTracks(candidates);

                // Rank candidates: pure matches (all their genres are a subset of the seed's) first,
                // fallback matches after.
                var pureMatches = new List<int>();
                var fallbackMatches = new List<int>();

                foreach (var trackId in candidates)
                {
                    // With seed genres {3, 7}, a candidate tagged {7} is pure and one tagged {3,
                    // 9} is a fallback; a candidate missing from the map also falls back because
                    // TryGetValue fails.
                    if (allGenreMap.TryGetValue(trackId, out var trackGenres) && trackGenres.IsSubsetOf(seedGenres))
                        pureMatches.Add(trackId);
                    else
                        fallbackMatches.Add(trackId);
                }

                var rand = new Random(System.Environment.TickCount);

                res.AddRange(SelectPrioritized(pureMatches, fallbackMatches, settings.MaintainAtLeastTracks, rand));
            });

            return res;
        }

        /// <summary>
        /// Fills up to count IDs by drawing randomly without replacement, first from pureMatches
        /// and only then from fallbackMatches. Drawn entries are removed from both lists, so
        /// callers must not reuse them. For example, pure [10, 11], fallback [20, 21, 22] and count
        /// 3 return 10 and 11 in random order, then one of 20, 21 or 22. A count of zero or less
        /// returns an empty list, and the Random is supplied by the caller.
        /// </summary>
        internal static List<int> SelectPrioritized(List<int> pureMatches, List<int> fallbackMatches, int count, Random rnd)
        {
            var res = new List<int>();

            void PickFrom(List<int> pool)
            {
                while (res.Count < count && pool.Count > 0)
                {
                    var result = rnd.Next(pool.Count);

                    res.Add(pool[result]);

                    pool.RemoveAt(result);
                }
            }

            PickFrom(pureMatches);
            PickFrom(fallbackMatches);

            return res;
        }

        /// <summary>
        /// Reads detail IDs from the first column and skips currentId.
        /// </summary>
        private List<int> GetTracksFromQuery(string sql, int currentId)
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

        /// <summary>
        /// Builds a map from detail ID to its set of genre IDs from rows of (detail ID, genre ID);
        /// an empty input returns an empty map without querying. Repeated rows collapse because the
        /// sets ignore duplicates, and tracks with no genre rows get no entry.
        /// </summary>
        private Dictionary<int, HashSet<int>> GetGenresForTracks(List<int> detailIds)
        {
            var resultMap = new Dictionary<int, HashSet<int>>();

            if (detailIds.Count == 0)
                return resultMap;

            var inClause = string.Join(",", detailIds);

            var sql = AddRandomTracksFromSameGenreSql.GetGenresForTracks(inClause);

            using (var conn = GetConnection)
            {
                using (var reader = ExecuteReader(sql, conn))
                {
                    while (reader.Read())
                    {
                        var trackId = _helpers.GetDbInt(reader, 0);
                        var genreId = _helpers.GetDbInt(reader, 1);

                        if (!resultMap.TryGetValue(trackId, out var genres))
                        {
                            genres = new HashSet<int>();
                            resultMap[trackId] = genres;
                        }

                        genres.Add(genreId);
                    }

                    return resultMap;
                }
            }
        }

        private List<int> GetGenresForTrack(int detailId)
        {
            var sql = AddRandomTracksFromSameGenreSql.GetGenreForTrack();

            var parameters = new List<DatabaseParameter>
                             {
                                 new DatabaseParameter("@detailid", detailId)
                             };

            var retList = new List<int>();

            using (var conn = GetConnection)
            {
                using (var reader = ExecuteReader(sql, conn, parameters))
                {
                    while (reader.Read())
                    {
                        retList.Add(_helpers.GetDbInt(reader, 0));
                    }

                    return retList;
                }
            }
        }
    }
}
