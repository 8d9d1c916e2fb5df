/*
 * Configures the ASP.NET Core application: services first, then the request pipeline, which the
 * host calls in that order after UseStartup. By default every controller requires a user
 * authenticated by JWT bearer, controllers from the separate Streamer.Api assembly are added, and
 * CORS allows any origin. Requests then pass through optional static file serving, routing,
 * authentication and authorization before reaching the controllers and the two SignalR hubs.
 */
using Helium.Api.Common.Hubs;
using Helium.Api.Common.Infrastructure;
using Helium.Api.Common.Infrastructure.Filters;
using Helium.Api.Logic;
using Helium.Api.Utils;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Helium.Api.Models.Interfaces.StreamerConfiguration;

namespace Helium.Api.Common;

public class Startup
{
    public Startup(Microsoft.Extensions.Configuration.IConfiguration configuration)
    {
        Configuration = configuration;
    }

    public Microsoft.Extensions.Configuration.IConfiguration Configuration { get; }

    public void ConfigureServices(IServiceCollection services)
    {

        // Bearer is the default for authenticate and challenge, so an unauthenticated request gets
        // a 401 from the JWT handler rather than a redirect.
        services.AddAuthentication(options =>
        {
            options.DefaultScheme = "Bearer";
            options.DefaultAuthenticateScheme = "Bearer";
            options.DefaultChallengeScheme = "Bearer";
        })
                .AddJwtBearer(options =>
                {
                    options.Audience = "Users";
                    // Token checks use the parameters held by the shared TokenAuthentication
                    // instance.
                    options.TokenValidationParameters = TokenAuthentication.Instance.TokenValidationParameters;
                    // Allows the handler to fetch metadata over plain HTTP.
                    options.RequireHttpsMetadata = false;
                });

        services.AddMvc(options =>
        {
            // This global filter makes every controller action require an authenticated user
            // unless the action or controller opts out with AllowAnonymous.
            AuthorizationPolicy policy = new AuthorizationPolicyBuilder()
                                         .RequireAuthenticatedUser()
                                         .Build();
            options.Filters.Add(new AuthorizeFilter(policy));
            // Added by type, so MVC creates the filter when it is needed and fills its constructor
            // from the container.
            options.Filters.Add(typeof(DefaultExceptionFilterAttribute));
        });

        services.AddControllers()
                .ConfigureApplicationPartManager(manager =>
                {
                    // UseStartup makes this assembly the application, so the Streamer.Api controllers
                    // (an assembly of their own beside the program) are added as a part here.
                    manager.ApplicationParts.Add(new AssemblyPart(Assembly.Load("Streamer.Api")));
                    manager.FeatureProviders.Add(new StreamerControllerFeatureProvider());
                });
        services.AddHttpContextAccessor();

        services.AddCors(options =>
        {
            options.AddPolicy("AllowAllOrigins",
                              builder =>
                              {
                                  builder.AllowAnyOrigin()
                                         .AllowAnyHeader()
                                         .AllowAnyMethod();
                              });
        });

        StreamerServiceRegistration.RegisterServices(services, Configuration);
        // A static call, so the mapping setup happens once during service configuration, not per
        // request.
        AutoMapperConfiguration.Configure();
        services.AddSignalR();
    }

    /// <summary>
    /// The streamer configuration is resolved from the container when the host calls Configure, so
    /// it must be registered during ConfigureServices.
    /// </summary>
    public void Configure(IApplicationBuilder app, IWebHostEnvironment env, IStreamerConfiguration streamerConfiguration)
    {
        if (env.IsDevelopment())
        {
            app.UseDeveloperExceptionPage();
        }

        // The static site is served only for the Streamer product scope. Because it sits before
        // routing and authentication, file requests are answered without a bearer token.
        if(ApiGlobals.ProductScope == ProductScope.Streamer)
        {

            // A request for a directory is answered with index.html if present there, otherwise
            // favicon.ico, checked in list order.
            app.UseFileServer(new FileServerOptions
            {
                FileProvider = new PhysicalFileProvider(Path.Combine(streamerConfiguration.WwwPath)),
                EnableDefaultFiles = true,
                DefaultFilesOptions = { DefaultFileNames = new List<string> { "index.html", "favicon.ico" } }
            });
            
        }
        // Routing must come before authentication and authorization so the selected endpoint is
        // known when its policy is checked.
        app.UseRouting();
        app.UseAuthentication();
        // Endpoints that carry [Authorize] themselves (the hubs) need the authorization middleware.
        app.UseAuthorization();
        app.UseCors("AllowAllOrigins");
        // Controllers from both assemblies are mapped, and each hub gets its own path, which
        // clients must use to connect.
        app.UseEndpoints(endpoints =>
        {
            endpoints.MapControllers();
            endpoints.MapHub<PlayerHub>("/hubs/player");
            endpoints.MapHub<AddToDatabaseHub>("/hubs/db");
        });
        
    }
}
