/*
 * COM IDispatch policy object whose CurrentProfile yields the INetFwProfile holding the enabled
 * flag, applications and ports.
 */
namespace Lornevik.Networking.Core.Interop;

using System.Runtime.InteropServices;

[ComImport]
[Guid("D46D2478-9AC9-4008-9DC7-5563CE5536CC")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface INetFwPolicy
{
    INetFwProfile CurrentProfile { get; }
}
