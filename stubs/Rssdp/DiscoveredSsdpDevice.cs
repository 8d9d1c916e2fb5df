// Stand-in for Rssdp: a device as an SSDP search answer or NOTIFY message announced it, and the
// events that carry it.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Rssdp
{
    /// <summary>One SSDP announcement: notification/search type, USN and description location.</summary>
    public class DiscoveredSsdpDevice
    {
        private static readonly HttpClient Http = new HttpClient();

        public string NotificationType { get; internal set; }
        public string Usn { get; internal set; }
        public Uri DescriptionLocation { get; internal set; }

        /// <summary>Fetches the device description from <see cref="DescriptionLocation" /> and reads it.</summary>
        public async Task<SsdpDevice> GetDeviceInfo()
        {
            var xml = await Http.GetStringAsync(DescriptionLocation).ConfigureAwait(false);
            return SsdpDevice.Parse(xml);
        }
    }

    /// <summary>A device announced itself (ssdp:alive).</summary>
    public class DeviceAvailableEventArgs : EventArgs
    {
        public DeviceAvailableEventArgs(DiscoveredSsdpDevice discoveredDevice) => DiscoveredDevice = discoveredDevice;
        public DiscoveredSsdpDevice DiscoveredDevice { get; }
    }

    /// <summary>A device said goodbye (ssdp:byebye).</summary>
    public class DeviceUnavailableEventArgs : EventArgs
    {
        public DeviceUnavailableEventArgs(DiscoveredSsdpDevice discoveredDevice) => DiscoveredDevice = discoveredDevice;
        public DiscoveredSsdpDevice DiscoveredDevice { get; }
    }
}
