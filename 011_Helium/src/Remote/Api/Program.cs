/*
 * Starts the Helium API host for the Remote product, printing the machine's local address and the
 * port to enter in the Remote app's settings, then runs the host interactively.
 */
using System;
using Helium.Api.Common;
using Helium.Api.Utils;
using Helium.Api.Utils.Helpers;

namespace Remote.Api
{
    public class Program
    {
        public static void Main(string[] args)
        {
            Console.WriteLine("* HELIUM API RUNNING *");
            Console.WriteLine("\nIn the Helium Remote app Settings dialog, enter the following:");
            Console.WriteLine($@"Address: http://{NetworkUtils.GetLocalIpAddress()}");
            // Set before CreateDefault so the host builder is created under the Remote scope.
            ApiGlobals.ProductScope = ProductScope.Remote;
            var builder = StreamerHostBuilder.CreateDefault(args);
            Console.WriteLine($"Port: {ApiGlobals.Port}");
            builder.RunInteractive();

            AppContext.SetSwitch("Switch.Microsoft.AspNetCore.Mvc.EnableRangeProcessing", true);
        }
    }
}
