/*
 * Auto-enqueue provider that picks tracks from a stored smart playlist. It first checks that the
 * playlist row exists, then reads its JSON definition and asks the smart playlist service to
 * resolve it to detail ids through the query engine. From those ids it draws a random sample
 * without repeats, of at most MaintainAtLeastTracks entries.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Core.Utils;
using Helium.Dal.Core.Abstractions.Interfaces;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Repositories.Base;
using Newtonsoft.Json;

namespace Helium.Dal.Core.Repositories.AutoEnqueue
{
    public class AddFromSmartPlaylistRepository : RepositoryBase, IAutoEnqueueProvider
    {
        #region Private Members

        private IConnection connection;
        private IDatabaseHelpers databaseHelpers;
        private IQueryEngine queryEngine;
        private ISmartPlaylist smartPlaylist;

        #endregion Private Members

        #region Constructor

        /// <summary>
        /// Form that passes only the connection and extended logging to the base repository.
        /// </summary>
        public AddFromSmartPlaylistRepository( IConnection connection,
                                               IDatabaseHelpers databaseHelpers,
                                               IQueryEngine queryEngine,
                                               ISmartPlaylist smartPlaylist,
                                               IExtendedLogging extendedLogging )
            : base( connection, extendedLogging )
        {
            this.connection = connection;
            this.databaseHelpers = databaseHelpers;
            this.queryEngine = queryEngine;
            this.smartPlaylist = smartPlaylist;
        }

        /// <summary>
        /// The AutoEnqueueRepository form: no database helpers.
        /// </summary>
        public AddFromSmartPlaylistRepository( IConnection connection,
                                               IQueryEngine queryEngine,
                                               ISmartPlaylist smartPlaylist,
                                               IExtendedLogging extendedLogging,
                                               IConnectionProps connectionProps,
                                               IImLog log,
                                               IFromGenerator fromGenerator )
            : base( connection, log, extendedLogging, connectionProps, fromGenerator )
        {
            this.connection = connection;
            this.queryEngine = queryEngine;
            this.smartPlaylist = smartPlaylist;
        }

        #endregion Constructor

        #region IAutoEnqueueProvider Members

        /// <summary>
        /// The auto-enqueue mode this provider serves.
        /// </summary>
        public AutoEnqueueModes Key
        {
            get { return AutoEnqueueModes.AddFromSmartPlaylist; }
        }

        #endregion IAutoEnqueueProvider Members

        #region Private Methods

        /// <summary>
        /// True as soon as one row with the id is read; the loop never reads past the first row.
        /// </summary>
        private bool smartPlaylistExists( int id )
        {
            bool res = false;
            String sql = string.Format( "SELECT Name FROM tblSmps WHERE smp_id={0}", id );
            using( DbDataReader reader = ExecuteReader( sql ) )
            {
                while( reader.Read() )
                {
                    res = true;
                    break;
                }
            }
            return res;
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Reads the Definition column as a string and deserializes it from JSON into a
        /// SmartPlaylistContainer.
        /// </summary>
        public SmartPlaylistContainer getSmartPlaylist( int id )
        {
            string sql = string.Format( "SELECT Definition FROM tblSmps WHERE smp_id={0}", id );

            string smartPlaylistString = ExecuteScalarAsString( sql );
            return JsonConvert.DeserializeObject<SmartPlaylistContainer>( smartPlaylistString );
        }

        #endregion Public Methods

        #region IAutoEnqueueProvider Members

        public async Task<IEnumerable<int>> AquireTracks( IAutoEnqueueSettings settings,
                                                          int currentId,
                                                          int userId,
                                                          AdvancedSearchFieldHolder filter,
                                                          HashSet<int> filteredTracks )
        {
            // An id with no tblSmps row yields an empty list before any definition is read.
            if( !smartPlaylistExists( settings.SelectedSmartPlaylist ) )
                return new List<int>();

            SmartPlaylistContainer smp = getSmartPlaylist( settings.SelectedSmartPlaylist );
            // The cast needs the service to return an actual List<int>, otherwise it throws
            // InvalidCastException; the sampling loop below removes entries from that list.
            var detailIds = (List<int>)( await smartPlaylist.GetTracksForSmartPlaylist( smp, queryEngine ) );

            // Seeding with Environment.TickCount gives two instances created in the same tick the
            // same sequence.
            var rnd = new Random( Environment.TickCount );
            var res = new List<int>();
            // Draws without replacement. With 5 ids and MaintainAtLeastTracks 3 you get three
            // distinct ids in random order; with 2 ids you get both; with a limit of 0 or less you
            // get none.
            while( res.Count < settings.MaintainAtLeastTracks && detailIds.Count > 0 )
            {
                int idx = rnd.Next( detailIds.Count );
                res.Add( detailIds[ idx ] );
                detailIds.RemoveAt( idx );
            }

            return res;
        }

        #endregion IAutoEnqueueProvider Members
    }
}
