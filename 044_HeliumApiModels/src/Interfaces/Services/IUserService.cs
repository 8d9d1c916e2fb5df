/*
 * Declares user administration: listing, adding, updating and deleting users, listing their
 * services, and reading permissions both as claim strings and as a view model. A user can be
 * looked up by id as the User entity or through GetMe.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.ViewModels;
using Streamer.Models.Api;

namespace Helium.Api.Models.Interfaces.Services;

public interface IUserService
{
    UsersViewModel GetAll();
    IEnumerable<UserServiceEntity> GetServices(int userId);
    void Add(NewUserRequest user);
    void Update(UpdateUserRequest userRequest);
    void Delete(int id);
    IEnumerable<string> GetUserPermissionsAsClaims(int userId);
    UserPermissionsViewModel GetUserPermissions(int userId);
    User GetById(int id);
    UserViewModel GetMe(int id);
}
