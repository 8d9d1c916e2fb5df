namespace Helium.App.Features.McpServer;

/// <summary>
/// Progress of a background analysis job.
/// </summary>
public sealed record McpAnalysisJobStatus
{
    /// <summary>The analysis job identifier.</summary>
    public string JobId { get; init; } = string.Empty;

    /// <summary>Lifecycle state of the job.</summary>
    public McpAnalysisJobState State { get; init; }

    /// <summary>Tracks the job set out to analyze.</summary>
    public int Total { get; init; }

    /// <summary>Tracks completed so far.</summary>
    public int Processed { get; init; }

    /// <summary>Temperatures written so far.</summary>
    public int TemperatureSet { get; init; }

    /// <summary>BPMs written so far.</summary>
    public int BpmSet { get; init; }

    /// <summary>Keys written so far.</summary>
    public int KeySet { get; init; }

    /// <summary>Tracks left untouched.</summary>
    public int Skipped { get; init; }

    /// <summary>Tracks that could not be analyzed or written.</summary>
    public int FailedCount { get; init; }

    /// <summary>Tag-write failures.</summary>
    public IReadOnlyList<McpTagWriteFailure> Failures { get; init; } = Array.Empty<McpTagWriteFailure>();

    /// <summary>Seconds since the job started.</summary>
    public int ElapsedSeconds { get; init; }

    /// <summary>Summary or whole-job error message.</summary>
    public string Message { get; init; } = string.Empty;
}
