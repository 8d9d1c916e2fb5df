/*
 * Satisfies the reporting service contract without any effect: both methods return an
 * already-completed task, so callers can await them with no storage configured.
 */
namespace Helium.ErrorReporting;

/// <summary>
///     An <see cref="IExceptionReportingService" /> that discards all reports.
/// </summary>
public sealed class NullExceptionReportingService : IExceptionReportingService
{
    /// <inheritdoc />
    public Task ReportExceptionAsync(
        Exception exception,
        ExceptionReportContext context,
        CancellationToken cancellationToken = default)
    {
        // Null arguments are not checked here, so nothing throws.
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public Task ReportMessageAsync(
        string message,
        ExceptionReportContext context,
        ExceptionReportSeverity severity = ExceptionReportSeverity.Warning,
        CancellationToken cancellationToken = default)
    {
        // The message and severity are ignored as well.
        return Task.CompletedTask;
    }
}
