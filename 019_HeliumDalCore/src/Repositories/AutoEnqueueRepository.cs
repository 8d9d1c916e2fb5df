/*
 * Routes an auto-enqueue request to the provider that matches settings.AutoEnqueueMode. The
 * constructor builds one provider for each of seven modes, all sharing the same connection,
 * helpers, query engine and logging. The similar-tracks and smart-playlist providers also receive
 * their own extra services. AutoEnqueueTracks looks up the provider, picks the filter stored in
 * settings for that mode, awaits the provider and copies its ids into a List.
 */
using FromGenerator;
using Helium.Abstractions;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Repositories.AutoEnqueue;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces.Dal;
using Helium.Dal.Core.Repositories.Base;

namespace Helium.Dal.Core.Repositories
{ 
    public class AutoEnqueueRepository : RepositoryBase, IAutoEnqueue
    {
        private IConnection connection;
        private IDatabaseHelpers databaseHelpers;
        private IQueryEngine queryEngine;
        private ISmartPlaylist smartPlaylist;
        
        /// <summary>
        /// Keyed by mode with exactly one provider per mode; Dictionary.Add throws on a repeated
        /// key, so registering the same mode twice fails at construction.
        /// </summary>
        private readonly Dictionary<AutoEnqueueModes, IAutoEnqueueProvider> providers = 
            new Dictionary<AutoEnqueueModes, IAutoEnqueueProvider>();

        public AutoEnqueueRepository(
            Abstractions.Interfaces.IConnection connection, 
            Abstractions.Interfaces.Dal.IDatabaseHelpers databaseHelpers, 
            ISimilarTracks similarTracks,
            IQueryEngine queryEngine,
            ISmartPlaylist smartPlaylist,
            IExtendedLogging extendedLogging) 
            : base(connection, extendedLogging)
           
        {
          

            this.connection = connection;
            this.databaseHelpers = databaseHelpers;
            this.queryEngine = queryEngine;
            this.smartPlaylist = smartPlaylist;

            // Init Providers
            providers.Add(AutoEnqueueModes.AddRandomTracks,
                new AddRandomTracksRepository(connection,databaseHelpers,queryEngine,extendedLogging));
            // Each provider gets the same connection object as this repository, so all modes query
            // the same database.
            providers.Add(AutoEnqueueModes.AddRandomAlbum,
                new AddRandomAlbumRepository(connection, databaseHelpers, queryEngine, extendedLogging));
            providers.Add(AutoEnqueueModes.AddRandomTracksSameArtist,
                new AddRandomTracksFromSameArtistRepository(connection, databaseHelpers, queryEngine, extendedLogging));
            providers.Add(AutoEnqueueModes.AddRandomTracksSameGenre,
                new AddRandomTracksFromSameGenre(connection, databaseHelpers, queryEngine, extendedLogging));
            providers.Add(AutoEnqueueModes.AddRandomTracksSameYear,
                new AddRandomTracksFromSameYear(connection, databaseHelpers, queryEngine, extendedLogging));
            providers.Add(AutoEnqueueModes.AddSimilarTracks,
                new AddSimilarTracksRepository(connection, databaseHelpers, similarTracks, queryEngine, extendedLogging));
            providers.Add(AutoEnqueueModes.AddFromSmartPlaylist,
                new AddFromSmartPlaylistRepository(connection, databaseHelpers, queryEngine, smartPlaylist, extendedLogging));

        }


        public async Task<List<int>> AutoEnqueueTracks(IAutoEnqueueSettings settings, int currentId, int userId)
        {
            // The indexer throws KeyNotFoundException for a mode that was not registered above.
            IAutoEnqueueProvider provider = providers[settings.AutoEnqueueMode];

            // Modes without a case here, such as AddSimilarTracks and AddFromSmartPlaylist, keep a
            // null filter, and the providers shown then use their unfiltered query.
            AdvancedSearchFieldHolder filter = null;
            switch (settings.AutoEnqueueMode)
            {
                case AutoEnqueueModes.AddRandomAlbum:
                    filter = settings.RandomAlbumsFilter;
                    break;

                case AutoEnqueueModes.AddRandomTracksSameArtist:
                    filter = settings.RandomTracksSameArtistFilter;
                    break;

                case AutoEnqueueModes.AddRandomTracksSameGenre:
                    filter = settings.RandomTracksSameGenreFilter;
                    break;

                case AutoEnqueueModes.AddRandomTracksSameYear:
                    filter =  settings.RandomTracksSameYearFilter;
                    break;

                case AutoEnqueueModes.AddRandomTracks:
                    filter = settings.RandomTracksFilter;
                    break;

            }

            // A new empty HashSet is passed on every call, so nothing carries over from one call
            // to the next through that argument.
            IEnumerable<int> detailIds = await provider.AquireTracks(settings, currentId, userId,filter,new HashSet<int>());

            // ToList copies the provider's sequence into a fresh List for the caller.
            return detailIds.ToList();
        }
    }
}
