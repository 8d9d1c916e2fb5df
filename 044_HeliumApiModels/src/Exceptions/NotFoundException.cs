/*
 * Plain exception that carries only a message.
 */
namespace Helium.Api.Models.Exceptions;

public class NotFoundException : Exception
{
	public NotFoundException(string message) : base(message)
	{
	}
}
