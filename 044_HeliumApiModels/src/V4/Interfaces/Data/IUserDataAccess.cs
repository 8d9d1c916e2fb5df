/*
 * Declares user storage: listing users, looking one up by id, validating a username and password,
 * listing services per user, setting and checking passwords, adding, updating and deleting users,
 * and per-user permissions.
 */
using Helium.Api.Models.Dto;
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;
using Helium.Api.Models.Entities.Request;
using Streamer.Models.Api;

namespace Helium.Api.Models.V4.Interfaces.Data;

public interface IUserDataAccess
{
    IEnumerable<User> GetAll();

    User Validate(string username, string password);

    IEnumerable<UserServiceEntity> GetServices(int userId);

    void SetPassword(string password, int userId);

    bool HasDefaultPassword(int userId);

    int Add(NewUserRequest user);

    void Update(UserDto user);

    void Delete(int userId);

    /// <summary>
    /// Permissions are a plain string both here and in the two write methods below.
    /// </summary>
    string GetUserPermissions(int userId);

    void UpdateUserPermissions(int userId, string userPermissions);

    void AddUserPermissions(int userId, string userPermissionsJson);

    User GetById(int id);
}
