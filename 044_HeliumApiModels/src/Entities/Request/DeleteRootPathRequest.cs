/*
 * Names the root path to delete by its id, set once.
 */
namespace Helium.Api.Models.Entities.Request;

public class DeleteRootPathRequest
{
	public int Id { get; init; }
}
