/*
 * COM IDispatch policy that exposes the current profile types as an int and the INetFwRules
 * collection.
 */
namespace Lornevik.Networking.Core.Interop;

using System.Runtime.InteropServices;

[ComImport]
[Guid("98325047-C671-4174-8D81-DEFCD3F03186")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface INetFwPolicy2
{
    int CurrentProfileTypes { get; }
    INetFwRules Rules { get; }
}
