namespace Lornevik.Networking.Core.Interop;

using System.Runtime.InteropServices;

/// <summary>
/// The router's static port mappings; protocol is "TCP" or "UDP", the internal client an IP address.
/// </summary>
[ComImport]
[Guid("CD1F3E77-66D6-4664-82C7-36DBB641D0F1")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IStaticPortMappingCollection
{
    object Add(int externalPort, string protocol, int internalPort, string internalClient, bool enabled, string description);
}
