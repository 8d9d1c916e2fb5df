/*
 * Carries the startup inputs for ApiHost: the product, the configuration file path,
 * exception-reporting options, the current directory and the test-endpoint flag.
 */
using Helium.Api.Utils;
using Helium.ErrorReporting.Configuration;

namespace Helium.Api.Common
{
	public class ApiHostArgs
	{
		public ApiProduct ApiProduct { get; set; }
		public string? CurrentDirectory { get; set; }
		public string? ConfigFilePath { get; set; }
		public ExceptionReportingOptions? ExceptionReporting { get; set; }
		public bool EnableExceptionReportingTestEndpoint { get; set; }
	}
}
