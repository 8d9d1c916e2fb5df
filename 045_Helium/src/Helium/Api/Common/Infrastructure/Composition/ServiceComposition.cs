/*
 * Composes the API host's service collection: Serilog logging, the application services from
 * RegisterApiServices, exception reporting, CORS, MVC with a global authorization filter, JWT
 * bearer authentication, controllers from two assemblies, SignalR and the AI assistant. The caller
 * supplies the ApiConfiguration and the ApiHostArgs. The product named in ApiHostArgs picks the
 * log folder, and its optional exception reporting configuration chooses between the real
 * reporting service and a null one. These calls only register services and options; they take
 * effect once the host's request pipeline uses them.
 */
using Helium.Api.Common.Ai;
using Helium.Api.Common.Infrastructure.Composition.Components;
using Helium.Api.Common.Infrastructure.Filters;
using Helium.Api.Configuration;
using Helium.Api.Utils.Helpers;
using Helium.ErrorReporting;
using Helium.ErrorReporting.DependencyInjection;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Serilog;

namespace Helium.Api.Common.Infrastructure.Composition;

public static class ServiceComposition
{
    /// <summary>
    /// Runs serviceComposition
    /// </summary>
    /// <param name="services"></param>
    /// <param name="apiConfiguration"></param>
    /// <param name="args">The extensions/arguments etc provided when building / starting the api host.</param>
    public static void ComposeServices(this IServiceCollection services, ApiConfiguration apiConfiguration, ApiHostArgs args)
    {
        #region logging

        // The callback runs when the logger is built and receives the service provider, so
        // ReadFrom.Services can add sinks or enrichers registered in DI.
        services.AddSerilog((c, loggerConfiguration) =>
        {
            var programData = Environment.GetEnvironmentVariable("ProgramData");
            var productName = args.ApiProduct == Utils.ApiProduct.HeliumRemote
                ? "Helium Remote"
                : "Helium Streamer";
            
            // With ProgramData set to C:\ProgramData and the Remote product, the file goes to
            // C:\ProgramData\<vendor folder>\Helium Remote\logs\log.txt; without ProgramData, it
            // goes to a logs folder under the current directory.
            var logDir = string.IsNullOrEmpty(programData)
                ? Path.Combine(Directory.GetCurrentDirectory(), "logs")
                : Path.Combine(programData, "Northwind Labs", productName, "logs");

            var logPath = Path.Combine(logDir, "log.txt");
            
            // The hosting, MVC and routing categories are raised to Warning to quiet per-request
            // messages; the file sink starts a new file each day and adds the date to the file
            // name.
            loggerConfiguration
                .ReadFrom.Services(c)
                .Enrich.FromLogContext()
                .MinimumLevel.Override("Microsoft.AspNetCore.Hosting", Serilog.Events.LogEventLevel.Warning)
                .MinimumLevel.Override("Microsoft.AspNetCore.Mvc", Serilog.Events.LogEventLevel.Warning)
                .MinimumLevel.Override("Microsoft.AspNetCore.Routing", Serilog.Events.LogEventLevel.Warning)
                .WriteTo.File(logPath, rollingInterval: Serilog.RollingInterval.Day)
                .WriteTo.Console();
        });

        #endregion
        
        // Application services are registered before exception reporting; any later registration
        // of an interface already present would win for single resolutions.
        services.RegisterApiServices(apiConfiguration);
        // The V4 classes now implement the current interfaces and are registered by RegisterApiServices;
        // ApiServicesV4 (V4 interfaces, which nothing consumes any more) is left out of the build.

        // Register exception reporting service (with null implementation check)
        if (args.ExceptionReporting is not null)
        {
            services.AddExceptionReporting(args.ExceptionReporting);
        }
        else
        {
            // A null implementation keeps IExceptionReportingService resolvable when the host
            // supplies no reporting configuration, so consumers need no null checks.
            services.AddSingleton<IExceptionReportingService>(new NullExceptionReportingService());
        }

        // Add CORS
        services.AddCors(options =>
        {
            // Every origin is accepted through a predicate because AllowAnyOrigin cannot be
            // combined with AllowCredentials; the policy applies only where it is referenced by
            // name.
            options.AddPolicy("AllowAllOrigins",
                builder => builder
                    .SetIsOriginAllowed(_ => true)
                    .WithMethods("GET", "POST", "PUT", "DELETE")
                    .AllowAnyHeader()
                    .AllowCredentials());
        });

        services.AddMvc(options =>
        {
            var policy = new AuthorizationPolicyBuilder()
                .RequireAuthenticatedUser()
                .Build();
            
            // Every MVC action requires an authenticated user unless it opts out, for example with
            // AllowAnonymous; unhandled exceptions pass through DefaultExceptionFilterAttribute.
            options.Filters.Add(new AuthorizeFilter(policy));
            options.Filters.Add(typeof(DefaultExceptionFilterAttribute));
        });

        // Add authentication
        services.AddAuthentication(options =>
            {
                // Setting all three defaults to Bearer makes the JWT handler authenticate requests
                // and issue challenges when no scheme is named.
                options.DefaultScheme = "Bearer";
                options.DefaultAuthenticateScheme = "Bearer";
                options.DefaultChallengeScheme = "Bearer";
            })
            .AddJwtBearer(options =>
            {
                options.Audience = "Users";
                // Tokens are checked against the parameters held by the static
                // TokenAuthentication.Instance, so issuing and validating must use the same
                // parameters.
                options.TokenValidationParameters = TokenAuthentication.Instance.TokenValidationParameters;
                options.RequireHttpsMetadata = false;
                options.Events = new Microsoft.AspNetCore.Authentication.JwtBearer.JwtBearerEvents
                {
                    OnMessageReceived = context =>
                    {
                        // Browser WebSocket and server-sent event connections cannot set an
                        // Authorization header, so SignalR clients send the token as access_token.
                        // It is accepted only under /hubs; other paths keep reading the header.
                        var accessToken = context.Request.Query["access_token"];
                        if (!string.IsNullOrEmpty(accessToken))
                        {
                            var path = context.HttpContext.Request.Path;
                            // Only set token from query string for SignalR hub requests
                            if (path.StartsWithSegments("/hubs"))
                            {
                                context.Token = accessToken;
                            }
                        }
                        return Task.CompletedTask;
                    }
                };
            });

        // Register HttpContextAccessor for accessing HttpContext in services
        services.AddHttpContextAccessor();

        // Add controllers, including those of the api host assembly and the Streamer.Api controllers
        // (an assembly of their own beside the program) for the routes the api host's do not hold
        var controllerFilter = new ApiHostControllerFeatureProvider();
        // The same ApiHostControllerFeatureProvider serves as a convention and as a feature
        // provider. Assembly.Load throws at startup if the Streamer.Api assembly cannot be found.
        services.AddControllers(options => options.Conventions.Add(controllerFilter)).AddApplicationPart(typeof(ApiHost).Assembly)
            .AddApplicationPart(System.Reflection.Assembly.Load("Streamer.Api"))
            .ConfigureApplicationPartManager(manager => manager.FeatureProviders.Add(controllerFilter));
        
        // Add SignalR
        services.AddSignalR();

        // AI assistant: its services and the MCP server, with files in the configuration directory
        services.AddAiAssistant(apiConfiguration.ConfigurationDirectory);
    }
}
