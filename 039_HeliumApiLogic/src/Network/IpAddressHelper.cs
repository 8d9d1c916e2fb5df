/*
 * Collects the host's IPv4 addresses as strings by resolving the local host name through DNS.
 * Addresses that start with 169. or 127. are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Helium.Api.Logic.Network
{
    public class IpAddressHelper
    { 
        public static async Task<List<String>> GetLocalIpAddresses()
        {
            IPHostEntry host = await Dns.GetHostEntryAsync(Dns.GetHostName());
            var addresses = new List<String>();
            var gateway = GetDefaultGateway()?.GetIPProperties();
            // Only InterNetwork (IPv4) entries are considered, and IPv6 entries are skipped.
            foreach (var ip in host.AddressList.Where(a => a.AddressFamily == AddressFamily.InterNetwork))
            {
                // Note: This is not using the gateway
                var address = ip.ToString();
                if (!address.StartsWith("169.") && !address.StartsWith("127."))
                {
                    addresses.Add(address);
                }
            }

            return addresses;
        }

        /// <summary>
        /// Returns the first interface that is up and not loopback, in the order the OS lists them,
        /// or null when none qualifies.
        /// </summary>
        private static NetworkInterface? GetDefaultGateway()
        {
            return NetworkInterface
                .GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up)
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .FirstOrDefault();
        }

    }
}
