/*
 * A user's id, names and whether they are the default user.
 */
namespace Helium.Api.Models.Entities;

public class User
{
	public int Id { get; set; }
	public string DisplayName { get; set; }
	public string Username { get; set; }
	public bool IsDefault { get; set; }
}
