/*
 * Builds and owns the web host for the API. The constructor does all the setup before any run
 * method is called: it reads the configuration file, publishes the product, port and test-endpoint
 * flag to ApiGlobals, chooses the Kestrel listeners, registers services, builds the WebApplication
 * and composes its middleware. Callers then run the host in one of three ways. RunInteractive
 * blocks until shutdown. Start returns once the server is listening. StartAsync and StopAsync are
 * used as a pair around a token source that StartAsync creates.
 */
using Helium.Api.Common.Ai;
using Helium.Api.Common.Infrastructure.Composition;
using Helium.Api.Common.Infrastructure.Telemetry;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Hosting;
using Serilog;

namespace Helium.Api.Common
{
	public class ApiHost
	{
		private WebApplication? _app;
		private CancellationTokenSource? _cancellationTokenSource;
		private string? _listenUrl;
		private Configuration.ApiConfiguration? _apiConfiguration;

		public ApiHost(ApiHostArgs args)
		{
			Init(args);
		}

		public static ApiHost Create(ApiHostArgs args)
		{
			return new ApiHost(args);
		}

		private void Init(ApiHostArgs args)
		{
			// Load API configuration
			_apiConfiguration = new Configuration.ApiConfiguration(args.ConfigFilePath);
			// ApiGlobals must be filled before MiddlewareComposition runs below, because it reads
			// the product to decide which files, hubs and fallback to register.
			Utils.ApiGlobals.ApiProduct = args.ApiProduct;
			Utils.ApiGlobals.Port = _apiConfiguration.HostPort;
			Utils.ApiGlobals.EnableExceptionReportingTestEndpoint = args.EnableExceptionReportingTestEndpoint;
			// The download services (the CD-rip lookup's MusicBrainz cover) write to the plug-ins' temp folder, which the plug-in engines set the same way.
			BrateRix.Abstractions.Helpers.PluginPathHelper.TempPath = BrateRix.Helpers.PluginConstants.TempPath;

			var builder = WebApplication.CreateBuilder();

			// Configure Kestrel for TLS or plain HTTP
			if (_apiConfiguration.HostUseSsl)
			{
				// The certificate is loaded here, outside the Kestrel callback, so a missing store
				// entry or an unreadable PFX throws while the host is being built.
				var certificate = GetCertificate();
				builder.WebHost.ConfigureKestrel(options =>
				{
					options.ListenAnyIP(_apiConfiguration.HostPort, listenOptions =>
					{
						listenOptions.UseHttps(certificate);
					});
					// The TLS branch keeps the same layout as the plain branch: the host port on
					// every interface, with the AI assistant listener beside it.
					options.ListenForAiAssistant();
				});
				// The asterisk stands for every interface, matching ListenAnyIP.
				_listenUrl = $"https://*:{_apiConfiguration.HostPort}";
			}
			else
			{
				_listenUrl = $"http://*:{_apiConfiguration.HostPort}";
				// Explicit listeners replace UseUrls, so the host port is listened on here beside the
				// AI assistant's loopback MCP listener.
				builder.WebHost.ConfigureKestrel(options =>
				{
					options.ListenAnyIP(_apiConfiguration.HostPort);
					options.ListenForAiAssistant();
				});
			}

			// Register services using IoC
			ServiceComposition.ComposeServices(builder.Services, _apiConfiguration, args);
			Helium.Api.Logic.AutoMapperConfiguration.Configure();

			// Build comes after every service registration, because the service collection can no
			// longer be changed once the app exists.
			_app = builder.Build();

			// Setup middleware pipeline
			MiddlewareComposition.ComposeMiddleware(_app, _apiConfiguration);
		}

		/// <summary>
		/// Picks the TLS certificate from the configured source. A PFX file is loaded with its
		/// password as exportable. The LocalMachine personal store is searched by thumbprint. Any
		/// other value gets a self-signed certificate from SelfSignedCertificateProvider, which is
		/// waited on synchronously because Init runs inside the constructor.
		/// </summary>
		private System.Security.Cryptography.X509Certificates.X509Certificate2 GetCertificate()
		{
			switch (_apiConfiguration!.HostCertificateSource)
			{
				case Helium.Api.Models.Types.CertificateSourceType.PfxFile:
					return System.Security.Cryptography.X509Certificates.X509CertificateLoader.LoadPkcs12FromFile(
						_apiConfiguration.HostCertificatePfxPath!,
						_apiConfiguration.HostCertificatePassword,
						System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable);
				case Helium.Api.Models.Types.CertificateSourceType.CertificateStore:
					{
						using var store = new System.Security.Cryptography.X509Certificates.X509Store(
							System.Security.Cryptography.X509Certificates.StoreName.My,
							System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine);
						store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadOnly);
						// Passing false for validOnly returns a matching certificate even if its
						// chain or dates fail validation; if several match, the first is used.
						var certs = store.Certificates.Find(
							System.Security.Cryptography.X509Certificates.X509FindType.FindByThumbprint,
							_apiConfiguration.HostCertificateThumbprint!,
							false);
						if (certs.Count == 0)
							throw new InvalidOperationException(
								$"No certificate with thumbprint '{_apiConfiguration.HostCertificateThumbprint}' was found in the local machine certificate store.");
						return certs[0];
					}
				default:
					return SelfSignedCertificateProvider.GetOrCreate(_apiConfiguration.ConfigurationDirectory).GetAwaiter().GetResult();
			}
		}

		public void RunInteractive()
		{
			_app!.Run();
		}

		public void Start()
		{
			_app!.Start();
		}

		/// <summary>
		/// Each call replaces the token source, which StopAsync then reads.
		/// </summary>
		public async Task StartAsync()
		{
			_cancellationTokenSource = new CancellationTokenSource();
			await _app!.StartAsync(_cancellationTokenSource.Token);
		}

		/// <summary>
		/// Requires StartAsync to have run first, because _cancellationTokenSource is only set
		/// there.
		/// </summary>
		public async Task StopAsync()
		{
			await _app!.StopAsync(_cancellationTokenSource!.Token);
		}
	}
}
