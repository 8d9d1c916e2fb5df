namespace Helium.ErrorReporting.Configuration;

/// <summary>
/// The back end that <see cref="ExceptionReportingServiceFactory"/> creates a service for.
/// </summary>
public enum ExceptionReportingProvider
{
    AzureTable
}
