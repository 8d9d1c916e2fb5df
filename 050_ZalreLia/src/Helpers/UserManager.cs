using System;
using System.Collections.Generic;
using System.Linq;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Models;

namespace ZalreLia.Helpers
{
    /// <summary>
    /// The library users the tag code matches ratings to (by user name, or by one of a user's
    /// mapped names). Filled by Populate.
    /// </summary>
    public class UserManager : IUserManager
    {
        public List<TagUser> Users { get; } = new List<TagUser>();

        public TagUser GetUserById(int id) => Users.FirstOrDefault(x => x.UserId == id);

        /// <summary>
        /// -1 when no user has that id.
        /// </summary>
        public int GetUserIndexByUserID(int userId) => Users.FindIndex(x => x.UserId == userId);

        public TagUser GetUserByIndex(int idx) => idx >= 0 && idx < Users.Count ? Users[idx] : null;

        /// <summary>
        /// The user marked as default, else the first user.
        /// </summary>
        public TagUser GetDefaultUser() => GetUserByIndex(GetDefaultUserIndex);

        public int GetDefaultUserIndex
        {
            get
            {
                var idx = Users.FindIndex(x => x.IsDefault);
                return idx != -1 ? idx : (Users.Count > 0 ? 0 : -1);
            }
        }

        /// <summary>
        /// Names compare ignoring case; -1 when no user has that name.
        /// </summary>
        public int GetUserIndexByUserName(string name) =>
            Users.FindIndex(x => string.Equals(x.UserName, name, StringComparison.InvariantCultureIgnoreCase));

        public int GetUserIndexByUserNameMapped(string name) =>
            Users.FindIndex(x => x.Mappings != null && x.Mappings.Contains(name, StringComparer.InvariantCultureIgnoreCase));

        /// <summary>
        /// Replaces the users held.
        /// </summary>
        public void Populate(IEnumerable<TagUser> users)
        {
            Users.Clear();
            Users.AddRange(users);
        }
    }
}
