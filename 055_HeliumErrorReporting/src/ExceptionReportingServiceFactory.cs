using Azure;
using Azure.Data.Tables;
using Helium.ErrorReporting.Configuration;
using Helium.ErrorReporting.Throttling;
using Microsoft.Extensions.Logging;

namespace Helium.ErrorReporting;

/// <summary>
///     Creates <see cref="IExceptionReportingService" /> instances from <see cref="ExceptionReportingOptions" />.
/// </summary>
public static class ExceptionReportingServiceFactory
{
    /// <summary>
    ///     Creates an exception reporting service based on the supplied options.
    /// </summary>
    /// <param name="options">The configuration.</param>
    /// <param name="loggerFactory">Optional logger factory used by the created service.</param>
    /// <returns>A ready-to-use exception reporting service.</returns>
    public static IExceptionReportingService Create(
        ExceptionReportingOptions options,
        ILoggerFactory? loggerFactory = null)
    {
        // Only the AzureTable provider is supported; any other value throws NotSupportedException.
        ArgumentNullException.ThrowIfNull(options);

        return options.Provider switch
        {
            ExceptionReportingProvider.AzureTable => CreateAzureTable(
                options.AzureTable ?? throw new InvalidOperationException(
                    $"{nameof(ExceptionReportingOptions.AzureTable)} must be provided when {nameof(ExceptionReportingOptions.Provider)} is {nameof(ExceptionReportingProvider.AzureTable)}."),
                loggerFactory),
            _ => throw new NotSupportedException(
                $"Unknown exception reporting provider '{options.Provider}'.")
        };
    }

    private static AzureTableReportingService CreateAzureTable(
        AzureTableReportingOptions options,
        ILoggerFactory? loggerFactory)
    {
        TableClient tableClient;

        // A SAS endpoint takes precedence when both it and a connection string are set.
        if (!string.IsNullOrWhiteSpace(options.TableEndpointWithSas))
        {
            // The SAS token may lack 'Create' permission, so do not attempt to create the
            // table - it must already exist when a SAS endpoint is used.
            tableClient = new TableClient(new Uri(options.TableEndpointWithSas));
        }
        else if (!string.IsNullOrWhiteSpace(options.ConnectionString))
        {
            tableClient = new TableClient(options.ConnectionString, options.TableName);
            // This is a blocking network call made during creation, and it needs permission to
            // create tables.
            tableClient.CreateIfNotExists();
        }
        else
        {
            throw new InvalidOperationException(
                $"Either {nameof(AzureTableReportingOptions.ConnectionString)} or {nameof(AzureTableReportingOptions.TableEndpointWithSas)} must be set.");
        }

        // Each created service gets its own throttle cache, so cool-downs are not shared between
        // services made by separate calls.
        var throttle = new FingerprintThrottleCache(options.ThrottleCoolDown);

        return new AzureTableReportingService(
            tableClient,
            throttle,
            options.MaxStackFrames,
            options.MaxInnerExceptionDepth,
            loggerFactory?.CreateLogger<AzureTableReportingService>());
    }
}
