namespace Lornevik.Networking;

using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Lornevik.Networking.Core.Interop;

/// <summary>
/// Maps a port on the UPnP router to this machine through the Windows NAT traversal COM object.
/// </summary>
public class PortMapper
{
    public void AddTcpMapping(string description, int port, bool enabled)
    {
        IUPnPNAT nat = (IUPnPNAT)Activator.CreateInstance(Type.GetTypeFromProgID("NATUPnP.UPnPNAT", true));
        string localAddress = Dns.GetHostAddresses(Dns.GetHostName())
            .First(a => a.AddressFamily == AddressFamily.InterNetwork).ToString();

        nat.StaticPortMappingCollection.Add(port, "TCP", port, localAddress, enabled, description);
    }
}
