namespace Lornevik.Networking;

using System;
using Lornevik.Networking.Core.Interop;

/// <summary>
/// Opens ports in the current profile of Windows Firewall through the HNetCfg COM objects.
/// </summary>
public class WindowsFirewallManager
{
    public void OpenPort(string name, int port, bool enabled)
    {
        INetFwMgr manager = (INetFwMgr)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwMgr", true));
        INetFwOpenPort openPort = (INetFwOpenPort)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWOpenPort", true));

        openPort.Name = name;
        openPort.Port = port;
        openPort.Protocol = NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
        openPort.Enabled = enabled;

        manager.LocalPolicy.CurrentProfile.GloballyOpenPorts.Add(openPort);
    }
}
