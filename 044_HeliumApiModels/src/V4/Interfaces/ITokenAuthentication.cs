/*
 * Declares creation of a string token for a given User.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;

namespace Helium.Api.Models.V4.Interfaces;

public interface ITokenAuthentication
{
    string GenerateTokenForUser(User user);
}
