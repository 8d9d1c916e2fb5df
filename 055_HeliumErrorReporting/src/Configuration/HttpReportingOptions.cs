namespace Helium.ErrorReporting.Configuration;

/// <summary>
/// Configures HTTP exception reporting to a centralized error endpoint.
/// </summary>
public sealed class HttpReportingOptions
{
    /// <summary>Gets the ingest endpoint URL.</summary>
    public required Uri IngestEndpoint { get; init; }

    /// <summary>Gets the per-request HTTP timeout. Defaults to 10 seconds.</summary>
    public TimeSpan Timeout { get; init; } = TimeSpan.FromSeconds(10);

    /// <summary>Gets the throttling cool-down. Defaults to 15 minutes.</summary>
    public TimeSpan ThrottleCoolDown { get; init; } = TimeSpan.FromMinutes(15);

    /// <summary>Gets the maximum number of stack frames kept. Defaults to 5.</summary>
    public int MaxStackFrames { get; init; } = 5;

    /// <summary>Gets the maximum inner-exception nesting captured. Defaults to 3.</summary>
    public int MaxInnerExceptionDepth { get; init; } = 3;
}
