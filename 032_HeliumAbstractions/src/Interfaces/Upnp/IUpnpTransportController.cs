using System;
using System.Threading;
using System.Threading.Tasks;

namespace Helium.Abstractions.Interfaces.Upnp;

public interface IUpnpTransportController {
    /// <summary>
    /// Sets the stream URL and its DIDL-Lite metadata on the renderer; PlayAsync then starts it.
    /// </summary>
    Task SetAvTransportUriAsync(Uri controlUrl, Uri mediaUri, string didlLiteXml, CancellationToken ct = default);
    Task PlayAsync(Uri controlUrl, CancellationToken ct = default);
    Task PauseAsync(Uri controlUrl, CancellationToken ct = default);
    Task StopAsync(Uri controlUrl, CancellationToken ct = default);
    /// <summary>
    /// RenderingControl volume, 0..100.
    /// </summary>
    Task SetVolumeAsync(Uri renderingControlUrl, int volume0To100, CancellationToken ct = default);
}

/// <summary>
/// Where audio is sent; StopCastingAsync returns to Local.
/// </summary>
public enum PlaybackTarget {
    /// <summary>Output is the local soundcard.</summary>
    Local,

    /// <summary>Output is being cast to a UPnP Media Renderer.</summary>
    UpnpDevice,
}
