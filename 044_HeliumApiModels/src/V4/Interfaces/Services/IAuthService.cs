/*
 * Declares login by username and password or by auth key, both returning AuthResponse.
 */
using Helium.Api.Common.Models.Response;

namespace Helium.Api.Models.V4.Interfaces.Services;

public interface IAuthService
{
    AuthResponse Authenticate(string username, string password);

    AuthResponse LoginByAuthKey(string authKey);
}
