/*
 * Auto-enqueue provider that fills the queue with tracks the similar-tracks service reports for
 * the current track and user, passing the filtered track set along. The lookup and a random
 * sampling without repeats run together on a thread-pool task. At most MaintainAtLeastTracks ids
 * come back, in random order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Core.Utils;
using Helium.Dal.Core.Abstractions.Interfaces;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Repositories.Base;

namespace Helium.Dal.Core.Repositories.AutoEnqueue
{
    public class AddSimilarTracksRepository : RepositoryBase, IAutoEnqueueProvider
    {
        #region Private Members

        private IConnection connection;
        private IDatabaseHelpers databaseHelpers;
        private ISimilarTracks similarTracks;
        private IQueryEngine queryEngine;

        #endregion Private Members

        #region Constructor

        /// <summary>
        /// Form that passes only the connection and extended logging to the base repository.
        /// </summary>
        public AddSimilarTracksRepository( IConnection connection,
                                           IDatabaseHelpers databaseHelpers,
                                           ISimilarTracks similarTracks,
                                           IQueryEngine queryEngine,
                                           IExtendedLogging extendedLogging )
            : base( connection, extendedLogging )
        {
            this.connection = connection;
            this.databaseHelpers = databaseHelpers;
            this.similarTracks = similarTracks;
            this.queryEngine = queryEngine;
        }

        /// <summary>
        /// The AutoEnqueueRepository form: no database helpers or query engine.
        /// </summary>
        public AddSimilarTracksRepository( IConnection connection,
                                           ISimilarTracks similarTracks,
                                           IExtendedLogging extendedLogging,
                                           IConnectionProps connectionProps,
                                           IImLog log,
                                           IFromGenerator fromGenerator )
            : base( connection, log, extendedLogging, connectionProps, fromGenerator )
        {
            this.connection = connection;
            this.similarTracks = similarTracks;
        }

        #endregion Constructor

        #region IAutoEnqueueProvider Members

        /// <summary>
        /// The auto-enqueue mode this provider serves.
        /// </summary>
        public AutoEnqueueModes Key
        {
            get { return AutoEnqueueModes.AddSimilarTracks; }
        }

        public async Task<IEnumerable<int>> AquireTracks( IAutoEnqueueSettings settings,
                                                          int currentId,
                                                          int userId,
                                                          AdvancedSearchFieldHolder filter,
                                                          HashSet<int> filteredTracks )
        {
            var res = new List<int>();
            // The similar-track lookup is synchronous, so it runs on the thread pool; res is
            // filled inside the task and returned only after the await.
            await Task.Run( () =>
            {
                // ToList makes a separate list, so removing picked entries does not touch the
                // sequence the service returned.
                var similarTrackIds = similarTracks.GetSimilarTracks( currentId, userId, filteredTracks ).ToList();

                // Seeding with Environment.TickCount gives two instances created in the same tick
                // the same sequence.
                var rnd = new Random( Environment.TickCount );
                // Picks a random remaining entry and removes it. With 10 similar ids and
                // MaintainAtLeastTracks 4 you get four distinct entries; with fewer ids than the
                // limit you get all of them, shuffled.
                while( res.Count < settings.MaintainAtLeastTracks && similarTrackIds.Count > 0 )
                {
                    int idx = rnd.Next( similarTrackIds.Count );
                    res.Add( similarTrackIds[ idx ] );
                    similarTrackIds.RemoveAt( idx );
                }
            } );

            return res;
        }

        #endregion IAutoEnqueueProvider Members
    }
}
