namespace Helium.Abstractions.Interfaces.Upnp;

public interface IUpnpServiceSettings {
    /// <summary>
    /// TCP port the local media server listens on so UPnP
    /// Media Renderers can pull the audio stream.
    /// </summary>
    int UpnpCastPort { get; }

    /// <summary>
    /// Whether the UPnP discovery writes to the log.
    /// </summary>
    bool LogUPnP { get; }
}
