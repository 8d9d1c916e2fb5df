/*
 * Runs the streamer as a Topshelf service that wraps a StreamerOwinHost and calls its Start and
 * Stop when the service starts and stops, taking the service's names from KeyMaster.Application. A
 * second method hosts the same Startup pipeline in a console on a fixed port until Enter is
 * pressed.
 */
using System;
using Microsoft.Owin.Hosting;
using Topshelf;
using NLog;
using Streamer.AppBootstrapper;
using Streamer.Configuration;
using Streamer.Utils;
using Streamer.Utils.Helpers;
using Path = System.IO.Path;
using FileSystemHelper = Streamer.Utils.Helpers.FileSystemHelper;

namespace Streamer.Host
{
    class Program
    {
        static void Main()
        {
            StartNancyServiceHost();
        }

        public static void StartNancyOwinHost()
        {
            // The "+" wildcard listens on every host name, and the port is fixed at 5050 rather
            // than read from configuration.
            var serverUrl = string.Format("http://+:{0}", 5050);
            Console.WriteLine("Starting OWIN host on: " + serverUrl);

            // Disposing the handle stops the server, so it runs only until ReadLine returns.
            using (WebApp.Start<Startup>(serverUrl))
            {
                Console.WriteLine("Running on {0}", serverUrl);
                Console.WriteLine("Press enter to exit");
                Console.ReadLine();
            }
        }

        public static void StartNancyServiceHost()
        {
            HostFactory.Run(x =>
            {
                x.UseNLog();
                x.Service<StreamerOwinHost>(s =>
                {
                    // Constructing the host loads its configuration, so a bad config.json fails
                    // here, before Start.
                    s.ConstructUsing(name => new StreamerOwinHost());
                    s.WhenStarted(tc => tc.Start());
                    s.WhenStopped(tc => tc.Stop());
                });

                x.RunAsLocalSystem();
                x.StartAutomatically();
                x.SetDescription(KeyMaster.Application.Name + " web service");
                x.SetDisplayName(KeyMaster.Application.Name);
                x.SetServiceName(KeyMaster.Application.ServiceName);
            });
        }
    }
}
