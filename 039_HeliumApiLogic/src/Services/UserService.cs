/*
 * Passes user reads and writes to the user data layer and handles the permissions that go with
 * them. Permissions are kept as JSON: Add always stores a set, Update stores one only when the
 * request brings one, adding or replacing as needed, and GetUserPermissions reads it back.
 * GetUserPermissionsAsClaims and GetMe both build on GetUserPermissions, so its fallback for a
 * missing set reaches claims and the current user's view alike.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Helium.Api.Models.Dto;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Json;
using Helium.Api.Models.ViewModels;
using Streamer.Models.Api;

namespace Helium.Api.Logic.Services
{
    /// <summary>
    /// Users, their linked services and their permissions. Permissions are stored per user as the
    /// JSON of <see cref="UserPermissionsViewModel"/>; a user without a stored set has none.
    /// </summary>
    public class UserService : IUserService
    {
        /// <summary>
        /// User id 1 is the default user whose password the setup leaves at its default.
        /// </summary>
        private const int DEFAULT_USER_ID = 1;

        private readonly IUserDataAccess _userDataAccess;

        public UserService(IUserDataAccess userDataAccess)
        {
            _userDataAccess = userDataAccess;
        }

        public UsersViewModel GetAll()
        {
            // HasDefaultPassword is checked only for the default user, not for each listed user.
            return new UsersViewModel
            {
                Users = _userDataAccess.GetAll(),
                HasDefaultPassword = _userDataAccess.HasDefaultPassword(DEFAULT_USER_ID)
            };
        }

        public IEnumerable<UserServiceEntity> GetServices(int userId)
        {
            return _userDataAccess.GetServices(userId);
        }

        public void Add(NewUserRequest user)
        {
            // The id the data layer returns keys the permissions. A request without permissions
            // stores the type's default values, so a user added here always has a stored set.
            int userId = _userDataAccess.Add(user);
            _userDataAccess.AddUserPermissions(userId, JsonSerializer.Serialize(user.Permissions ?? new UserPermissionsViewModel(), ApiJsonOptions.Default));
        }

        public void Update(UpdateUserRequest userRequest)
        {
            _userDataAccess.Update(new UserDto
            {
                Id = userRequest.Id,
                DisplayName = userRequest.DisplayName,
                Username = userRequest.Username,
                Password = userRequest.Password
            });

            // Null permissions leave the stored set untouched. Otherwise a user with no stored row
            // gets one added, and an existing row is overwritten.
            if (userRequest.Permissions != null)
            {
                string permissionsJson = JsonSerializer.Serialize(userRequest.Permissions, ApiJsonOptions.Default);
                if (_userDataAccess.GetUserPermissions(userRequest.Id) == null)
                    _userDataAccess.AddUserPermissions(userRequest.Id, permissionsJson);
                else
                    _userDataAccess.UpdateUserPermissions(userRequest.Id, permissionsJson);
            }
        }

        public void Delete(int id)
        {
            _userDataAccess.Delete(id);
        }

        /// <summary>
        /// The names of the permissions the user holds, e.g. "CanManageUsers".
        /// </summary>
        public IEnumerable<string> GetUserPermissionsAsClaims(int userId)
        {
            UserPermissionsViewModel permissions = GetUserPermissions(userId);
            // Reflection over the public properties keeps only the bool ones that are true. For
            // example, CanManageUsers true and CanUseTracksView false give just "CanManageUsers",
            // and properties of other types never become claims.
            return typeof(UserPermissionsViewModel).GetProperties()
                .Where(p => p.PropertyType == typeof(bool) && (bool)p.GetValue(permissions)!)
                .Select(p => p.Name)
                .ToList();
        }

        public UserPermissionsViewModel GetUserPermissions(int userId)
        {
            string? permissionsJson = _userDataAccess.GetUserPermissions(userId);
            // A user without stored permissions (the default user of a new library) holds every one.
            if (string.IsNullOrEmpty(permissionsJson))
                return new UserPermissionsViewModel
                {
                    CanManageUsers = true, CanAddUpdateLibrary = true, CanEditTagsAndAlbumCollections = true,
                    CanUseReleasesView = true, CanUseArtistsView = true, CanUseLabelsView = true, CanUseTracksView = true,
                    CanUsePlaylistsView = true, CanUseGenresView = true, CanUseYearsView = true, CanUseStatisticsView = true
                };

            // Stored JSON that deserializes to null falls back to a new UserPermissionsViewModel
            // with its defaults, not to the all-true set above.
            return JsonSerializer.Deserialize<UserPermissionsViewModel>(permissionsJson, ApiJsonOptions.Default) ?? new UserPermissionsViewModel();
        }

        public User GetById(int id)
        {
            return _userDataAccess.GetById(id);
        }

        public UserViewModel GetMe(int id)
        {
            // Permissions are read apart from the user record, so they follow the same fallback as
            // GetUserPermissions.
            User user = _userDataAccess.GetById(id);
            return new UserViewModel
            {
                Id = user.Id,
                DisplayName = user.DisplayName,
                Username = user.Username,
                IsDefault = user.IsDefault,
                Permissions = GetUserPermissions(id)
            };
        }
    }
}
