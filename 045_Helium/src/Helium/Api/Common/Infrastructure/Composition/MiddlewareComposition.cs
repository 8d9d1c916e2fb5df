/*
 * Sets up the request pipeline in a fixed order, and the product in ApiGlobals decides which parts
 * are added. Streamer also serves the web client's files, the database hub and a SPA fallback.
 * Remote and Helium get the remote hub.
 */
using System.IO;
using Helium.Api.Common.Ai;
using Helium.Api.Common.Hubs;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Helium.Api.Utils;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.FileProviders;
using Serilog;

namespace Helium.Api.Common.Infrastructure.Composition
{
	public static class MiddlewareComposition
	{
		public static void ComposeMiddleware(this WebApplication app, IApiConfiguration apiConfiguration)
		{
			// Only serve static web files for the Streamer product
			if (ApiGlobals.ApiProduct == ApiProduct.Streamer)
			{
				// The file server runs before logging and authentication, so a request that
				// matches a static file is answered there and never reaches the later middleware.
				app.UseFileServer(new FileServerOptions
				{
					FileProvider = new PhysicalFileProvider(Path.Combine(apiConfiguration.WwwPath)),
					EnableDefaultFiles = true,
					DefaultFilesOptions = { DefaultFileNames = new List<string> { "index.html", "favicon.ico" } }
				});
			}

			app.UseSerilogRequestLogging();
			app.UseCors("AllowAllOrigins");
			app.UseAiAssistantGuard();
			// Authentication must come before authorization so that policies see the caller's
			// identity, and both must precede the endpoint maps that they protect.
			app.UseAuthentication();
			app.UseAuthorization();
			app.MapControllers();
			app.MapAiAssistant();

			// Only register SignalR hubs and the SPA fallback for the Streamer product
			if (ApiGlobals.ApiProduct == ApiProduct.Streamer)
			{
				app.MapHub<AddToDatabaseHub>("/hubs/db");
				// Any path that matches nothing else gets index.html, so client-side routes still
				// load on refresh; fallback routes have the lowest precedence, so controllers and
				// hubs win.
				app.MapFallbackToFile("index.html", new StaticFileOptions
				{
					FileProvider = new PhysicalFileProvider(Path.Combine(apiConfiguration.WwwPath))
				});
			}

			// Only register the remote hub for the Remote product and for the desktop program (Helium),
			// whose in-process host the remote app controls the player through
			if (ApiGlobals.ApiProduct == ApiProduct.Remote || ApiGlobals.ApiProduct == ApiProduct.Helium)
			{
				app.MapHub<RemoteHub>("/hubs/remote");
			}
		}
	}
}
