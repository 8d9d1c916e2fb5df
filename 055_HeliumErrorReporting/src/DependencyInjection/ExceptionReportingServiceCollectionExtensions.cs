using Helium.ErrorReporting.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Helium.ErrorReporting.DependencyInjection;

/// <summary>
/// Registers exception reporting with Microsoft.Extensions.DependencyInjection, as the Autofac
/// module does for Autofac.
/// </summary>
public static class ExceptionReportingServiceCollectionExtensions
{
    /// <summary>
    /// Adds one <see cref="IExceptionReportingService"/>, built from the options on first resolve.
    /// </summary>
    public static IServiceCollection AddExceptionReporting(this IServiceCollection services, ExceptionReportingOptions options)
    {
        ArgumentNullException.ThrowIfNull(options);

        services.AddSingleton<IExceptionReportingService>(sp =>
            ExceptionReportingServiceFactory.Create(options, sp.GetService<ILoggerFactory>()));
        return services;
    }
}
