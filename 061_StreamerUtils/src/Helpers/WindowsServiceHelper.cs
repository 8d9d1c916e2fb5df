/*
 * Queries and controls Windows services by name through ServiceController. StartService and
 * StopService wait up to 30 seconds for the target state and turn any failure into false.
 * IsServiceRunning and RestartService let exceptions reach the caller.
 */
using System;
using System.ServiceProcess;

namespace Streamer.Utils.Helpers
{
    public class WindowsServiceHelper
    {
        public static bool IsServiceRunning(string serviceName)
        {
            ServiceController serviceController = new ServiceController(serviceName);
            // Reading Status throws if no service with this name is installed; only the Running
            // state gives true, so StartPending and similar states give false.
            if (serviceController.Status == ServiceControllerStatus.Running)
                return true;
            else
                return false;
        }

        public static void RestartService(string serviceName)
        {
            ServiceController serviceController = new ServiceController(serviceName);

            // Restart the service
            serviceController.Stop();
            // Start is issued only after the stop has completed, or after WaitForStatus throws on
            // a 30-second timeout, which ends the method without starting.
            serviceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));

            // Unlike StartService, this does not wait for Running, so the service may still be
            // starting when the method returns.
            serviceController.Start();
        }

        public static bool StartService(string serviceName)
        {
            try
            {
                ServiceController serviceController = new ServiceController(serviceName);
                serviceController.Start();
                serviceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public static bool StopService(string serviceName)
        {
            try
            {
                ServiceController serviceController = new ServiceController(serviceName);
                serviceController.Stop();
                serviceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }
}
