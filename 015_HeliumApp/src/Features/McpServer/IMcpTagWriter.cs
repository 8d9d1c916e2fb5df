/*
 * Applies planned changes asynchronously and returns the list of failures.
 */
namespace Helium.App.Features.McpServer;

public interface IMcpTagWriter
{
    Task<IReadOnlyList<McpTagWriteFailure>> ApplyAsync(IReadOnlyList<McpPlannedChange> changes);
}
