namespace Helium.ErrorReporting.Configuration;

/// <summary>
/// Options for configuring Sentry exception reporting.
/// </summary>
public sealed class SentryReportingOptions
{
    /// <summary>
    /// Required at initialization; the compiler rejects an object initializer that omits it.
    /// </summary>
    public required string Dsn { get; init; }

    public bool Debug { get; init; }
}
