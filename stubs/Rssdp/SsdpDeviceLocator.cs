// Stand-in for Rssdp: the SSDP device locator. Sends M-SEARCH requests from one local IPv4 address
// to the SSDP multicast group (and, as a UPnP 1.1 unicast search, to port 1900 of that address
// itself, which reaches devices on this machine where multicast does not loop back), collects the
// answers, and listens for the NOTIFY messages devices multicast when they come and go.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Rssdp
{
    public class SsdpDeviceLocator : IDisposable
    {
        private const int SsdpPort = 1900;
        private static readonly IPAddress MulticastGroup = IPAddress.Parse("239.255.255.250");

        private readonly IPAddress _localAddress;
        private Socket _notifySocket;
        private CancellationTokenSource _notifyCts;

        /// <param name="localIpAddress">The IPv4 address of this machine to search from and listen on.</param>
        public SsdpDeviceLocator(string localIpAddress)
        {
            _localAddress = IPAddress.Parse(localIpAddress);
        }

        public event EventHandler<DeviceAvailableEventArgs> DeviceAvailable;
        public event EventHandler<DeviceUnavailableEventArgs> DeviceUnavailable;

        /// <summary>
        /// Sends an M-SEARCH for <paramref name="searchTarget" /> and returns every distinct answer
        /// received within <paramref name="searchWaitTime" />.
        /// </summary>
        public async Task<IEnumerable<DiscoveredSsdpDevice>> SearchAsync(string searchTarget, TimeSpan searchWaitTime)
        {
            using var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.Bind(new IPEndPoint(_localAddress, 0));
            socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, _localAddress.GetAddressBytes());
            socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastLoopback, true);
            socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 4);

            // MX: the seconds a device may wait before answering, 1 to 5.
            var mx = Math.Clamp((int)searchWaitTime.TotalSeconds, 1, 5);
            var search = Encoding.ASCII.GetBytes(
                "M-SEARCH * HTTP/1.1\r\n" +
                $"HOST: {MulticastGroup}:{SsdpPort}\r\n" +
                "MAN: \"ssdp:discover\"\r\n" +
                $"MX: {mx}\r\n" +
                $"ST: {searchTarget}\r\n\r\n");
            await socket.SendToAsync(search, SocketFlags.None, new IPEndPoint(MulticastGroup, SsdpPort)).ConfigureAwait(false);
            await socket.SendToAsync(search, SocketFlags.None, new IPEndPoint(_localAddress, SsdpPort)).ConfigureAwait(false);

            var found = new Dictionary<string, DiscoveredSsdpDevice>();
            var buffer = new byte[8192];
            using var wait = new CancellationTokenSource(searchWaitTime);
            while (!wait.IsCancellationRequested)
            {
                SocketReceiveFromResult received;
                try
                {
                    received = await socket.ReceiveFromAsync(buffer, SocketFlags.None, new IPEndPoint(IPAddress.Any, 0), wait.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    break;
                }

                var message = SsdpMessage.Parse(buffer, received.ReceivedBytes);
                if (message == null || !message.StartLine.StartsWith("HTTP/1.1 200", StringComparison.OrdinalIgnoreCase))
                    continue;
                var device = message.ToDevice("ST");
                if (device != null)
                    found[device.Usn + " " + device.DescriptionLocation] = device;
            }

            return found.Values.ToList();
        }

        /// <summary>
        /// Joins the SSDP multicast group on the local address and raises
        /// <see cref="DeviceAvailable" /> / <see cref="DeviceUnavailable" /> for each ssdp:alive /
        /// ssdp:byebye NOTIFY until <see cref="StopListeningForNotifications" />.
        /// </summary>
        public void StartListeningForNotifications()
        {
            if (_notifySocket != null) return;

            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            socket.Bind(new IPEndPoint(IPAddress.Any, SsdpPort));
            socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(MulticastGroup, _localAddress));
            _notifySocket = socket;
            _notifyCts = new CancellationTokenSource();
            _ = ListenAsync(socket, _notifyCts.Token);
        }

        public void StopListeningForNotifications()
        {
            _notifyCts?.Cancel();
            _notifyCts = null;
            _notifySocket?.Dispose();
            _notifySocket = null;
        }

        private async Task ListenAsync(Socket socket, CancellationToken ct)
        {
            var buffer = new byte[8192];
            while (!ct.IsCancellationRequested)
            {
                SocketReceiveFromResult received;
                try
                {
                    received = await socket.ReceiveFromAsync(buffer, SocketFlags.None, new IPEndPoint(IPAddress.Any, 0), ct).ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is OperationCanceledException or ObjectDisposedException or SocketException)
                {
                    return;
                }

                var message = SsdpMessage.Parse(buffer, received.ReceivedBytes);
                if (message == null || !message.StartLine.StartsWith("NOTIFY", StringComparison.OrdinalIgnoreCase))
                    continue;
                var device = message.ToDevice("NT");
                if (device == null)
                    continue;

                var nts = message.Header("NTS");
                if (string.Equals(nts, "ssdp:alive", StringComparison.OrdinalIgnoreCase))
                    DeviceAvailable?.Invoke(this, new DeviceAvailableEventArgs(device));
                else if (string.Equals(nts, "ssdp:byebye", StringComparison.OrdinalIgnoreCase))
                    DeviceUnavailable?.Invoke(this, new DeviceUnavailableEventArgs(device));
            }
        }

        public void Dispose()
        {
            StopListeningForNotifications();
        }

        /// <summary>An SSDP datagram: an HTTP-style start line and headers, no body.</summary>
        private sealed class SsdpMessage
        {
            private readonly Dictionary<string, string> _headers = new(StringComparer.OrdinalIgnoreCase);

            public string StartLine { get; private set; }

            public string Header(string name) => _headers.TryGetValue(name, out var value) ? value : null;

            public static SsdpMessage Parse(byte[] buffer, int length)
            {
                var lines = Encoding.UTF8.GetString(buffer, 0, length).Split("\r\n");
                if (lines.Length == 0 || lines[0].Length == 0) return null;

                var message = new SsdpMessage { StartLine = lines[0] };
                foreach (var line in lines.Skip(1))
                {
                    var colon = line.IndexOf(':');
                    if (colon > 0)
                        message._headers[line[..colon].Trim()] = line[(colon + 1)..].Trim();
                }
                return message;
            }

            /// <summary>
            /// The announced device; <paramref name="typeHeader" /> is ST on a search answer, NT on a
            /// NOTIFY. A byebye carries no LOCATION, so the location may be null.
            /// </summary>
            public DiscoveredSsdpDevice ToDevice(string typeHeader)
            {
                var usn = Header("USN");
                if (string.IsNullOrEmpty(usn)) return null;
                Uri.TryCreate(Header("LOCATION"), UriKind.Absolute, out var location);
                return new DiscoveredSsdpDevice
                {
                    NotificationType = Header(typeHeader),
                    Usn = usn,
                    DescriptionLocation = location,
                };
            }
        }
    }
}
