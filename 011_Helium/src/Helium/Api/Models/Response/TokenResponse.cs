/*
 * Response body carrying a single token string back to the caller.
 */
namespace Helium.Api.Models.Response {
	public class TokenResponse {
		public string Token { get; set; }
	}
}
