using Helium.Api.Common.Infrastructure.Telemetry;
using Helium.Api.Models.Interfaces;
using Helium.ErrorReporting;

namespace Helium.Api.Common.Infrastructure.Composition.Components;

/// <summary>
/// The API's <see cref="IExceptionLess"/>: exception reports go through the host's
/// <see cref="IExceptionReportingService"/> (the null service unless the host was given reporting
/// options); feature usage has no back end and is not recorded.
/// </summary>
public sealed class ExceptionLess : IExceptionLess, Helium.Api.Models.V4.Interfaces.IExceptionLess
{
    private readonly IExceptionReportingService _exceptionReportingService;

    public ExceptionLess(IExceptionReportingService exceptionReportingService)
    {
        _exceptionReportingService = exceptionReportingService;
    }

    public void CreateException(Exception exception, Dictionary<string, string> props = null!)
    {
        try
        {
            var context = ExceptionReportContextFactory.Create() with { Tags = props };
            _exceptionReportingService.ReportExceptionAsync(exception, context).GetAwaiter().GetResult();
        }
        catch
        {
            // Reporting must never fail the request that is reporting.
        }
    }

    public void CreateFeatureUsage(string feature, params string[] tags)
    {
    }
}
