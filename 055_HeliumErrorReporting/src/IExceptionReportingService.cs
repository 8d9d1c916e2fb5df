namespace Helium.ErrorReporting;

/// <summary>
///     Reports exceptions and plain messages to a reporting back end.
/// </summary>
public interface IExceptionReportingService
{
    Task ReportExceptionAsync(
        Exception exception,
        ExceptionReportContext context,
        CancellationToken cancellationToken = default);

    Task ReportMessageAsync(
        string message,
        ExceptionReportContext context,
        ExceptionReportSeverity severity = ExceptionReportSeverity.Warning,
        CancellationToken cancellationToken = default);
}
