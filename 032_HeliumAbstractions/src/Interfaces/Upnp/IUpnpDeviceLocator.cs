/*
 * Declares UPnP device discovery. It offers a one-shot timed search and a start/stop background
 * mode that raises found and lost events.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Helium.Abstractions.Interfaces.Upnp;

public interface IUpnpDeviceLocator {
    /// <summary>One-shot search; returns the device descriptors discovered within <paramref name="timeout"/>.</summary>
    Task<IReadOnlyList<UpnpDeviceDescriptor>> DiscoverAsync(TimeSpan timeout, CancellationToken ct = default);

    /// <summary>
    /// Background listening reports through the two events below, while DiscoverAsync returns its
    /// results directly.
    /// </summary>
    void StartBackgroundListening();
    void StopBackgroundListening();

    event EventHandler<UpnpDeviceDescriptor>? DeviceFound;
    /// <summary>
    /// DeviceLost carries a string instead of a descriptor, so subscribers must match it against
    /// descriptors they already hold.
    /// </summary>
    event EventHandler<string>? DeviceLost;
}
