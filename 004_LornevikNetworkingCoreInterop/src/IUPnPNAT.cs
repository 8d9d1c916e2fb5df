namespace Lornevik.Networking.Core.Interop;

using System.Runtime.InteropServices;

/// <summary>
/// The router's UPnP NAT (created from ProgID NATUPnP.UPnPNAT). StaticPortMappingCollection is null
/// when no UPnP router answered.
/// </summary>
[ComImport]
[Guid("B171C812-CC76-485A-94D8-B6B3A2794E99")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IUPnPNAT
{
    IStaticPortMappingCollection StaticPortMappingCollection { get; }
}
