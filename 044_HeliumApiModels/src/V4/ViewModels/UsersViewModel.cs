/*
 * UsersViewModel lists User entities together with a HasDefaultPassword flag. UserViewModel
 * describes one user with display name, username, a default flag and a UserPermissionsViewModel.
 */
using System.Collections.Generic;
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Models.V4.ViewModels
{
    public class UsersViewModel
    {
        public IEnumerable<User> Users { get; set; }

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
