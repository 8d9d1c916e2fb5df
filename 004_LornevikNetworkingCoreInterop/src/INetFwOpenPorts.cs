/*
 * COM IDispatch view of a profile's globally open ports, where each entry is identified by port
 * number together with protocol.
 */
namespace Lornevik.Networking.Core.Interop;

using System.Runtime.InteropServices;

[ComImport]
[Guid("C0E9D7FA-E07E-430A-B19A-090CE82D92E2")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface INetFwOpenPorts
{
    int Count { get; }
    void Add(INetFwOpenPort port);
    void Remove(int portNumber, NET_FW_IP_PROTOCOL_ ipProtocol);
    INetFwOpenPort Item(int portNumber, NET_FW_IP_PROTOCOL_ ipProtocol);
}
