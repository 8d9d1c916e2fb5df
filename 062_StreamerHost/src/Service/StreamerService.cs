using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Helium.Api.Common;
using Helium.Api.Utils;
using Helium.Api.Utils.Helpers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Streamer.Host
{
    /// <summary>
    /// The Streamer service: runs <see cref="ApiHost"/> for the Streamer product from config.json in
    /// the application data folder (the file the launcher edits), as the Windows service
    /// "HeliumStreamer" that the launcher starts and stops, or as a console program elsewhere.
    /// A path given as the first argument replaces the default configuration file.
    /// </summary>
    public static class StreamerServiceProgram
    {
        public static int Main(string[] args)
        {
            var configFilePath = args.Length > 0 ? args[0] : Path.Combine(FileSystemHelper.GetAppDataFolder(), "config.json");
            if (!File.Exists(configFilePath))
            {
                Console.Error.WriteLine("Configuration file not found: " + Path.GetFullPath(configFilePath));
                return 10;
            }

            Console.WriteLine("Loading config at: " + configFilePath);
            Microsoft.Extensions.Hosting.Host.CreateDefaultBuilder()
                .UseWindowsService(options => options.ServiceName = KeyMaster.Application.ServiceName)
                .ConfigureServices(services => services.AddHostedService(_ => new StreamerService(configFilePath)))
                .Build()
                .Run();
            return 0;
        }
    }

    /// <summary>
    /// Starts the API host with the service and stops it with the service.
    /// </summary>
    public sealed class StreamerService : IHostedService
    {
        private readonly string _configFilePath;
        private ApiHost _host;

        public StreamerService(string configFilePath)
        {
            _configFilePath = configFilePath;
        }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            _host = ApiHost.Create(new ApiHostArgs { ApiProduct = ApiProduct.Streamer, ConfigFilePath = _configFilePath });
            await _host.StartAsync();
            Console.WriteLine(KeyMaster.Application.Name + " host started.");
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            return _host?.StopAsync() ?? Task.CompletedTask;
        }
    }
}
