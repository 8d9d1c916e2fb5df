/*
 * Reports exceptions and messages to Sentry by first copying the caller's report context (user,
 * application tags, custom tags) onto the SDK's current scope and then capturing the event, so the
 * event carries that context. Both methods finish synchronously and return an already completed
 * task.
 */
using Helium.ErrorReporting.Configuration;
using Sentry;
using SentrySdk = Sentry.SentrySdk;

namespace Helium.ErrorReporting;

/// <summary>
/// Captures exceptions and messages via the Sentry SDK.
/// </summary>
public sealed class SentryReportingService : IExceptionReportingService
{
    public SentryReportingService(SentryReportingOptions options)
    {
        ArgumentNullException.ThrowIfNull(options);
    }

    public Task ReportExceptionAsync(
        Exception exception,
        ExceptionReportContext context,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(exception);
        ArgumentNullException.ThrowIfNull(context);

        // The scope is set before the capture so this event picks up the context; the values stay
        // on the current scope after this call.
        SentrySdk.ConfigureScope(scope => ApplyContext(scope, context));
        SentrySdk.CaptureException(exception);
        return Task.CompletedTask;
    }

    public Task ReportMessageAsync(
        string message,
        ExceptionReportContext context,
        ExceptionReportSeverity severity = ExceptionReportSeverity.Warning,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(message);
        ArgumentNullException.ThrowIfNull(context);

        SentrySdk.ConfigureScope(scope => ApplyContext(scope, context));
        SentrySdk.CaptureMessage(message, MapSeverity(severity));
        return Task.CompletedTask;
    }

    private static void ApplyContext(Scope scope, ExceptionReportContext context)
    {
        // The user is replaced as a whole on each report rather than merged with an earlier one.
        scope.User = new SentryUser
        {
            Id = context.UserId,
            Username = context.UserName
        };

        scope.SetTag("application", context.ApplicationName);
        scope.SetTag("applicationVersion", context.ApplicationVersion);
        scope.SetTag("environment", context.Environment);

        if (context.MachineName is not null)
            scope.SetTag("machine", context.MachineName);

        if (context.Tags is not null)
        {
            // Custom tags are set after the standard ones, so a custom key such as "environment"
            // overrides the standard value.
            foreach (var (key, value) in context.Tags)
                scope.SetTag(key, value);
        }
    }

    /// <summary>
    /// Any value outside the five named members, such as a cast integer, falls back to Warning, the
    /// same as ReportMessageAsync's default severity.
    /// </summary>
    private static SentryLevel MapSeverity(ExceptionReportSeverity severity) => severity switch
    {
        ExceptionReportSeverity.Debug => SentryLevel.Debug,
        ExceptionReportSeverity.Info => SentryLevel.Info,
        ExceptionReportSeverity.Warning => SentryLevel.Warning,
        ExceptionReportSeverity.Error => SentryLevel.Error,
        ExceptionReportSeverity.Fatal => SentryLevel.Fatal,
        _ => SentryLevel.Warning
    };
}
