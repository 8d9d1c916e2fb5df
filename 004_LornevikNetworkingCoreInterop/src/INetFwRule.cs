namespace Lornevik.Networking.Core.Interop;

using System.Runtime.InteropServices;

/// <summary>
/// A firewall rule of the advanced policy; no member of it is called.
/// </summary>
[ComImport]
[Guid("AF230D27-BABA-4E42-ACED-F524F22CFCE2")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface INetFwRule
{
}
