/*
 * COM IDispatch entry point whose LocalPolicy leads to the current profile through INetFwPolicy.
 */
namespace Lornevik.Networking.Core.Interop;

using System.Runtime.InteropServices;

[ComImport]
[Guid("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface INetFwMgr
{
    INetFwPolicy LocalPolicy { get; }
}
