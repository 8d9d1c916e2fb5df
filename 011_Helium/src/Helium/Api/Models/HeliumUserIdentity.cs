/*
 * Implements Nancy's user identity, adding a numeric id, display name and per-user service
 * entities to the user name and claims that Nancy reads.
 */
using System.Collections.Generic;

using Nancy.Security;

using Neon.Api.Pcl.Models.Entities;

namespace Helium.Api.Models {
	public class HeliumUserIdentity : IUserIdentity {
		public string DisplayName { get; set; }
		public IEnumerable<string> Claims { get; set; }
		public string UserName { get; set; }
		public int UserId { get; set; }
		public IEnumerable<UserServiceEntity> Services { get; set; }
		
		/// <summary>
		/// Stores each argument as given, without null checks or copying.
		/// </summary>
		public HeliumUserIdentity(int userId, string userName, string displayName, IEnumerable<string> claims, IEnumerable<UserServiceEntity> services) {
			UserId = userId;
			UserName = userName;
			DisplayName = displayName;
			Claims = claims;
			Services = services;
		}
	}
}
