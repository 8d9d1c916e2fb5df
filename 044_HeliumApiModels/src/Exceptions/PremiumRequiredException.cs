/*
 * Exception that carries only a message, with no extra data.
 */
namespace Helium.Api.Models.Exceptions;

public class PremiumRequiredException : Exception
{
	public PremiumRequiredException(string message) : base(message)
	{
	}
}
