/*
 * Sends Now Playing notices and listens to ListenBrainz for the current user through
 * ListenBrainzClient, using the token stored in the user's ListenBrainz service entry. GetToken
 * gates both calls and logs at Info level why nothing was sent. Exceptions from the client are not
 * caught here.
 */
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Interfaces;
using Helium.Downloading.ListenBrainz;
using Streamer.Models.Api;

namespace Helium.Api.Logic.V4.External;

public class ListenBrainzScrobbler : ILastFmScrobbler
{
    private readonly IHeliumUser _heliumUser;
    private readonly IImLog _logger;
    /// <summary>
    /// One client per scrobbler instance, shared by both calls.
    /// </summary>
    private readonly ListenBrainzClient _client = new();

    public ListenBrainzScrobbler(IHeliumUser heliumUser, IImLog logger)
    {
        _heliumUser = heliumUser;
        _logger = logger;
    }

    public async Task NowPlayingAsync(ScrobbleTrack track)
    {
        var userToken = GetToken("Now Playing");
        if (userToken == null)
        {
            return;
        }

        _logger.Info("Will report Now Playing to ListenBrainz.");
        await _client.SubmitPlayingNowAsync(userToken, ToListenBrainzTrack(track));
        _logger.Info("Now Playing was reported to ListenBrainz.");
    }

    public async Task ScrobbleAsync(ScrobbleTrack track)
    {
        var userToken = GetToken("Scrobble");
        if (userToken == null)
        {
            return;
        }

        _logger.Info("Will scrobble to ListenBrainz.");
        // Falls back to the current local time when the start time is unknown; new DateTimeOffset
        // applies the local offset for Local or Unspecified values.
        var listenedAt = track.WhenStartedPlaying ?? DateTime.Now;
        await _client.SubmitListenAsync(userToken, ToListenBrainzTrack(track), new DateTimeOffset(listenedAt));
        _logger.Info("Track was scrobbled to ListenBrainz.");
    }

    /// <summary>
    /// Checks in order: entry present, entry active, Data non-empty; returns Data as the token only
    /// when all three pass.
    /// </summary>
    private string? GetToken(string action)
    {
        var serviceEntity =
            _heliumUser.Services?.FirstOrDefault(s => s.Type == UserServiceType.ListenBrainz);
        if (serviceEntity == null)
        {
            _logger.Info($"{action} was not reported to ListenBrainz. ListenBrainz is not configured for user {_heliumUser.Id}.");
            return null;
        }

        if (!serviceEntity.Active)
        {
            _logger.Info($"{action} was not reported to ListenBrainz. ListenBrainz is configured but not active.");
            return null;
        }

        if (string.IsNullOrEmpty(serviceEntity.Data))
        {
            _logger.Info($"{action} was not reported to ListenBrainz. No ListenBrainz token is configured.");
            return null;
        }

        return serviceEntity.Data;
    }

    /// <summary>
    /// Duration is sent as whole milliseconds; the cast drops any fractional part, so 1234.9 ms
    /// becomes 1234.
    /// </summary>
    private static ListenBrainzTrack ToListenBrainzTrack(ScrobbleTrack track) =>
        new(track.Artist, track.Title, track.Album, track.TrackNumber, (int)track.Duration.TotalMilliseconds);
}
