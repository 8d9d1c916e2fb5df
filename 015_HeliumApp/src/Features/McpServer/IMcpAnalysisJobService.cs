/*
 * Start returns a job status; GetStatus, which may return null, and Cancel, which returns a bool,
 * look jobs up by string id.
 */
using Helium.App.Models.Types;

namespace Helium.App.Features.McpServer;

public interface IMcpAnalysisJobService
{
    McpAnalysisJobStatus Start(IReadOnlyList<HeliumTrack> tracks, McpAnalysisOptions options);

    McpAnalysisJobStatus? GetStatus(string jobId);

    bool Cancel(string jobId);
}
