/*
 * Declares two ways to obtain an AuthResponse: username with password, or an auth key.
 */
using Helium.Api.Common.Models.Response;

namespace Helium.Api.Models.Interfaces.Services;

public interface IAuthService
{
    AuthResponse Authenticate(string username, string password);
    AuthResponse LoginByAuthKey(string authKey);
}
