/*
 * Returns a snapshot of the active view asynchronously.
 */
namespace Helium.App.Features.McpServer;

public interface IMcpViewService
{
    Task<McpViewSnapshot> GetActiveViewAsync();
}
