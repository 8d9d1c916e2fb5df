/*
 * Selects the track provider for the configured auto-enqueue mode and returns the track ids that
 * provider acquires. The constructor builds one provider for each supported mode and stores it in
 * a dictionary keyed by mode. Every provider gets the same connection, logging and
 * statement-building dependencies. AutoEnqueueTracks looks up the provider for
 * settings.AutoEnqueueMode, picks that mode's filter from the settings, and awaits the provider's
 * AquireTracks. A null settings object, or a mode without a registered provider, returns an empty
 * list without calling any provider.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Core.Utils;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Repositories.Base;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;

namespace Helium.Dal.Core.Repositories.AutoEnqueue;

/// <summary>
///     Repository to handle auto enqueue options for adding tracks to the playing list.
/// </summary>
public class AutoEnqueueRepository : RepositoryBase, IAutoEnqueue
{
    /// <summary>
    ///     A dictionary of registered providers.
    /// </summary>
    private readonly Dictionary<AutoEnqueueModes, IAutoEnqueueProvider> _providers = new();

    /// <summary>
    /// Registers seven providers, one for each mode. Dictionary.Add throws ArgumentException on a
    /// duplicate key, so each mode can appear only once. A mode that is not added here always makes
    /// AutoEnqueueTracks return an empty list. The base class receives the connection, log,
    /// extended logging, connection properties and from-generator, which the providers are also
    /// given.
    /// </summary>
    public AutoEnqueueRepository(
            IConnection connection,
            IDatabaseHelpers databaseHelpers,
            ISimilarTracks similarTracks,
            IQueryEngine queryEngine,
            ISmartPlaylist smartPlaylist,
            IExtendedLogging extendedLogging,
            IConnectionProps connectionProps,
            IImLog log,
            IFromGenerator fromGenerator)

            : base(connection, log, extendedLogging, connectionProps, fromGenerator)
    {
        _providers.Add(AutoEnqueueModes.AddRandomTracks,
                       new AddRandomTracksRepository(connection,
                                                     databaseHelpers,
                                                     queryEngine,
                                                     extendedLogging,
                                                     connectionProps,
                                                     log,
                                                     fromGenerator));

        _providers.Add(AutoEnqueueModes.AddRandomAlbum,
                       new AddRandomAlbumRepository(connection,
                                                    databaseHelpers,
                                                    queryEngine,
                                                    extendedLogging,
                                                    connectionProps,
                                                    log,
                                                    fromGenerator));

        _providers.Add(AutoEnqueueModes.AddRandomTracksFromSameArtist,
                       new AddRandomTracksFromSameArtistRepository(connection,
                                                                   databaseHelpers,
                                                                   queryEngine,
                                                                   extendedLogging,
                                                                   connectionProps,
                                                                   log,
                                                                   fromGenerator));

        _providers.Add(AutoEnqueueModes.AddRandomTracksFromSameGenre,
                       new AddRandomTracksFromSameGenre(connection,
                                                        databaseHelpers,
                                                        queryEngine,
                                                        extendedLogging,
                                                        connectionProps,
                                                        log,
                                                        fromGenerator));

        _providers.Add(AutoEnqueueModes.AddRandomTracksFromSameReleaseYear,
                       new AddRandomTracksFromSameYear(connection,
                                                       databaseHelpers,
                                                       queryEngine,
                                                       extendedLogging,
                                                       connectionProps,
                                                       log,
                                                       fromGenerator));
        
        // The similar-tracks provider gets ISimilarTracks instead of the database helpers and
        // query engine that the random providers use.
        _providers.Add(AutoEnqueueModes.AddSimilarTracks,
                       new AddSimilarTracksRepository(connection,
                                                      similarTracks,
                                                      extendedLogging,
                                                      connectionProps,
                                                      log,
                                                      fromGenerator));

        // The smart-playlist provider gets the query engine and the smart playlist service, but
        // not the database helpers.
        _providers.Add(AutoEnqueueModes.AddFromSmartPlaylist,
                       new AddFromSmartPlaylistRepository(connection,
                                                          queryEngine,
                                                          smartPlaylist,
                                                          extendedLogging,
                                                          connectionProps,
                                                          log,
                                                          fromGenerator));
    }
    
    /// <summary>
    ///     This will check the current tracks queued and generates new tracks to be queued up.
    /// </summary>
    public async Task<List<int>> AutoEnqueueTracks(IAutoEnqueueSettings settings, int currentId, int userId)
    {
        if (settings is null)
        {
            return [];
        }

        // A mode value with no entry in the dictionary returns an empty list here instead of
        // throwing.
        if (!_providers.TryGetValue(settings.AutoEnqueueMode, out var provider))
        {
            return [];
        }

        // Only the five random modes have a filter of their own. For example,
        // AddRandomTracksFromSameGenre passes RandomTracksSameGenreFilter. AddSimilarTracks and
        // AddFromSmartPlaylist fall through to the default arm and pass null as the filter.
        var filter = settings.AutoEnqueueMode switch
        {
            AutoEnqueueModes.AddRandomAlbum               => settings.RandomAlbumsFilter,
            AutoEnqueueModes.AddRandomTracksFromSameArtist => settings.RandomTracksSameArtistFilter,
            AutoEnqueueModes.AddRandomTracksFromSameGenre  => settings.RandomTracksSameGenreFilter,
            AutoEnqueueModes.AddRandomTracksFromSameReleaseYear   => settings.RandomTracksSameYearFilter,
            AutoEnqueueModes.AddRandomTracks               => settings.RandomTracksFilter,
            _                                           => null
        };

        // The provider receives the whole settings object together with the chosen filter, and
        // currentId and userId are passed through unchanged.
        var aquiredTracks = await provider.AquireTracks(settings, currentId, userId, filter);
        
        // ToList copies the provider's sequence into a new list, so the caller always gets a
        // List<int> whatever sequence type the provider returns.
        return aquiredTracks.ToList();
    }
}
