/*
 * Reports whether the local media server can listen on a port by doing a trial HttpListener bind,
 * and maps a bind failure to a setup state.
 */
using System.Net;
using Helium.Abstractions.Interfaces.Upnp;

namespace Helium.Upnp.Server
{
    public static class CastToSetupChecker
    {
        public static CastToSetupState Probe(int port, ILocalMediaServer server)
        {
            // A server already running on this port would make the trial bind fail, so that case
            // is reported first, before any bind.
            if (server is { IsRunning: true, ActivePort: { } activePort } && activePort == port)
                return CastToSetupState.ReadyCastingInProgress;

            try
            {
                using var listener = new HttpListener();
                // "+" binds all interfaces.
                listener.Prefixes.Add($"http://+:{port}/");
                // Starting and then stopping the listener only tests the bind; exceptions other
                // than HttpListenerException reach the caller.
                listener.Start();
                listener.Stop();
                return CastToSetupState.Ready;
            }
            catch (HttpListenerException ex)
            {
                return ClassifyBindFailure(ex);
            }
        }

        // 5 is "access denied" (no URL ACL); any other failure is treated as the port being taken.
        internal static CastToSetupState ClassifyBindFailure(HttpListenerException ex)
            => ex.ErrorCode == 5 ? CastToSetupState.NotConfigured : CastToSetupState.PortInUse;
    }
}
