/*
 * Presents the user behind the current request. On every access, the id is read from the
 * name-identifier claim of the request's principal, and permissions and services are loaded from
 * IUserService for that id.
 */
using Helium.Api.Models.Interfaces.Services;
using Microsoft.AspNetCore.Http;
using Streamer.Models.Api;

namespace Helium.Api.Common.Models
{
	public class HeliumUser : IHeliumUser
	{
		private readonly IHttpContextAccessor _httpContextAccessor;
		private readonly IUserService _userService;

		public HeliumUser(IHttpContextAccessor httpContextAccessor, IUserService userService)
		{
			_httpContextAccessor = httpContextAccessor;
			_userService = userService;
		}

		public int Id
		{
			get
			{
				// Needs an HttpContext. A missing claim throws, and a non-numeric value makes
				// int.Parse throw FormatException.
				var claim = _httpContextAccessor.HttpContext!.User.Claims.FirstOrDefault(c => c.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier");
				if (claim == null)
					throw new Exception("User object did not contain claim for 'nameidentifier'.");

				return int.Parse(claim.Value);
			}
		}

		/// <summary>
		/// Unlike Id, this tolerates a missing HttpContext and returns false.
		/// </summary>
		public bool IsAuthenticated => _httpContextAccessor.HttpContext?.User.Identity?.IsAuthenticated == true;
		public string Username { get; private set; }
		public string DisplayName { get; }
		/// <summary>
		/// Nothing is cached: each read calls the service again and reads the id again.
		/// </summary>
		public IEnumerable<string> Claims => _userService.GetUserPermissionsAsClaims(Id);
		public IEnumerable<UserServiceEntity> Services => _userService.GetServices(Id);
		public bool ApplyRatingToAllUsers { get; set; }

		/// <summary>
		/// The id keeps coming from the request's token claims; name and rating flag are replaced.
		/// </summary>
		public void Update(int userId, string name, bool applyRatingToAllUsers)
		{
			Username = name;
			ApplyRatingToAllUsers = applyRatingToAllUsers;
		}
	}
}
