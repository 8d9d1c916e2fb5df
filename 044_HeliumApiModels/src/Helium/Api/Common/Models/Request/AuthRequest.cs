/*
 * Holds the username and password sent in a login request.
 */
namespace Helium.Api.Common.Models.Request
{
    public class AuthRequest
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
