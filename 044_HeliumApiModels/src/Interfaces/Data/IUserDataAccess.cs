/*
 * Stores users, their services, passwords and permissions. Validate and GetUserPermissions have
 * nullable results, and permissions are passed and returned as strings rather than typed objects.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Request;
using System.Collections.Generic;
using Streamer.Models.Api;
using Helium.Api.Models.Dto;

namespace Helium.Api.Models.Interfaces.Data;

public interface IUserDataAccess
{
    IEnumerable<User> GetAll();
	IEnumerable<UserServiceEntity> GetServices(int userId);
	void SetPassword(string password, int userId);
	bool HasDefaultPassword(int userId);
	int Add(NewUserRequest user);
	void Update(UserDto user);
	void Delete(int userId);
	User? Validate(string username, string password);
	string? GetUserPermissions(int userId);
	void UpdateUserPermissions(int userId, string userPermissions);
	void AddUserPermissions(int userId, string userPermissionsJson);

	User GetById(int id);
}
