/*
 * Creates a user from display name, username, password and a UserPermissionsViewModel permissions
 * set.
 */
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Models.Entities.Request
{
	public class NewUserRequest
	{
		public string DisplayName { get; set; }
		public string Username { get; set; }
		public string Password { get; set; }
		public UserPermissionsViewModel Permissions { get; set; }
	}
}
