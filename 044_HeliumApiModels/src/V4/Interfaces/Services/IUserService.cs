using System.Security.Claims;
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.V4.ViewModels;
using Streamer.Models.Api;

namespace Helium.Api.Models.V4.Interfaces.Services;

public interface IUserService
{
    UsersViewModel GetAll();
    IEnumerable<UserServiceEntity> GetServices(int userId);

    void Add(NewUserRequest user);
    void Update(UpdateUserRequest userRequest);

    /// <summary>
    /// Removes the user with the given id.
    /// </summary>
    void Delete(int id);

    # region Roles & permissions

    /// <summary>
    /// Gets the user's personal permissions as permission name strings.
    /// </summary>
    /// <param name="userId">The user's hub ID</param>
    /// <returns>Collection of permission name strings</returns>
    IEnumerable<string> GetUserPermissionsAsClaims(int userId);

    /// <summary>
    ///     Gets the permissions for a user given his id.
    /// </summary>
    /// <param name="userId">The user's id.</param>
    /// <returns>An enumerable containing the user's permissions.</returns>
    Helium.Api.Models.ViewModels.UserPermissionsViewModel GetUserPermissions(int userId);

    #endregion

    #region Queries and utilities...

    /// <summary>
    /// Returns the User entity rather than a view model.
    /// </summary>
    User GetById(int id);
    #endregion
}
