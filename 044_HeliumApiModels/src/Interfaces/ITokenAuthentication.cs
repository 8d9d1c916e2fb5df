/*
 * Generates a string token for a given user.
 */
using Helium.Api.Models.Entities;

namespace Helium.Api.Models.Interfaces;

public interface ITokenAuthentication
{
    string GenerateTokenForUser(User user);
}
