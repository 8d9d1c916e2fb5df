/*
 * Artist entry with an id, a name and a Function string.
 */
namespace Helium.Abstractions.Models.Api.Hub.Models
{
    public class HeliumApiArtist
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Function { get; set; }
    }
}
