/*
 * Returns random tracks released in the same year as the current track. AquireTracks runs inside
 * Task.Run. It reads the current track's relyear and collects every other detail id with that
 * relyear, optionally also limited by a filter. It then draws from these ids without repeats until
 * settings.MaintainAtLeastTracks are picked or none are left.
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

    public class AddRandomTracksFromSameYear : RepositoryBase, IAutoEnqueueProvider
    {
        private IConnection connection;
        private IDatabaseHelpers databaseHelpers;
        private IQueryEngine queryEngine;

        public AddRandomTracksFromSameYear(Abstractions.Interfaces.IConnection connection, Abstractions.Interfaces.Dal.IDatabaseHelpers databaseHelpers, IQueryEngine queryEngine, IExtendedLogging extendedLogging)
            : base(connection, extendedLogging)
        {
            this.connection = connection;
            this.databaseHelpers = databaseHelpers;
            this.queryEngine = queryEngine;
        }

        public AutoEnqueueModes Key
        {
            get { return AutoEnqueueModes.AddRandomTracksSameYear; }
        }

        public async Task<IEnumerable<int>> AquireTracks(IAutoEnqueueSettings settings,int currentId,int userId, AdvancedSearchFieldHolder filter, HashSet<int> filteredTracks)
        {
            List<int> res = new List<int>();

            await Task.Run(() =>
            {
                string query = string.Format("SELECT relyear FROM tblDetail WHERE detail_id={0}", currentId);

                // -1 is passed as the fallback when the current track has no row, and the year
                // queries then look for relyear -1.
                int newYear = ExecuteScalarAsInt(query, -1);

                if (filter != null)
                {
                    string where = queryEngine.HolderToQuery(filter);
                    FromGenerator.FromGenerator f = new FromGenerator.FromGenerator(this.Log, false);
                    string from = f.GenerateFrom(where + "SELECT detail_id FROM tblDetail WHERE relyear={0}", string.Empty);

                    StringBuilder q = new StringBuilder();
                    q.AppendLine("SELECT DISTINCT tbldetail.detail_id");
                    q.AppendLine("FROM");
                    q.AppendLine(from);
                    q.AppendLine("WHERE");
                    // The parentheses around the filter keep an OR inside it from escaping the
                    // relyear condition.
                    q.Append("(" + where + ") AND (");
                    q.AppendFormat("tbldetail.relyear={0})", newYear);

                    query = q.ToString();
                }
                else
                    query = string.Format("SELECT detail_id FROM tblDetail WHERE relyear={0}", newYear);
                
                List<int> trackIds = new List<int>();

                using (var reader = ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        int newId = databaseHelpers.GetDbInt(reader,0);

                        // The current track is skipped so it is not re-queued.
                        if (newId != currentId)
                            trackIds.Add(newId );
                    }
                }

                // Each pick removes its id from trackIds. For example, 5 candidates with a setting
                // of 8 return all 5 ids in random order, and 5 candidates with a setting of 2
                // return 2 distinct ids.
                Random rnd = new Random(Environment.TickCount);
                while (res.Count < settings.MaintainAtLeastTracks && trackIds.Count > 0)
                {
                    int index = rnd.Next(trackIds.Count);
                    res.Add(trackIds[index]);
                    trackIds.RemoveAt(index);
                }
            });

            // res is complete only after the awaited task ends.
            return res;
        }
    }
}
