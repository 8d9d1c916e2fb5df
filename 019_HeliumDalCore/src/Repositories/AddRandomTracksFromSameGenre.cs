/*
 * Chooses random track ids that share a genre with the current track, for the auto-enqueue mode
 * this provider is keyed to. It reads the current detail's genre ids, then queries every detail in
 * those genres, narrowed by the advanced-search filter when one is given. It drops the current id
 * and draws the rest at random until the settings' minimum is met or no candidates remain. All
 * database work runs inside one awaited task.
 */
using System;
using System.Collections.Generic;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Dal;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Repositories.Base;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Helium.Dal.Core.Repositories
{
    public class AddRandomTracksFromSameGenre : RepositoryBase, IAutoEnqueueProvider
    {
        private readonly IConnection connection;
        private readonly IDatabaseHelpers databaseHelpers;
        private readonly IQueryEngine queryEngine;

        public AddRandomTracksFromSameGenre(IConnection connection, IDatabaseHelpers databaseHelpers, IQueryEngine queryEngine, IExtendedLogging extendedLogging) :
            base(connection, extendedLogging)
        {
            this.connection = connection;
            this.databaseHelpers = databaseHelpers;
            this.queryEngine = queryEngine;
        }

        /// <summary>
        /// The mode value under which this provider is selected.
        /// </summary>
        public AutoEnqueueModes Key
        {
            get
            {
                return AutoEnqueueModes.AddRandomTracksFromSameGenre;
            }
        }

        public async Task<IEnumerable<int>> AquireTracks(IAutoEnqueueSettings settings, int currentId, int userId, AdvancedSearchFieldHolder filter, HashSet<int> filteredTracks)
        {
            var res = new List<int>();
            // The result list is filled inside the task and returned only after the await
            // completes, so callers never see it half-built.
            await Task.Run((Action)(() =>
            {
                //Get genres for this detail
                var sql = String.Format("SELECT DISTINCT genre_id FROM tblGenre_x_detail WHERE detail_id={0}", currentId);
                var genres = new List<int>();
                using (var r = ExecuteReader(sql))
                {
                    while (r.Read())
                    {
                        genres.Add(databaseHelpers.GetDbInt(r, 0));
                    }
                }

                // A track with no genres gives an empty result, because this return leaves only
                // the lambda.
                if (genres.Count == 0)
                    return;
                
                // For example, genres 3 and 7 become "3,7" for the IN lists below.
                var genreArg = string.Join(",", genres);
                
                if (filter != null) {
                    var whereClause = queryEngine.HolderToQuery(filter);

                    var generator = new FromGenerator.FromGenerator(this.Log, false);

		            // The generator is handed the filter's where clause joined with a genre query,
		            // and its output becomes the FROM section.
		            var from = generator.GenerateFrom(whereClause + String.Format("SELECT tblGenre_x_detail.detail_id FROM tblGenre_x_detail WHERE tblGenre_x_detail.genre_id IN ({0})", genreArg), "");
		            var qBuilderDetailIds = new StringBuilder();
		            qBuilderDetailIds.AppendLine("SELECT DISTINCT tbldetail.detail_id");
		            qBuilderDetailIds.AppendLine("FROM");
		            qBuilderDetailIds.AppendLine(from);
		            qBuilderDetailIds.AppendLine("WHERE");
		            // Filter and genre conditions must both hold for a detail to be listed.
		            qBuilderDetailIds.Append("(" + whereClause + ") AND (");
		            qBuilderDetailIds.AppendFormat("tblGenre_x_detail.genre_id IN ({0}))", genreArg);
		            sql = qBuilderDetailIds.ToString();
                } else {
                    // Without a filter DISTINCT still applies, so a track linked to several of these
                    // genres is listed only once.
                    sql = String.Format("SELECT DISTINCT tblGenre_x_detail.detail_id FROM tblGenre_x_detail WHERE tblGenre_x_detail.genre_id IN ({0})", genreArg);
                }

                var potentialTracks = new List<int>();
                using (var r = ExecuteReader(sql))
                {
                    while (r.Read())
                    {
                        var next = databaseHelpers.GetDbInt(r, 0);
                        // This keeps currentId itself from ever being chosen.
                        if(next != currentId)
                            potentialTracks.Add(next);
                    }
                }
                var random = new Random(Environment.TickCount);
                // Each pick is removed, so no id repeats; with MaintainAtLeastTracks 5 and 3
                // candidates, all 3 come back in random order, and a setting of zero returns
                // nothing.
                while (res.Count < settings.MaintainAtLeastTracks && potentialTracks.Count > 0)
                {
                    var index = random.Next(potentialTracks.Count);
                    res.Add(potentialTracks[index]);
                    potentialTracks.RemoveAt(index);
                }
            }));
            return res;
        }
    }
}
