namespace Lornevik.Networking.Core.Interop;

using System.Runtime.InteropServices;

/// <summary>
/// An application allowed through the legacy firewall; no member of it is called.
/// </summary>
[ComImport]
[Guid("B5E64FFA-C2C5-444E-A301-FB5E00018050")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface INetFwAuthorizedApplication
{
}
