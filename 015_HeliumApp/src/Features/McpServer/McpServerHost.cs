/*
 * Runs an in-process ASP.NET Core app that serves MCP at /mcp and lets callers start and stop it.
 * StartAsync checks Premium, reads the port, ensures a token exists and builds the app through
 * CreateApp. If starting hits an IOException, the app is disposed and the method reports failure.
 * CreateApp puts app services from the ServiceLocator into the host container, registers the tool,
 * resource and prompt classes, and wraps each tool call in a timing log. An access guard runs
 * ahead of the MCP endpoint. A semaphore serialises start and stop, and _app being non-null is
 * what marks the server as running.
 */
using Helium.Abstractions.Interfaces;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.Services;
using Helium.Business.Interfaces;
using Helium.App.Dal.Interfaces;
using System.Runtime.CompilerServices;
using Helium.App.Classes.BassHelpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Interfaces;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using ModelContextProtocol.AspNetCore;
using ModelContextProtocol.Protocol;

namespace Helium.App.Features.McpServer;

/// <summary>
/// Local MCP (Model Context Protocol) server exposing the Helium library to agents
/// over Streamable HTTP. Runs inside the app on a Kestrel instance bound to loopback only;
/// Premium-gated.
/// </summary>
public sealed class McpServerHost : IMcpServerHost
{
    /// <summary>
    /// Sent to clients as the server's instructions, to steer which tools an agent uses for common
    /// requests.
    /// </summary>
    private const string ServerInstructions =
        "Tools for the user's Helium music library. Track ids come from search_tracks. " +
        "Favourites are per user: use search_tracks favouritesOnly=true for \"my favourites\", never rating. " +
        "Artists have a country: for questions like \"artists from Sweden\" use the country filter of " +
        "search_tracks, list_artists or top_artists (list_countries gives the stored names) instead of guessing " +
        "from your own knowledge. For rankings like \"my top 10 artists\" use top_artists, which counts all " +
        "matching tracks; search_tracks results are capped. Use analyze_audio to calculate missing " +
        "Temperature/BPM/initial key (background job, follow with get_analysis_status). Smart playlists are " +
        "rule-based: use list_smart_playlists, create_smart_playlist and play_smart_playlist (not the " +
        "regular playlist tools). Use play_tracks (now/next/last) and player_control to control playback in " +
        "Helium. For \"this album\", \"these tracks\" or \"the current view\" use get_active_view to get the " +
        "view name and its track ids (selected ones in selectedTrackIds). Use add_to_playlist to add tracks " +
        "to an existing playlist. Set release type with update_tags field ReleaseType. Use find_duplicate_albums " +
        "to find duplicate albums like Helium's Duplicate Finder tool. Use download_tags to open Helium's tag " +
        "downloader (Discogs/MusicBrainz) for the tracks of a release; the user finishes it in Helium. Tag " +
        "changes are written to the user's audio files: always preview with update_tags dryRun=true and show " +
        "the diff before applying.";

    private readonly IImLog _log;
    /// <summary>
    /// Holds start and stop to one caller at a time, so concurrent calls cannot build two apps or
    /// dispose one that is still starting.
    /// </summary>
    private readonly SemaphoreSlim _lifecycleLock = new(1, 1);
    /// <summary>
    /// Non-null only between a successful start and a stop. IsRunning and Endpoint follow this
    /// field.
    /// </summary>
    private WebApplication? _app;

    public McpServerHost(IImLog log)
    {
        _log = log;
    }

    public bool IsRunning => _app != null;

    public Uri? Endpoint { get; private set; }

    public async Task<bool> StartAsync()
    {
        await _lifecycleLock.WaitAsync();
        try
        {
            // Calling start again while running is a no-op that reports success.
            if (_app != null)
                return true;

            // Premium is checked once here at start. CreateApp also receives a delegate that is
            // evaluated later, inside the guard.
            if (!GeneralAppHelpers.IsPremiumVersion)
            {
                _log.Info("[MCP] Not started: requires Premium.");
                return false;
            }

            var port = HeliumGlobal.Instance.McpServerPort;
            // On the first start this may generate a token and save the settings.
            var token = McpConnectionInfo.EnsureToken(HeliumGlobal.Instance);
            var app = BuildApp(port, token);

            try
            {
                // Only IOException is handled, which is what Kestrel raises when it cannot bind,
                // for example when the port is in use. Other exceptions propagate, the finally
                // block still releases the lock, and _app stays null.
                await app.StartAsync();
            }
            catch (IOException ex)
            {
                _log.Warning($"[MCP] Could not start on port {port}: {ex.Message}");
                await app.DisposeAsync();
                return false;
            }

            // The app is stored only after it has started, so a failed start leaves the host
            // stopped.
            _app = app;
            Endpoint = new Uri(McpConnectionInfo.EndpointFor(port));
            _log.Info($"[MCP] Server started at {Endpoint}");
            return true;
        }
        finally
        {
            _lifecycleLock.Release();
        }
    }

    public async Task StopAsync()
    {
        await _lifecycleLock.WaitAsync();
        try
        {
            if (_app == null)
                return;

            // The app is stopped before it is disposed. Endpoint is then cleared so callers do not
            // see a stale URL.
            await _app.StopAsync();
            await _app.DisposeAsync();
            _app = null;
            Endpoint = null;
            _log.Info("[MCP] Server stopped.");
        }
        finally
        {
            _lifecycleLock.Release();
        }
    }

    private WebApplication BuildApp(int port, string token)
    {
        // The Premium check is passed as a delegate, so the guard reads the current value on each
        // use instead of a snapshot.
        return CreateApp(port, token, _log,
            () => GeneralAppHelpers.IsPremiumVersion,
            RegisterHeliumServices);
    }

    /// <summary>
    /// Builds the MCP Kestrel app with port/token, logging, the Premium gate and the
    /// Helium services injected.
    /// </summary>
    public static WebApplication CreateApp(int port, string token, IImLog log,
        Func<bool> isPremium, Action<IServiceCollection> registerServices)
    {
        // Uses the slim builder, with the content root set to the application's base directory.
        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
        {
            ContentRootPath = AppContext.BaseDirectory
        });

        // ListenLocalhost binds to loopback only, so the port is not reachable from other
        // machines.
        builder.WebHost.ConfigureKestrel(options => options.ListenLocalhost(port));
        // Removes the default host log providers. Tool calls are logged through IImLog in the
        // filter below instead.
        builder.Logging.ClearProviders();
        // Helium services are registered first so the tool classes can get their dependencies from
        // this container.
        registerServices(builder.Services);

        builder.Services
            .AddMcpServer(options =>
            {
                // The version comes from the executing assembly, with "18" used when no version is
                // available.
                options.ServerInfo = new Implementation
                {
                    Name = "helium",
                    Title = "Helium Music Manager",
                    Version = System.Reflection.Assembly.GetExecutingAssembly()
                        .GetName().Version?.ToString() ?? "18"
                };
                options.ServerInstructions = ServerInstructions;
            })
            .WithHttpTransport()
            .WithRequestFilters(filters =>
            {
                // Wraps every tool call to log its name, whether the result is marked as an error,
                // and the elapsed time. An exception thrown by next skips the log line.
                filters.AddCallToolFilter(next => async (context, cancellationToken) =>
                {
                    var stopwatch = System.Diagnostics.Stopwatch.StartNew();
                    var result = await next(context, cancellationToken);
                    log.Info($"[MCP] {context.Params?.Name} " +
                        $"{(result.IsError == true ? "failed" : "ok")} ({stopwatch.ElapsedMilliseconds} ms)");
                    return result;
                });
            })
            .WithTools<McpLibraryTools>()
            .WithTools<McpPlaylistTools>()
            .WithTools<McpSmartPlaylistTools>()
            .WithTools<McpTagTools>()
            .WithTools<McpTagDownloadTools>()
            .WithTools<McpAnalysisTools>()
            .WithTools<McpPlayerTools>()
            .WithTools<McpViewTools>()
            .WithTools<McpDuplicateFinderTools>()
            .WithResources<McpLibraryResources>()
            .WithPrompts<McpPrompts>();

        var app = builder.Build();

        // The guard is built with the token and the Premium delegate and is added before MapMcp,
        // so it runs ahead of the MCP endpoint in the pipeline. Moving it after the mapping would
        // let requests reach the endpoint first.
        var guard = new McpAccessGuard(token, isPremium);
        app.Use(guard.InvokeAsync);

        app.MapMcp("/mcp");
        return app;
    }

    private void RegisterHeliumServices(IServiceCollection services)
    {
        // Copies existing app instances from the ServiceLocator into the new container, so tools
        // share state with the rest of the app. The query engine and the duplicate finder are
        // transient factories that read the locator on each resolve.
        var locator = ServiceLocator.Instance;

        services.AddSingleton(locator.TrackViewBusiness);
        services.AddSingleton(locator.PlaylistBusiness);
        services.AddSingleton(locator.GenreViewBusiness);
        services.AddSingleton(locator.ArtistViewBusiness);
        services.AddSingleton(locator.StatisticsBusiness);
        services.AddSingleton(locator.EventAggregator);
        services.AddSingleton(_log);
        services.AddTransient<IQueryEngine>(_ => ServiceLocator.Instance.QueryEngine);

        // A snapshot taken when the app is built, so a change to McpMaxResults takes effect only
        // after the server restarts.
        services.AddSingleton(McpServerSettings.FromGlobal());
        services.AddSingleton<IMcpStatisticsService, McpStatisticsService>();
        services.AddSingleton<IMcpConfirmationService, McpConfirmationService>();
        services.AddSingleton<IMcpTagWriter, McpTagWriter>();
        services.AddSingleton<IMcpTagDownloadService, McpTagDownloadService>();
        services.AddSingleton<IMcpUiNotifier, McpUiNotifier>();
        services.AddSingleton(locator.AudioAnalysisBusiness);
        services.AddSingleton<IMcpAnalysisJobService, McpAnalysisJobService>();
        services.AddSingleton<IBassPlayer>(locator.BassPlayer);
        services.AddSingleton(locator.PlayQueueBusiness);
        services.AddSingleton<IRpcService>(locator.Resolve<IRpcService>());
        services.AddSingleton<IMcpPlaybackService, McpPlaybackService>();
        services.AddSingleton(locator.Resolve<IHeliumPlaylistState>());
        services.AddSingleton<INavigationService>(locator.NavigationService);
        services.AddSingleton<IMcpViewService, McpViewService>();
        services.AddTransient<IDuplicateFinderBusiness>(_ => ServiceLocator.Instance.DuplicateFinderBusiness);
    }
}
