/*
 * Four job states; Running is 0, so a default value reads Running.
 */
namespace Helium.App.Features.McpServer;

public enum McpAnalysisJobState
{
    Running,

    Completed,

    Cancelled,

    Failed
}
