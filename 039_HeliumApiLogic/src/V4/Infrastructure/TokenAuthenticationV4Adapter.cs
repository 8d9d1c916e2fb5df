using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Interfaces;

namespace Helium.Api.Logic.V4.Infrastructure
{
    /// <summary>
    /// The V4 token interface over the current token authentication, as the BassNet V4 adapters do
    /// for audio: every call is forwarded unchanged.
    /// </summary>
    public class TokenAuthenticationV4Adapter : ITokenAuthentication
    {
        private readonly Models.Interfaces.ITokenAuthentication _inner;

        public TokenAuthenticationV4Adapter(Models.Interfaces.ITokenAuthentication inner)
        {
            _inner = inner;
        }

        public string GenerateTokenForUser(User user)
        {
            return _inner.GenerateTokenForUser(user);
        }
    }
}
