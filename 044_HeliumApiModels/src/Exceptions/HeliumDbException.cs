/*
 * Wraps a database failure with a DbErrorType category, an optional numeric code and the inner
 * exception; the three-argument constructor leaves ErrorCode at 0.
 */
using Helium.Api.Models.Types;

namespace Helium.Api.Models.Exceptions;

public class HeliumDbException : Exception
{
	public HeliumDbException(string message, DbErrorType errorType, Exception innerException) : base(message, innerException)
	{
		ErrorType = errorType;
	}

	public HeliumDbException(string message, DbErrorType errorType, int errorCode, Exception innerException) : base(message, innerException)
	{
		ErrorType = errorType;
		ErrorCode = errorCode;
	}

	public DbErrorType ErrorType { get; set; }
	public int ErrorCode { get; set; }
}
