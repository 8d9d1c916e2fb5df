/*
 * Lists external user services, with numbers set explicitly.
 */
namespace Streamer.Models.Api;

public enum UserServiceType {
    /// <summary>
    /// The values are not contiguous, so an int cast to this enum may match no named member.
    /// </summary>
    LastFm = 1,
    LastFmApi = 2,
    Twitter = 4,
    Facebook = 5,
    ListenBrainz = 6
}
