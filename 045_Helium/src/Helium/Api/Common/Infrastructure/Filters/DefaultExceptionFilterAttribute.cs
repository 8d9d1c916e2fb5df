/*
 * Turns exceptions thrown by MVC actions into responses. A PlatformNotSupportedException becomes a
 * 501 carrying its message. Anything else is logged and reported with request details.
 */
using Helium.Abstractions.Interfaces;
using Helium.ErrorReporting;
using Helium.Api.Common.Infrastructure.Telemetry;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Helium.Api.Common.Infrastructure.Filters
{
	public class DefaultExceptionFilterAttribute : ExceptionFilterAttribute
	{
		private readonly IImLog _logger;
		private readonly IExceptionReportingService _exceptionReporting;

		public DefaultExceptionFilterAttribute(IImLog logger, IExceptionReportingService exceptionReporting)
		{
			_logger = logger;
			_exceptionReporting = exceptionReporting;
		}

		public override async Task OnExceptionAsync(ExceptionContext context)
		{
			if (context.Exception is PlatformNotSupportedException notSupported)
			{
				context.Result = new ObjectResult(new { error = notSupported.Message })
				{
					StatusCode = StatusCodes.Status501NotImplemented
				};
				// Marking it handled stops further exception handling, so the 501 stands and this
				// case is neither logged nor reported.
				context.ExceptionHandled = true;
				return;
			}

			// Other exceptions stay unhandled, so after logging and reporting the framework's
			// normal error handling still produces the response.
			_logger.Error("An unhandled exception has occurred.", context.Exception, false);
			await _exceptionReporting.ReportExceptionAsync(context.Exception, ExceptionReportContextFactory.Create(context.HttpContext));
		}
	}
}
