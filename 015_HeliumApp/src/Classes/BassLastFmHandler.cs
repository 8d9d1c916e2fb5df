/*
 * Sends Last.fm now-playing updates and scrobbles for the current track. PrepareTrack must run
 * first: it builds a Scrobble from a HeliumTrack, and both UpdateNowPlaying and Scrobble return
 * silently while none is prepared or Last.fm is not in use. Each request runs on a background task
 * with a newly built authenticated client, failures are only logged, and Reset clears the prepared
 * track and the scrobbled flag.
 */
using System;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Types;
using IF.Lastfm.Core.Api;
using IF.Lastfm.Core.Objects;

namespace Helium.App.Classes
{
    public class BassLastFmHandler : IScrobbleHandler
    {
        private readonly IServiceSettings _serviceSettings;

        private static IImLog Log => ServiceLocator.Instance.Log;
        
        public bool SubmittedToLastFm { get; private set; }

        public BassLastFmHandler(IServiceSettings serviceSettings)
        {
            _serviceSettings = serviceSettings;
        }

        private IF.Lastfm.Core.Objects.Scrobble _currentTrack;

        /// <summary>
        /// The timestamp is taken here, so the scrobble reports when the track was prepared rather
        /// than when Scrobble is called; a null track leaves any earlier prepared track in place.
        /// </summary>
        public void PrepareTrack(HeliumTrack track)
        {
            if (track != null)
            {
                _currentTrack = new Scrobble(track.Artist, track.Album, track.TitleStringLastfm, DateTimeOffset.Now)
                {
                    Duration = TimeSpan.FromSeconds(track.Songlength),
                };
            }
            else
            {
                Log.Warning("Could not prepare Last.fm track - track is null");
            }
        }

        public void UpdateNowPlaying()
        {
            if (!BassConstants.LastFmInUse || _currentTrack == null)
            {
                return;
            }

            // Not awaited; the caller returns at once and errors inside the task are caught and
            // logged.
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    var lastfmClient = this.CreateAuthenticatedClient();
                    await lastfmClient.Track.UpdateNowPlayingAsync(_currentTrack);
                }
                catch (Exception ex)
                {
                    Log.Warning("Failed to update Last.fm now playing: " + ex.Message);
                }
            });
        }

        public void Scrobble()
        {
            if (!BassConstants.LastFmInUse || _currentTrack == null)
            {
                return;
            }

            // Scrobbles at most once per track until Reset; the flag is set before sending, so a
            // failed scrobble is not retried.
            if (SubmittedToLastFm)
            {
                return;
            }

            SubmittedToLastFm = true;

            Task.Factory.StartNew(async () =>
            {
                try
                {
                    GeneralAppHelpers.LogIfActive("Scrobble: " + _currentTrack.Track);

                    var lastfmClient = this.CreateAuthenticatedClient();
                    await lastfmClient.Scrobbler.ScrobbleAsync(_currentTrack);

                    GeneralAppHelpers.LogIfActive("Scrobbled");
                }
                catch (Exception ex)
                {
                    Log.Warning("Failed to scrobble to Last.fm: " + ex.Message);
                }
            });
        }

        public void Reset()
        {
            SubmittedToLastFm = false;
            _currentTrack = null;
        }

        /// <summary>
        /// Builds a client from the stored API key and secret and loads the saved user session, so
        /// no sign-in step is done here.
        /// </summary>
        private LastfmClient CreateAuthenticatedClient()
        {
            var lastfmClient = new LastfmClient(
                _serviceSettings.LastFmApiKey,
                _serviceSettings.LastFmApiSecret);

            lastfmClient.Auth.LoadSession(new LastUserSession
            {
                Username = _serviceSettings.LastFmUser,
                Token = _serviceSettings.LastFmSession,
            });

            return lastfmClient;
        }
    }
}
