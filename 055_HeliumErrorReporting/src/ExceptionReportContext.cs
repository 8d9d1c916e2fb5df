namespace Helium.ErrorReporting;

/// <summary>
///     Provides additional application- and request-related information for an
///     exception report.
/// </summary>
public sealed record ExceptionReportContext
{
    public required string ApplicationName { get; init; }

    public required string ApplicationVersion { get; init; }

    public required string Environment { get; init; }

    /// <summary>
    /// Defaults to the current machine when not set explicitly.
    /// </summary>
    public string? MachineName { get; init; } = System.Environment.MachineName;

    public string? UserId { get; init; }

    public string? UserName { get; init; }

    /// <summary>
    /// Null and empty are treated alike: no tags are stored.
    /// </summary>
    public IReadOnlyDictionary<string, string>? Tags { get; init; }

    /// <summary>
    /// Optional tail of the application's recent log lines; the payload keeps its last 30000 characters.
    /// </summary>
    public string? LogTail { get; init; }
}
