/*
 * COM IDispatch firewall profile in which FirewallEnabled is read-write and two collections hold
 * allowed applications and open ports.
 */
namespace Lornevik.Networking.Core.Interop;

using System.Runtime.InteropServices;

[ComImport]
[Guid("174A0DDA-E9F9-449D-993B-21AB667CA456")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface INetFwProfile
{
    bool FirewallEnabled { get; set; }
    INetFwAuthorizedApplications AuthorizedApplications { get; }
    INetFwOpenPorts GloballyOpenPorts { get; }
}
