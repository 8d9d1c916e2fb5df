using System.Collections.Generic;
using Streamer.Models.Api;

namespace Helium.App.Models;

public partial class HeliumGlobal
{
    /// <summary>
    /// The desktop's active library user as the tag and data code read it (HeliumGlobal.HeliumUser):
    /// its id and whether a rating it sets applies to every user. The desktop has no claims or
    /// linked services.
    /// </summary>
    private class ActiveHeliumUser : IHeliumUser
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
        public bool ApplyRatingToAllUsers { get; set; }

        public int Id => UserId;
        public string Username => UserName;
        public string DisplayName => UserName;
        public IEnumerable<string> Claims => new List<string>();
        public IEnumerable<UserServiceEntity> Services => new List<UserServiceEntity>();

        public void Update(int userId, string name, bool applyRatingToAllUsers)
        {
            UserId = userId;
            UserName = name;
            ApplyRatingToAllUsers = applyRatingToAllUsers;
        }
    }
}
