/*
 * Sends "now playing" updates and scrobbles to Last.fm for one prepared track at a time.
 * Initialize creates the client; without it, EnsureAuthenticated throws inside each background
 * task and the failure is only logged. PrepareTrack builds the Scrobble stored in _currentTrack,
 * which both UpdateNowPlaying and Scrobble send. Reset clears that track and the scrobble flag
 * between tracks. Each network call first loads the user session from settings if the client is
 * not yet authenticated.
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
    /// <summary>
    /// <para>Description:</para>
    /// <para>Handles Last.fm integration for tracking what you listen to.</para>
    /// </summary>
    public class BassLastFmHandler : ILastFmHandler
    {
        private static IImLog Log => ServiceLocator.Instance.Log;

        private readonly IServiceSettings _serviceSettings;
        private LastfmClient _lastFmClient;
        private Scrobble _currentTrack;

        public bool SubmittedToLastFm { get; private set; }

        public BassLastFmHandler(IServiceSettings serviceSettings)
        {
            _serviceSettings = serviceSettings;
        }

        /// <summary>
        /// <para>Description:</para>
        /// <para>Initializes the Last.fm client.</para>
        /// </summary>
        public void Initialize()
        {
            // Replaces any earlier client, so a session loaded into the old one must be loaded
            // again by EnsureAuthenticated.
            _lastFmClient = new LastfmClient("YOUR_LASTFM_API_KEY", "YOUR_LASTFM_API_SECRET");
        }

        /// <summary>
        /// <para>Description:</para>
        /// <para>Prepares a track for Last.fm submission.</para>
        /// </summary>
        public void PrepareTrack(HeliumTrack track)
        {
            if (track != null)
            {
                // The timestamp is the moment PrepareTrack runs, not when Scrobble is called.
                // Songlength is passed as the seconds argument, so 245 gives a duration of 4:05.
                _currentTrack = new Scrobble(
                    track.Artist,
                    track.Album,
                    track.TitleStringLastfm,
                    DateTimeOffset.Now)
                {
                    Duration = new TimeSpan(0, 0, 0, track.Songlength)
                };
            }
            else
            {
                // _currentTrack keeps its previous value here, so a later call still sends the
                // earlier track unless Reset ran.
                Log.Warning("Could not prepare Last.fm track - track is null");
            }
        }

        /// <summary>
        /// <para>Description:</para>
        /// <para>Updates "Now Playing" status on Last.fm.</para>
        /// </summary>
        public void UpdateNowPlaying()
        {
            // Nothing is sent when the feature is off or no track is prepared. There is no
            // once-only flag here, so each call sends again.
            if (!BassConstants.LastFmInUse || _currentTrack == null)
                return;

            // The async lambda makes StartNew return a nested task that nobody awaits. Errors are
            // handled only by the catch inside.
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    EnsureAuthenticated();
                    await _lastFmClient.Track.UpdateNowPlayingAsync(_currentTrack);
                }
                catch (Exception e)
                {
                    Log.Warning("Failed to update Last.fm now playing: " + e.Message);
                }
            });
        }

        /// <summary>
        /// <para>Description:</para>
        /// <para>Scrobbles the current track to Last.fm.</para>
        /// </summary>
        public void Scrobble()
        {
            // SubmittedToLastFm limits scrobbling to once per track until Reset.
            if (!BassConstants.LastFmInUse || _currentTrack == null || SubmittedToLastFm)
                return;

            // Set before the task runs, so a scrobble that fails is not retried for this track.
            SubmittedToLastFm = true;

            Task.Factory.StartNew(async () =>
            {
                try
                {
                    EnsureAuthenticated();
                    GeneralAppHelpers.LogIfActive("Scrobble: " + _currentTrack.Track);
                    await _lastFmClient.Scrobbler.ScrobbleAsync(_currentTrack);
                    GeneralAppHelpers.LogIfActive("Scrobbled");
                }
                catch (Exception e)
                {
                    Log.Warning("Failed to scrobble to Last.fm: " + e.Message);
                }
            });
        }

        /// <summary>
        /// <para>Description:</para>
        /// <para>Resets the Last.fm handler state.</para>
        /// </summary>
        public void Reset()
        {
            SubmittedToLastFm = false;
            _currentTrack = null;
        }

        /// <summary>
        /// <para>Description:</para>
        /// <para>Ensures the Last.fm client is authenticated before making calls.</para>
        /// </summary>
        private void EnsureAuthenticated()
        {
            // The session is loaded only once per client; later calls reuse it.
            if (!_lastFmClient.Auth.Authenticated)
            {
                var session = new LastUserSession
                {
                    Username = _serviceSettings.LastFmUser,
                    Token = _serviceSettings.LastFmSession
                };

                // Uses the stored user name and session key from settings instead of a new login.
                _lastFmClient.Auth.LoadSession(session);
            }
        }
    }
}
