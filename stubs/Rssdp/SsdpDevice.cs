// Stand-in for Rssdp: a device read from a UPnP device description (the root device, or one of
// its embedded devices), with its services and icons.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Rssdp
{
    /// <summary>A device node of a UPnP device description.</summary>
    public class SsdpDevice
    {
        private static readonly XNamespace DeviceNamespace = "urn:schemas-upnp-org:device-1-0";

        public string FullDeviceType { get; private set; }
        public string Udn { get; private set; }
        public string FriendlyName { get; private set; }
        public string Manufacturer { get; private set; }
        public string ModelName { get; private set; }
        public IList<SsdpDeviceIcon> Icons { get; } = new List<SsdpDeviceIcon>();
        public IEnumerable<SsdpService> Services { get; private set; } = new List<SsdpService>();
        public IEnumerable<SsdpDevice> Devices { get; private set; } = new List<SsdpDevice>();

        /// <summary>Reads the root device of a description document (<c>root/device</c>).</summary>
        internal static SsdpDevice Parse(string descriptionXml)
        {
            var root = XDocument.Parse(descriptionXml).Root;
            var device = root?.Element(DeviceNamespace + "device")
                ?? throw new FormatException("The device description has no root device element.");
            return FromElement(device);
        }

        private static SsdpDevice FromElement(XElement element)
        {
            var device = new SsdpDevice
            {
                FullDeviceType = Text(element, "deviceType"),
                Udn = Text(element, "UDN"),
                FriendlyName = Text(element, "friendlyName"),
                Manufacturer = Text(element, "manufacturer"),
                ModelName = Text(element, "modelName"),
            };

            foreach (var icon in Children(element, "iconList", "icon"))
                device.Icons.Add(new SsdpDeviceIcon { Url = ToUri(Text(icon, "url")) });

            device.Services = Children(element, "serviceList", "service")
                .Select(s => new SsdpService
                {
                    FullServiceType = Text(s, "serviceType"),
                    ControlUrl = ToUri(Text(s, "controlURL")),
                })
                .ToList();
            device.Devices = Children(element, "deviceList", "device").Select(FromElement).ToList();
            return device;
        }

        private static IEnumerable<XElement> Children(XElement element, string list, string item)
            => element.Element(DeviceNamespace + list)?.Elements(DeviceNamespace + item) ?? Enumerable.Empty<XElement>();

        private static string Text(XElement element, string name)
            => element.Element(DeviceNamespace + name)?.Value.Trim();

        /// <summary>
        /// An http(s) URL stays absolute, anything else is relative to the description. (On Unix a
        /// path such as "/control" would otherwise parse as an absolute file URI.)
        /// </summary>
        internal static Uri ToUri(string value)
        {
            if (string.IsNullOrEmpty(value)) return null;
            if (Uri.TryCreate(value, UriKind.Absolute, out var absolute)
                && (absolute.Scheme == Uri.UriSchemeHttp || absolute.Scheme == Uri.UriSchemeHttps))
                return absolute;
            return Uri.TryCreate(value, UriKind.Relative, out var relative) ? relative : null;
        }
    }

    /// <summary>A service of a device: its type and SOAP control URL (as given, possibly relative).</summary>
    public class SsdpService
    {
        public string FullServiceType { get; internal set; }
        public Uri ControlUrl { get; internal set; }
    }

    /// <summary>An icon of a device (URL as given, possibly relative).</summary>
    public class SsdpDeviceIcon
    {
        public Uri Url { get; internal set; }
    }
}
