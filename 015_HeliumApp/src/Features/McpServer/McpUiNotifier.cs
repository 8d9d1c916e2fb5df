using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.App.Classes;

namespace Helium.App.Features.McpServer;

/// <summary>
/// Publishes events through the local <see cref="EventAggregator"/> on the WPF <c>Dispatcher</c>,
/// skipping the publish when the UI is not available.
/// </summary>
public sealed class McpUiNotifier : IMcpUiNotifier
{
    private readonly IEventAggregator _eventAggregator;
    private readonly IImLog _log;

    /// <summary>Initializes a new instance of the <see cref="McpUiNotifier"/> class.</summary>
    public McpUiNotifier(IEventAggregator eventAggregator, IImLog log)
    {
        _eventAggregator = eventAggregator;
        _log = log;
    }

    /// <inheritdoc />
    public async Task PublishAsync<TEvent>(TEvent evt)
    {
        var eventName = typeof(TEvent).Name;
        // Application.Current is null when no WPF application is running, so publishing from a
        // headless host only logs.
        var dispatcher = System.Windows.Application.Current?.Dispatcher;
        if (dispatcher is null || dispatcher.HasShutdownStarted)
        {
            _log.Warning($"[MCP] Could not publish {eventName}: UI is not available.");
            return;
        }

        try
        {
            // InvokeAsync yields a task of the aggregator's task; the double await waits for the
            // handlers to finish, not just the dispatch.
            await await dispatcher.InvokeAsync(() => _eventAggregator.PublishAsync(evt));
            _log.Debug($"[MCP] Published {eventName}");
        }
        catch (TaskCanceledException ex)
        {
            // Can race app shutdown.
            _log.Warning($"[MCP] Publishing {eventName} was cancelled: {ex.Message}");
        }
        catch (InvalidOperationException ex)
        {
            _log.Warning($"[MCP] Publishing {eventName} failed: {ex.Message}\n{ex.StackTrace}");
        }
    }
}
