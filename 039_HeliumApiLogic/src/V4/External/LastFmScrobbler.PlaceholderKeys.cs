/*
 * Reports playback to Last.fm for the current Helium user. NowPlayingAsync and ScrobbleAsync each
 * call GetClient, which looks up the user's Last.fm service entry. If that entry exists and is
 * active, GetClient builds a fresh LastfmClient and loads a session from the stored username and
 * token. With a client, the call is sent and the response status is logged; without one,
 * DebugLogFailedLastFmReporting logs why nothing was sent.
 */
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;
using Helium.Api.Models.V4.Interfaces;
using IF.Lastfm.Core.Api;
using IF.Lastfm.Core.Objects;
using Streamer.Models.Api;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Helium.Api.Logic.V4.External;

public class LastFmScrobbler : ILastFmScrobbler
{
    private readonly IHeliumUser _heliumUser;
    private readonly IImLog _logger;

    /// <summary>
    /// Application credentials given to each LastfmClient that GetClient creates.
    /// </summary>
    public const string API_KEY = "YOUR_LASTFM_API_KEY";
    public const string API_SECRET = "YOUR_LASTFM_API_SECRET";

    public LastFmScrobbler(IHeliumUser heliumUser, IImLog logger)
    {
        _heliumUser = heliumUser;
        _logger = logger;
    }

    public async Task NowPlayingAsync(ScrobbleTrack track)
    {
        var lastfmClient = GetClient();

        if (lastfmClient is not null)
        {
            _logger.Debug("Will report Now Playing to Last.fm.");

            var scrobble = new Scrobble(track.Artist, track.Album, track.Title, DateTime.Now.Subtract(TimeSpan.FromSeconds(300)));
            var response = await lastfmClient.Track.UpdateNowPlayingAsync(scrobble);

            _logger.Debug($"Now Playing was reported to Last.fm. Status: {response.Status}. Success: {response.Success}.");
        }
        else
        {
            DebugLogFailedLastFmReporting("Now Playing");
        }
    }
    public async Task ScrobbleAsync(ScrobbleTrack track)
    {
        var lastfmClient = GetClient();

        if (lastfmClient is not null)
        {
            _logger.Debug("Will scrobble to Last.fm.");

            // Built the same way as in NowPlayingAsync, stamped 300 seconds before local time;
            // only the endpoint called differs.
            var scrobble = new Scrobble(track.Artist, track.Album, track.Title, DateTime.Now.Subtract(TimeSpan.FromSeconds(300)));
            var scrobbleResponse = await lastfmClient.Scrobbler.ScrobbleAsync(scrobble);

            _logger.Debug($"Track was scrobbled to Last.fm. Status: {scrobbleResponse.Status}. Success: {scrobbleResponse.Success}.");
        }
        else
        {
            DebugLogFailedLastFmReporting("Scrobble");
        }
    }

    /// <summary>
    /// Repeats GetClient's service lookup to name the reason: no Last.fm entry, an entry that is
    /// not active, or otherwise a generic message.
    /// </summary>
    private void DebugLogFailedLastFmReporting(string action)
    {
        var lastfmConfig = _heliumUser.Services?.FirstOrDefault(s => s.Type == UserServiceType.LastFm);
        var lastfmConfigured = lastfmConfig is not null;
        var lastfmActive = lastfmConfig?.Active == true;

        var debugReasonBuilder = new StringBuilder();
        debugReasonBuilder.Append($"{action} was not reported to Last.fm. ");

        if (!lastfmConfigured)
        {
            debugReasonBuilder.Append($"Last.fm is not configured.");
        }
        else if (!lastfmActive)
        {
            debugReasonBuilder.Append($"Last.fm is configured but not active.");
        }
        else
        {
            debugReasonBuilder.Append($"Unknown Last.fm configuration was found.");
        }

        _logger.Debug(debugReasonBuilder.ToString());
    }

    private LastfmClient? GetClient()
    {
        var lastfmConf = _heliumUser.Services?.FirstOrDefault(s => s.Type == UserServiceType.LastFm);
        // A missing service list, a missing Last.fm entry or an entry whose Active is false yields
        // null, which both callers treat as nothing to report.
        if (lastfmConf is null || lastfmConf.Active == false)
            return null;

        // A new client is built on every call, so no session is kept between reports.
        var lastfmClient = new LastfmClient(API_KEY, API_SECRET);

        EnsureUserIsAuthenticated(lastfmClient, lastfmConf);

        return lastfmClient;
    }

    /// <summary>
    /// Loads a session only when the client is not yet authenticated; the service entry's Data
    /// field is used as the session token.
    /// </summary>
    private void EnsureUserIsAuthenticated(LastfmClient lastfmClient, UserServiceEntity serviceEntity)
    {
        if (!lastfmClient.Auth.Authenticated)
        {
            var lastSession = new LastUserSession();
            lastSession.Username = serviceEntity.Username;
            lastSession.Token = serviceEntity.Data;

            lastfmClient.Auth.LoadSession(lastSession);
        }
    }
}
