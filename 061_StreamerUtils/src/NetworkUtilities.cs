/*
 * Finds or checks local TCP ports by binding a throwaway IPv4 socket. Binding to port 0 lets the
 * operating system assign a free port. A failed bind to a given port is taken to mean the port is
 * in use.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Streamer.Utils
{
    public class NetworkUtilities
    {
        public static ushort FindFreeTcpPort()
        {
            return FindFreeTcpPort(null);
        }

        public static ushort FindFreeTcpPort(IPAddress address)
        {
            // A null address or IPAddress.Any is replaced with loopback, so the port is assigned
            // on 127.0.0.1.
            if (address == null || address.Equals(IPAddress.Any))
                address = IPAddress.Loopback;

            IPEndPoint endPoint = new IPEndPoint(address, 0);
            using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP))
            {
                socket.Bind(endPoint);
                // The socket is disposed on return, so the port is reported but not held for the
                // caller.
                return (ushort)((IPEndPoint)socket.LocalEndPoint).Port;
            }
        }

        public static bool IsPortFree(ushort port)
        {
            IPAddress address = IPAddress.Loopback;
            IPEndPoint endPoint = new IPEndPoint(address, port);
            // Only the loopback address is tested; any bind exception, whatever its cause, is
            // reported as "not free".
            using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP))
            {
                try
                {
                    socket.Bind(endPoint);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

    }
}
