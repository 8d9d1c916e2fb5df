/*
 * Returns random tracks from the whole library, or from the part a filter selects. AquireTracks
 * runs inside Task.Run. It reads the candidate detail ids and drops the current track. It then
 * draws indexes from a tick-count-seeded Random, removing each pick, until
 * settings.MaintainAtLeastTracks ids are gathered or the candidates are used up.
 */
using FromGenerator;
using Helium.Abstractions;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Abstractions.Interfaces.Dal;
using Helium.Dal.Core.Repositories.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Helium.Dal.Core.Repositories
{
    public class AddRandomTracksRepository : RepositoryBase, IAutoEnqueueProvider
    {
        private IConnection connection;
        private IDatabaseHelpers databaseHelpers;
        private IQueryEngine queryEngine;

        public AddRandomTracksRepository(Abstractions.Interfaces.IConnection connection, Abstractions.Interfaces.Dal.IDatabaseHelpers databaseHelpers, IQueryEngine queryEngine, IExtendedLogging extendedLogging)
            : base(connection, extendedLogging)
        {
            this.connection = connection;
            this.databaseHelpers = databaseHelpers;
            this.queryEngine = queryEngine;
        }

        public AutoEnqueueModes Key
        {
            get { return AutoEnqueueModes.AddRandomTracks; }
        }

        public async Task<IEnumerable<int>> AquireTracks(IAutoEnqueueSettings settings,int currentId,int userId, AdvancedSearchFieldHolder filter, HashSet<int> filteredTracks)
        {
            List<int> res = new List<int>();

            await Task.Run(() =>
            {
                // This provider has no reference value to look up first, so the query is built
                // straight from the filter.
                string query = string.Empty;

                if (filter != null)
                {
                    string where = queryEngine.HolderToQuery(filter);

                    FromGenerator.FromGenerator f = new FromGenerator.FromGenerator(this.Log, false);
                    // The generated FROM clause is paired with the same where text, and the SELECT
                    // DISTINCT collapses rows repeated by joins into one id each.
                    string from = f.GenerateFrom(where + "SELECT detail_id FROM tblDetail",string.Empty);

                    StringBuilder q = new StringBuilder();
                    q.AppendLine("SELECT DISTINCT tbldetail.detail_id");
                    q.AppendLine("FROM");
                    q.AppendLine(from);
                    q.AppendLine("WHERE");
                    q.AppendLine(where);

                    query = q.ToString();
                }
                else
                  query = "SELECT detail_id FROM tblDetail";

                List<int> trackIds = new List<int>();

                using (var reader = ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        int newId = databaseHelpers.GetDbInt(reader,0);

                        // The current track is dropped so the result never repeats what is
                        // playing.
                        if (newId != currentId)
                            trackIds.Add(newId);
                    }
                }

                Random rnd = new Random(Environment.TickCount);

                // With 100 candidates and MaintainAtLeastTracks 4, four distinct ids come back in
                // draw order. An empty candidate list or a setting of 0 or below yields an empty
                // result.
                while (res.Count < settings.MaintainAtLeastTracks && trackIds.Count > 0)
                {
                    int index = rnd.Next(trackIds.Count);
                    res.Add(trackIds[index]);
                    trackIds.RemoveAt(index);
                }
            });

            return res;
        }
    }
}
