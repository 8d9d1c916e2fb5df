using System;

namespace Helium.Abstractions.Interfaces.Upnp;

/// <summary>
/// A record, so two descriptors with the same values compare equal.
/// </summary>
public sealed record UpnpDeviceDescriptor
{
    /// <summary>
    /// Unique device name from discovery; required along with the name, location and transport
    /// endpoint.
    /// </summary>
    public required string Udn { get; init; }
    public required string FriendlyName { get; init; }
    public string Manufacturer { get; init; } = string.Empty;
    public string ModelName { get; init; } = string.Empty;

    /// <summary>Base device URL from discovery.</summary>
    public required Uri Location { get; init; }

    /// <summary>AVTransport control endpoint.</summary>
    public required Uri AvTransportControlUrl { get; init; }

    /// <summary>RenderingControl control endpoint, if present on the device.</summary>
    public Uri RenderingControlControlUrl { get; init; }

    /// <summary>Device icon URL, if advertised in device description.</summary>
    public Uri IconUrl { get; init; }
}
