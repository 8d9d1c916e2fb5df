/*
 * Response model that carries a single settable token string.
 */
namespace Helium.Api.Models.Response
{
    public class TokenResponse
    {
        public string Token { get; set; }
    }
}
