/*
 * Helpers for the UPnP tests. They provide a logger that only records message text, settings with
 * a chosen cast port and UPnP logging on, and loopback helpers. The helpers pick a free TCP port,
 * send one AVTransport SOAP action and read an element of the reply, and poll a condition until it
 * holds.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Upnp;
using Helium.Upnp.Transport;

namespace Helium.Upnp.Tests
{
    internal sealed class TestLog : IImLog
    {
        /// <summary>
        /// A concurrent queue lets messages be added from background threads while a test reads
        /// them.
        /// </summary>
        public ConcurrentQueue<string> Messages { get; } = new();
        public void Trace(string message) => Messages.Enqueue(message);
        public void Debug(string message) => Messages.Enqueue(message);
        public void Info(string message) => Messages.Enqueue(message);
        public void Warning(string message) => Messages.Enqueue(message);
        public void Error(string message) => Messages.Enqueue(message);
        /// <summary>
        /// Only the message text is kept; exceptions and extra properties are dropped, so tests can
        /// only match on text.
        /// </summary>
        public void Error(string message, Exception exception, bool report = false) => Messages.Enqueue(message);
        public void Error(string message, Exception exception, Dictionary<string, string> props) => Messages.Enqueue(message);
    }

    internal sealed class TestSettings : IUpnpServiceSettings
    {
        public int UpnpCastPort { get; set; }
        public bool LogUPnP { get; set; } = true;
    }

    internal static class Loopback
    {
        public static int FreePort()
        {
            // Binding port 0 makes the system pick a free port. Stopping the listener frees it
            // again, so another socket could take it before the caller binds.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Asks the renderer for one AVTransport value, in the envelope the transport controller sends.</summary>
        public static async Task<string> AskAsync(Uri controlUrl, string action, string element)
        {
            const string service = "urn:schemas-upnp-org:service:AVTransport:1";
            using var http = new HttpClient();
            using var request = new HttpRequestMessage(HttpMethod.Post, controlUrl)
            {
                Content = new StringContent(UpnpTransportController.BuildEnvelope(service, action, string.Empty), Encoding.UTF8, "text/xml"),
            };
            // The header value is the service URN and the action joined by "#" inside double
            // quotes, such as the URN followed by "#GetTransportInfo".
            request.Headers.Add("SOAPACTION", $"\"{service}#{action}\"");
            using var response = await http.SendAsync(request);
            // The status code is not checked. The reply body goes straight to SoapResponseParser,
            // which picks out the named element.
            return SoapResponseParser.ParseElement(await response.Content.ReadAsStringAsync(), element);
        }

        public static async Task WaitForAsync(Func<bool> condition)
        {
            // Checks at most 100 times, 100 ms apart (about ten seconds), and stops early once the
            // condition holds. The assertion below fails if it never did.
            for (var i = 0; i < 100 && !condition(); i++)
                await Task.Delay(100);
            Assert.True(condition());
        }
    }
}
