/*
 * Pairs a separator token as written with its normalized replacement text.
 */
namespace Helium.Abstractions.Models
{
    public class ExtractArtistCommand 
    {
        public string Original { get; set; }

        public string Replacement { get; set; }
    }
}
