using System;
using System.IO.Pipelines;

namespace Helium.Abstractions.Interfaces.Upnp;

/// <summary>
/// HTTP server that UPnP renderers pull the audio stream and static payloads from.
/// </summary>
public interface ILocalMediaServer {
    bool IsRunning { get; }

    /// <summary>
    /// The port listened on while running, else null.
    /// </summary>
    int? ActivePort { get; }

    /// <summary>
    /// True once an audio request has been served by this server.
    /// </summary>
    bool HasServedAudioRequest { get; }

    /// <summary>
    /// True when the latest audio request asked for ICY metadata.
    /// </summary>
    bool LastClientRequestedIcyMetadata { get; }

    /// <summary>
    /// Raised when the audio stream to a renderer fails other than by a stop or a newer request.
    /// </summary>
    event EventHandler StreamDisconnectedUnexpectedly;

    /// <summary>Begin listening. Returns the base URI shown to UPnP devices.</summary>
    Uri Start(string urlPathSuffix = ".mp3");

    /// <summary>Stop listening.</summary>
    void Stop();

    /// <summary>
    /// Wire a new <see cref="PipeReader"/> as the audio feed served to UPnP clients.
    /// </summary>
    void SetAudioFeed(PipeReader reader);

    /// <summary>
    /// Register a route for a static payload, e.g. a cover image or a DIDL-Lite metadata body
    /// served to a UPnP device. <paramref name="contentProvider"/> produces the response bytes and
    /// <paramref name="contentType"/> is the response content type.
    /// </summary>
    void SetStaticRoute(string relativePath, Func<byte[]> contentProvider, string contentType);

    /// <summary>
    /// The title, artist and album-art URL sent as ICY metadata to renderers that ask for it.
    /// </summary>
    void SetNowPlayingMetadata(string title, string artist, string albumArtUrl);
}
