/*
 * Returns a token together with the signed-in user's display name, username, numeric id and
 * permission flags, which reuse the shared permissions view model.
 */
namespace Helium.Api.Common.Models.Response
{
    public class AuthResponse
    {
        public string Token { get; set; }
        public AuthUserResponse User { get; set; }
    }

    public class AuthUserResponse
    {
        public string DisplayName { get; set; }
        public string Username { get; set; }
        public int Id { get; set; }
        public Helium.Api.Models.ViewModels.UserPermissionsViewModel Permissions { get; set; }
    }
}
