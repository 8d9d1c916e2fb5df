/*
 * Two async boolean confirmations: one over change previews, one over message and caption.
 */
namespace Helium.App.Features.McpServer;

public interface IMcpConfirmationService
{
    Task<bool> ConfirmAsync(IReadOnlyList<McpTagChangePreview> changes);

    Task<bool> ConfirmMessageAsync(string message, string caption);
}
