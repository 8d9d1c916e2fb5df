/*
 * Represents the caller of an API request by reading the identity Nancy attached to the request
 * context. It exposes that identity's id, user name, display name and claims through
 * IHeliumApiUser. When no HeliumUserIdentity is present, the properties fall back to fixed values
 * instead of failing: an id of 1, null names and an empty claims list.
 */
using System.Collections.Generic;
using Nancy;
using Neon.Api.Pcl.Models.Interfaces;

namespace Helium.Api.Models
{
    /// <summary>
    /// Represents a user that is accessing the Api
    /// </summary>
    public class HeliumApiUser : IHeliumApiUser
    {
        /// <summary>
        /// The identity of the current API user
        /// </summary>
        private readonly HeliumUserIdentity _apiUserIdentity;

        /// <summary>
        /// Initializes a new instance of the <see cref="HeliumApiUser" /> class.
        /// </summary>
        public HeliumApiUser()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HeliumApiUser"/> class.
        /// </summary>
        /// <param name="nancyContext">The nancy context.</param>
        public HeliumApiUser(NancyContext nancyContext)
        {
            // The as cast yields null when the request has no current user or carries an identity
            // of another type, which sends every property to its fallback. A null nancyContext
            // itself would throw here.
            _apiUserIdentity = nancyContext.CurrentUser as HeliumUserIdentity;
        }

        /// <summary>
        /// Gets the user identifier.
        /// </summary>
        /// <value>
        /// The user identifier.
        /// </value>
        public int UserId => Id;

        /// <summary>
        /// Gets the user identifier.
        /// </summary>
        /// <value>
        /// The user identifier.
        /// </value>
        public int Id
        {
            // Without an identity the id is 1, so Id and UserId return a number rather than
            // throwing.
            get { return _apiUserIdentity == null ? 1 : _apiUserIdentity.UserId; }
            // Assignments are accepted and discarded, so the id only ever comes from the request
            // identity or the fallback.
            set { }
        }

        /// <summary>
        /// Gets the name of the user.
        /// </summary>
        /// <value>
        /// The name of the user.
        /// </value>
        public string Username => _apiUserIdentity?.UserName;

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        public string DisplayName => _apiUserIdentity?.DisplayName;

        /// <summary>
        /// Gets the claims.
        /// </summary>
        /// <value>
        /// The claims.
        /// </value>
        public IEnumerable<string> Claims => _apiUserIdentity == null ? new List<string>() : _apiUserIdentity.Claims;
    }
}
