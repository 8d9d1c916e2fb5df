/*
 * Carries the username and password fields of a login request.
 */
namespace Helium.Api.Models.Request {
	public class LoginRequest {
		public string Username { get; set; }
		public string Password { get; set; }
	}
}
