/*
 * COM IDispatch rule collection where rules are added as objects but removed and looked up by
 * name.
 */
namespace Lornevik.Networking.Core.Interop;

using System.Runtime.InteropServices;

[ComImport]
[Guid("9C4C6277-5027-441E-AFAE-CA1F542DA009")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface INetFwRules
{
    int Count { get; }
    void Add(INetFwRule rule);
    void Remove(string name);
    INetFwRule Item(string name);
}
