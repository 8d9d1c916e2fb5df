/*
 * Captures what the main window shows by running Snapshot on the UI dispatcher, because it reads
 * navigation and view state owned by that thread.
 */
using System.Windows.Threading;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Interfaces;

namespace Helium.App.Features.McpServer;

/// <summary>Reads Helium's main window state on its dispatcher.</summary>
public sealed class McpViewService(INavigationService navigationService) : IMcpViewService
{
    /// <inheritdoc />
    public async Task<McpViewSnapshot> GetActiveViewAsync()
    {
        var dispatcher = System.Windows.Application.Current?.Dispatcher;

        if (dispatcher is null)
        {
            throw new InvalidOperationException("Helium's UI is not available.");
        }

        return await dispatcher.InvokeAsync(Snapshot);
    }

    private McpViewSnapshot Snapshot()
    {
        var viewType = GlobalViewStates.ActiveViewType.ToString();
        // With an empty navigation stack, the title falls back to the view type name.
        var title = navigationService.NavigationStack.Peek is { } top
            ? NavigationDisplayHelper.GetDisplayLabel(top)
            : viewType;

        var activeView = navigationService.ActiveView;

        // A null anywhere along the chain gives an empty list, which also makes HasTrackList
        // false; track ids come from DatabaseId, while selected ids come from DetailId.
        var trackIds = activeView?.AllFilesInView?.FileList?.Select(f => f.DatabaseId).ToList() ?? [];
        var selectedIds = activeView?.SelectedNeonTracks?.Select(t => t.DetailId).ToList() ?? [];

        return new McpViewSnapshot(viewType, title, trackIds.Count > 0, trackIds, selectedIds);
    }
}
