/*
 * Publishes an event of any type asynchronously through one generic method.
 */
namespace Helium.App.Features.McpServer;

public interface IMcpUiNotifier
{
    Task PublishAsync<TEvent>(TEvent evt);
}
