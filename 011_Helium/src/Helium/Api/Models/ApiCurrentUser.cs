/*
 * Adapts an IHeliumApiUser to ICurrentUser by forwarding every member to the wrapped object, so
 * the identifier and name always reflect that object's current values rather than a copy taken at
 * construction.
 */
namespace Helium.Api.Models
{
    using Neon.Api.Pcl.Models.Interfaces;

    /// <summary>
    /// Class ApiCurrentUser.
    /// </summary>
    public class ApiCurrentUser : Helium.Abstractions.Interfaces.ICurrentUser
    {
        /// <summary>
        /// The heliumApiUser
        /// </summary>
        private readonly IHeliumApiUser heliumApiUser;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApiCurrentUser" /> class.
        /// </summary>
        /// <param name="heliumApiUser">The heliumApiUser.</param>
        public ApiCurrentUser(IHeliumApiUser heliumApiUser)
        {
            // The wrapped user is stored without a null check, so a null argument only shows up as
            // a NullReferenceException on the first property access.
            this.heliumApiUser = heliumApiUser;
        }

        /// <summary>
        /// Gets or sets the userId.
        /// </summary>
        /// <value>The user identifier.</value>
        public int UserId
        {
            get
            {
                return this.heliumApiUser.Id;
            }

            set
            {
                // Writes go straight to the wrapped user, and whether they stick depends on that
                // object's own Id setter.
                this.heliumApiUser.Id = value;
            }
        }

        /// <summary>
        /// Gets the username.
        /// </summary>
        /// <value>The username.</value>
        public string Username
        {
            get
            {
                return this.heliumApiUser.Username;
            }
        }
    }
}
