/*
 * Builds configuration from an optional appsettings.json in the application folder plus
 * environment variables, then maps the exceptionReporting:azureTable section to Azure Table
 * reporting options. It returns null when neither an endpoint nor a connection string is set.
 */
using System;
using Helium.ErrorReporting.Configuration;
using Microsoft.Extensions.Configuration;

namespace Helium.App.Infrastructure.ExceptionReporting
{
	public static class ExceptionReportingConfig
	{
		public static IConfiguration BuildConfiguration()
		{
			// Environment variables are added after the JSON file, so they override its keys. A
			// missing appsettings.json is not an error.
			return new ConfigurationBuilder()
				.SetBasePath(AppContext.BaseDirectory)
				.AddJsonFile("appsettings.json", optional: true)
				.AddEnvironmentVariables()
				.Build();
		}

		public static ExceptionReportingOptions? BuildExceptionReportingOptions(IConfiguration configuration)
		{
			var tableEndpoint = configuration["exceptionReporting:azureTable:tableEndpointWithSas"];
			var connectionString = configuration["exceptionReporting:azureTable:connectionString"];

			// Either setting is enough to enable reporting. Only when both are null, empty or
			// whitespace is null returned.
			if (string.IsNullOrWhiteSpace(tableEndpoint) && string.IsNullOrWhiteSpace(connectionString))
			{
				return null;
			}

			var cooldownRaw = configuration["exceptionReporting:azureTable:throttleCoolDownMinutes"];
			// A missing or unparsable value falls back to 15 minutes; for example, "5" gives a
			// five-minute throttle cooldown.
			var cooldownMinutes = double.TryParse(cooldownRaw, out var cooldown) ? cooldown : 15d;

			return new ExceptionReportingOptions
			{
				Provider = ExceptionReportingProvider.AzureTable,
				AzureTable = new AzureTableReportingOptions
				{
					TableEndpointWithSas = tableEndpoint,
					ConnectionString = connectionString,
					TableName = configuration["exceptionReporting:azureTable:tableName"] ?? "ExceptionReports",
					ThrottleCoolDown = TimeSpan.FromMinutes(cooldownMinutes)
				}
			};
		}
	}
}
