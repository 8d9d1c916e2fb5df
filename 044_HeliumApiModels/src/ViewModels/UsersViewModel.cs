/*
 * Lists user entities with a flag for a default password, and defines a single user view with
 * display name, default flag and permissions.
 */
using System.Collections.Generic;

namespace Helium.Api.Models.ViewModels
{
    public class UsersViewModel
    {
        public IEnumerable<Entities.User> Users { get; set; }
        public bool HasDefaultPassword { get; set; }
    }

    public class UserViewModel
    {
        public int Id { get; set; }
        public string DisplayName { get; set; }
        public string Username { get; set; }
        public bool IsDefault { get; set; }
        public UserPermissionsViewModel Permissions { get; set; }
    }
}
