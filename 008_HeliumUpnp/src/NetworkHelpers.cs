/*
 * Picks an IPv4 address string for this machine on its local network. A first pass keeps adapters
 * that are up, are neither loopback nor tunnel, and do not look virtual by name or description,
 * and it tries wired and Wi-Fi adapters first. If none of those has an IPv4 address, a second pass
 * drops only the virtual-name test. When both passes find nothing, the loopback address is
 * returned.
 */
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Helium.Upnp
{
    internal static class NetworkHelpers
    {
        public static string GetLanIPv4Address()
        {
            // OrderByDescending on a bool puts true first, and the sort is stable, so Ethernet and
            // Wi-Fi adapters come ahead of the rest while each group keeps the order the system
            // reported.
            var candidates = NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic => nic.OperationalStatus == OperationalStatus.Up)
                .Where(nic => nic.NetworkInterfaceType is not NetworkInterfaceType.Loopback and not NetworkInterfaceType.Tunnel)
                .Where(nic => !LooksVirtual(nic))
                .OrderByDescending(nic => nic.NetworkInterfaceType is NetworkInterfaceType.Ethernet or NetworkInterfaceType.Wireless80211)
                .ToList();

            foreach (var nic in candidates)
            {
                var ipProps = nic.GetIPProperties();
                // Takes the adapter's first IPv4 unicast address; an adapter with only IPv6
                // addresses yields null and the loop moves on.
                var ipv4 = ipProps.UnicastAddresses
                    .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
                if (ipv4 != null)
                    return ipv4.Address.ToString();
            }

            // Fallback: ignore the virtual-network filter, keep the rest.
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus != OperationalStatus.Up)
                    continue;
                if (nic.NetworkInterfaceType is NetworkInterfaceType.Loopback or NetworkInterfaceType.Tunnel)
                    continue;

                var ipProps = nic.GetIPProperties();
                var ipv4 = ipProps.UnicastAddresses
                    .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
                if (ipv4 != null)
                    return ipv4.Address.ToString();
            }

            return "127.0.0.1";
        }

        /// <summary>
        /// Case-insensitive substring test over the name and description joined by a space; one
        /// match is enough, so an adapter described as "My VPN Adapter" is excluded.
        /// </summary>
        private static bool LooksVirtual(NetworkInterface nic)
        {
            var text = (nic.Name + " " + nic.Description).ToLowerInvariant();
            return text.Contains("virtual")
                || text.Contains("vethernet")
                || text.Contains("hyper-v")
                || text.Contains("vmware")
                || text.Contains("virtualbox")
                || text.Contains("docker")
                || text.Contains("wsl")
                || text.Contains("vpn")
                || text.Contains("tap-")
                || text.Contains("tailscale")
                || text.Contains("zerotier")
                || text.Contains("npcap")
                || text.Contains("loopback");
        }
    }
}
