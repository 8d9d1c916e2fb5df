/*
 * Reads config.json from the app data folder when constructed and builds the listening address
 * from it. Start then runs the OWIN Startup pipeline on that address, and Stop disposes it. If
 * Start fails, the message of every nested exception and the stack trace go to the console, the
 * error is logged through NLog, and the exception is rethrown.
 */
using Microsoft.Owin.Hosting;
using NLog;
using Streamer.AppBootstrapper;
using System;
using System.IO;
using Streamer.Configuration;
using Streamer.Utils.Helpers;

namespace Streamer.Host
{
    public class StreamerOwinHost
    {
        private string _uri;
        private IDisposable _app;

        private readonly Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        public StreamerOwinHost()
        {
            InitNancyHost();
        }

        private void InitNancyHost()
        {
            var config = Path.Combine(FileSystemHelper.GetAppDataFolder(), "config.json");
            Console.WriteLine("Loading config at: " + config);

            var configuration = new StreamerConfiguration(config);
            var protocol = configuration.HostUseSsl ? "https" : "http";
            _uri = $"{protocol}://+:{configuration.HostPort}";
        }

        public void Start()
        {
            try
            {
                Console.WriteLine("Starting Helium Streamer host on: " + _uri);
                _logger.Debug("Trying to start Helium Streamer at: " + _uri);
                _app = WebApp.Start<Startup>(_uri);
                Console.WriteLine("Helium Streamer host started.");
            }
            catch (Exception e)
            {
                Console.WriteLine("Unable to start Helium Streamer host.");
                RecursiveExceptionConsoleLogger(e);
                Console.WriteLine("Stack trace:");
                Console.WriteLine(e.StackTrace);
                _logger.Error(e, "Unable to start Helium Streamer");
                // Rethrowing lets the caller of Start see that the start failed.
                throw;
            }
        }

        /// <summary>
        /// Prints the outermost message first, then follows the InnerException chain down to the
        /// innermost.
        /// </summary>
        private void RecursiveExceptionConsoleLogger(Exception e)
        {
            Console.WriteLine("Error message: " + e.Message);

            if (e.InnerException != null)
            {
                RecursiveExceptionConsoleLogger(e.InnerException);
            }
        }

        public void Stop()
        {
            // The null check makes Stop do nothing if Start never succeeded.
            _app?.Dispose();
        }
    }
}
