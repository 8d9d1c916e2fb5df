/*
 * Plain mutable holder of an integer id and a nullable display name.
 */
namespace Helium.App.Models.Types
{
    public class HeliumArtistGroupContainer
    {
        public string? DisplayName { get; set; }
        public int Id { get; set; }
    }
}
