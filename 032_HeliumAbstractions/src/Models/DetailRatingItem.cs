/*
 * Holds one user's rating for one detail id.
 */
namespace Helium.Abstractions.Models
{
    public class DetailRatingItem
    {
        public int DetailId { get; set; }
        public int Rating { get; set; }
        public int UserId { get; set; }
    }
}
