/*
 * Pairs a detail id with a genre name string.
 */
namespace Helium.Abstractions.Models
{
    public class DetailGenreItem
    {
        public int DetailId { get; set; }
        public string Genre { get; set; }
    }
}
