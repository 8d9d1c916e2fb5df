/*
 * Implements IUserManager by forwarding every property and method to the static
 * UserManagerProvider.UserManager, so all ApiUserManager instances share one underlying user
 * manager and its state. Each call resolves UserManagerProvider.UserManager at the moment of use,
 * so replacing that instance changes the target of later calls on existing ApiUserManager objects.
 * Populate is what loads the TagUser list, and the lookup methods and Users read whatever the
 * underlying manager holds at that time.
 */
using System;
using System.Collections.Generic;
using Helium.Api.Providers;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Models;

namespace Helium.Api.Models
{
    /// <summary>
    /// Class ApiUserManager.
    /// </summary>
    /// <seealso cref="ZalreLia.Abstractions.Interfaces.IUserManager" />
    public class ApiUserManager : IUserManager
    {
        /// <summary>
        /// Gets the get default user index.
        /// </summary>
        /// <value>The get default user index.</value>
        public int GetDefaultUserIndex
        {
            get
            {
                // Returned unchanged, with no range check or fallback here, so what an unknown
                // user or an empty user list yields is decided by the underlying manager.
                return UserManagerProvider.UserManager.GetDefaultUserIndex;
            }
        }

        /// <summary>
        /// Returns the list of users
        /// </summary>
        /// <value>The users.</value>
        public List<TagUser> Users
        {
            get
            {
                return UserManagerProvider.UserManager.Users;
            }
        }

        /// <summary>
        /// Gets the index of the user index by user identifier.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <returns>System.Int32.</returns>
        public int GetUserIndexByUserID(int userId)
        {
            return UserManagerProvider.UserManager.GetUserIndexByUserID(userId);
        }

        /// <summary>
        /// Gets the index of the user by user name
        /// </summary>
        /// <param name="name">user name</param>
        /// <returns>Integer</returns>
        public int GetUserIndexByUserName(string name)
        {
            return UserManagerProvider.UserManager.GetUserIndexByUserName(name);
        }

        /// <summary>
        /// Gets the index of the user by mapped user name
        /// </summary>
        /// <param name="name">user name</param>
        /// <returns>Integer</returns>
        public int GetUserIndexByUserNameMapped(string name)
        {
            return UserManagerProvider.UserManager.GetUserIndexByUserNameMapped(name);
        }

        /// <summary>
        /// Inits users
        /// </summary>
        /// <param name="users">list of users</param>
        public void Populate(IEnumerable<TagUser> users)
        {
            // The users sequence is handed over as is, so how duplicates, null or an empty
            // sequence are handled is left to the underlying manager.
            UserManagerProvider.UserManager.Populate(users);
        }
    }
}
