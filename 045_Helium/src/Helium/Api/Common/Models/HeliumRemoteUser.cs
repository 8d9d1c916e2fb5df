using Helium.Api.Models.Interfaces;

namespace Helium.Api.Common.Models
{
	/// <summary>
	/// The user a remote-control request acts for; one per request scope, set by the controllers
	/// from the request's userId.
	/// </summary>
	public class HeliumRemoteUser : IHeliumRemoteUser
	{
		public int UserId { get; set; }
	}
}
