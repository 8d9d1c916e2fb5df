/*
 * Forwards each Now Playing or Scrobble call to every wrapped scrobbler, one after another,
 * awaiting each before starting the next. Network failures and timeouts from one scrobbler are
 * logged as warnings and do not stop the rest.
 */
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;
using Helium.Api.Models.V4.Interfaces;

namespace Helium.Api.Logic.V4.External;

public class CompositeScrobbler : ILastFmScrobbler
{
    private readonly ILastFmScrobbler[] _scrobblers;
    private readonly IImLog _logger;

    public CompositeScrobbler(IEnumerable<ILastFmScrobbler> scrobblers, IImLog logger)
    {
        // Copied to an array once, so the set of scrobblers is fixed for this instance's lifetime.
        _scrobblers = scrobblers.ToArray();
        _logger = logger;
    }

    public Task NowPlayingAsync(ScrobbleTrack track) =>
        RunAllAsync(s => s.NowPlayingAsync(track), "Now Playing");

    public Task ScrobbleAsync(ScrobbleTrack track) =>
        RunAllAsync(s => s.ScrobbleAsync(track), "Scrobble");

    private async Task RunAllAsync(Func<ILastFmScrobbler, Task> action, string actionName)
    {
        foreach (var scrobbler in _scrobblers)
        {
            try
            {
                // Only HttpRequestException and TaskCanceledException are caught; any other
                // exception ends the loop and reaches the caller.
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
