using System;
using Helium.Api.Utils.Helpers;
using Lornevik.Networking;
using Streamer.Configurator.Console.Actions;

namespace Streamer.Configurator.Console
{
    /// <summary>
    /// Runs the action named by the first argument; without arguments, the interactive licence wizard.
    /// </summary>
    internal class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length == 0)
                return RegisterLicenseAction.ExecuteInteractive(new ImLicenseManager.ImLicenseManager(12)) ? 0 : 1;

            if (args[0].Equals("register", StringComparison.InvariantCultureIgnoreCase))
            {
                RegisterLicenseAction.Execute(args);
                return 0;
            }

            if (args[0].Equals("openport", StringComparison.InvariantCultureIgnoreCase))
                return OpenPort(int.Parse(args[1]));

            System.Console.WriteLine("Usage: register <name> <email> <licenseKey> | openport <port>");
            return 1;
        }

        /// <summary>
        /// Maps the port on the router and opens it in Windows Firewall; the launcher reads a non-zero
        /// exit code as a failed port mapping.
        /// </summary>
        private static int OpenPort(int port)
        {
            var exitCode = 0;
            try
            {
                new PortMapper().AddTcpMapping(KeyMaster.Application.Name, port, true);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Unable to map port: " + ex.Message);
                exitCode = 1;
            }

            try
            {
                new WindowsFirewallManager().OpenPort(KeyMaster.Application.Name, port, true);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Unable to open port in Windows Firewall: " + ex.Message);
            }

            return exitCode;
        }
    }
}
