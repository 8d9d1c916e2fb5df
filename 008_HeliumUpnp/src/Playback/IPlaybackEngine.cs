/*
 * Defines a playback backend's contract: async transport controls, a playing flag and state-change
 * notifications.
 */
using Helium.Abstractions.Interfaces.Upnp;
using Helium.App.Models.Types;

namespace Helium.Upnp.Playback;

public interface IPlaybackEngine
{
    PlaybackTarget Target { get; }
    bool IsPlaying { get; }
    /// <summary>
    /// Only playback start accepts a cancellation token.
    /// </summary>
    Task PlayAsync(HeliumTrack track, CancellationToken ct = default);
    Task PauseAsync();
    Task ResumeAsync();
    Task StopAsync();
    event EventHandler<PlaybackStateChangedEventArgs> StateChanged;
}
