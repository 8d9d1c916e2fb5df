using System.Collections.Generic;

namespace Streamer.Models.Api;

public interface IHeliumUser {
    /// <summary>
    /// When true, a rating set by this user applies to every user.
    /// </summary>
    bool ApplyRatingToAllUsers { get; set;}
    /// <summary>
    /// False when there is no signed-in user, as on the web API's anonymous routes (the share page), where Id throws.
    /// </summary>
    bool IsAuthenticated => true;
    int Id { get; }
    string Username { get; }
    string DisplayName { get; }
    IEnumerable<string> Claims { get; }
    IEnumerable<UserServiceEntity> Services { get; }

    /// <summary>
    /// Replaces id, name and rating flag in one call, as those properties have no public setters.
    /// </summary>
    void Update(int userId, string name, bool applyRatingToAllUsers);
}
