/*
 * Builds and holds a generic host running the Streamer web API. Construction does all the setup.
 * It reads appsettings from beside the assembly, starts a Serilog console and file logger, and
 * loads the streamer configuration file named in those settings to get the port. It then builds a
 * web host using Startup that listens on that port. After construction the caller runs the host in
 * one of three ways: blocking with RunInteractive, with Start, or with StartAsync and later
 * StopAsync.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Helium.Api.Configuration;
using Helium.Api.Utils;
using Serilog;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Helium.Api.Common
{
    public class StreamerHostBuilder
    {
        private IHost             _webHost;
        private CancellationTokenSource _cancellationTokenSource;
        private string            _listenUrl;
        private StreamerConfiguration _streamerConfiguration;
        
        /// <summary>
        /// Filled from ASPNETCORE_ENVIRONMENT during construction; setting it afterwards does not
        /// change the configuration already loaded.
        /// </summary>
        public string EnvironmentName { get; set; }

        public StreamerHostBuilder(string[] args)
        {
            Init(args);
        }

        public static StreamerHostBuilder CreateDefault(string[] args)
        {
            return new StreamerHostBuilder(args);
        }

        private void Init(string[] args)
        {
            // Settings are read from the assembly's folder rather than the working directory, so
            // they are found however the process is launched.
            string currentDir = Path.GetDirectoryName(typeof(StreamerHostBuilder).Assembly.Location);

            var hostBuilder = Host.CreateDefaultBuilder(args);
            // When the variable is unset, envName is null and the optional file name becomes
            // appsettings..json, which is skipped if absent.
            string envName = EnvironmentName = Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT");

            var conf = new ConfigurationBuilder()
                                 .SetBasePath(currentDir)
                                 .AddJsonFile("appsettings.json")
                                 .AddJsonFile($"appsettings.{envName}.json", optional: true)
                                 .Build();

            // Both values come from the streamer section of the merged settings; keys in the
            // environment file override the base file's because it is added later.
            var configFilePath = conf["streamer:configFilePath"];
            var appName = conf["streamer:appName"];

            // The local start time, as year-month-day, underscore, then hour-minute-second, gives
            // each run its own log file name.
            var dateString    = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            // Path.Combine throws if appName is null, so it must be set before logging can start.
            // The common application data folder is %ProgramData% on Windows, /usr/share elsewhere.
            var commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var logsFilename  = Path.Combine(commonAppData, "Contoso Studio", appName, "logs", $"log-{dateString}.txt");
            
            // Serilog's static logger is set before the rest of Init, logging Information and
            // above to the console and to the file built above.
            Log.Logger = new LoggerConfiguration()
                                 .MinimumLevel.Information()
                                 .WriteTo.Console()
                                 .WriteTo.File(logsFilename)
                                 .CreateLogger();
            
            _streamerConfiguration = new StreamerConfiguration(configFilePath);
            _listenUrl             = $"http://*:{_streamerConfiguration.HostPort}";
            // The port is published globally before the host is built, so code that runs later can
            // read it.
            ApiGlobals.Port        = _streamerConfiguration.HostPort;

            _webHost = hostBuilder.ConfigureAppConfiguration((ctx, configBuilder) =>
                                  {
                                      // Points the host's own configuration loading at the same
                                      // assembly folder.
                                      configBuilder.SetBasePath(currentDir);
                                  })
                                  .ConfigureWebHostDefaults(webBuilder =>
                                  {
                                      webBuilder.UseUrls(_listenUrl);
                                      webBuilder.UseStartup<Startup>();
                                      // Adds console and debug providers to the host's ILogger
                                      // pipeline, which is separate from the Serilog logger set
                                      // above.
                                      webBuilder.ConfigureLogging(logging =>
                                      {
                                          logging.AddConsole();
                                          logging.AddDebug();
                                      });
                                  })
                                  .Build();
        }

        public void RunInteractive()
        {
            Log.Information("Api now running. Listening at: " + _listenUrl);
            // Blocks until the host shuts down.
            _webHost.Run();
        }

        public void Start()
        {
            // Starts the host and returns once it is listening, without waiting for shutdown.
            _webHost.Start();
        }

        public async Task StartAsync()
        {
            // The source is kept in a field so StopAsync can pass the same token.
            _cancellationTokenSource = new CancellationTokenSource();
            await _webHost.StartAsync(_cancellationTokenSource.Token);
        }

        public async Task StopAsync()
        {
            // If StartAsync never ran, the source is null and stopping uses
            // CancellationToken.None.
            await _webHost.StopAsync(_cancellationTokenSource?.Token ?? CancellationToken.None);
        }
    }
}
