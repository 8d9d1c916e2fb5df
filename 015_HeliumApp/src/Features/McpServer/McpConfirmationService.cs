using System.Windows.Threading;
using Helium.App.Dialogs;

namespace Helium.App.Features.McpServer;

/// <summary>
/// WPF confirmation UI for MCP tag changes. Dialog calls are dispatcher-thread only, so the
/// service serializes prompts and marshals onto the UI thread before showing the window.
/// </summary>
public sealed class McpConfirmationService : IMcpConfirmationService
{
    /// <summary>
    /// Static so prompts from every instance share one lock; only one confirmation dialog is open
    /// at a time and later requests wait in turn.
    /// </summary>
    private static readonly SemaphoreSlim DialogLock = new(1, 1);

    public Task<bool> ConfirmAsync(IReadOnlyList<McpTagChangePreview> changes)
        => ShowOnUiThreadAsync(() => McpConfirmChangesWindow.Confirm(changes));

    public Task<bool> ConfirmMessageAsync(string message, string caption)
        => ShowOnUiThreadAsync(() =>
            MessageBoxWindow.ShowMessageQuery(message, caption, System.Windows.MessageBoxButton.OKCancel)
            == System.Windows.MessageBoxResult.OK);

    private static async Task<bool> ShowOnUiThreadAsync(Func<bool> showDialog)
    {
        // With no WPF application or dispatcher, for example during shutdown, the request is
        // rejected rather than left waiting.
        if (System.Windows.Application.Current?.Dispatcher is not { } dispatcher)
        {
            return false;
        }

        // The lock is taken off the UI thread before dispatching, so a waiting request never
        // blocks the dispatcher while an earlier modal dialog is open.
        await DialogLock.WaitAsync();
        try
        {
            return await dispatcher.InvokeAsync(showDialog);
        }
        finally
        {
            DialogLock.Release();
        }
    }
}
