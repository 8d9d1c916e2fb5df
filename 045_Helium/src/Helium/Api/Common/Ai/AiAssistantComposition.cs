using System.Net;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Ai;
using Helium.Api.Common.Ai.Tools;
using Helium.Api.Models.Interfaces.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;

namespace Helium.Api.Common.Ai;

/// <summary>
/// Wires the assistant into the ASP.NET host.
/// </summary>
public static class AiAssistantComposition
{
    /// <summary>
    /// Sent to MCP clients as the server instructions; the tool names here must match those
    /// registered by the WithTools calls below, or the model will be told to call tools that do not
    /// exist.
    /// </summary>
    private const string ServerInstructions =
        "Tools for the user's Helium Streamer music library. Track ids come from search_tracks. "
        + "Favourites are per user: use search_tracks favouritesOnly=true for \"my favourites\", never rating. "
        + "Artists have a country: for questions like \"artists from Sweden\" use the country filter of "
        + "search_tracks or list_artists (list_countries gives the stored names) instead of guessing from "
        + "your own knowledge. For rankings like \"my top 10 artists\" use top_artists, which counts all "
        + "matching tracks; search_tracks results are capped. "
        + "Use get_library_stats for totals, and list_playlists / get_playlist_tracks for playlists. "
        + "Smart playlists are rule-based: use list_smart_playlists, get_smart_playlist_tracks, play_smart_playlist and create_smart_playlist. "
        + "New smart playlists appear in the web app under Playlists > Smart playlists. "
        + "Playback happens in the user's browser: use play_tracks (now/next/last) and player_control. "
        + "Whenever you present specific tracks, call show_tracks so the user gets a playable list, and keep your text short. "
        + "Use create_playlist and add_to_playlist to change playlists. "
        + "To change tags, call update_tags once with all changes: it only proposes them, and the user applies them in the chat. "
        + "Messages may start with [Context: ...] notes saying which track is playing and which track list the user is viewing. "
        + "Use them for \"this track\", and get_active_view for \"these tracks\", \"this album\" or \"the selected tracks\".";

    /// <summary>
    /// Adds a loopback listener on a free port.
    /// </summary>
    /// <param name="options">Kestrel server options.</param>
    public static void ListenForAiAssistant(this KestrelServerOptions options)
    {
        // Port 0 lets the OS choose a free port, and binding to loopback keeps the listener off
        // the network.
        options.Listen(IPAddress.Loopback, 0);
    }

    /// <summary>
    /// Registers the assistant: Data Protection, its services and the MCP server.
    /// </summary>
    /// <param name="services">The service collection.</param>
    /// <param name="configurationDirectory">The directory holding persisted files.</param>
    public static void AddAiAssistant(this IServiceCollection services, string configurationDirectory)
    {
        // A fixed application name and persisted key ring keep protected settings readable after a
        // restart.
        IDataProtectionBuilder dataProtection = services
            .AddDataProtection()
            .SetApplicationName("Helium Streamer")
            .PersistKeysToFileSystem(new DirectoryInfo(Path.Combine(configurationDirectory, "dataprotection-keys")));

        if (OperatingSystem.IsWindows())
        {
            // On Windows the key ring is encrypted at rest with machine-scope DPAPI; other
            // platforms store it unencrypted.
            dataProtection.ProtectKeysWithDpapi(protectToLocalMachine: true);
        }

        // The settings store needs Data Protection, so it is built from the provider registered
        // above.
        services.AddSingleton<IAiSettingsStore>(sp => new AiSettingsStore(
            configurationDirectory,
            sp.GetRequiredService<IDataProtectionProvider>()));
        services.AddSingleton<IAiConversationRegistry, AiConversationRegistry>();
        services.AddSingleton<IAiConversationHistory>(_ =>
            new AiConversationHistory(Path.Combine(configurationDirectory, "AiAssistant", "Conversations")));
        services.AddSingleton<IAiChatSessionFactory>(_ => new AiChatSessionFactory());
        services.AddSingleton<IAiMcpEndpoint, AiMcpEndpoint>();
        services.AddSingleton(new AiAssistantPaths(Path.Combine(configurationDirectory, "AiAssistant")));
        services.AddSingleton<IAiUsageTracker>(_ => new AiUsageTracker(Path.Combine(configurationDirectory, "ai-usage.json")));
        // Chat, tool context and proposal services are scoped per request, while the stores and
        // registries they use are singletons shared across requests.
        services.AddScoped<IAiChatService, AiChatService>();
        services.AddScoped<IAiToolContext, AiToolContext>();

        services.AddSingleton<IAiTagProposalStore, AiTagProposalStore>();
        services.AddScoped<IAiTagProposalService, AiTagProposalService>();

        // Server metadata and instructions are reported to the connecting MCP client.
        services.AddMcpServer(options =>
        {
            options.ServerInfo = new ModelContextProtocol.Protocol.Implementation
            {
                Name = "helium",
                Title = "Helium Streamer",
                Version = "8"
            };
            options.ServerInstructions = ServerInstructions;
        }
        )
            .WithHttpTransport()
            .WithRequestFilters(filters => filters.AddCallToolFilter(next => async (context, cancellationToken) =>
            {
                // Timing wraps the whole downstream tool call, so the logged duration includes
                // tool execution.
                System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();
                ModelContextProtocol.Protocol.CallToolResult result =
                    await next(context, cancellationToken);

                // Logging is optional: when no request services or logger are available, the call
                // still returns its result.
                Helium.Abstractions.Interfaces.IImLog? log = context.Services?.GetService<Helium.Abstractions.Interfaces.IImLog>();
                // A null IsError counts as success.
                log?.Info($"[AI] {context.Params?.Name} {((result.IsError == true) ? "failed" : "ok")} ({stopwatch.ElapsedMilliseconds} ms)");

                return result;
            }))
            .WithTools<AiLibraryTools>()
            .WithTools<AiPlaylistTools>()
            .WithTools<AiPlayerTools>()
            .WithTools<AiTagTools>()
            .WithTools<AiViewTools>();
    }

    /// <summary>
    /// Adds the middleware guarding the MCP endpoint.
    /// </summary>
    /// <param name="app">The web application.</param>
    public static void UseAiAssistantGuard(this WebApplication app)
    {
        // The guard must be added to the pipeline before the MCP endpoint is mapped so it sees
        // /mcp requests.
        app.UseMiddleware<AiMcpAccessGuard>();
    }

    /// <summary>
    /// Maps the MCP endpoint at <c>/mcp</c>.
    /// </summary>
    /// <param name="app">The web application.</param>
    public static void MapAiAssistant(this WebApplication app)
    {
        app.MapMcp("/mcp");
    }
}

/// <summary>
/// Thrown when the assistant is not ready to be used.
/// </summary>
public sealed class AiAssistantNotReadyException : Exception
{
    /// <summary>
    /// Gets the <see cref="AiNotReadyReason"/> explaining why the assistant is unavailable.
    /// </summary>
    public AiNotReadyReason Reason { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="AiAssistantNotReadyException"/> class.
    /// </summary>
    /// <param name="reason">Why the assistant is unavailable.</param>
    public AiAssistantNotReadyException(AiNotReadyReason reason)
        : base($"The assistant is not ready: {reason}.")
    {
        Reason = reason;
    }
}

/// <summary>
/// Thrown when a conversation already has a reply in progress.
/// </summary>
public sealed class AiConversationBusyException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AiConversationBusyException"/> class.
    /// </summary>
    public AiConversationBusyException()
        : base("A reply is already in progress.")
    {
    }
}

/// <summary>
/// The assistant status reported to the client.
/// </summary>
public sealed record AiStatusViewModel
{
    /// <summary>
    /// Gets a value indicating whether the assistant can process messages right now.
    /// </summary>
    public bool IsReady { get; init; }

    /// <summary>
    /// Gets the reason the assistant is not ready.
    /// </summary>
    public AiNotReadyReason? NotReadyReason { get; init; }

    /// <summary>
    /// Gets a value indicating whether the current user administers the assistant.
    /// </summary>
    public bool IsAdmin { get; init; }

    /// <summary>
    /// Gets the endpoint provider.
    /// </summary>
    [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter<AiProvider>))]
    public AiProvider Provider { get; init; }

    /// <summary>
    /// Gets the connection mode.
    /// </summary>
    [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter<AiConnectionMode>))]
    public AiConnectionMode ConnectionMode { get; init; }

    /// <summary>
    /// Gets the model name.
    /// </summary>
    public string Model { get; init; } = string.Empty;

    /// <summary>
    /// Gets the remaining messages for today, or null when not limited.
    /// </summary>
    public int? RemainingMessagesToday { get; init; }
}
