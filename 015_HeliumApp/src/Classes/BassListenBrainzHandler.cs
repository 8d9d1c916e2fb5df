/*
 * Reports playback to ListenBrainz. PrepareTrack stores the track and its start time,
 * UpdateNowPlaying sends a now-playing notice, and Scrobble submits one listen per track until
 * Reset clears it. Both sends need BassConstants.ListenBrainzInUse and a prepared track. Requests
 * are started but not awaited, and network failures become logged warnings instead of exceptions.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Types;
using Helium.Downloading.ListenBrainz;

namespace Helium.App.Classes
{
    public class BassListenBrainzHandler : IScrobbleHandler
    {
        private IServiceSettings _serviceSettings;
        private readonly ListenBrainzClient _client;
        private ListenBrainzTrack _currentTrack;
        private DateTimeOffset _startedPlaying;
        private bool _submitted;

        public BassListenBrainzHandler(IServiceSettings serviceSettings)
        {
            _serviceSettings = serviceSettings;
            _client = new ListenBrainzClient(null);
        }

        private static IImLog Log => ServiceLocator.Instance.Log;

        public void PrepareTrack(HeliumTrack track)
        {
            if (track == null)
            {
                Log.Warning("Could not prepare ListenBrainz track - track is null");
                return;
            }

            // Songlength is scaled by 1000, so 215 becomes 215000.
            _currentTrack = new ListenBrainzTrack(track.Artist, track.TitleStringLastfm, track.Album, 0, track.Songlength * 1000);
            _startedPlaying = DateTimeOffset.Now;
        }

        public void UpdateNowPlaying()
        {
            if (!BassConstants.ListenBrainzInUse || _currentTrack == null)
            {
                return;
            }

            // The track and token are copied into locals now, so a later PrepareTrack or Reset
            // cannot change what the pending request sends.
            ListenBrainzTrack track = _currentTrack;
            string token = _serviceSettings.ListenBrainzToken;

            SendAsync("update now playing", () => _client.SubmitPlayingNowAsync(token, track));
        }

        public void Scrobble()
        {
            if (!BassConstants.ListenBrainzInUse || _currentTrack == null || _submitted)
            {
                return;
            }

            // Set before sending, so a repeat Scrobble is ignored even if the request fails;
            // PrepareTrack does not clear it, only Reset does.
            _submitted = true;

            ListenBrainzTrack track = _currentTrack;
            DateTimeOffset started = _startedPlaying;
            string token = _serviceSettings.ListenBrainzToken;

            SendAsync("scrobble", () => _client.SubmitListenAsync(token, track, started));
        }

        public void Reset()
        {
            _submitted = false;
            _currentTrack = null;
        }

        /// <summary>
        /// Only HTTP errors and timeouts are caught; any other exception faults the returned task,
        /// which callers discard.
        /// </summary>
        private static async Task SendAsync(string action, Func<Task> send)
        {
            try
            {
                await send();
            }
            catch (HttpRequestException e)
            {
                Log.Warning("Failed to " + action + " on ListenBrainz: " + e.Message);
            }
            catch (TaskCanceledException e)
            {
                Log.Warning("Timed out trying to " + action + " on ListenBrainz: " + e.Message);
            }
        }
    }
}
