/*
 * Builds configuration from an optional appsettings.json next to the executable plus environment
 * variables, then maps the exceptionReporting:azureTable section to Azure Table reporting options.
 * It returns null when neither an endpoint nor a connection string is set, and the bootstrapper
 * then registers a no-op reporting service.
 */
namespace Helium.Splitter.Infrastructure.ExceptionReporting
{
    using Microsoft.Extensions.Configuration;
    using Helium.ErrorReporting.Configuration;

    public static class ExceptionReportingConfig
    {
        /// <summary>
        /// Sources added later win, so an environment variable overrides the same key in the JSON
        /// file; a missing JSON file is not an error.
        /// </summary>
        public static IConfiguration BuildConfiguration() => new ConfigurationBuilder()
            .SetBasePath(System.AppContext.BaseDirectory)
            .AddJsonFile("appsettings.json", optional: true)
            .AddEnvironmentVariables()
            .Build();

        public static ExceptionReportingOptions? BuildExceptionReportingOptions(
            IConfiguration configuration)
        {
            string sasUrl     = configuration["exceptionReporting:azureTable:tableEndpointWithSas"];
            string connString = configuration["exceptionReporting:azureTable:connectionString"];

            if (string.IsNullOrWhiteSpace(sasUrl) && string.IsNullOrWhiteSpace(connString))
            {
                return null;
            }

            // A missing or unparsable cool-down falls back to 15 minutes, e.g. "30" gives 30
            // minutes and "abc" gives 15; a missing table name becomes "ExceptionReports".
            double coolDownMinutes = double.TryParse(configuration["exceptionReporting:azureTable:throttleCoolDownMinutes"], out var mins) ? mins : 15;
            return new ExceptionReportingOptions
            {
                Provider = ExceptionReportingProvider.AzureTable,
                AzureTable = new AzureTableReportingOptions
                {
                    TableEndpointWithSas = sasUrl,
                    ConnectionString     = connString,
                    TableName            = configuration["exceptionReporting:azureTable:tableName"] ?? "ExceptionReports",
                    ThrottleCoolDown     = System.TimeSpan.FromMinutes(coolDownMinutes),
                },
            };
        }
    }
}
