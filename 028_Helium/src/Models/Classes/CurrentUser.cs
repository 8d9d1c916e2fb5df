/*
 * Holds a user id and user name, implementing ICurrentUser.
 */
using Helium.Abstractions.Interfaces;

namespace Helium.Models.Classes
{
    public class CurrentUser : ICurrentUser
    {
        public int UserId { get; set; }
        public string Username { get; set; }
    }
}
