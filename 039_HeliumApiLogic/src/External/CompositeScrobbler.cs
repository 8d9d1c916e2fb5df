/*
 * Fans now-playing and scrobble calls out to every wrapped scrobbler, one after another, behind a
 * single ILastFmScrobbler. Both public methods use one loop that logs request failures and
 * timeouts as warnings and then moves on to the next scrobbler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Interfaces;

namespace Helium.Api.Logic.External
{
    public class CompositeScrobbler : ILastFmScrobbler
    {
        private readonly ILastFmScrobbler[] _scrobblers;
        private readonly IImLog _logger;

        public CompositeScrobbler(IEnumerable<ILastFmScrobbler> scrobblers, IImLog logger)
        {
            // Enumerated once into an array, so the set and order of scrobblers are fixed at
            // construction.
            _scrobblers = scrobblers.ToArray();
            _logger = logger;
        }

        public Task NowPlayingAsync(ScrobbleTrack track)
            => RunAllAsync(s => s.NowPlayingAsync(track), "Now Playing");

        public Task ScrobbleAsync(ScrobbleTrack track)
            => RunAllAsync(s => s.ScrobbleAsync(track), "Scrobble");

        private async Task RunAllAsync(Func<ILastFmScrobbler, Task> action, string actionName)
        {
            foreach (var scrobbler in _scrobblers)
            {
                try
                {
                    // Each call is awaited before the next starts; exceptions other than the two
                    // caught here propagate and skip the remaining scrobblers.
                    await action(scrobbler);
                }
                catch (HttpRequestException ex)
                {
                    _logger.Warning($"{actionName} failed for {scrobbler.GetType().Name}: {ex.Message}");
                }
                catch (TaskCanceledException ex)
                {
                    _logger.Warning($"{actionName} timed out for {scrobbler.GetType().Name}: {ex.Message}");
                }
            }
        }
    }
}
