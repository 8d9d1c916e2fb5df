/*
 * Sends UPnP AVTransport and RenderingControl actions to a renderer as SOAP POST requests. Each
 * public method builds an argument fragment and hands it to SendAsync. SendAsync wraps the
 * fragment in an envelope with InstanceID 0, sets the SOAPACTION header, logs the outcome and
 * returns the response body. GetVolumeAsync is the only caller that reads that body. One
 * HttpClient is shared by all calls and released by Dispose.
 */
using System;
using System.Net.Http;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Upnp;

namespace Helium.Upnp.Transport
{
    public sealed class UpnpTransportController : IUpnpTransportController, IDisposable
    {
        private const string AvTransportServiceType = "urn:schemas-upnp-org:service:AVTransport:1";
        private const string RenderingControlServiceType = "urn:schemas-upnp-org:service:RenderingControl:1";
        private const string MasterChannel = "<Channel>Master</Channel>";

        private readonly IImLog _log;
        private readonly HttpClient _httpClient = new();

        public UpnpTransportController(IImLog log)
        {
            _log = log;
        }

        public Task SetAvTransportUriAsync(Uri controlUrl, Uri mediaUri, string didlLiteXml, CancellationToken ct = default)
        {
            _log.Info($"UpnpTransportController: SetAVTransportURI -> {controlUrl}, media={mediaUri}");

            // The media URI is escaped because an "&" in a query string would break the envelope.
            // The metadata is inserted unchanged, so it must already be escaped for text content,
            // as DidlLiteBuilder produces it.
            var args = $"<CurrentURI>{SecurityEscape(mediaUri.ToString())}</CurrentURI>" +
                       $"<CurrentURIMetaData>{didlLiteXml}</CurrentURIMetaData>";

            return SendAsync(controlUrl, AvTransportServiceType, "SetAVTransportURI", args, ct);
        }

        public Task PlayAsync(Uri controlUrl, CancellationToken ct = default)
            => SendAsync(controlUrl, AvTransportServiceType, "Play", "<Speed>1</Speed>", ct);

        public Task PauseAsync(Uri controlUrl, CancellationToken ct = default)
            => SendAsync(controlUrl, AvTransportServiceType, "Pause", string.Empty, ct);

        public Task StopAsync(Uri controlUrl, CancellationToken ct = default)
            => SendAsync(controlUrl, AvTransportServiceType, "Stop", string.Empty, ct);

        public Task SetVolumeAsync(Uri renderingControlUrl, int volume0To100, CancellationToken ct = default)
        {
            // Out-of-range volumes are clamped, so 150 becomes 100 and -5 becomes 0.
            var value = Math.Clamp(volume0To100, 0, 100);
            var args = $"{MasterChannel}<DesiredVolume>{value}</DesiredVolume>";
            return SendAsync(renderingControlUrl, RenderingControlServiceType, "SetVolume", args, ct);
        }

        public async Task<int?> GetVolumeAsync(Uri renderingControlUrl, CancellationToken ct = default)
        {
            var responseBody = await SendAsync(renderingControlUrl, RenderingControlServiceType, "GetVolume", MasterChannel, ct).ConfigureAwait(false);
            // Null when the response lacks CurrentVolume or its value is not an integer.
            return SoapResponseParser.ParseIntElement(responseBody, "CurrentVolume");
        }

        public Task SetMuteAsync(Uri renderingControlUrl, bool muted, CancellationToken ct = default)
        {
            var args = $"{MasterChannel}<DesiredMute>{(muted ? 1 : 0)}</DesiredMute>";
            return SendAsync(renderingControlUrl, RenderingControlServiceType, "SetMute", args, ct);
        }

        // Returns the SOAP response body; throws HttpRequestException on non-2xx.
        private async Task<string> SendAsync(
            Uri controlUrl,
            string serviceType,
            string actionName,
            string argumentsXml,
            CancellationToken ct)
        {
            var envelope = BuildEnvelope(serviceType, actionName, argumentsXml);

            using var request = new HttpRequestMessage(HttpMethod.Post, controlUrl)
            {
                Content = new StringContent(envelope, Encoding.UTF8, "text/xml"),
            };
            // The header value is the service type and the action name joined by "#" and wrapped
            // in double quotes, e.g. "urn:schemas-upnp-org:service:RenderingControl:1#SetVolume".
            request.Headers.Add("SOAPACTION", $"\"{serviceType}#{actionName}\"");

            using var response = await _httpClient.SendAsync(request, ct).ConfigureAwait(false);
            // The body is read before the status check so that a fault response can be parsed and
            // logged.
            var body = await response.Content.ReadAsStringAsync(ct).ConfigureAwait(false);

            if (!response.IsSuccessStatusCode)
            {
                // Fall back to the whole body when no fault description parses.
                var detail = SoapResponseParser.ParseFaultDescription(body);
                _log.Warning($"UpnpTransportController: {actionName} -> {controlUrl} returned {(int)response.StatusCode} {response.StatusCode}. {detail ?? body}");
                // The exception is thrown only after the warning has been logged, and no body is
                // returned on failure.
                response.EnsureSuccessStatusCode();
            }

            _log.Debug($"UpnpTransportController: {actionName} -> {controlUrl} succeeded ({(int)response.StatusCode}).");
            return body;
        }

        /// <summary>
        /// Every action targets InstanceID 0, and the arguments follow it unescaped, so callers
        /// must escape any text values they pass in.
        /// </summary>
        internal static string BuildEnvelope(string serviceType, string actionName, string argumentsXml) =>
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
            "<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" " +
            "xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">" +
            "<s:Body>" +
            $"<u:{actionName} xmlns:u=\"{serviceType}\">" +
            "<InstanceID>0</InstanceID>" +
            argumentsXml +
            "</u:" + actionName + ">" +
            "</s:Body></s:Envelope>";

        private static string SecurityEscape(string value) =>
            SecurityElement.Escape(value) ?? string.Empty;

        /// <summary>
        /// Disposes the client that all requests share; any later call would use a disposed client.
        /// </summary>
        public void Dispose() => _httpClient.Dispose();
    }
}
