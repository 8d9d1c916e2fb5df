/*
 * Updates a user by id; Password is nullable, so it can be omitted while names and permissions are
 * sent.
 */
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Models.Entities.Request
{
	public class UpdateUserRequest
	{
		public int Id { get; set; }
		public string DisplayName { get; set; }
		public string Username { get; set; }
		public string? Password { get; set; }
		public UserPermissionsViewModel Permissions { get; set; }
	}
}
