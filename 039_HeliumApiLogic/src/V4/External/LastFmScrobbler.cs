/*
 * Reports Now Playing and scrobbles to Last.fm for the current user, using two entries from the
 * user's services: a LastFm entry holding the username and session token, and a LastFmApi entry
 * holding the values passed to the LastfmClient constructor. Each call builds a fresh client
 * through GetClient, which yields null unless both entries are usable; in that case
 * DebugLogFailedLastFmReporting logs why. Exceptions from the Last.fm calls are not caught here.
 */
using System.Text;
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;
using Helium.Api.Models.V4.Interfaces;
using IF.Lastfm.Core.Api;
using IF.Lastfm.Core.Objects;
using Streamer.Models.Api;

namespace Helium.Api.Logic.V4.External;

public class LastFmScrobbler : ILastFmScrobbler, Helium.Api.Models.Interfaces.ILastFmScrobbler
{
    private readonly IHeliumUser _heliumUser;
    private readonly IImLog _logger;

    public LastFmScrobbler(IHeliumUser heliumUser, IImLog logger)
    {
        _heliumUser = heliumUser;
        _logger = logger;
    }

    public async Task NowPlayingAsync(ScrobbleTrack track)
    {
        var lastfmClient = GetClient();
        if (lastfmClient != null)
        {
            _logger.Debug("Will report Now Playing to Last.fm.");
            // The timestamp sent is five minutes before the current local time, not the moment of
            // the call.
            var now = DateTime.Now.Subtract(TimeSpan.FromSeconds(300));
            var scrobble = new Scrobble(track.Artist, track.Album, track.Title, now);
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
        if (lastfmClient != null)
        {
            _logger.Debug("Will scrobble to Last.fm.");
            var now = DateTime.Now.Subtract(TimeSpan.FromSeconds(300));
            var scrobble = new Scrobble(track.Artist, track.Album, track.Title, now);
            var response = await lastfmClient.Scrobbler.ScrobbleAsync(scrobble);
            _logger.Debug($"Track was scrobbled to Last.fm. Status: {response.Status}. Success: {response.Success}.");
        }
        else
        {
            DebugLogFailedLastFmReporting("Scrobble");
        }
    }

    /// <summary>
    /// Repeats GetClient's checks in the same order (LastFm entry missing, inactive, then API key
    /// entry unusable) to name the first one that failed; the last branch covers the case where all
    /// checks pass.
    /// </summary>
    private void DebugLogFailedLastFmReporting(string action)
    {
        var lastFmUser = _heliumUser.Services?.FirstOrDefault(s => s.Type == UserServiceType.LastFm);
        // True when the user has no LastFm entry, which selects the not-configured message below.
        var lastFmConfigured = lastFmUser == null;
        var lastFmActive = lastFmUser is { Active: true };
        var stringBuilder = new StringBuilder();
        stringBuilder.Append($"{action} was not reported to Last.fm. ");
        if (lastFmConfigured)
        {
            stringBuilder.Append("Last.fm is not configured.");
        }
        else if (!lastFmActive)
        {
            stringBuilder.Append("Last.fm is configured but not active.");
        }
        else if (GetApiKeyEntity() == null)
        {
            stringBuilder.Append("Last.fm API key is not configured.");
        }
        else
        {
            stringBuilder.Append("Unknown Last.fm configuration was found.");
        }

        _logger.Debug(stringBuilder.ToString());
    }

    private LastfmClient? GetClient()
    {
        var serviceEntity = _heliumUser.Services?.FirstOrDefault(s => s.Type == UserServiceType.LastFm);
        // Matches both a missing entry and one whose Active flag is false.
        if (serviceEntity is not { Active: true })
        {
            return null;
        }

        var apiKeyEntity = GetApiKeyEntity();
        if (apiKeyEntity == null)
        {
            return null;
        }

        // The LastFmApi entry's Username and Data are passed as the client's two constructor
        // arguments.
        var lastfmClient = new LastfmClient(apiKeyEntity.Username, apiKeyEntity.Data);
        EnsureUserIsAuthenticated(lastfmClient, serviceEntity);

        return lastfmClient;
    }

    private UserServiceEntity? GetApiKeyEntity()
    {
        var apiKeyEntity = _heliumUser.Services?.FirstOrDefault(s => s.Type == UserServiceType.LastFmApi);
        // Both Username and Data must be non-empty; an entry with either one blank counts as
        // absent.
        var apiKeyConfigured = !string.IsNullOrEmpty(apiKeyEntity?.Username) && !string.IsNullOrEmpty(apiKeyEntity?.Data);

        return apiKeyConfigured ? apiKeyEntity : null;
    }

    private void EnsureUserIsAuthenticated(LastfmClient lastfmClient, UserServiceEntity serviceEntity)
    {
        // The LastFm entry's Username and Data become the session username and token, so the
        // client acts for that user without a login call.
        if (!lastfmClient.Auth.Authenticated)
        {
            var lastfmSession = new LastUserSession()
            {
                Username = serviceEntity.Username,
                Token = serviceEntity.Data
            };

            lastfmClient.Auth.LoadSession(lastfmSession);
        }
    }
}
