using System.Net.Http;
using Helium.Abstractions.Interfaces.Upnp;
using Helium.App.Models.Types;
using Helium.Upnp.Transport;

namespace Helium.Upnp.Playback;

/// <summary>
/// High-level UPnP/DLNA playback coordinator. It exposes the simple Play/Stop/RefreshMetadata
/// surface the UI needs, while delegating all SOAP work to a
/// <see cref="IUpnpTransportController"/>.
/// </summary>
/// <remarks>
/// The control endpoint and media URI are supplied by the caller (obtained from device
/// discovery and the embedded media server respectively) rather than derived here, which keeps
/// this class free of service-locator lookups and independently testable. <see cref="Configure"/>
/// must be called once the target device + media server are known before any playback call.
/// Exceptions from the transport layer propagate unchanged — the caller owns the "cast failed"
/// UX.
/// </remarks>
public sealed class UpnpPlaybackEngine
{
    private readonly IUpnpTransportController _transport;
    private readonly Func<int, string> _albumArtRouteResolver;

    private Uri? _controlUrl;
    private Uri? _mediaUri;

    /// <param name="transport">The SOAP transport controller.</param>
    /// <param name="albumArtRouteResolver">
    /// Turns an album ID into the media-server route for its artwork, resolved relative to the
    /// media URI.
    /// </param>
    public UpnpPlaybackEngine(IUpnpTransportController transport, Func<int, string> albumArtRouteResolver)
    {
        _transport = transport;
        _albumArtRouteResolver = albumArtRouteResolver;
    }

    /// <summary>True once <see cref="PlayAsync"/> has been called and not followed by a successful <see cref="StopAsync"/>.</summary>
    public bool IsPlaying { get; private set; }

    /// <summary>
    /// Supplies the target device's AVTransport control endpoint and the embedded media server's
    /// track URI. Must be invoked before <see cref="PlayAsync"/> or <see cref="RefreshMetadataAsync"/>.
    /// </summary>
    public void Configure(Uri controlUrl, Uri mediaUri)
    {
        _controlUrl = controlUrl;
        _mediaUri = mediaUri;
    }

    /// <summary>
    /// Builds the track's DIDL-Lite envelope, loads it onto the renderer and starts playback —
    /// the two-step AVTransport transition every renderer expects before Play is accepted.
    /// </summary>
    public async Task PlayAsync(HeliumTrack track, CancellationToken ct = default)
    {
        // Both URIs are required; the track metadata needs the media URI and the renderer needs
        // the control endpoint.
        if (_controlUrl is null || _mediaUri is null)
            throw new InvalidOperationException("UpnpPlaybackEngine must be configured via Configure before playback.");

        var metadata = DidlLiteBuilder.Build(track, _mediaUri, ResolveCoverArtUri(track));
        // SetAVTransportURI must succeed before Play; if either throws, IsPlaying keeps its
        // previous value.
        await _transport.SetAvTransportUriAsync(_controlUrl, _mediaUri, metadata, ct).ConfigureAwait(false);
        await _transport.PlayAsync(_controlUrl, ct).ConfigureAwait(false);
        IsPlaying = true;
    }

    /// <summary>
    /// Re-sends the track's metadata by loading it onto the renderer again and starting playback.
    /// </summary>
    public Task RefreshMetadataAsync(HeliumTrack track, CancellationToken ct = default) => PlayAsync(track, ct);

    /// <summary>
    /// Stops the renderer. Best-effort: an HTTP failure or timeout reaching the renderer is
    /// swallowed (the caller is tearing down its side of the connection regardless), and
    /// <see cref="IsPlaying"/> is cleared in that case too.
    /// </summary>
    public async Task StopAsync()
    {
        // Never configured means nothing was loaded on a renderer, so there is nothing to stop.
        if (_controlUrl is null) return;
        try
        {
            // No caller token, so a stop being torn down cannot itself be cancelled halfway.
            await _transport.StopAsync(_controlUrl, CancellationToken.None).ConfigureAwait(false);
        }
        catch (HttpRequestException) { /* unreachable renderer — nothing to undo locally */ }
        catch (TaskCanceledException) { /* transport call timed out; caller owns retry/UX */ }
        // Reached after success or a swallowed failure; other exception types propagate and leave
        // IsPlaying unchanged.
        IsPlaying = false;
    }

    private Uri? ResolveCoverArtUri(HeliumTrack track)
    {
        // Album IDs of zero or below mean no artwork; the DIDL-Lite envelope is then built without
        // a cover URI.
        if (_mediaUri is null || track.AlbumId <= 0) return null;
        // Resolved relative to the media URI, so a rooted route such as "/art/7" keeps the media
        // server's host and port.
        return new Uri(_mediaUri, _albumArtRouteResolver(track.AlbumId));
    }
}
