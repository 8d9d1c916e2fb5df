/*
 * Carries a user's numeric id and username as settable properties, implementing ICurrentUser.
 */
using Helium.Abstractions.Interfaces;

namespace Helium.App.Models.Classes
{
    public class CurrentUser : ICurrentUser
    {
        public int UserId { get; set; }
        public string Username { get; set; }
    }
}
