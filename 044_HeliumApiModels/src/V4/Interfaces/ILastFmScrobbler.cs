using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;

namespace Helium.Api.Models.V4.Interfaces;

/// <summary>
/// Sends play events to Last.fm. Deciding whether a listen counts as a scrobble is the caller's
/// job.
/// </summary>
public interface ILastFmScrobbler
{
    /// <summary>
    ///     Notifies Last.fm that a track is now playing. No throttling — Last.fm tolerates rapid calls
    ///     and we want the scrobble timestamp accurate.
    /// </summary>
    Task NowPlayingAsync(ScrobbleTrack track);

    /// <summary>
    ///     Submits a completed listen. Caller is responsible for deciding it's a real scrobble
    ///     (e.g. ≥50% played or ≥240s played, plus track length &gt;30s).
    /// </summary>
    Task ScrobbleAsync(ScrobbleTrack track);
}
