/*
 * Starts, stops or restarts one Windows service, named by Application.ServiceName, by passing that
 * name to the matching WindowsServiceHelper call. AppRegistration exposes it as IWindowsService.
 */
using static Helium.Api.Utils.Helpers.KeyMaster;
using Helium.Api.Utils.Helpers.WindowsService;
using Streamer.Utils.Helpers;

namespace Streamer.Launcher.Services
{
    public class WindowsService : IWindowsService
    {
        public void Start()
        {
            WindowsServiceHelper.StartService(Application.ServiceName);
        }

        public void Stop()
        {
            WindowsServiceHelper.StopService(Application.ServiceName);
        }

        public void Restart()
        {
            WindowsServiceHelper.RestartService(Application.ServiceName);
        }
    }
}
