using System;
using System.Threading.Tasks;

namespace Helium.Abstractions.Interfaces.Upnp;

/// <summary>
/// Switches playback between the local soundcard and a UPnP renderer.
/// </summary>
public interface ICastToCoordinator {
    bool IsCasting { get; }
    /// <summary>
    /// Null while not casting.
    /// </summary>
    UpnpDeviceDescriptor? CurrentTarget { get; }

    /// <summary>Switch playback to <paramref name="device"/>.</summary>
    Task CastToAsync(UpnpDeviceDescriptor device);

    /// <summary>Stop casting and revert to <see cref="PlaybackTarget.Local"/>.</summary>
    Task StopCastingAsync();

    /// <summary>Raised after <see cref="IsCasting"/> flips. Subscribers should re-query state.</summary>
    event EventHandler? CastingStateChanged;

    /// <summary>
    /// True while a user-driven seek is in flight against the cast device.
    /// </summary>
    bool IsSeekPending { get; }
    /// <summary>
    /// True while a play, pause, stop or seek command waits for the cast device.
    /// </summary>
    bool IsCastCommandPending { get; }
    /// <summary>
    /// Raised when IsSeekPending changes, so UI can hold off position updates during a seek.
    /// </summary>
    event EventHandler SeekPendingChanged;
}
