/*
 * Picks one local IPv4 address to report. It skips interfaces that are not up or have no gateway,
 * and loopback addresses. On Windows, a DNS-eligible address from DHCP wins at once, any other
 * DNS-eligible address beats a non-eligible one, and the first non-eligible address is the last
 * resort.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.Versioning;

namespace Helium.Api.Utils.Helpers;

[SupportedOSPlatform("windows")]
public class NetworkUtils {
  #region Methods

  public static string GetLocalIpAddress() {
    // Best candidate so far, which is kept until the loops end unless a DHCP, DNS-eligible address
    // returns early.
    UnicastIPAddressInformation? adapterAddress = null;
    foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces()) {
      if (networkInterface.OperationalStatus != OperationalStatus.Up)
        continue;
      IPInterfaceProperties properties = networkInterface.GetIPProperties();
      // Find gateway
      if (properties.GatewayAddresses.Count == 0) continue;

      foreach (UnicastIPAddressInformation ip in properties.UnicastAddresses) {
        if (ip.Address.AddressFamily != AddressFamily.InterNetwork ||
            IPAddress.IsLoopback(ip.Address))
          continue;
        // DNS eligibility and prefix origin are Windows-only facts; elsewhere the first address
        // found is used
        if (!OperatingSystem.IsWindows())
          return ip.Address.ToString();
        // DnsEligible network addresses are preferred
        if (!ip.IsDnsEligible) {
          if (adapterAddress == null) {
            adapterAddress = ip;
          }
          // DHCP addresses are returned right away
        } else if (ip.PrefixOrigin != PrefixOrigin.Dhcp) {
          // Only an empty or non-eligible candidate is replaced, so the first eligible static
          // address found is kept over later ones.
          if (adapterAddress == null || !adapterAddress.IsDnsEligible) {
            adapterAddress = ip;
          }
        } else {
          return ip.Address.ToString();
        }
      }
    }

    // Empty string when no interface offered a usable address.
    return adapterAddress == null ? "" : adapterAddress.Address.ToString();
  }

  #endregion
}
