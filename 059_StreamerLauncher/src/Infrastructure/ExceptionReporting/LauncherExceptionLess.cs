using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Helium.Api.Models.Interfaces;
using Helium.ErrorReporting;

namespace Streamer.Launcher.Infrastructure.ExceptionReporting;

/// <summary>
/// Implements the shared <see cref="IExceptionLess"/> interface and routes all reports
/// through the shared <see cref="IExceptionReportingService"/>.
/// </summary>
public sealed class LauncherExceptionLess : IExceptionLess
{
    /// <summary>
    /// App.ReportFatalException uses the same name, so keep the two in step.
    /// </summary>
    private const string ApplicationName = "Helium Streamer Launcher";

    private readonly IExceptionReportingService _exceptionReportingService;

    /// <summary>
    /// Initialises a new instance of the <see cref="LauncherExceptionLess"/> class.
    /// </summary>
    /// <param name="exceptionReportingService">The shared exception reporting service.</param>
    public LauncherExceptionLess(IExceptionReportingService exceptionReportingService)
    {
        _exceptionReportingService = exceptionReportingService ?? throw new ArgumentNullException(nameof(exceptionReportingService));
    }

    /// <summary>
    /// Creates an exception report. Delegates to the shared reporting service, swallowing
    /// any errors so reporting can never crash the launcher.
    /// </summary>
    /// <param name="exception">The exception being reported.</param>
    /// <param name="props">Optional properties to attach to the report.</param>
    public void CreateException(Exception exception, Dictionary<string, string>? props = null)
    {
        try
        {
            // The interface method is synchronous, so this blocks the caller until the report
            // finishes. No timeout or cancellation applies here.
            _exceptionReportingService.ReportExceptionAsync(exception, BuildContext(props), CancellationToken.None).GetAwaiter().GetResult();
        }
        catch
        {
            // swallow — reporting must not crash the launcher
        }
    }

    /// <summary>
    /// Records a feature-usage event. The shared reporting service is exception-based only,
    /// so feature usage is a no-op kept solely to satisfy the shared interface.
    /// </summary>
    /// <param name="feature">The feature being recorded.</param>
    /// <param name="tags">Optional tags describing the usage.</param>
    public void CreateFeatureUsage(string feature, params string[] tags)
    {
    }

    /// <summary>
    /// Every report is labelled Production. The caller's props become the tags, and null props give
    /// null tags. The version falls back to "unknown" when the assembly has none.
    /// </summary>
    private static ExceptionReportContext BuildContext(Dictionary<string, string>? props)
    {
        return new ExceptionReportContext
        {
            ApplicationName = ApplicationName,
            ApplicationVersion = Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "unknown",
            Environment = "Production",
            MachineName = Environment.MachineName,
            Tags = props,
        };
    }
}
