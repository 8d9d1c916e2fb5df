/*
 * Returns random tracks by the current track's main artist, meaning the artist stored with
 * ordernumber 1 in tblartist_x_detail. AquireTracks runs inside Task.Run. It resolves that artist
 * and reads every detail id credited to them as main artist, optionally narrowed by a filter. It
 * drops the current track, then draws ids without repeats until settings.MaintainAtLeastTracks ids
 * are picked or the candidates run out.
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
    public class AddRandomTracksFromSameArtistRepository : RepositoryBase, IAutoEnqueueProvider
    {
        private IConnection connection;
        private IDatabaseHelpers databaseHelpers;
        private IQueryEngine queryEngine;

        public AddRandomTracksFromSameArtistRepository(Abstractions.Interfaces.IConnection connection, Abstractions.Interfaces.Dal.IDatabaseHelpers databaseHelpers, IQueryEngine queryEngine, IExtendedLogging extendedLogging)
            : base(connection, extendedLogging)
        {
            this.connection = connection;
            this.databaseHelpers = databaseHelpers;
            this.queryEngine = queryEngine;
        }

        public AutoEnqueueModes Key
        {
            get { return AutoEnqueueModes.AddRandomTracksSameArtist; }
        }

        public async Task<IEnumerable<int>> AquireTracks(IAutoEnqueueSettings settings,int currentId,int userId, AdvancedSearchFieldHolder filter, HashSet<int> filteredTracks)
        {
            List<int> res = new List<int>();

            await Task.Run(() =>
            {
                // Acquire main artist id

                string query = string.Format("SELECT artist_id FROM tblartist_x_detail WHERE detail_id={0} AND ordernumber=1", currentId);

                // Only the ordernumber=1 row counts, so a track where this artist is only a guest
                // is not matched; -1 is passed as the fallback when there is no such row.
                int artistId = ExecuteScalarAsInt(query, -1);

                if (filter != null)
                {
                    string where = queryEngine.HolderToQuery(filter);
                    FromGenerator.FromGenerator f = new FromGenerator.FromGenerator(this.Log, false);
                    string from = f.GenerateFrom(where + "SELECT detail_id FROM tblArtist_x_detail WHERE artist_id={0} AND ordernumber=1", string.Empty);

                    StringBuilder q = new StringBuilder();
                    q.AppendLine("SELECT DISTINCT tbldetail.detail_id");
                    q.AppendLine("FROM");
                    q.AppendLine(from);
                    q.AppendLine("WHERE");
                    // The filter's where text is wrapped in parentheses so that an OR inside it
                    // cannot bypass the artist and ordernumber conditions added after it.
                    q.Append("(" + where + ") AND (");
                    q.AppendFormat("tblArtist_x_detail.artist_id={0}) AND (tblArtist_x_detail.ordernumber=1)", artistId);

                    query = q.ToString();

                }
                else
                {
                    // Without a filter the lookup is the same artist and ordernumber match on the
                    // cross table alone.
                    query = string.Format("SELECT detail_id FROM tblArtist_x_detail WHERE artist_id={0} AND ordernumber=1", artistId);
                }

                List<int> trackIds = new List<int>();

                using (var reader = ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        int newId = databaseHelpers.GetDbInt(reader, 0);

                        // The current track is excluded so it is not queued again right after
                        // itself.
                        if (newId != currentId)
                            trackIds.Add(newId);
                    }
                }

                // Each draw removes the chosen id, so there are no duplicates. With 10 candidates
                // and MaintainAtLeastTracks 3, 3 distinct ids come back. With 2 candidates, both
                // come back. A setting of 0 or below returns nothing.
                Random rnd = new Random(Environment.TickCount);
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
