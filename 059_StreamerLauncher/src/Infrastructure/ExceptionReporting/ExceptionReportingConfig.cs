using System;
using Microsoft.Extensions.Configuration;

namespace Streamer.Launcher.Infrastructure.ExceptionReporting;

/// <summary>
/// Builds configuration for the launcher.
/// Merges environment variables with appsettings.json.
/// </summary>
public static class ExceptionReportingConfig
{
    public static IConfiguration BuildConfiguration()
    {
        // appsettings.json is optional, so a missing file is not an error. Environment variables
        // are added last and override it. Nested keys use a double underscore, e.g.
        // exceptionReporting__azureTable__tableName.
        return new ConfigurationBuilder()
            .SetBasePath(AppContext.BaseDirectory)
            .AddJsonFile("appsettings.json", optional: true)
            .AddEnvironmentVariables()
            .Build();
    }

    /// <summary>
    /// Builds the <see cref="Helium.ErrorReporting.Configuration.ExceptionReportingOptions"/> for the launcher
    /// from the given configuration, used for direct (non-IoC) service construction.
    /// </summary>
    /// <param name="configuration">The launcher configuration instance.</param>
    /// <returns>Launcher reporting options, or null when reporting is not configured.</returns>
    public static Helium.ErrorReporting.Configuration.ExceptionReportingOptions? BuildExceptionReportingOptions(IConfiguration configuration)
    {
        var tableEndpointWithSas = configuration["exceptionReporting:azureTable:tableEndpointWithSas"];
        var connectionString = configuration["exceptionReporting:azureTable:connectionString"];

        // Reporting is off only when both the SAS endpoint and the connection string are blank. If
        // both are set, both are passed on.
        if (string.IsNullOrWhiteSpace(tableEndpointWithSas) && string.IsNullOrWhiteSpace(connectionString))
            return null;

        // A missing or unparsable cool-down falls back to 15 minutes; "30" gives a 30-minute
        // throttle.
        var throttleMinutes = double.TryParse(configuration["exceptionReporting:azureTable:throttleCoolDownMinutes"], out var parsed) ? parsed : 15;

        return new Helium.ErrorReporting.Configuration.ExceptionReportingOptions
        {
            Provider = Helium.ErrorReporting.Configuration.ExceptionReportingProvider.AzureTable,
            AzureTable = new Helium.ErrorReporting.Configuration.AzureTableReportingOptions
            {
                TableEndpointWithSas = tableEndpointWithSas,
                ConnectionString = connectionString,
                TableName = configuration["exceptionReporting:azureTable:tableName"] ?? "ExceptionReports",
                ThrottleCoolDown = TimeSpan.FromMinutes(throttleMinutes),
            },
        };
    }
}
