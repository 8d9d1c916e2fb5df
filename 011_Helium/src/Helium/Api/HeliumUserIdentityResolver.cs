using System.Collections.Generic;
using System.Linq;
using Helium.Api.Models;
using Nancy;
using Nancy.Authentication.Token;
using Nancy.Security;
using Neon.Api.Pcl.Models.Entities;
using Neon.Api.Pcl.Models.Interfaces;

namespace Helium.Api
{
    /// <summary>
    /// Responsible for resolving Mappings from username -> stuff for Nancy user registration and retrieval.
    /// </summary>
    public class HeliumUserIdentityResolver : IUserIdentityResolver
    {
        private readonly IApiUserRepository _userService;
        
        public HeliumUserIdentityResolver(IApiUserRepository userService)
        {
            _userService = userService;
        }

        /// <summary>
        /// Linear scan over all users on every authenticated request; names match by exact,
        /// case-sensitive comparison.
        /// </summary>
        public IUserIdentity GetUser(string userName, IEnumerable<string> claims, NancyContext context)
        {
            var user = (_userService.GetAll().FirstOrDefault(u => u.Username == userName));

            // If username does not exist in system, return null.
            if(user == null) return null;

            var services = _userService.GetServices(user.Id);
            // Claims start empty; per-user services come from the repository.
            var identity = new HeliumUserIdentity(user.Id, user.Username, user.FullName, new List<string>(), services);
            return identity;
        }
    }
}
