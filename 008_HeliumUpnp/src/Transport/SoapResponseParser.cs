/*
 * Reads single values out of SOAP response bodies, returning null instead of throwing for empty or
 * malformed XML.
 */
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Helium.Upnp.Transport
{
    internal static class SoapResponseParser
    {
        internal static int? ParseIntElement(string? body, string localName)
            => int.TryParse(ParseElement(body, localName), out var value) ? value : null;

        internal static string? ParseElement(string? body, string localName)
        {
            if (string.IsNullOrWhiteSpace(body)) return null;
            try
            {
                var doc = XDocument.Parse(body);
                // Matches on the local name only, so namespace prefixes are ignored, and takes the
                // first match in document order; Value joins all the text beneath it.
                var el = doc.Descendants().FirstOrDefault(e => e.Name.LocalName == localName);
                return el?.Value;
            }
            catch (XmlException)
            {
                return null;
            }
        }

        internal static string? ParseFaultDescription(string? body)
        {
            var code = ParseElement(body, "errorCode");
            var description = ParseElement(body, "errorDescription");
            if (code == null && description == null) return null;
            // For example, errorCode 501 with errorDescription "Action Failed" gives "501: Action
            // Failed"; when only one of them is present, it is returned alone.
            return string.Join(": ", new[] { code, description }.Where(s => !string.IsNullOrEmpty(s)));
        }
    }
}
