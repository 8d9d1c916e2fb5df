using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Upnp;

using Rssdp;

using RssdpSsdpDeviceLocator = Rssdp.SsdpDeviceLocator;

namespace Helium.Upnp.Discovery;

/// <summary>
/// SSDP-based <see cref="IUpnpDeviceLocator" />. Wraps the RSSDP discovery
/// and device-description library (NuGet: <c>Rssdp</c>).<para />
/// High-level flow on a discovery sweep:<para />
/// <list type="number">
/// <item><description>
/// Send an M-SEARCH multicast for <c>ssdp:all</c> on the LAN
/// (any UPnP device is a valid answer — we'll filter down by service
/// type below).
/// </description></item>
/// <item><description>
/// Deduplicate responses by <c>DescriptionLocation</c> (the same device
/// can answer with multiple USN/NT tuples for each service/interface
/// it exposes).
/// </description></item>
/// <item><description>
/// For each unique description URL, fetch the device description and
/// flatten it into a list of <see cref="SsdpDevice" /> nodes so we can find
/// AVTransport/RenderingControl services on embedded devices as well as
/// on the root device node.
/// </description></item>
/// <item><description>
/// Resolve each control URL against the description <c>Location</c>,
/// producing an absolute URL suitable for direct SOAP POSTs.
/// </description></item>
/// <item><description>
/// Emit <see cref="UpnpDeviceDescriptor" /> for every device exposing an
/// AVTransport service. Non-renderer devices (and any device whose
/// description fails to parse) are skipped, not surfaced as errors.
/// </description></item>
/// </list>
/// </summary>
public sealed class UpnpDeviceLocator : IUpnpDeviceLocator, IDisposable
{
    private const string SearchAllTarget = "ssdp:all";
    private const string AvTransportServiceType = "urn:schemas-upnp-org:service:AVTransport:1";
    private const string RenderingControlServiceType = "urn:schemas-upnp-org:service:RenderingControl:1";
    // Non-renderer service/device types commonly answering `ssdp:all`
    // alongside MediaRenderer devices. Alive notifications and M-SEARCH
    // responses carrying any of these are skipped up-front, without the
    // device-description fetch that `GetDeviceInfo` triggers.
    // Family-level (not version-suffixed) prefixes on purpose, so the
    // filter keeps working when vendors publish a newer version of the
    // same service or device type.
    private static readonly string[] NonRendererNotificationTypes = new[]
    {
        "urn:dial-multiscreen-org:",          // DIAL/Cast devices
        "urn:schemas-upnp-org:device:MediaServer:",        // plain media servers, not renderers
        "urn:schemas-upnp-org:device:WANDevice:",          // infrastructure, never a renderer
        "urn:schemas-upnp-org:device:WANConnectionDevice:",
        "urn:schemas-upnp-org:device:InternetGatewayDevice:",
    };
    // How long to wait for an offline/unreachable device's description
    // before giving up and skipping it, so one dead device can't stall a
    // whole discovery sweep.
    private static readonly TimeSpan DescribeTimeout = TimeSpan.FromSeconds(4);
    // Keeps repeat discovery sweeps from re-fetching the same device
    // descriptions; `Unavailable` notifications evict the matching entry
    // so a device that goes away and comes back doesn't serve a stale
    // descriptor.
    private static readonly TimeSpan DescribeCacheTtl = TimeSpan.FromSeconds(60);

    private readonly IImLog _log;
    private readonly RssdpSsdpDeviceLocator _locator;
    private readonly ConcurrentDictionary<Uri, CachedDescription> _describeCache = new();
    private bool _listening;

    public UpnpDeviceLocator(IImLog log, IUpnpServiceSettings settings)
    {
        // Every message from this locator, including timeout warnings, is dropped while the
        // LogUPnP setting is off.
        _log = new SettingGatedLog(log, settings);

        var localAddress = NetworkHelpers.GetLanIPv4Address();
        _log.Info($"UpnpDeviceLocator binding SSDP search to {localAddress}");

        _locator = new RssdpSsdpDeviceLocator(localAddress);
    }

    /// <summary>
    /// An <see cref="IImLog" /> decorator that forwards every message to
    /// an inner log only while <see cref="IUpnpServiceSettings.LogUPnP" />
    /// is on, checked live at each call — not captured once in the
    /// constructor — so toggling the setting takes effect immediately
    /// without recreating this locator.
    /// </summary>
    private sealed class SettingGatedLog : IImLog
    {
        private readonly IImLog _inner;
        private readonly IUpnpServiceSettings _settings;

        public SettingGatedLog(IImLog inner, IUpnpServiceSettings settings)
        {
            _inner = inner;
            _settings = settings;
        }

        public void Trace(string message) { if (_settings.LogUPnP) _inner.Trace(message); }
        public void Debug(string message) { if (_settings.LogUPnP) _inner.Debug(message); }
        public void Info(string message) { if (_settings.LogUPnP) _inner.Info(message); }
        public void Warning(string message) { if (_settings.LogUPnP) _inner.Warning(message); }
        public void Error(string message) { if (_settings.LogUPnP) _inner.Error(message); }
        public void Error(string message, Exception exception, bool report = false) { if (_settings.LogUPnP) _inner.Error(message, exception, report); }
        public void Error(string message, Exception exception, Dictionary<string, string> props) { if (_settings.LogUPnP) _inner.Error(message, exception, props); }
    }

    /// <inheritdoc />
    public event EventHandler<UpnpDeviceDescriptor>? DeviceFound;
    /// <inheritdoc />
    public event EventHandler<string>? DeviceLost;

    /// <inheritdoc />
    public async Task<IReadOnlyList<UpnpDeviceDescriptor>> DiscoverAsync(
        TimeSpan timeout,
        CancellationToken ct = default)
    {
        var devices = (await _locator.SearchAsync(SearchAllTarget, timeout).ConfigureAwait(false)).ToList();
        _log.Info($"UPnP SSDP search returned {devices.Count} raw response(s).");
        foreach (var response in devices)
        {
            _log.Debug($"  raw SSDP response: NT={response.NotificationType}, USN={response.Usn}, Location={response.DescriptionLocation}");
        }

        // A single host is often discovered via multiple SSDP responses
        // (rootdevice, each service URN, and each interface) all pointing
        // at the same description URL; dedup by description URL first to
        // avoid fetching and describing the same device many times, then
        // skip response types that are obviously not renderers before
        // spending time on a device-description fetch (see
        // `IsObviouslyNotARenderer`).
        var devicesToParse = devices
            .Where(d => d.DescriptionLocation is not null)
            .GroupBy(d => d.DescriptionLocation!)
            .Where(g => !g.All(d => IsObviouslyNotARenderer(d.NotificationType)))
            .Select(g => g.First())
            .ToList();

        // Keyed by UDN so that two description URLs resolving to the same device, for example one
        // per network interface, yield a single descriptor; the last one fetched wins.
        var byUdn = new Dictionary<string, UpnpDeviceDescriptor>();

        foreach (var ssdpDevice in devicesToParse)
        {
            ct.ThrowIfCancellationRequested();
            var descriptor = await TryDescribeCachedAsync(ssdpDevice, _log).ConfigureAwait(false);
            if (descriptor is not null)
                byUdn[descriptor.Udn] = descriptor;
        }

        _log.Info($"UPnP discovery matched {byUdn.Count} renderer(s) with an AVTransport service.");
        return byUdn.Values.ToList();
    }

    /// <inheritdoc />
    public void StartBackgroundListening()
    {
        // The flag keeps a second call from subscribing the handlers twice; it is not synchronised
        // across threads.
        if (_listening) return;
        _listening = true;

        _locator.DeviceAvailable += OnDeviceAvailable;
        _locator.DeviceUnavailable += OnDeviceUnavailable;
        _locator.StartListeningForNotifications();
    }

    /// <inheritdoc />
    public void StopBackgroundListening()
    {
        if (!_listening) return;
        _listening = false;

        // Listening stops before unsubscribing, so in-flight notifications still find a handler.
        _locator.StopListeningForNotifications();
        _locator.DeviceAvailable -= OnDeviceAvailable;
        _locator.DeviceUnavailable -= OnDeviceUnavailable;
    }

    /// <summary>
    /// async void because it is an event handler; TryDescribeCachedAsync catches its own
    /// exceptions, so nothing escapes here to crash the process.
    /// </summary>
    private async void OnDeviceAvailable(object? sender, DeviceAvailableEventArgs e)
    {
        // Filter before initiating any HTTP description fetch, so obvious
        // non-renderers don't cost a description fetch per alive notification.
        if (IsObviouslyNotARenderer(e.DiscoveredDevice.NotificationType)) return;

        var descriptor = await TryDescribeCachedAsync(e.DiscoveredDevice, _log).ConfigureAwait(false);
        if (descriptor is not null)
            DeviceFound?.Invoke(this, descriptor);
    }

    private void OnDeviceUnavailable(object? sender, DeviceUnavailableEventArgs e)
    {
        var location = e.DiscoveredDevice.DescriptionLocation;
        if (location is not null)
            _describeCache.TryRemove(location, out _);

        // Raised even when the USN is null or empty, in which case subscribers receive an empty
        // string.
        DeviceLost?.Invoke(this, ExtractUdn(e.DiscoveredDevice.Usn));
    }

    /// <summary>
    /// Strips the <c>::urn:...</c> suffix from a UPnP USN (<c>uuid:...::urn:schemas-upnp-org:device:MediaRenderer:1</c>)
    /// down to the canonical <c>uuid:</c> UDN portion, so repeat announcements
    /// from the same device index cleanly under one key.
    /// </summary>
    internal static string ExtractUdn(string? usn)
    {
        if (string.IsNullOrEmpty(usn)) return string.Empty;
        // Ordinal search for the first "::"; a USN without it is returned whole, e.g. "uuid:abc"
        // stays "uuid:abc".
        var i = usn.IndexOf("::", StringComparison.Ordinal);
        return i >= 0 ? usn[..i] : usn;
    }

    private sealed record CachedDescription(UpnpDeviceDescriptor? Descriptor, DateTime FetchedUtc);

    private async Task<UpnpDeviceDescriptor?> TryDescribeCachedAsync(DiscoveredSsdpDevice device, IImLog log)
    {
        var location = device.DescriptionLocation;
        if (location is null) return null;

        // A cached null is also honoured until the TTL expires, so a non-renderer or a failed
        // device is not re-fetched on every sweep or alive notification.
        if (_describeCache.TryGetValue(location, out var cached)
            && (DateTime.UtcNow - cached.FetchedUtc) < DescribeCacheTtl)
        {
            return cached.Descriptor;
        }

        var descriptor = await TryDescribeAsync(device, log).ConfigureAwait(false);
        // Failures and timeouts are cached as null too; with a 60 s TTL, an entry written at
        // 12:00:00 is reused until 12:00:59 and refetched from 12:01:00.
        _describeCache[location] = new CachedDescription(descriptor, DateTime.UtcNow);
        return descriptor;
    }

    private static async Task<UpnpDeviceDescriptor?> TryDescribeAsync(DiscoveredSsdpDevice device, IImLog log)
    {
        try
        {
            // Bound the description fetch per device so one unresponsive
            // device can't stall the whole discovery sweep.
            // Races the fetch against a plain delay and returns null on
            // timeout, so downstream code can just skip it like any
            // other non-renderer.
            var fetchTask = device.GetDeviceInfo();
            var completed = await Task.WhenAny(fetchTask, Task.Delay(DescribeTimeout)).ConfigureAwait(false);
            if (!ReferenceEquals(completed, fetchTask))
            {
                log.Warning($"UpnpDeviceLocator: timed out after {DescribeTimeout.TotalSeconds:0}s describing device at {device.DescriptionLocation} — likely offline or unreachable on this network, skipping it.");
                // Avoid leaving the abandoned fetch's fault unobserved
                // if it fails later.
                _ = fetchTask.ContinueWith(
                    t => t.Exception,
                    TaskContinuationOptions.OnlyOnFaulted);
                return null;
            }

            // WhenAny returned the fetch task itself, so it has completed; a faulted fetch is
            // reported here rather than rethrown by the await below.
            if (fetchTask.IsFaulted)
            {
                log.Warning($"UpnpDeviceLocator: failed to describe device at {device.DescriptionLocation}: {fetchTask.Exception?.InnerException?.GetType().Name}: {fetchTask.Exception?.InnerException?.Message}");
                return null;
            }

            // The task is already complete here, so this await only unwraps the result.
            var root = await fetchTask.ConfigureAwait(false);
            var baseUri = device.DescriptionLocation;
            if (baseUri is null) return null;

            var allDevices = FlattenDevices(root).ToList();
            log.Debug($"  describing {device.DescriptionLocation}: root NT={root.FullDeviceType}, {allDevices.Count} device(s) in tree, "
                + $"service types found: {string.Join(", ", allDevices.SelectMany(d => d.Services).Select(s => s.FullServiceType).Distinct())}");
            // When several nodes expose AVTransport, the first in document order (root before
            // embedded devices) is used.
            var avDevice = allDevices
                .FirstOrDefault(d => d.Services.Any(s => s.FullServiceType == AvTransportServiceType));

            if (avDevice is null)
            {
                return null;
            }

            var avService = avDevice.Services.First(s => s.FullServiceType == AvTransportServiceType);
            if (avService.ControlUrl is null)
            {
                // Renderer-type device but missing the transport control URL —
                // cannot drive playback, skip per the locator contract.
                return null;
            }

            // RenderingControl commonly lives on the same embedded device node as
            // AVTransport, but not always; search the whole tree independently.
            var renderingDevice = allDevices
                .FirstOrDefault(d => d.Services.Any(s => s.FullServiceType == RenderingControlServiceType));

            var renderingService = renderingDevice?.Services
                .FirstOrDefault(s => s.FullServiceType == RenderingControlServiceType);

            // Prefer the root node's UDN; fall back to the SSDP USN and
            // finally a generated UUID so every descriptor has a unique key.
            var udn = !string.IsNullOrWhiteSpace(root.Udn)
                ? root.Udn
                : device.Usn ?? Guid.NewGuid().ToString();

            var avControlUrl = ResolveAbsolute(baseUri, avService.ControlUrl);
            // A relative control URL with no base cannot be resolved, so the device is skipped.
            if (avControlUrl is null) return null;

            return new UpnpDeviceDescriptor
            {
                Udn = udn,
                FriendlyName = string.IsNullOrWhiteSpace(root.FriendlyName) ? udn : root.FriendlyName!,
                Manufacturer = root.Manufacturer ?? string.Empty,
                ModelName = root.ModelName ?? string.Empty,
                Location = device.DescriptionLocation!,
                AvTransportControlUrl = avControlUrl,
                RenderingControlControlUrl = ResolveAbsolute(baseUri, renderingService?.ControlUrl),
                IconUrl = root.Icons.Count > 0
                    ? ResolveAbsolute(baseUri, root.Icons[0].Url)
                    : null
            };
        }
        catch (Exception ex)
        {
            log.Warning($"UpnpDeviceLocator: failed to describe device at {device.DescriptionLocation}: {ex.GetType().Name}: {ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// Returns <c>true</c> when a discovered device's notification type is an
    /// obvious non-renderer (DIAL/Cast, plain MediaServer, WAN/gateway
    /// infrastructure) that isn't worth the cost of a device-description
    /// fetch — see <see cref="NonRendererNotificationTypes" />.<para />
    /// Devices whose notification type is not listed still go through the
    /// service-tree check in <see cref="TryDescribeAsync" />.
    /// </summary>
    internal static bool IsObviouslyNotARenderer(string? notificationType)
    {
        // An unknown or empty type is not filtered out, so the description check still decides.
        if (string.IsNullOrEmpty(notificationType)) return false;
        return NonRendererNotificationTypes.Any(
            prefix => notificationType!.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
    }

    private static Uri? ResolveAbsolute(Uri? baseUri, Uri? maybeRelative)
    {
        if (maybeRelative is null) return null;
        // Absolute URLs are kept unchanged, even when they point at a different host from the
        // description.
        if (maybeRelative.IsAbsoluteUri) return maybeRelative;
        if (baseUri is null) return null;
        return new Uri(baseUri, maybeRelative);
    }

    /// <summary>Yield every device in the tree rooted at <paramref name="device" />, document order.</summary>
    private static IEnumerable<SsdpDevice> FlattenDevices(SsdpDevice device)
    {
        yield return device;
        foreach (var child in device.Devices)
            foreach (var nested in FlattenDevices(child))
                yield return nested;
    }

    public void Dispose()
    {
        // Unsubscribes before the RSSDP locator is disposed.
        StopBackgroundListening();
        _locator.Dispose();
    }
}
