// Stand-in UPnP media renderer (a device): serves its device description and an AVTransport:1
// service over HTTP, answers SSDP searches (SsdpResponder), keeps the transport state that the
// SOAP actions set, and on Play fetches the media URL it was given, as a renderer does. It
// decodes and plays nothing; with a media-dump file set, each complete fetch is written there.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace UpnpRenderer.StandIn;

/// <summary>
/// Keeps one transport's state under _gate. Each SOAP POST goes to Control, which moves the state
/// among NO_MEDIA_PRESENT, STOPPED, PLAYING and PAUSED_PLAYBACK. It works out the position from the
/// stored offset plus the wall-clock time since playing began, and starts or cancels the single
/// background fetch. Start has to run before any request is served. Dispose cancels the fetch, then
/// closes the listener and the client.
/// </summary>
public sealed class RendererStandIn : IDisposable
{
    public const string DeviceType = "urn:schemas-upnp-org:device:MediaRenderer:1";
    public const string AvTransportType = "urn:schemas-upnp-org:service:AVTransport:1";
    private static readonly string[] Actions =
        { "SetAVTransportURI", "Play", "Pause", "Stop", "Seek", "GetTransportInfo", "GetPositionInfo" };

    private readonly string _name;
    private readonly string _mediaDump;
    private readonly HttpListener _listener = new();
    private readonly HttpClient _http = new();
    private readonly object _gate = new();
    private SsdpResponder _ssdp;

    private string _state = "NO_MEDIA_PRESENT";
    private string _uri = string.Empty;
    private string _metadata = string.Empty;
    private TimeSpan _position;
    private DateTime _playingSinceUtc;
    private CancellationTokenSource _fetch;

    public RendererStandIn(IPAddress address, int port, string name, string mediaDump)
    {
        _name = name;
        _mediaDump = mediaDump;
        Udn = "uuid:" + Guid.NewGuid();
        var root = $"http://{address}:{port}/";
        _listener.Prefixes.Add(root);
        DescriptionUrl = new Uri(root + "description.xml");
        ControlUrl = new Uri(root + "AVTransport/control");
    }

    public string Udn { get; }
    public Uri DescriptionUrl { get; }
    public Uri ControlUrl { get; }

    /// <summary>This machine's first IPv4 address on an interface that is up, loopback last.</summary>
    public static IPAddress DefaultAddress() =>
        NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.OperationalStatus == OperationalStatus.Up)
            .OrderBy(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback)
            .SelectMany(n => n.GetIPProperties().UnicastAddresses)
            .Select(a => a.Address)
            .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? IPAddress.Loopback;

    public void Start()
    {
        _listener.Start();
        _ = Task.Run(AcceptLoopAsync);
        _ssdp = new SsdpResponder(Udn, DeviceType, AvTransportType, DescriptionUrl);
        _ssdp.Start();
    }

    public void Dispose()
    {
        _ssdp?.Dispose();
        lock (_gate) _fetch?.Cancel();
        _listener.Close();
        _http.Dispose();
    }

    private async Task AcceptLoopAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); }
            catch (Exception ex) when (ex is HttpListenerException or ObjectDisposedException) { return; }
            _ = Task.Run(() => Handle(context));
        }
    }

    private async Task Handle(HttpListenerContext context)
    {
        var response = context.Response;
        try
        {
            switch (context.Request.Url.AbsolutePath)
            {
                case "/description.xml":
                    Write(response, 200, DescriptionXml());
                    break;
                case "/AVTransport/scpd.xml":
                    Write(response, 200, ScpdXml());
                    break;
                case "/AVTransport/control" when context.Request.HttpMethod == "POST":
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        var (status, body) = Control(await reader.ReadToEndAsync());
                        Write(response, status, body);
                    }
                    break;
                // SUBSCRIBE requests to the advertised /AVTransport/event path also end here with
                // 404, so no LastChange events are sent, unlike a UPnP renderer, which supports
                // eventing.
                default:
                    response.StatusCode = 404;
                    response.Close();
                    break;
            }
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine($"renderer: {context.Request.Url}: {ex.Message}");
            try { response.StatusCode = 500; response.Close(); } catch { }
        }
    }

    private static void Write(HttpListenerResponse response, int status, string xml)
    {
        var bytes = Encoding.UTF8.GetBytes(xml);
        response.StatusCode = status;
        response.ContentType = "text/xml; charset=\"utf-8\"";
        response.ContentLength64 = bytes.Length;
        response.OutputStream.Write(bytes);
        response.Close();
    }

    /// <summary>Runs one AVTransport action from a SOAP request; answers (HTTP status, SOAP body).</summary>
    private (int Status, string Body) Control(string soap)
    {
        var call = XDocument.Parse(soap).Descendants().First(e => e.Name.LocalName == "Body").Elements().First();
        var action = call.Name.LocalName;
        // InstanceID is never read, so every instance number acts on the one transport, where
        // AVTransport rejects an unknown instance with fault 718.
        string Arg(string name) => call.Elements().FirstOrDefault(e => e.Name.LocalName == name)?.Value ?? string.Empty;
        Console.WriteLine($"renderer: {action}");

        lock (_gate)
        {
            switch (action)
            {
                case "SetAVTransportURI":
                    if (!Uri.TryCreate(Arg("CurrentURI"), UriKind.Absolute, out _))
                        return Fault(716, "Resource not found");
                    StopFetch();
                    _uri = Arg("CurrentURI");
                    _metadata = Arg("CurrentURIMetaData");
                    _position = TimeSpan.Zero;
                    _state = "STOPPED";
                    return Ok(action);
                case "Play":
                    if (_state == "NO_MEDIA_PRESENT")
                        return Fault(701, "Transition not available");
                    if (_state != "PLAYING")
                        _playingSinceUtc = DateTime.UtcNow;
                    if (_fetch == null)
                        StartFetch(_uri);
                    _state = "PLAYING";
                    return Ok(action);
                case "Pause":
                    if (_state != "PLAYING")
                        return Fault(701, "Transition not available");
                    _position = Position();
                    _state = "PAUSED_PLAYBACK";
                    return Ok(action);
                case "Stop":
                    if (_state == "NO_MEDIA_PRESENT")
                        return Fault(701, "Transition not available");
                    StopFetch();
                    _position = TimeSpan.Zero;
                    _state = "STOPPED";
                    return Ok(action);
                case "Seek":
                    if (_state == "NO_MEDIA_PRESENT")
                        return Fault(701, "Transition not available");
                    if (Arg("Unit") != "REL_TIME" && Arg("Unit") != "ABS_TIME")
                        return Fault(710, "Seek mode not supported");
                    if (!TimeSpan.TryParse(Arg("Target"), CultureInfo.InvariantCulture, out var target))
                        return Fault(711, "Illegal seek target");
                    _position = target;
                    _playingSinceUtc = DateTime.UtcNow;
                    return Ok(action);
                case "GetTransportInfo":
                    return Ok(action, ("CurrentTransportState", _state), ("CurrentTransportStatus", "OK"), ("CurrentSpeed", "1"));
                case "GetPositionInfo":
                    var time = Position().ToString(@"h\:mm\:ss", CultureInfo.InvariantCulture);
                    return Ok(action, ("Track", _uri.Length > 0 ? "1" : "0"), ("TrackDuration", "NOT_IMPLEMENTED"),
                        ("TrackMetaData", _metadata), ("TrackURI", _uri), ("RelTime", time), ("AbsTime", time),
                        ("RelCount", "2147483647"), ("AbsCount", "2147483647"));
                // Fault 401 also goes to actions that AVTransport:1 requires but that are not
                // handled here, such as GetMediaInfo, GetDeviceCapabilities and
                // GetTransportSettings.
                default:
                    return Fault(401, "Invalid Action");
            }
        }
    }

    private TimeSpan Position() => _state == "PLAYING" ? _position + (DateTime.UtcNow - _playingSinceUtc) : _position;

    /// <summary>Reads the whole media body as a renderer buffering it would; Stop or a new URI cancels it.</summary>
    private void StartFetch(string uri)
    {
        var cts = new CancellationTokenSource();
        _fetch = cts;
        _ = Task.Run(async () =>
        {
            try
            {
                var bytes = await _http.GetByteArrayAsync(uri, cts.Token);
                Console.WriteLine($"renderer: fetched {bytes.Length} bytes from {uri}");
                if (_mediaDump != null)
                {
                    await File.WriteAllBytesAsync(_mediaDump + ".part", bytes);
                    File.Move(_mediaDump + ".part", _mediaDump, true);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"renderer: fetching {uri} ended: {ex.Message}");
            }
        });
    }

    private void StopFetch()
    {
        _fetch?.Cancel();
        _fetch = null;
    }

    private static (int, string) Ok(string action, params (string Name, string Value)[] outArgs)
    {
        var args = string.Concat(outArgs.Select(a => $"<{a.Name}>{SecurityElement.Escape(a.Value)}</{a.Name}>"));
        return (200, Envelope($"<u:{action}Response xmlns:u=\"{AvTransportType}\">{args}</u:{action}Response>"));
    }

    private static (int, string) Fault(int code, string description) =>
        (500, Envelope("<s:Fault><faultcode>s:Client</faultcode><faultstring>UPnPError</faultstring><detail>" +
                       "<UPnPError xmlns=\"urn:schemas-upnp-org:control-1-0\">" +
                       $"<errorCode>{code}</errorCode><errorDescription>{description}</errorDescription>" +
                       "</UPnPError></detail></s:Fault>"));

    private static string Envelope(string body) =>
        "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
        "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\" s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\">" +
        $"<s:Body>{body}</s:Body></s:Envelope>";

    /// <summary>
    /// Only AVTransport is listed, while a MediaRenderer:1 device also has the RenderingControl and
    /// ConnectionManager services.
    /// </summary>
    private string DescriptionXml() =>
        "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
        "<root xmlns=\"urn:schemas-upnp-org:device-1-0\"><specVersion><major>1</major><minor>0</minor></specVersion>" +
        $"<device><deviceType>{DeviceType}</deviceType><friendlyName>{SecurityElement.Escape(_name)}</friendlyName>" +
        "<manufacturer>Helium</manufacturer><modelName>UpnpRenderer.StandIn</modelName>" +
        $"<UDN>{Udn}</UDN><serviceList><service><serviceType>{AvTransportType}</serviceType>" +
        "<serviceId>urn:upnp-org:serviceId:AVTransport</serviceId><SCPDURL>/AVTransport/scpd.xml</SCPDURL>" +
        "<controlURL>/AVTransport/control</controlURL><eventSubURL>/AVTransport/event</eventSubURL>" +
        "</service></serviceList></device></root>";

    /// <summary>
    /// The actions are listed by name only, with no arguments and no serviceStateTable, unlike a
    /// full SCPD.
    /// </summary>
    private static string ScpdXml() =>
        "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
        "<scpd xmlns=\"urn:schemas-upnp-org:service-1-0\"><specVersion><major>1</major><minor>0</minor></specVersion><actionList>" +
        string.Concat(Actions.Select(a => $"<action><name>{a}</name></action>")) +
        "</actionList></scpd>";
}
