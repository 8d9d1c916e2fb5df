/*
 * Picks one album at random, other than the current track's album, and returns the detail ids of
 * all its tracks. AquireTracks does all its database work inside one Task.Run. It first reads the
 * current track's album, then lists candidate album ids, either all albums or those matched by the
 * optional filter. It leaves out the current album, draws one index, and reads that album's
 * tracks.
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
    public class AddRandomAlbumRepository : RepositoryBase, IAutoEnqueueProvider
    {
        private IConnection connection;
        private IDatabaseHelpers databaseHelpers;
        private IQueryEngine queryEngine;

        public AddRandomAlbumRepository(Abstractions.Interfaces.IConnection connection, Abstractions.Interfaces.Dal.IDatabaseHelpers databaseHelpers, IQueryEngine queryEngine, IExtendedLogging extendedLogging)
            : base(connection, extendedLogging)
        {
            this.connection = connection;
            this.databaseHelpers = databaseHelpers;
            this.queryEngine = queryEngine;
        }

        public AutoEnqueueModes Key
        {
            get { return AutoEnqueueModes.AddRandomAlbum; }
        }

        /// <summary>
        /// The result is empty when no album is left after the current one is excluded, or when the
        /// drawn album has no rows in tblDetail.
        /// </summary>
        public async Task<IEnumerable<int>> AquireTracks(IAutoEnqueueSettings settings, int currentId, int userId, AdvancedSearchFieldHolder filter, HashSet<int> filteredTracks)
        {
            List<int> detailIds = new List<int>();

            await Task.Run(() =>
            {
                // Acquire album id

                string query = string.Format("SELECT album_id FROM tblDetail WHERE detail_id={0}", currentId);

                // -1 is passed as the fallback value, and the loop below compares candidates
                // against this result.
                int albumId = ExecuteScalarAsInt(query, -1);

                if (filter != null)
                {
                    string where = queryEngine.HolderToQuery(filter);
                    FromGenerator.FromGenerator f = new FromGenerator.FromGenerator(this.Log, false);
                    // GenerateFrom is given the filter's where text followed by the unfiltered
                    // album query, and the FROM clause it returns is then paired with that same
                    // where text.
                    string from = f.GenerateFrom(where + "SELECT DISTINCT album_id FROM tblAlbums", string.Empty);

                    StringBuilder q = new StringBuilder();
                    q.AppendLine("SELECT DISTINCT tblalbums.album_id");
                    q.AppendLine("FROM");
                    q.AppendLine(from);
                    q.AppendLine("WHERE");
                    q.AppendLine(where);

                    query = q.ToString();
                }
                else
                    query = "SELECT DISTINCT album_id FROM tblAlbums";

                List<int> albumIds = new List<int>();

                using (var reader = ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        int tempAlbumId = databaseHelpers.GetDbInt(reader, 0);

                        // Leaving out the current album makes sure the pick differs from what is
                        // already playing; every id is kept when albumId is -1 and no album has
                        // that id.
                        if (tempAlbumId != albumId)
                            albumIds.Add(tempAlbumId);
                    }
                }

                // album id
                int rndAlbumId = -1;

                // The generator is seeded from Environment.TickCount. With 3 candidates Next(3)
                // yields 0, 1 or 2. With none, Next(0) yields 0, which fails the bounds check, so
                // rndAlbumId stays -1.
                Random rnd = new Random(Environment.TickCount);
                int index = rnd.Next(albumIds.Count);
                if (index >= 0 && index < albumIds.Count)
                {
                    rndAlbumId = albumIds[index];
                }

                // -1 marks that no album could be drawn, so the second query is skipped and an
                // empty list is returned.
                if (rndAlbumId != -1)
                {
                    query = string.Format("SELECT detail_id FROM tblDetail WHERE album_id={0}", rndAlbumId);

                    using (var reader = ExecuteReader(query))
                    {
                        while (reader.Read())
                            detailIds.Add(databaseHelpers.GetDbInt(reader, 0));
                    }
                }
            });

            // detailIds is filled inside the lambda and is only complete once the awaited task has
            // finished.
            return detailIds;
        }
    }
}
