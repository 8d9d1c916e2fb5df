/*
 * Pairs a genre id with its genre name string.
 */
namespace Helium.Abstractions.Models
{
    public class GenreCacheItem
    {
        public int GenreId { get; set; }
        public string Genre { get; set; }
    }
}
