/*
 * One selectable option: a key, its display text and whether it is chosen.
 */
namespace Helium.Api.Models.ViewModels.Partials
{
    public class OptionItem
    {
        public string Key { get; set; }
        public string DisplayName { get; set; }
        public bool Selected { get; set; }
    }
}
