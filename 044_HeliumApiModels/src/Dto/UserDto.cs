/*
 * Carries a user's id, display name, username and password as plain settable properties.
 */
namespace Helium.Api.Models.Dto;

public class UserDto
{
	public int Id { get; set; }
	public string DisplayName { get; set; }
	public string Username { get; set; }
	public string Password { get; set; }
}
