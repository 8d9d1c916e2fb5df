/*
 * Extends TagUser with three permission flags, and copies user data into an existing instance
 * rather than creating a new one.
 */
using ZalreLia.Abstractions.Models;

namespace Helium.Abstractions.Models
{
    public class HeliumUser : TagUser
    {
        public bool IsAdmin { get; set; }
        public bool CanTag { get; set; }
        public bool CanMove { get; set; }

        /// <summary>
        /// Copies the base fields only, so IsAdmin, CanTag and CanMove keep their current values.
        /// </summary>
        public void CopyFromTagUser(TagUser source)
        {
            VisualName = source.VisualName;
            UserName = source.UserName;
            Password = source.Password;
            UserId = source.UserId;
            IsDefault = source.IsDefault;

            // Mappings are appended, not replaced; copying into a user that already has mappings
            // adds to them, and copying twice doubles them.
            foreach (string row in source.Mappings)
            {
                Mappings.Add(row);
            }
        }

        /// <summary>
        /// Copies the base fields plus all three permission flags. Mappings are appended in the
        /// same way as above.
        /// </summary>
        public void CopyFrom(HeliumUser source)
        {
            VisualName = source.VisualName;
            UserName = source.UserName;
            Password = source.Password;
            UserId = source.UserId;
            IsDefault = source.IsDefault;
            IsAdmin = source.IsAdmin;
            CanTag = source.CanTag;
            CanMove = source.CanMove;

            foreach (string row in source.Mappings)
            {
                Mappings.Add(row);
            }
        }
    }
}
