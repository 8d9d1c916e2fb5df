namespace Lornevik.Networking.Core.Interop;

using System.Runtime.InteropServices;

/// <summary>
/// One globally opened port (created from ProgID HNetCfg.FWOpenPort); only the members the firewall
/// manager sets are declared.
/// </summary>
[ComImport]
[Guid("E0483BA0-47FF-4D9C-A6D6-7741D0B195F7")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface INetFwOpenPort
{
    string Name { get; set; }
    NET_FW_IP_PROTOCOL_ Protocol { get; set; }
    int Port { get; set; }
    bool Enabled { get; set; }
}
