// Stand-in UPnP media renderer, its SSDP side: joins the SSDP multicast group on every IPv4
// interface of this machine that is up, answers M-SEARCH requests (multicast or unicast to port
// 1900) that match the renderer, and multicasts ssdp:alive on start and ssdp:byebye on stop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UpnpRenderer.StandIn;

/// <summary>
/// Binds one UDP socket to port 1900 with address reuse, so it can share the port with other SSDP
/// listeners, and joins the multicast group on each interface. A background loop then answers
/// M-SEARCH requests with one response per matching type. Dispose sends byebye before it cancels
/// the loop and closes the socket.
/// </summary>
internal sealed class SsdpResponder : IDisposable
{
    private const int SsdpPort = 1900;
    private static readonly IPAddress Group = IPAddress.Parse("239.255.255.250");

    private readonly string _udn;
    private readonly string[] _types;
    private readonly Uri _location;
    private readonly Socket _socket = new(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
    private readonly List<IPAddress> _interfaces = new();
    private readonly CancellationTokenSource _cts = new();

    public SsdpResponder(string udn, string deviceType, string serviceType, Uri location)
    {
        _udn = udn;
        _types = new[] { "upnp:rootdevice", udn, deviceType, serviceType };
        _location = location;
    }

    public void Start()
    {
        _socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        _socket.Bind(new IPEndPoint(IPAddress.Any, SsdpPort));
        _socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastLoopback, true);
        foreach (var address in NetworkInterface.GetAllNetworkInterfaces()
                     .Where(n => n.OperationalStatus == OperationalStatus.Up)
                     .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                     .Select(a => a.Address)
                     .Where(a => a.AddressFamily == AddressFamily.InterNetwork))
        {
            try
            {
                _socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(Group, address));
                _interfaces.Add(address);
            }
            catch (SocketException ex)
            {
                Console.Error.WriteLine($"renderer: no SSDP multicast on {address}: {ex.Message}");
            }
        }

        _ = Task.Run(ListenAsync);
        // ssdp:alive is sent only this once and not repeated before the 1800-second max-age runs
        // out, as UPnP devices do.
        Notify("ssdp:alive");
    }

    public void Dispose()
    {
        Notify("ssdp:byebye");
        _cts.Cancel();
        _socket.Dispose();
    }

    private async Task ListenAsync()
    {
        var buffer = new byte[8192];
        while (!_cts.IsCancellationRequested)
        {
            SocketReceiveFromResult received;
            try
            {
                received = await _socket.ReceiveFromAsync(buffer, SocketFlags.None, new IPEndPoint(IPAddress.Any, 0), _cts.Token);
            }
            catch (Exception ex) when (ex is OperationCanceledException or ObjectDisposedException or SocketException)
            {
                return;
            }

            var lines = Encoding.UTF8.GetString(buffer, 0, received.ReceivedBytes).Split("\r\n");
            if (!lines[0].StartsWith("M-SEARCH", StringComparison.OrdinalIgnoreCase))
                continue;
            var st = lines.Skip(1)
                .Where(l => l.StartsWith("ST:", StringComparison.OrdinalIgnoreCase))
                .Select(l => l[3..].Trim())
                .FirstOrDefault();
            var matches = st == "ssdp:all" ? _types : _types.Where(t => t == st).ToArray();
            // Answers go out at once. The MX delay that UPnP devices spread their responses over
            // is not read, and neither is the MAN header.
            foreach (var type in matches)
            {
                var answer = "HTTP/1.1 200 OK\r\n" +
                             "CACHE-CONTROL: max-age=1800\r\n" +
                             "EXT:\r\n" +
                             $"LOCATION: {_location}\r\n" +
                             "SERVER: Linux UPnP/1.0 UpnpRenderer.StandIn/1.0\r\n" +
                             $"ST: {type}\r\n" +
                             $"USN: {Usn(type)}\r\n\r\n";
                await _socket.SendToAsync(Encoding.ASCII.GetBytes(answer), SocketFlags.None, received.RemoteEndPoint);
            }
        }
    }

    private string Usn(string type) => type == _udn ? _udn : _udn + "::" + type;

    /// <summary>Multicasts one NOTIFY per announced type on every joined interface.</summary>
    private void Notify(string nts)
    {
        foreach (var address in _interfaces)
        {
            try
            {
                _socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, address.GetAddressBytes());
                foreach (var type in _types)
                {
                    var message = "NOTIFY * HTTP/1.1\r\n" +
                                  $"HOST: {Group}:{SsdpPort}\r\n" +
                                  "CACHE-CONTROL: max-age=1800\r\n" +
                                  (nts == "ssdp:alive" ? $"LOCATION: {_location}\r\n" : string.Empty) +
                                  $"NT: {type}\r\n" +
                                  $"NTS: {nts}\r\n" +
                                  $"USN: {Usn(type)}\r\n\r\n";
                    _socket.SendTo(Encoding.ASCII.GetBytes(message), new IPEndPoint(Group, SsdpPort));
                }
            }
            catch (SocketException ex)
            {
                Console.Error.WriteLine($"renderer: NOTIFY on {address}: {ex.Message}");
            }
        }
    }
}
