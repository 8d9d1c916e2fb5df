using System;

namespace Helium.Abstractions.Interfaces.Upnp;

public sealed class PlaybackStateChangedEventArgs : EventArgs
{
    /// <summary>
    /// Required, so every raised event states the playback state explicitly.
    /// </summary>
    public required bool IsPlaying { get; init; }

    /// <summary>Human-readable line for the Helium output log when available.</summary>
    public string Message { get; init; } = string.Empty;
}
