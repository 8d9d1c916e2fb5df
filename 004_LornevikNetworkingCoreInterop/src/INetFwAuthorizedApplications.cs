/*
 * COM IDispatch view of a firewall profile's allowed programs, each added, removed or looked up by
 * image file name.
 */
namespace Lornevik.Networking.Core.Interop;

using System.Runtime.InteropServices;

[ComImport]
[Guid("644EFD52-CCF9-486C-97A2-39F352570B30")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface INetFwAuthorizedApplications
{
    int Count { get; }
    void Add(INetFwAuthorizedApplication app);
    void Remove(string imageFileName);
    INetFwAuthorizedApplication Item(string imageFileName);
}
