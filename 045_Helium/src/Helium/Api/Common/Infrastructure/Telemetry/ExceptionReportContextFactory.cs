/*
 * Builds the context attached to exception reports: the product name, the assembly version and the
 * hosting environment. When a request is given, it also adds the request's path and method and the
 * caller's user id taken from its claims.
 */
using Helium.Api.Utils;
using Helium.ErrorReporting;
using Microsoft.AspNetCore.Http;

namespace Helium.Api.Common.Infrastructure.Telemetry;

public static class ExceptionReportContextFactory
{
	private const string NameIdentifierClaimType = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier";

	public static ExceptionReportContext Create(HttpContext? httpContext = null)
	{
		var context = new ExceptionReportContext
		{
			ApplicationName = ApiGlobals.ApiProduct.ToString(),
			ApplicationVersion = typeof(ExceptionReportContextFactory).Assembly.GetName().Version?.ToString() ?? "unknown",
			Environment = System.Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT") ?? "Production",
			UserId = TryGetUserId(httpContext),
			Tags = httpContext == null
				? null
				: new Dictionary<string, string>
				{
					["requestPath"] = httpContext.Request.Path,
					["requestMethod"] = httpContext.Request.Method
				}
		};

		return context;
	}

	/// <summary>
	/// Returns null when there is no request, when the user is anonymous, or when the
	/// name-identifier claim is absent.
	/// </summary>
	private static string? TryGetUserId(HttpContext? httpContext)
	{
		if (httpContext?.User?.Identity?.IsAuthenticated != true)
			return null;

		return httpContext.User.Claims.FirstOrDefault(c => c.Type == NameIdentifierClaimType)?.Value;
	}
}
