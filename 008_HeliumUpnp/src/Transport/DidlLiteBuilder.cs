/*
 * Builds DIDL-Lite metadata describing one track as an MP3 audio item. The result is escaped a
 * second time so that it can sit as plain text inside a SOAP argument.
 */
using System;
using System.Security;
using Helium.App.Models.Types;

namespace Helium.Upnp.Transport
{
    public static class DidlLiteBuilder
    {
        // Sanitises user-controlled text and attribute values before DIDL-Lite interpolation.
        public static string Build(HeliumTrack track, Uri mediaUri, Uri? coverArtUri)
        {
            // Each field is escaped once for the DIDL-Lite document itself; a null title, artist
            // or album becomes an empty element.
            var title = SecurityElement.Escape(track.Title ?? string.Empty);
            var artist = SecurityElement.Escape(track.Artist ?? string.Empty);
            var album = SecurityElement.Escape(track.Album ?? string.Empty);
            var mediaUrl = SecurityElement.Escape(mediaUri.ToString());
            var artValue = coverArtUri != null ? SecurityElement.Escape(coverArtUri.ToString()) : null;
            // The album art element is left out entirely when no cover URI is given.
            var albumArt = coverArtUri != null ? $"<upnp:albumArtURI>{artValue}</upnp:albumArtURI>" : string.Empty;

            var upnpClass = "object.item.audioItem.audioBroadcast";

            // With the second escape, "&" in a title reaches the envelope as "&amp;amp;" and
            // decodes back to "&amp;" inside the DIDL-Lite.
            return SecurityElement.Escape(
                "<DIDL-Lite xmlns=\"urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/\" " +
                "xmlns:dc=\"http://purl.org/dc/elements/1.1/\" " +
                "xmlns:upnp=\"urn:schemas-upnp-org:metadata-1-0/upnp/\">" +
                "<item id=\"1\" parentID=\"0\" restricted=\"1\">" +
                $"<dc:title>{title}</dc:title>" +
                $"<dc:creator>{artist}</dc:creator>" +
                $"<upnp:artist>{artist}</upnp:artist>" +
                $"<upnp:album>{album}</upnp:album>" +
                albumArt +
                $"<upnp:class>{upnpClass}</upnp:class>" +
                $"<res protocolInfo=\"http-get:*:audio/mpeg:{"DLNA.ORG_PN=MP3;DLNA.ORG_OP=00;DLNA.ORG_CI=0;DLNA.ORG_FLAGS=01700000000000000000000000000000"}\">{mediaUrl}</res>" +
                "</item></DIDL-Lite>") ?? string.Empty;
        }
    }
}
