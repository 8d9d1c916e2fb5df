using Helium.Abstractions.Interfaces;
using Streamer.Models.Api;

namespace Helium.Api.Common.Models
{
	/// <summary>
	/// The library code's current user (query engine, scan repositories): the user of the
	/// request's token.
	/// </summary>
	public class HeliumCurrentUser : ICurrentUser
	{
		private readonly IHeliumUser _heliumUser;

		public HeliumCurrentUser(IHeliumUser heliumUser)
		{
			_heliumUser = heliumUser;
		}

		public int UserId => _heliumUser.Id;
	}
}
