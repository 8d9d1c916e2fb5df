/*
 * Plain mutable holder of an integer id and a nullable display name.
 */
namespace Helium.App.Models.Types
{
    public class HeliumLabelContainer
    {
        public int Id { get; set; }
        public string? DisplayName { get; set; }
    }
}
