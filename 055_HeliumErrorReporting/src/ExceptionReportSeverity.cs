namespace Helium.ErrorReporting;

/// <summary>
///     Severity attached to a reported message.
/// </summary>
public enum ExceptionReportSeverity
{
    Debug,
    Info,
    Warning,
    Error,
    Fatal
}
